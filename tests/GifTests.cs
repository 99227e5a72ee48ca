// Recording and saving a GIF of recent play.
using System.IO;
using System.Linq;
using Example;
using Stubs;
using Xunit;

namespace Game.Tests
{
    public class GifTests : GameTest
    {
        [Fact]
        public void GWritesTheLastSecondsAsAGifAndRecordingGoesOn()
        {
            try
            {
                Assert.True(Play.RecordGif());
                // Record asks for 500 wide with autoAspect: the height follows the camera's 16:9 screen (2560x1440).
                Assert.Equal((500, 281, 45), (Play.GifsWritten[0].width, Play.GifsWritten[0].height, Play.GifsWritten[0].frames));
                Assert.Equal(new[] { "Saving GIF...", "Saving GIF...\n0%", "GIF saved!" }, Play.GifTexts.Take(3));
                Assert.Equal(new[] { "file://" + Path.GetDirectoryName(Play.GifsWritten[0].path) }, Engine.OpenedUrls);
                Assert.InRange(Play.GifsWritten[1].frames, 15, 18);   // the second G keeps only what was recorded since the first save
                Assert.Equal(0, Engine.ExceptionCount);
            }
            finally
            {
                foreach (var gif in Play.GifsWritten) File.Delete(gif.path);
            }
        }

        [Fact]
        public void GifLengthZeroLeavesGAlone()
        {
            Assert.True(Play.GifOff());
            Assert.False(GameUI.Instance.GifUIContainer.activeSelf);
            Assert.False(Play.Pause.Paused);
            Assert.Equal(0, Engine.ExceptionCount);
        }
    }
}
