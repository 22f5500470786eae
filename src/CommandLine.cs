/*
 * Runs console commands by reflection, where each non-public static method of CommandLine is a
 * command named after the method. Command splits the input on spaces, checks the first word
 * against the names and the rest against the parameter count, then invokes the method and logs the
 * outcome. Many commands just forward to a longer alias, and several flip a flag on each call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Rendering.PostProcessing;

/// <summary>
/// Small command shell for dev purposes
/// </summary>
public static class CommandLine
{
	static List<string> commands;
	/// <summary>
	/// The list is built once on first use. It holds only names, so Command still looks up the
	/// MethodInfo by name.
	/// </summary>
	public static List<string> Commands
	{
		get
		{
			if (commands == null)
			{
				commands = new List<string>();
				foreach (MethodInfo info in typeof(CommandLine).GetMethods(BindingFlags.NonPublic | BindingFlags.Static))
				{
					commands.Add(info.Name);
				}
			}
			return commands;
		}
	}

	public static void Command(string message)
	{
		// Splitting on single spaces means a double space yields an empty term, which counts as an
		// argument. An empty message gives one empty term, which matches no command.
		string[] terms = message.Split(' ');
		if (!Commands.Contains(terms[0]))
		{
			Chat.Log("Invalid command: " + message);
			return;
		}

		// Arguments stay strings, and each command shown takes only string parameters and parses
		// them itself. For example, "ts 2" passes "2" to ts.
		object[] args = terms.Skip(1).ToArray();

		if (GetCommandMethod(terms[0]).GetParameters().Length != args.Length)
		{
			Chat.Log("Invalid number of arguments: " + message);
			return;
		}

		// Failures inside the command, such as a failed parse or a missing object, reach here
		// wrapped by reflection. The full exception goes to the Unity log.
		try
		{
			GetCommandMethod(terms[0]).Invoke(null, args);
			Chat.Log("Command executed: " + message);
		}
		catch (Exception e)
		{
			Chat.Log("Error executing command:" + message);
			Debug.LogException(e);
		}
	}

	public static MethodInfo GetCommandMethod(string name)
	{
		return typeof(CommandLine).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Static);
	}

	static void timescale(string value)
	{
		// A zero scale is refused with a message instead of being applied.
		if (float.Parse(value) == 0)
		{
			Chat.Log("Ejnye Tomi!! >:(");
			return;
		}
		Time.timeScale = float.Parse(value);
	}

	static void ts(string value)
	{
		timescale(value);
	}

	static void fly()
	{
		flying();
	}

	static void flying()
	{
		Config.Cheats.Flying = !Config.Cheats.Flying;
	}

	static void fps(string fps)
	{
		Application.targetFrameRate = int.Parse(fps);
	}

	static void ulp()
	{
		unlimitedpower();
	}

	static void unlimitedpower()
	{
		PuzzleManager.GetPuzzle<BenzinPuzzle>().UnlimitedPower();
	}

	static void lp()
	{
		limitedpower();
	}

	static void limitedpower()
	{
		PuzzleManager.GetPuzzle<BenzinPuzzle>().LimitedPower();
	}

	static void noblockers()
	{
		foreach (Collider c in GOCache.Find("/WORLD_COLLIDERS").transform.GetComponentsInChildren<Collider>())
		{
			// Each call flips every collider under /WORLD_COLLIDERS, so calling it twice restores
			// them.
			c.enabled = !c.enabled;
		}
	}

	static void showblockers()
	{
		foreach (MeshRenderer c in GOCache.Find("/WORLD_COLLIDERS").transform.GetComponentsInChildren<MeshRenderer>())
		{
			c.enabled = !c.enabled;
		}
	}

	static void add(string name)
	{
		additem(name);
	}

	static void additem(string name)
	{
		if (name == "help")
		{
			foreach (string s in InventoryGUI.validItems)
			{
				Chat.Log(s);
			}
		}
		else
		{
			Inventory.Obtain(name);
		}
	}

	static void addall()
	{
		addallitems();
	}

	static void allitems()
	{
		addallitems();
	}

	static void addallitems()
	{
		foreach (string s in InventoryGUI.validItems)
		{
			Inventory.Obtain(s);
		}
	}

	static void removeallitems()
	{
		foreach (string s in InventoryGUI.validItems)
		{
			Inventory.RemoveItem(s);
		}
	}

	static void raycast()
	{
		if (Raycaster.InteractRay(out RaycastHit hit))
		{
			Chat.Log(Helpers.FullPath(hit.transform.gameObject));
		}
		else Chat.Log("Raycast hit nothing");
	}

	static void time()
	{
		playtime();
	}

	static void playtime()
	{
		// Formats seconds since start as minutes:seconds without padding. For example, 125.7 s
		// gives 125.7/60 → 2 and 125.7%60 → 5, so the output is "2:5".
		Chat.Log(Mathf.FloorToInt(Time.time / 60f) + ":" + Mathf.FloorToInt(Time.time % 60f));
	}

	static void raycastall()
	{
		// Unlike raycast, this casts a plain physics ray from the player with the Physics defaults
		// for distance and layers.
		if (Physics.Raycast(Raycaster.PlayerRay(), out RaycastHit hit))
		{
			Chat.Log(Helpers.FullPath(hit.transform.gameObject));
		}
		else Chat.Log("Raycast hit nothing");
	}

	static void tp(string place)
	{
		teleport(place);
	}

	static void teleport(string place)
	{
		if (place == "help")
		{
			foreach (Transform child in GOCache.Find("/PLAYER_TRANSFORMS").transform)
			{
				// Targets are children of /PLAYER_TRANSFORMS named player_pos_<place>. Help prints
				// them without that prefix, which is the form teleport takes.
				Chat.Log(child.name.Replace("player_pos_", ""));
			}
		}
		else
		{
			QHelpers.Player.transform.position = GOCache.Find("/PLAYER_TRANSFORMS/player_pos_" + place).transform.position;
		}
	}

	static void dfi()
	{
		displayframeinformation();
	}

	static void displayframeinformation()
	{
		FPSMeter.DisplayFrameInformation = !FPSMeter.DisplayFrameInformation;
	}

	static void solvemap()
	{
		PuzzleManager.GetPuzzle<JigsawPuzzle>().CheatSolveMap();
	}

	static void goodvisa()
	{
		PuzzleManager.GetPuzzle<VisaOfficePuzzle>().CheatSolveVisa();
	}

	static void cleaningdone()
	{
		PuzzleManager.GetPuzzle<PhotoBoothPuzzle>().CleaningCompleted();
	}

	static void scene(string scene)
	{
		SceneManager.LoadScene(scene);
	}

	static void longshadows()
	{
		QualitySettings.shadowDistance = 10000;
	}

	static void shadows(string value)
	{
		QualitySettings.shadowDistance = int.Parse(value);
	}

	static void enableui()
	{
		GameObject.Find("/CANVAS").GetComponent<Canvas>().enabled = true;
	}

	static void disableui()
	{
		GameObject.Find("/CANVAS").GetComponent<Canvas>().enabled = false;
		// Besides hiding the canvas, this sets AllowedClose and sends the console to the
		// background, so it closes even though escmenu was not pressed.
		Chat.AllowedClose = true;
		ScreenManager.RequestBackground("console");
	}

	static void devhints()
	{
		foreach (Transform child in GOCache.Find("/DEV_HINTS").transform)
		{
			child.GetComponent<MeshRenderer>().enabled = !child.GetComponent<MeshRenderer>().enabled;
		}
	}

	static void noitemselect()
	{
		Config.DevModes.NoItemSelect = !Config.DevModes.NoItemSelect;
	}

	static void oc()
	{
		occlusionculling();
	}

	static void occlusionculling()
	{
		QHelpers.MainCamera.GetComponent<Camera>().useOcclusionCulling = !QHelpers.MainCamera.GetComponent<Camera>().useOcclusionCulling;
	}

	static void help()
	{
		Chat.Log("Commands: ");
		foreach (string c in Commands)
		{
			Chat.Log(c);
		}
	}
}
