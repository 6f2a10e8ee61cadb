/*
 * Progression statuses Start, Complete, Fail, numbered from 1 with no zero member.
 */
namespace GameAnalyticsSDK
{
    public enum GAProgressionStatus
    {
        Start = 1,
        Complete = 2,
        Fail = 3,
    }
}
