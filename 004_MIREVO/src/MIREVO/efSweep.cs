/*
 * Sweep direction: counterclockwise is stored as 0, clockwise as 1.
 */
namespace MIREVO
{
    public enum efSweep
    {
        CounterClockwise = 0,
        Clockwise = 1
    }
}
