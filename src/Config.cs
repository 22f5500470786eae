/// <summary>
/// Build switches and tuning values. The console cheat is on in a development build only; the other
/// switches are off in a release build, but for the 3D inventory. The console and tests may change
/// them.
/// </summary>
public static class Config
{
    public static class Cheats
    {
        /// <summary>
        /// Developer console, dev keys and the photo camera before the survey is done.
        /// </summary>
        public static bool Console = UnityEngine.Debug.isDebugBuild;
        /// <summary>
        /// Lets triggers marked DevTrigger fire.
        /// </summary>
        public static bool DevTriggers;
        public static bool Flying;
    }

    public static class DevModes
    {
        /// <summary>
        /// Inventory checks look at every item, not only the selected one.
        /// </summary>
        public static bool NoItemSelect;
        /// <summary>
        /// The 3D inventory screen, opened by the inventory key and the in-game menu bar. On in the
        /// game: the tutorial's first hint sends the player there.
        /// </summary>
        public static bool OldInventory = true;
        public static bool NoTutorial;
        /// <summary>
        /// No autosaves.
        /// </summary>
        public static bool TrailerMode;
    }

    public static class Logging
    {
        public static bool ColliderClicks;
    }

    public static class Constants
    {
        #region Interaction (metres and degrees)

        public const float InteractRange = 2.5f;
        public const float InteractDotRange = 5f;
        /// <summary>
        /// Largest view angle at which a world slot shows its dot.
        /// </summary>
        public const float InteractDotCircleRadius = 30f;
        /// <summary>
        /// The same for slots inside a close-up camera.
        /// </summary>
        public const float CineCamDotCircleRadius = 60f;
        /// <summary>
        /// Largest view angle at which a dot becomes the one the interact key uses.
        /// </summary>
        public const float InteractionCircleRadius = 10f;
        /// <summary>
        /// Seconds between rebuilding the list of nearby slots.
        /// </summary>
        public const float CloseSlotUpdateTime = 0.5f;
        public const float MinDragAngle = 2f;
        public const float MinDragMovement = 0.05f;
        /// <summary>
        /// Extra distance past InteractRange before a held object is put back.
        /// </summary>
        public const float InspectHandlerRangeGraceWindow = 1f;

        #endregion

        #region Input and player

        public const float DoubleClickThreshold = 0.3f;
        /// <summary>
        /// Speed factor while crouching.
        /// </summary>
        public const float CrouchSpeed = 0.5f;
        /// <summary>
        /// Camera turn per keyboard turn input, before sensitivity.
        /// </summary>
        public const float KeyboardTurnMultiplier = 10f;

        #endregion

        #region Display

        /// <summary>
        /// Dialogue characters per second.
        /// </summary>
        public const float TextAppearingSpeed = 40f;
        /// <summary>
        /// Post exposure at brightness 0, and the change per brightness step (-50 to 50).
        /// </summary>
        public const float DefaultBrightness = 0f;
        public const float BrightnessSliderStrength = 0.02f;
        /// <summary>
        /// Side of the square photos, in pixels.
        /// </summary>
        public const int PhotoResolution = 512;
        public const int VrPhotoWidth = 4096;

        #endregion
    }
}
