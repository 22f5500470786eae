using Cinemachine;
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

        // The object at path, placed at a world position.
        static GameObject At(string path, Vector3 world)
        {
            GameObject go = Build.Make(path);
            go.transform.position = world;
            return go;
        }

        /// <summary>
        /// An InteractTrigger, at a world place if one is given; a world slot has no collider (the
        /// indicators pick it), a slot inside a close-up a box.
        /// </summary>
        static InteractTrigger Slot(string path, Vector3? world = null, bool box = false, params string[] responses)
        {
            if (world != null) At(path, world.Value);
            if (box) Build.Box(path, 0.05f);
            InteractTrigger t = Build.Add<InteractTrigger>(path);
            foreach (string p in responses) t.Responses.Add(Build.Make(p));
            return t;
        }

        /// <summary>
        /// An item to pick up, clickable by its collider, inside a close-up too (the survey's ticket).
        /// </summary>
        static GameObject Pickup(string path, string item, Vector3? world = null, bool inspect = false)
        {
            if (world != null) At(path, world.Value);
            Build.Box(path, 0.05f);
            GameObject go = Build.Make(path, inspect ? new[] { typeof(Obtainable), typeof(InspectHandler) } : new[] { typeof(Obtainable) });
            go.GetComponent<Obtainable>().Name = item;
            return go;
        }

        /// <summary>
        /// A close-up view: the CineCamera on "&lt;prefix&gt;zoom_slot" (or another slot name), its virtual
        /// camera "&lt;prefix&gt;vcamera" at target + from (0.5 m in front by default) looking at target. With
        /// slotAt the slot is a world slot there whose trigger enters the view; without, code enters it.
        /// </summary>
        static CineCamera CloseUp(string prefix, Vector3 target, Vector3? slotAt, Vector3? from = null, string slot = "zoom_slot")
        {
            CineCamera cam = Build.Add<CineCamera>(prefix + slot);
            if (slotAt != null) Slot(prefix + slot, slotAt, false, prefix + slot);
            cam.VirtualCamera = Build.Add<CinemachineVirtualCamera>(prefix + "vcamera");
            cam.VirtualCamera.Priority = 0;
            cam.VirtualCamera.transform.position = target + (from ?? new Vector3(0, 0, -0.5f));
            cam.VirtualCamera.transform.rotation = Quaternion.LookRotation(target - cam.VirtualCamera.transform.position);
            return cam;
        }

        // Sets a private serialized field.
        static void SetField(object target, string field, object value) =>
            target.GetType().GetField(field, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(target, value);
    }
}
