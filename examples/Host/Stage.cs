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
            // The sound banks' inspect events: the shared one; no placeholder item (AudioName "default") has its own.
            FMODUnity.RuntimeManager.AddBankEvents("event:/SYSTEMS/inspectSounds");
            SceneManager.Register(QHelpers.SceneName(Scenes.Menu), () => Scene(Menu));
            SceneManager.Register(QHelpers.SceneName(Scenes.Load), () => Scene(Load));
            SceneManager.Register(QHelpers.SceneName(Scenes.Main), () => Scene(MainScene));
            SceneManager.Register(FishingScene, () => Scene(Fishing));
        }

        // Every scene has its event system.
        static void Scene(System.Action build)
        {
            Build.Begin();
            build();
            Build.Make("/EventSystem", typeof(UnityEngine.EventSystems.EventSystem));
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
