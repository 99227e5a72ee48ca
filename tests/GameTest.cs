// Shared set-up of the tests: one engine, so the tests run one at a time, each in a folder of its own for the prefs file.
using System;
using System.IO;
using Stubs;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    public abstract class GameTest : IDisposable
    {
        readonly string _folder;

        protected GameTest()
        {
            _folder = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(_folder);
            Directory.SetCurrentDirectory(_folder);
        }

        public void Dispose()
        {
            Engine.Reset();
            Directory.SetCurrentDirectory(AppContext.BaseDirectory);
            Directory.Delete(_folder, true);
        }
    }
}
