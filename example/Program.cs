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

            if (!Play.BootToMainMenu()) return 1;
            return 0;
        }
    }
}
