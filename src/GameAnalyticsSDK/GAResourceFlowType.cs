/*
 * Resource flow direction, Source or Sink, with Undefined as the zero default.
 */
namespace GameAnalyticsSDK
{
	public enum GAResourceFlowType
	{
		Undefined = 0,
		Source = 1,
		Sink = 2
	}
}
