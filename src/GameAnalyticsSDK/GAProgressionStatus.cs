/*
 * Progression states Start, Complete and Fail, with Undefined as zero default.
 */
namespace GameAnalyticsSDK
{
	public enum GAProgressionStatus
	{
		Undefined = 0,
		Start = 1,
		Complete = 2,
		Fail = 3
	}
}
