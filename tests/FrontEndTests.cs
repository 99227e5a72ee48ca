// The front end: splash, main menu, level flow (jobs A1-A7).
using Example;
using Stubs;
using Xunit;

namespace Game.Tests
{
    public class FrontEndTests : GameTest
    {
        [Fact]
        public void SplashPlaysThroughToTheMainMenu()
        {
            Assert.True(Play.BootToMainMenu());
            Assert.True(global::SplashScreen.SplashCompleted);
            Assert.DoesNotContain("SplashScreen", Engine.LoadedScenes);
            Assert.Contains("UI", Engine.LoadedScenes);
            Assert.Equal(1, PunkPlayerPrefs.GetInt("SeenSplash", 0));
            Assert.True(System.IO.File.Exists("punkplayerprefs.dat"));
            Assert.Equal(GameUI.MenuDisplay.MainMenu, GameUI.Instance.CurrentMenuDisplay);
            Assert.Equal(0, Engine.ExceptionCount);
        }
    }
}
