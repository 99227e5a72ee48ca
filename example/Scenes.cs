// The start program's scene list: the four scenes the game loads by name, each built by a method of this class, and the input data.
using Stubs;

namespace Example
{
    public static partial class Scenes
    {
        public static void Register()
        {
            Engine.RegisterScene("SplashScreen", SplashScreen);
            Engine.RegisterScene("UI", UI);
            Engine.RegisterScene("MainLevel", MainLevel);
            Engine.RegisterScene("Patrols", Patrols);
            KeyMaps.Register();
            LevelHost.Attach();
        }
    }
}
