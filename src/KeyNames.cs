/*
 * Turns input binding names into the short labels shown in the controls menu. The table is built
 * on first use. UpdateKeyNames replaces the unbound, space and mouse entries with localized texts.
 */
using System.Collections.Generic;

public static class KeyNames {
    
	static Dictionary<string, string> keybindLocales;
    static void checkStart() {
		// The table is built lazily, so Get and UpdateKeyNames both work whatever order they are
		// first called in.
		if (keybindLocales != null)
			return;
		keybindLocales = new Dictionary<string, string>
		{
			{ "unbound", "Unbound" },
			{ "mouse0", "Mouse 1" },
			{ "mouse1", "Mouse 2" },
			{ "mouse2", "Mouse 3" },
			{ "scroll_up", "Scroll up" },
			{ "scroll_down", "Scroll down" },
			{ "leftshift", "LShift" },
			{ "rightshift", "RShift" },
			{ "leftcontrol", "LCtrl" },
			{ "rightcontrol", "RCtrl" },
			{ "leftalt", "LAlt" },
			{ "rightalt", "RAlt" },
			{ "escape", "Esc" },
			{ "return", "Enter" },

			{ "triggers_down", "ʞ"},
			{ "triggers_up", "ʝ"},

			{ "LB", "ʛ" },
			{ "RB", "ʜ" },

			{ "vert_buttons_up", "↑" },
			{ "vert_buttons_down", "↓" },
			{ "hori_buttons_down", "←" },
			{ "hori_buttons_up", "→" },


			{ "joystickbutton0", "ʗ" }, // Y/Triangle
			{ "joystickbutton2", "ʘ" }, // X/Square
			{ "joystickbutton3", "Υ" }, // A/Cross
			{ "joystickbutton7", "START" }, // Start/Settings
			{ "joystickbutton4", "ʛ" }, // LB/L1
			{ "joystickbutton1", "ʙ" }, // B/Circle
			{ "joystickbutton6", "BACK" }, // Select/Options
			{ "joystickbutton5", "ʜ" }, // RB/R1
			{ "joystickbutton8", "֍" }, // Left stick
			{ "joystickbutton9", "֍" } // Right stick
		};
    }

	public static string Get(string keyName) {
		checkStart();
		// Split multiple hotkeys into their own bits
		var hotkeys = System.Text.RegularExpressions.Regex.Split(keyName, ", ");
		for (var i = 0; i < hotkeys.Length; i ++) {
			// Change known keys to the proper names
			if (keybindLocales.ContainsKey(hotkeys[i]))
				hotkeys[i] = keybindLocales[hotkeys[i]];
			else // Otherwise uppercase the name
				hotkeys[i] = hotkeys[i].ToUpper();
		}
		// Rejoin the hotkeys after their changes if there's multiple
		return string.Join(", ", hotkeys);
	}

    public static void UpdateKeyNames() {
        checkStart();
        keybindLocales["unbound"] = Texts.Get("menu.settings.controls.button_names.unbound");
        // "space" only joins the table here, so before the first update it is shown as "SPACE".
        keybindLocales["space"] = Texts.Get("menu.settings.controls.button_names.space");
        keybindLocales["mouse0"] = Texts.Get("menu.settings.controls.button_names.mouse") + " 1";
        keybindLocales["mouse1"] = Texts.Get("menu.settings.controls.button_names.mouse") + " 2";
        keybindLocales["mouse2"] = Texts.Get("menu.settings.controls.button_names.mouse") + " 3";
    }

    /// <summary>
    /// Being an extension method, it can be called on any string; it changes only the exact text
    /// "Control" and returns everything else unchanged.
    /// </summary>
    public static string Parasztba(this string key) {
        if (key == "Control")
            return "Ctrl";
        else
            return key;
    }
}
