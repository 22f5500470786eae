using UnityEngine.SceneManagement;

namespace GameHost
{
    /// <summary>
    /// The placeholder scenes, registered by the names the game loads them by.
    /// </summary>
    public static partial class Stage
    {
        public const string FishingScene = "fishing_scene";

        public static void Register()
        {
            SceneManager.Register(QHelpers.SceneName(Scenes.Menu), () => { Build.Begin(); Menu(); });
            SceneManager.Register(QHelpers.SceneName(Scenes.Load), () => { Build.Begin(); Load(); });
            SceneManager.Register(QHelpers.SceneName(Scenes.Main), () => { Build.Begin(); MainScene(); });
            SceneManager.Register(FishingScene, () => { Build.Begin(); Fishing(); });
        }

        /// <summary>
        /// What the player does at launch: the menu scene loads and its first frames run.
        /// </summary>
        public static void Start()
        {
            SceneManager.LoadScene(QHelpers.SceneName(Scenes.Menu));
            Play.Frames(2);
        }
    }
}
