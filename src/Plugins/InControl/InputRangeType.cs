/*
 * Input range kinds, None as 0, covering bounded ranges, one-sided infinite ranges and Everything,
 * numbered 1 to 9.
 */
namespace InControl
{
    public enum InputRangeType
    {
        None = 0,
        MinusOneToOne = 1,
        OneToMinusOne = 2,
        ZeroToOne = 3,
        ZeroToMinusOne = 4,
        OneToZero = 5,
        MinusOneToZero = 6,
        ZeroToNegativeInfinity = 7,
        ZeroToPositiveInfinity = 8,
        Everything = 9,
    }
}
