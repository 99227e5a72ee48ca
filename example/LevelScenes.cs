namespace Example { public static partial class Scenes { public static void MainLevel() {} public static void Patrols() {} } }
