// The "Splash" scene as the editor held it: SplashScreen with its loading text, version and progress
// bar, loading the main scene.
using UnityEngine;

namespace Player.Scenes
{
    public static class SplashScene
    {
        public const string Name = "Splash";

        public static void Build()
        {
            GameObject cam = new GameObject("Main Camera");
            cam.tag = "MainCamera";
            cam.AddComponent<Camera>();
            Transform c = Ui.Obj("Canvas", null, 0, 0, 1242, 2208).transform;
            GameObject s = Ui.Obj("Splash", c, 0, 0, 1242, 2208);
            SplashScreen sp = s.AddComponent<SplashScreen>();
            sp.levelToLoad = MainScene.Name;
            Ui.Img("BG", s.transform, 0, 0, 1242, 2208);
            Ui.Img("Logo", s.transform, 0, 300, 700, 300);
            sp.progressBar = MainScene.ProgressBar(Ui.Img("ProgressBar", s.transform, 0, -300, 910, 43));
            sp.loadingText = Ui.Txt("LoadingText", s.transform, 0, -220, 800, 80, "", 56);
            sp.versionText = Ui.Txt("VersionText", s.transform, 0, -1000, 400, 60, "", 36);
        }
    }
}
