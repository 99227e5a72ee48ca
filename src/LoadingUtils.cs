/*
 * Shared stopwatch that tells long loops when 2 ms of work have run, so they can yield a frame.
 */
using System.Diagnostics;

public static class LoadingUtils
{
    private static readonly Stopwatch Stopwatch = new Stopwatch();
    /// <summary>
    /// Frequency / 10000 is the tick count of 0.1 ms; twenty of those make 2 ms.
    /// </summary>
    private static readonly long FrameTickBudget = Stopwatch.Frequency / 10000L * 20L;

    public static void StartStopwatch()
    {
        Stopwatch.Reset();
        Stopwatch.Start();
    }

    /// <summary>
    /// Stops the watch, so callers must resume it after every check.
    /// </summary>
    public static bool CheckStopwatch()
    {
        Stopwatch.Stop();
        if (Stopwatch.ElapsedTicks > FrameTickBudget)
        {
            Stopwatch.Reset();
            return true;
        }

        return false;
    }

    public static void ResumeStopwatch()
    {
        Stopwatch.Start();
    }
    
    public static void StopStopwatch()
    {
        Stopwatch.Stop();
    }
}
