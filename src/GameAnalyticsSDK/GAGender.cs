/*
 * Gender values; Undefined is zero, so it is the enum's default value.
 */
namespace GameAnalyticsSDK
{
	public enum GAGender
	{
		Undefined = 0,
		male = 1,
		female = 2
	}
}
