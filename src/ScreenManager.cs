/*
 * Keeps at most one named fullscreen consumer active and tells a single control callback whether
 * normal control is on (true) or off (false). Each consumer registers a toggle that returns
 * whether its open or close succeeded. A consumer whose name matches an input action also gets a
 * key handler that opens or closes it. Start must run first: it sets the control callback and sets
 * currentlyActive to the empty string that marks nothing active.
 */
using System.Collections.Generic;
using UnityEngine;

public static class ScreenManager
{
    public delegate void ControlFunction(bool active);
    public delegate bool ToggleFunction(bool active);

    struct FullscreenInstance
    {
        public ToggleFunction Toggle;
        /// <summary>
        /// A master screen ignores other consumers' keys and closes only on its own key or a
        /// request.
        /// </summary>
        public bool Master;

        public FullscreenInstance(ToggleFunction toggle, bool master)
        {
            Toggle = toggle;
            Master = master;
        }
    }

    static Dictionary<string, FullscreenInstance> fullscreens;

    static string currentlyActive;

    static bool blocked;

    static ControlFunction control;

    public static bool Overridden;

    public static bool SomethingActive => currentlyActive != "";

    public static bool IsActive(string value)
    {
        return currentlyActive == value;
    }

    public static bool SubscriptionExists(string value)
    {
        return fullscreens != null && fullscreens.ContainsKey(value);
    }

    public static void Start(ControlFunction cont)
    {
        if (fullscreens == null) fullscreens = new Dictionary<string, FullscreenInstance>();
        currentlyActive = "";
        blocked = false;
        control = cont;
        Overridden = false;
    }

    public static void NewScreenConsumer(string name, ToggleFunction toggle, bool master = false)
    {
        if (fullscreens == null) fullscreens = new Dictionary<string, FullscreenInstance>();
        // Registering an existing name replaces its earlier toggle and master flag.
        if (fullscreens.ContainsKey(name)) fullscreens.Remove(name);
        fullscreens.Add(name, new FullscreenInstance(toggle, master));

        if (InputManager.HasInputAction(name))
        {
            InputManager.SubscribePress(name, () => consumerKeyPress(name));
        }
    }

    public static void NewScreenConsumer(string name)
    {
        // With a toggle that always accepts, the screen opens and closes with no behavior of its
        // own.
        NewScreenConsumer(name, _ => true);
    }

    static void consumerKeyPress(string name)
    {
        if (blocked || Overridden) return;

        // Any consumer's key closes a non-master active screen, but the same press does not open
        // the other screen. A toggle that refuses leaves everything unchanged.
        if (currentlyActive != "" && (!fullscreens[currentlyActive].Master || name == currentlyActive))
        {
            if (fullscreens[currentlyActive].Toggle(false))
            {
                currentlyActive = "";
                control(true);
            }
        }
        else if (currentlyActive == "" && fullscreens[name].Toggle(true))
        {
            currentlyActive = name;
            control(false);
        }
    }

    public static void RequestForeground(string name)
    {
        // The current screen must accept closing first, or the request does nothing. If the new
        // screen then refuses to open, control is given back with nothing active.
        if (currentlyActive == "" || fullscreens[currentlyActive].Toggle(false))
        {
            if (fullscreens[name].Toggle(true))
            {
                currentlyActive = name;
                control(false);
            }
            else
            {
                currentlyActive = "";
                control(true);
            }
        }
    }

    public static void BlockUI()
    {
        if (currentlyActive != "")
        {
            fullscreens[currentlyActive].Toggle(false);
            currentlyActive = "";
            control(true);
        }

        // While blocked, key presses are ignored, but the request methods still work.
        blocked = true;
    }

    public static void UnblockUI()
    {
        blocked = false;
    }

    public static void RequestBackground(string name)
    {
        // Only the active screen can be sent to the background; a wrong name or a refusing toggle
        // is logged as an error.
        if (currentlyActive == name && fullscreens[name].Toggle(false))
        {
            currentlyActive = "";
            control(true);
        }
        else
        {
            Log.Error("Invalid background request for \"" + name + "\"");
        }
    }


    public static void RequestBackground()
    {
        if (currentlyActive != "" && fullscreens[currentlyActive].Toggle(false))
        {
            currentlyActive = "";
            control(true);
        }
        else
        {
            Log.Error("Invalid global background request");
        }
    }
}
