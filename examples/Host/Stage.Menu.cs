using FMODUnity;
using UnityEngine;
using UnityEngine.UI;

namespace GameHost
{
    public static partial class Stage
    {
        static void Menu()
        {
            MenuUi();
            // The title's intro is the default clip; the music carries on into the next scenes.
            Build.Clip("/CANVAS_mm_stuff", "main_menu_intro", 4f);
            Build.Add<Button>("/CANVAS_mm_stuff/kickstarter_stuff/kickstarter_button");
            Build.Add<StudioEventEmitter>("/MUSIC_FMOD").EventReference = RuntimeManager.PathToEventReference("event:/MUSIC/Music");
            Build.Make("/MAIN_MENU", typeof(MainMenu));
        }
    }
}
