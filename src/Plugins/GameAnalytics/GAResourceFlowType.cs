/*
 * Two resource flow directions, Source 1 and Sink 2; zero is unnamed.
 */
namespace GameAnalyticsSDK
{
    public enum GAResourceFlowType
    {
        Source = 1,
        Sink = 2,
    }
}
