/*
 * Names two gender values starting at 1, so default(GAGender) is unnamed.
 */
namespace GameAnalyticsSDK
{
    public enum GAGender
    {
        Male = 1,
        Female = 2,
    }
}
