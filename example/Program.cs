// The start program: does the engine's part (scenes, frames, input) and plays the game as a player would, printing what the game did.
using System;
using System.IO;

namespace Example
{
    public static class Program
    {
        public static int Main()
        {
            // The game reads and writes its prefs file in its own folder, as the built game does.
            Directory.SetCurrentDirectory(AppContext.BaseDirectory);
            Play.Output = Console.WriteLine;

            // Each play-through starts the game anew and prints what it did; a failed one sets the exit code.
            bool ok = true;
            foreach (var run in Play.Runs)
            {
                Console.WriteLine();
                Console.WriteLine("== " + run.Method.Name);
                ok &= run();
            }
            return ok ? 0 : 1;
        }
    }
}
