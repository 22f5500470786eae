using UnityEngine;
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
        /// What a scene the player plays in starts with: Program first, so its Awake runs before any
        /// other component's, then the player, the shared UI, the HUD and the photo parts.
        /// </summary>
        static void Playable()
        {
            Build.Make("/PROGRAM", typeof(Program), typeof(CullDistance));
            Player();
            Build.Add<CullDistance>("/PROGRAM").DetailLayers = LayerMask.GetMask("details");
            SharedUi();
            Hud();
            Photo();
        }

        // Sets a private serialized field.
        static void SetField(object target, string field, object value) =>
            target.GetType().GetField(field, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(target, value);
    }
}
