using System;

/// <summary>
/// Bounds a loop that might never end: Reset before it, Tick on each pass; Tick throws once the
/// loop has ticked past MAX_TICKS.
/// </summary>
public static class InfiniteLoopDebugger
{
    public static int MAX_TICKS = 100000;

    [ThreadStatic] static int ticks;

    public static void Reset()
    {
        ticks = 0;
    }

    public static void Tick()
    {
        ticks++;
        if (ticks > MAX_TICKS)
        {
            throw new Exception("Infinite loop: more than " + MAX_TICKS + " ticks");
        }
    }
}
