/*
 * Runs the settings menu. Each setting wraps one UI control (slider, checkbox or dropdown) found
 * by name under a tab panel, stores its value as an int in PlayerPrefs under that control's object
 * name, and passes it to the game through a callback. The constructor registers every setting tab
 * by tab, then loads all saved values while multiApplying is set. Later changes go from the
 * control's listener into Setting.Update, which runs the callback, saves the value, notifies
 * MenuEventHandler and refreshes the control. multiApplying also keeps bulk changes (presets, tab
 * resets, native resolution) from acting like hand edits that make the overall quality custom or
 * untick native resolution.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using FMODUnity;
using UnityEngine.Rendering.PostProcessing;

public class Options
{
	/// <summary>
	/// Static, so it is shared by all Options instances; the constructor builds it only while it is
	/// still null.
	/// </summary>
	private static ResolutionManager resolutionManager;

	/// <summary>
	/// Holds the localized quality labels and is filled only by updateTexts. Quality sliders read
	/// it for their text, so it must exist before any of them refreshes.
	/// </summary>
	private Dictionary<Quality, string> qualityNames;

	/// <summary>
	/// Holds the tab panel and tab being filled during construction. TabFind and add read them, so
	/// setupTab must run before each tab's settings are added.
	/// </summary>
	private GameObject currentSetupingTabObject;
	private Tabs currentSetupingTab;

	/// <summary>
	/// Keyed by the control's GameObject name, which is also the PlayerPrefs key and the prefPath
	/// that SomethingUpdated receives. A repeated name makes add throw.
	/// </summary>
	private Dictionary<string, Setting> settings;
	private Dictionary<Tabs, List<Setting>> settingsByTab;

	/// <summary>
	/// Set while many settings change at once (initial load, presets, tab reset, native
	/// resolution). setPreset, updateAspRatio and SomethingUpdated check it and skip their
	/// follow-up changes.
	/// </summary>
	private bool multiApplying;

	public enum Tabs { gameplay, graphics, controls, audio }

	/// <summary>
	/// Base of every setting. It keeps the stored int, while subclasses decide what that int means
	/// (a value, a list index, 0 or 1) and how it reaches the game.
	/// </summary>
	private abstract class Setting
	{
		public string Name { get; private set; }
		/// <summary>
		/// Holds the value exactly as saved in PlayerPrefs. For quality sliders it is an index into
		/// their qualities array, with -1 meaning custom for the overall quality.
		/// </summary>
		protected int current;
		protected Text text;

		/// <summary>
		/// When false, changes made in the menu scene are saved and shown, but the callback is not
		/// run.
		/// </summary>
		public bool UpdatesInMenu = false;
		/// <summary>
		/// Only passed on to MenuEventHandler with each change.
		/// </summary>
		public bool NeedsApplying = false;

		public Setting(GameObject settingsObject)
		{
			Name = settingsObject.name;
		}

		/// <summary>
		/// Uses the saved value if one exists, otherwise the default. It goes through Update so the
		/// callback runs and the control shows the value.
		/// </summary>
		public void LoadState()
		{
			if (PlayerPrefs.HasKey(Name))
				Update(PlayerPrefs.GetInt(Name));
			else
				Update(GetDefaultValue());
		}
		public abstract void UpdateText();

		public string GetPrefPath()
		=> Name;

		public void Reset()
			=> Update(GetDefaultValue());

		/// <summary>
		/// Takes a float so it can be the slider listener directly; the cast truncates, so 2.7
		/// becomes 2. UpdateText writes the value back into the control, and Unity UI controls fire
		/// their listener only when the value actually changes, so this write-back ends after one
		/// round.
		/// </summary>
		public void Update(float value)
		{
			current = (int)value;

			if (UpdatesInMenu || !QHelpers.MenuScene)
				DoCallback(current);

			PlayerPrefs.SetInt(Name, current);

			// Sent on every change, including those made by LoadState, presets and resets.
			MenuEventHandler.Handler.OptionWasUpdated(Name, NeedsApplying);
			UpdateText();
		}

		protected abstract void DoCallback(int current);
		protected abstract int GetDefaultValue();
		public virtual void ApplyPreset(Quality quality) { }
	}
	/// <summary>
	/// Setting whose stored int is the value itself, passed unchanged to Callback. Presets, when
	/// set, must hold an entry for every overall level it is given.
	/// </summary>
	private abstract class IntSetting : Setting
	{
		public IntFunction Callback;
		public int Default;

		public Dictionary<Quality, int> Presets;

		public override void ApplyPreset(Quality quality)
		{
			if (Presets != null)
				Update(Presets[quality]);
		}

		protected IntSetting(GameObject settingsObject) : base(settingsObject) { }

		protected override void DoCallback(int current) => Callback(current);

		protected override int GetDefaultValue() => Default;
	}

	/// <summary>
	/// Setting whose stored int is an index into qualities, and the callback receives the Quality
	/// at that index. Default and Presets are given as Quality values and turned into indices with
	/// Array.IndexOf.
	/// </summary>
	private abstract class QualitySetting : Setting
	{
		public QualityFunction Callback;
		public Quality Default;

		public Dictionary<Quality, Quality> Presets;

		protected Quality[] qualities;

		public override void ApplyPreset(Quality quality)
		{
			// For example, shadow_quality has qualities {Off, Low, Medium, High, Ultra}, and
			// overall High maps to Medium, so this calls Update(2).
			if (Presets != null)
				Update(Array.IndexOf(qualities, Presets[quality]));
		}

		protected QualitySetting(GameObject settingsObject) : base(settingsObject) { }

		protected override void DoCallback(int current) => Callback(qualities[current]);

		protected override int GetDefaultValue() => Array.IndexOf(qualities, Default);
	}

	private delegate void QualityFunction(Quality quality);
	private delegate string QualityNamingFunction(Quality quality);
	private delegate string[] StringArrayFunction();
	private delegate string StringFunction(int value);

	/// <summary>
	/// Slider-backed IntSetting that expects child objects named slider and number under the
	/// setting's object.
	/// </summary>
	private abstract class SliderSetting : IntSetting
	{
		protected Slider slider;

		public SliderSetting(GameObject settingsObject, int minValue = 0) : base(settingsObject)
		{
			slider = settingsObject.transform.Find("slider").GetComponent<Slider>();
			text = settingsObject.transform.Find("number").GetComponent<Text>();

			slider.gameObject.AddComponent<SliderControl>();

			// Set before the listener is attached, so this start value does not go through Update.
			slider.value = minValue;
			slider.onValueChanged.AddListener(Update);
		}
	}

	/// <summary>
	/// Slider over a quality list whose maxValue is the last index, so four qualities give a range
	/// of 0 to 3.
	/// </summary>
	private class QualitySliderSetting : QualitySetting
	{
		protected Slider slider;
		protected QualityNamingFunction namingFunction;
		public QualitySliderSetting(GameObject settingsObject, Quality[] qualities, QualityNamingFunction namingFunction) : base(settingsObject)
		{
			slider = settingsObject.transform.Find("slider").GetComponent<Slider>();
			text = settingsObject.transform.Find("number").GetComponent<Text>();

			slider.gameObject.AddComponent<SliderControl>();
			slider.onValueChanged.AddListener(Update);

			slider.maxValue = qualities.Length - 1;

			this.qualities = qualities;
			this.namingFunction = namingFunction;
		}

		public override void UpdateText()
		{
			slider.value = current;
			text.text = namingFunction(qualities[current]);
		}

		/// <summary>
		/// Assigning slider.value fires the slider listener when the value changes, so the new
		/// index is then saved and applied through Update.
		/// </summary>
		public void LowerValue()
		{
			current = Helpers.Previous(current, qualities.Length-1, offset: 0);
			slider.value = current;
		}
	}

	/// <summary>
	/// Overall quality slider with an extra stored value, -1 for custom, which has no slot in
	/// qualities.
	/// </summary>
	private class CustomableQualitySliderSetting : QualitySliderSetting
	{
		public CustomableQualitySliderSetting(GameObject settingsObject, Quality[] qualities, QualityNamingFunction namingFunction) : base(settingsObject, qualities, namingFunction) { }

		public override void UpdateText()
		{
			// The value -1 has no quality name or slider position, so the custom label is shown
			// and the handle is hidden. The other branch shows the handle again.
			if (current == -1)
			{
				text.text = Texts.Get("menu.settings.quality_names.custom");
				slider.transform.Find("Handle Slide Area").Find("Handle").GetComponent<Image>().enabled = false;
			}
			else
			{
				slider.transform.Find("Handle Slide Area").Find("Handle").GetComponent<Image>().enabled = true;
				base.UpdateText();
			}
		}

		protected override void DoCallback(int current)
		{
			// Skipped for -1, because qualities[-1] would throw.
			if (current != -1)
				base.DoCallback(current);
		}

		/// <summary>
		/// Saved like any other value, so a custom overall quality is still custom after LoadState
		/// on the next start.
		/// </summary>
		public void MakeCustom() => Update(-1);
	}

	/// <summary>
	/// Slider whose positions show fixed labels. For screen_scale the labels run from 50 to 150, so
	/// the default index 2 shows 100.
	/// </summary>
	private class SpecialLabelSliderSetting : SliderSetting
	{
		protected string[] names;
		public SpecialLabelSliderSetting(GameObject settingsObject, string[] names) : base(settingsObject)
		{
			this.names = names;
			slider.minValue = 0;
			slider.maxValue = names.Length - 1;
		}

		public override void UpdateText()
		{
			slider.value = current;
			text.text = names[current];
		}
	}

	/// <summary>
	/// Slider that shows its value as the number itself. The one-argument constructor gives a range
	/// of 0 to 100, which the volume settings use.
	/// </summary>
	private class ContinousSliderSetting : SliderSetting
	{
		public ContinousSliderSetting(GameObject settingsObject, int min, int max) : base(settingsObject, min)
		{
			slider.maxValue = max;
			slider.minValue = min;
		}

		public ContinousSliderSetting(GameObject settingsObject) : this(settingsObject, 0, 100) { }

		public override void UpdateText()
		{
			slider.value = current;
			text.text = current.ToString();
		}
	}

	/// <summary>
	/// Shows the value multiplied by Scale, but stores and passes on the unscaled value; with scale
	/// 10, a stored 5 shows 50.
	/// </summary>
	private class ScaledContinousSliderSetting : ContinousSliderSetting
	{
		protected int Scale;
		public ScaledContinousSliderSetting(GameObject settingsObject, int min, int max, int scale) : base(settingsObject, min, max)
		{
			Scale = scale;
		}

		public override void UpdateText()
		{
			slider.value = current;
			text.text = (current * Scale).ToString();
		}
	}

	/// <summary>
	/// Stores 1 for ticked and 0 for unticked. The toggle listener and presets convert bools to
	/// that form, and the callback receives current == 1.
	/// </summary>
	private class CheckboxSetting : Setting
	{
		private Toggle toggle;
		public BoolFunction Callback;
		public bool Default;

		public Dictionary<Quality, bool> Presets;

		public CheckboxSetting(GameObject settingsObject) : base(settingsObject)
		{
			toggle = settingsObject.transform.Find("checkbox").GetComponent<Toggle>();

			toggle.gameObject.AddComponent<CheckboxControl>();

			toggle.onValueChanged.AddListener((value) => Update(value ? 1 : 0));
		}

		public override void ApplyPreset(Quality quality)
		{
			if (Presets != null)
				Update(Presets[quality] ? 1 : 0);
		}

		public override void UpdateText()
			=> toggle.isOn = current == 1;

		protected override void DoCallback(int current) => Callback(current == 1);

		protected override int GetDefaultValue() => Default ? 1 : 0;
	}

	/// <summary>
	/// Stores the selected option index. The values become the option texts once, in the
	/// constructor.
	/// </summary>
	private class DropdownSetting : IntSetting
	{
		protected string[] values;

		protected Dropdown dropdown;

		public DropdownSetting(GameObject settingsObject, string[] values) : base(settingsObject)
		{
			this.values = values;

			var data = new List<Dropdown.OptionData>();

			foreach (var value in values)
				data.Add(new Dropdown.OptionData(value));

			dropdown = settingsObject.transform.Find("Dropdown").GetComponent<Dropdown>();

			dropdown.gameObject.AddComponent<DropdownControl>();

			dropdown.options = data;
			dropdown.onValueChanged.AddListener(valueChanged);
		}

		private void valueChanged(int newVal) => Update(newVal);

		public override void UpdateText()
		{
			dropdown.value = current;
		}

		public void SetEnabled(bool value)
		{
			dropdown.interactable = value;
		}
	}

	/// <summary>
	/// Dropdown whose options are rebuilt from valueGenerator on every UpdateText. The base
	/// receives a one-entry placeholder array until then.
	/// </summary>
	private class UpdatableDropdownSetting : DropdownSetting
	{
		protected StringArrayFunction valueGenerator;
		public UpdatableDropdownSetting(GameObject settingsObject, StringArrayFunction valueGenerator) : base(settingsObject, new string[1])
		{
			this.valueGenerator = valueGenerator;
		}

		public override void UpdateText()
		{
			// The options are replaced before base.UpdateText sets the index, so the index applies
			// to the new list. This keeps, for example, the translated uncapped entry of fps_cap
			// current after a language change.
			var values = valueGenerator();

			var data = new List<Dropdown.OptionData>();

			foreach (var value in values)
				data.Add(new Dropdown.OptionData(value));

			dropdown.options = data;

			base.UpdateText();
		}
	}

	/// <summary>
	/// Creates every setting in tab order and then loads them all. multiApplying stays set until
	/// loading ends, so setPreset, updateAspRatio and SomethingUpdated treat the load as one bulk
	/// change instead of reacting to each value.
	/// </summary>
	public Options()
	{
		if (resolutionManager == null)
			resolutionManager = new ResolutionManager();

		SpecialOptions.Initialize();

		Texts.Subscribe(updateTexts);

		multiApplying = true;

		settings = new Dictionary<string, Setting>();

		settingsByTab = new Dictionary<Tabs, List<Setting>>();

		// Each setupTab call points TabFind and add at a new tab, so every add that follows
		// belongs to the tab set up last.
		setupTab(Tabs.gameplay);

		add(new DropdownSetting(TabFind("text_language"), Texts.AllLanguages())
		{
			Default = Texts.IndexOf(Texts.Language),
			Callback = Texts.ChangeLanguage,
			UpdatesInMenu = true
		});

		add(new DropdownSetting(TabFind("voice_language"), new string[] { "English" })
		{
			Default = 0,
			Callback = delegate (int value) { },
			UpdatesInMenu = true
		});

		add(new CheckboxSetting(TabFind("subtitles"))
		{
			Default = true,
			Callback = delegate (bool value) { SubtitleManager.SubtitlesEnabled = value; }
		});

		add(new CheckboxSetting(TabFind("headbob"))
		{
			Default = true,
			Callback = delegate (bool value) { QHelpers.HeadBobContainer.GetComponent<Animator>().enabled = value; }
		});

		setupTab(Tabs.graphics);

		// A change here can reset resolution to its first entry through updateAspRatio.
		add(new DropdownSetting(TabFind("aspect_ratio"), resolutionManager.GetAspRatios())
		{
			Default = resolutionManager.DefaultAspectRatioIndex,
			Callback = updateAspRatio,
			NeedsApplying = true,
			UpdatesInMenu = true
		});

		// The resolution options come from resolutionManager each time the control refreshes.
		add(new UpdatableDropdownSetting(TabFind("resolution"), resolutionManager.GetResolutions)
		{
			Default = resolutionManager.DefaultResolutionIndex,
			Callback = resolutionManager.UpdateResolution,
			NeedsApplying = true,
			UpdatesInMenu = true
		});

		StringArrayFunction fpsValues = () => new string[] { Texts.Get("miscellaneous.uncapped"), "30", "60", "120", "144" };
		add(new UpdatableDropdownSetting(TabFind("fps_cap"), fpsValues)
		{
			Default = 0,
			Callback = delegate (int value)
			{
				// Maps the dropdown index to a frame rate. Index 0 (uncapped) gives -1, Unity's
				// value for no explicit target, and index 2 gives 60.
				Application.targetFrameRate = value switch { 1 => 30, 2 => 60, 3 => 120, 4 => 144, _ => -1 };
			},
			UpdatesInMenu = true
		});

		// Ticking this runs setNative, which resets aspect ratio and resolution to the system
		// defaults.
		add(new CheckboxSetting(TabFind("native_res"))
		{
			Default = true,
			Callback = setNative,
			NeedsApplying = true,
			UpdatesInMenu = true
		});

		add(new CheckboxSetting(TabFind("full_screen"))
		{
			Default = true,
			Callback = delegate (bool value) { resolutionManager.FullScreen = value; },
			NeedsApplying = true,
			UpdatesInMenu = true
		});

		add(new CheckboxSetting(TabFind("vsync"))
		{
			Default = true,
			Callback = delegate (bool value) { QualitySettings.vSyncCount = value ? 1 : 0; },
			UpdatesInMenu = true
		});

		add(new CheckboxSetting(TabFind("fps_meter"))
		{
			Default = false,
			Callback = SpecialOptions.SetFpsMeter,
			UpdatesInMenu = true
		});

		add(new ContinousSliderSetting(TabFind("brightness"), -50, 50)
		{
			Default = 0,
			Callback = BrightnessManager.SetBrightness,
			UpdatesInMenu = true
		});

		// Has no UpdatesInMenu, so in the menu scene the field of view is only saved and shown.
		add(new ContinousSliderSetting(TabFind("field_of_view"), 50, 80)
		{
			Default = 65,
			Callback = FOVManager.SettingsFov,
		});

		// Its callback applies the chosen level as a preset to every setting that has Presets.
		// This setting has no Presets itself, so it never marks itself custom.
		add(new CustomableQualitySliderSetting(TabFind("quality"), new Quality[] { Quality.Low, Quality.Medium, Quality.High, Quality.Ultra }, getQualityName)
		{
			Default = Quality.High,
			Callback = setPreset,
			UpdatesInMenu = true
		});

		add(new QualitySliderSetting(TabFind("detail_distance"), new Quality[] { Quality.Low, Quality.Medium, Quality.High, Quality.Ultra }, getQualityName)
		{
			Default = Quality.High,
			Callback = delegate (Quality value) 
			{ 
				// Each level maps to a fixed detail distance fraction and LOD bias; Ultra falls to
				// the default arms, 1 and 2.5.
				QHelpers.Program.GetComponent<CullDistance>().SetDetailDistance(value switch { Quality.Low => 0f, Quality.Medium => 0.33f, Quality.High => 0.66f, _ => 1f }); 
				QualitySettings.lodBias = value switch { Quality.Low => 1.5f, Quality.Medium => 1.75f, Quality.High => 2f, _ => 2.5f, }; 
			},
			Presets = SimpleLowMedHighUltra
		});

		// setPreset applies checkbox presets, but SomethingUpdated marks quality custom only for
		// QualitySetting changes. Toggling this box by hand therefore leaves the overall quality
		// as it was.
		add(new CheckboxSetting(TabFind("ambient_occlusion"))
		{
			Default = true,
			Callback = delegate (bool value) { MainPostProcProfile.GetSetting<AmbientOcclusion>().active = value; },
			Presets = new() { { Quality.Low, false }, { Quality.Medium, true }, { Quality.High, true }, { Quality.Ultra, true } }
		});

		add(new CheckboxSetting(TabFind("chromatic_aberration"))
		{
			Default = true,
			Callback = delegate (bool value) { MainPostProcProfile.GetSetting<ChromaticAberration>().active = value; },
			Presets = new() { { Quality.Low, false }, { Quality.Medium, true }, { Quality.High, true }, { Quality.Ultra, true } }
		});

		// The qualities stop at High, so the Ultra preset maps to High, and Low maps to Off.
		add(new QualitySliderSetting(TabFind("antialiasing"), new Quality[] { Quality.Off, Quality.Low, Quality.Medium, Quality.High }, getQualityName)
		{
			Default = Quality.High,
			Callback = SpecialOptions.AntiAliasing,
			Presets = new() { { Quality.Low, Quality.Off }, { Quality.Medium, Quality.Medium }, { Quality.High, Quality.High }, { Quality.Ultra, Quality.High } }
		});

		add(new CheckboxSetting(TabFind("motion_blur"))
		{
			Default = true,
			Callback = delegate (bool value) { MainPostProcProfile.GetSetting<MotionBlur>().active = value; },
			Presets = new() { { Quality.Low, false }, { Quality.Medium, true }, { Quality.High, true }, { Quality.Ultra, true } }
		});

		add(new CheckboxSetting(TabFind("film_grain"))
		{
			Default = true,
			Callback = delegate (bool value) { MainPostProcProfile.GetSetting<Grain>().active = value; },
			Presets = new() { { Quality.Low, false }, { Quality.Medium, true }, { Quality.High, true }, { Quality.Ultra, true } }
		});

		// The default Medium is index 2 in this five-entry list.
		add(new QualitySliderSetting(TabFind("shadow_quality"), new Quality[] { Quality.Off, Quality.Low, Quality.Medium, Quality.High, Quality.Ultra }, getQualityName)
		{
			Default = Quality.Medium,
			Callback = SpecialOptions.UpdateShadowQuality,
			Presets = new() { { Quality.Low, Quality.Off }, { Quality.Medium, Quality.Low }, { Quality.High, Quality.Medium }, { Quality.Ultra, Quality.Ultra } }
		});

		add(new QualitySliderSetting(TabFind("shadow_distance"), new Quality[] { Quality.Low, Quality.Medium, Quality.High, Quality.Ultra }, getQualityName)
		{
			Default = Quality.High,
			Callback = delegate (Quality value) { },
			Presets = SimpleLowMedHighUltra
		});

		add(new QualitySliderSetting(TabFind("water_quality"), new Quality[] { Quality.Low, Quality.Medium, Quality.High }, getQualityName)
		{
			Default = Quality.High,
			Callback = SpecialOptions.SetWaterQuality,
			Presets = new() { { Quality.Low, Quality.Low }, { Quality.Medium, Quality.Medium }, { Quality.High, Quality.High }, { Quality.Ultra, Quality.High } }
		});

		// These are display labels only; the stored value is the index into this array.
		var scales = new[] { 50, 75, 100, 125, 150, };

		add(new SpecialLabelSliderSetting(TabFind("screen_scale"), scales.Select(x => x.ToString()).ToArray())
		{
			Default = 2,
			Callback = delegate (int value) { },
			UpdatesInMenu = true
		});

		// Has no Presets, so it does not follow the overall quality and does not mark it custom
		// when changed.
		add(new QualitySliderSetting(TabFind("reflection_quality"), new Quality[] { Quality.Off, Quality.Low, Quality.Medium, Quality.High, Quality.Ultra }, getQualityName)
		{
			Default = Quality.High,
			Callback = delegate (Quality value) { }
		});

		add(new QualitySliderSetting(TabFind("foliage_distance"), new Quality[] { Quality.Low, Quality.Medium, Quality.High, Quality.Ultra }, getQualityName)
		{
			Default = Quality.High,
			Callback = SpecialOptions.FoliageDistance,
			Presets = SimpleLowMedHighUltra
		});

		add(new QualitySliderSetting(TabFind("terrain_quality"), new Quality[] { Quality.Low, Quality.Medium, Quality.High }, getQualityName)
		{
			Default = Quality.High,
			Callback = (value) => GOCache.Find("/WorldTerrain").GetComponent<Terrain>().heightmapPixelError = value switch { Quality.Low => 200, Quality.Medium => 80, _ => 30 },
			Presets = new() { { Quality.Low, Quality.Low }, { Quality.Medium, Quality.Medium }, { Quality.High, Quality.High }, { Quality.Ultra, Quality.High } }
		}
		);

		setupTab(Tabs.controls);

		// Maps the range -40 to 50 to a multiplier of 1 + value/50: -40 gives 0.2, 0 gives 1 and
		// 50 gives 2.
		add(new ContinousSliderSetting(TabFind("camera_sensitivity"), -40, 50)
		{
			Default = 0,
			Callback = (int value) => InputManager.CameraSensitivity = 1 + (float)value / 50
		});

		add(new CheckboxSetting(TabFind("invert_y"))
		{
			Default = false,
			Callback = (bool value) => InputManager.InvertMouse = value
		});

		add(new CheckboxSetting(TabFind("toggle_crouch"))
		{
			Default = false,
			Callback = (bool value) => PlayerControl.Crouch.ToggleCrouching = value
		});

		setupTab(Tabs.audio);

		// bus:/ is the FMOD master bus. The 0 to 100 slider becomes a 0 to 1 volume, so the
		// default 75 gives 0.75.
		add(new ContinousSliderSetting(TabFind("master_volume"))
		{
			Default = 75,
			Callback = setBusVolume("bus:/"),
			UpdatesInMenu = true
		});

		add(new ContinousSliderSetting(TabFind("music_volume"))
		{
			Default = 100,
			Callback = setBusVolume("bus:/MUSIC"),
			UpdatesInMenu = true
		});

		add(new ContinousSliderSetting(TabFind("sound_effects"))
		{
			Default = 100,
			Callback = delegate (int value) { GameManager.SetSoundChannelVolume(value / 100f); },
			UpdatesInMenu = true
		});

		add(new ContinousSliderSetting(TabFind("ambient_sounds"))
		{
			Default = 100,
			Callback = setBusVolume("bus:/AMBIENCE"),
			UpdatesInMenu = true
		});

		add(new ContinousSliderSetting(TabFind("dialogue_volume"))
		{
			Default = 100,
			Callback = setBusVolume("bus:/DIALOG"),
			UpdatesInMenu = true
		});

		// Loading runs only after every setting exists, because callbacks such as setNative and
		// updateAspRatio look up other settings by name.
		foreach (var setting in settings.Values)
			setting.LoadState();

		multiApplying = false;
	}
	/// <summary>
	/// Finds the tab panel by its enum name, for example graphics. Setting up the same tab twice
	/// throws, because settingsByTab.Add rejects duplicate keys.
	/// </summary>
	void setupTab(Tabs tab)
	{
		currentSetupingTab = tab;
		settingsByTab.Add(tab, new List<Setting>());
		currentSetupingTabObject = GoFind(tab.ToString());
	}

	void add(Setting setting)
	{
		settings.Add(setting.Name, setting);
		settingsByTab[currentSetupingTab].Add(setting);
	}

	/// <summary>
	/// Returns a callback bound to one FMOD bus path that scales 0 to 100 into 0 to 1.
	/// </summary>
	private IntFunction setBusVolume(string bus)
		=> delegate (int value) { RuntimeManager.GetBus(bus).setVolume(value / 100f); };

	public void Reset(Tabs tab)
	{
		// Each reset is saved and its callback runs, as in Update; held as one bulk change, so the
		// resets don't mark the overall quality custom.
		multiApplying = true;
		foreach (var setting in settingsByTab[tab])
			setting.Reset();
		multiApplying = false;
	}
	/// <summary>
	/// Rebuilds the quality names for the current language and refreshes every control. settings is
	/// null if this runs before the constructor creates it.
	/// </summary>
	void updateTexts()
	{
		qualityNames = new()
		{
			{ Quality.Off, Texts.Get("menu.settings.quality_names.off") },
			{ Quality.Low, Texts.Get("menu.settings.quality_names.low") },
			{ Quality.Medium, Texts.Get("menu.settings.quality_names.medium") },
			{ Quality.High, Texts.Get("menu.settings.quality_names.high") },
			{ Quality.Ultra, Texts.Get("menu.settings.quality_names.ultra") },
			{ Quality.On, Texts.Get("menu.settings.quality_names.on") }
		};

		if (settings != null)
			foreach (var setting in settings.Values)
				setting.UpdateText();
	}

	/// <summary>
	/// Throws if qualityNames is still null or lacks the given level.
	/// </summary>
	string getQualityName(Quality quality) => qualityNames[quality];

	/// <summary>
	/// Returns at once during a bulk change, so loading the saved overall quality does not
	/// overwrite each setting's own saved value, and presets cannot nest. For example, Low turns
	/// ambient occlusion off and sets shadow_quality to Off.
	/// </summary>
	void setPreset(Quality preset)
	{
		if (multiApplying)
			return;

		multiApplying = true;

		foreach (var setting in settings.Values)
			setting.ApplyPreset(preset);

		multiApplying = false;
	}
	void updateAspRatio(int newAspRatio)
	{
		// When the manager returns true and this is not part of a bulk change, the resolution
		// falls back to its first entry.
		if (resolutionManager.UpdateAspRatio(newAspRatio) && !multiApplying)
			settings["resolution"].Update(0);
	}

	void setNative(bool value)
	{
		// Defaults are recomputed from the system before resetting, so the reset lands on the
		// native mode. The flag stops those resets from unticking native_res through
		// SomethingUpdated; its earlier value comes back after, so the load's hold stays.
		if (value)
		{
			bool wasApplying = multiApplying;
			multiApplying = true;
			resolutionManager.ResetToSystemDefault();

			((DropdownSetting)settings["aspect_ratio"]).Default = resolutionManager.DefaultAspectRatioIndex;
			settings["aspect_ratio"].Reset();

			((DropdownSetting)settings["resolution"]).Default = resolutionManager.DefaultResolutionIndex;
			settings["resolution"].Reset();
			multiApplying = wasApplying;
		}

		// Set for both true and false, after any reset.
		resolutionManager.Native = value;
	}

	/// <summary>
	/// The resolution-related callbacks only hand values to resolutionManager, and this call asks
	/// it to apply them.
	/// </summary>
	public void MenuApply()
	{
		resolutionManager.Apply();
	}

	/// <summary>
	/// Receives a setting's name and is ignored during bulk changes. A hand change to resolution or
	/// aspect ratio unticks native_res, whose callback then sets Native to false.
	/// </summary>
	public void SomethingUpdated(string prefPath)
	{
		if (multiApplying)
			return;

		if (prefPath == "resolution" || prefPath == "aspect_ratio")
			settings["native_res"].Update(0);

		// Only changes to a QualitySetting that has Presets mark the overall quality custom.
		// prefPath must be a key in settings, or the lookup throws.
		if (settings[prefPath] is QualitySetting && ((QualitySetting)settings[prefPath]).Presets != null)
			((CustomableQualitySliderSetting)settings["quality"]).MakeCustom();
	}

	/// <summary>
	/// Builds a new identity map on each read, so settings do not share one dictionary.
	/// </summary>
	private Dictionary<Quality, Quality> SimpleLowMedHighUltra =>
		new() { { Quality.Low, Quality.Low }, { Quality.Medium, Quality.Medium }, { Quality.High, Quality.High }, { Quality.Ultra, Quality.Ultra } };

	/// <summary>
	/// Looked up again each time a post-processing callback runs.
	/// </summary>
	private PostProcessProfile MainPostProcProfile
		=> GOCache.Find("/POST_PROCESSING_VOLUMES/forest_day_post_processing_layer_volume_GLOBAL").GetComponent<PostProcessVolume>().profile;

	/// <summary>
	/// Paths are relative to the settings content object of the escape menu.
	/// </summary>
	private GameObject GoFind(string path)
		=> GOCache.Find($"/CANVAS/esc_menu_container/esc_menu/settings/settings_panel/viewport/content/{path}");

	/// <summary>
	/// Works relative to the tab set up last. A missing child makes Find return null, and reading
	/// .gameObject then throws.
	/// </summary>
	private GameObject TabFind(string path)
		=> currentSetupingTabObject.transform.Find(path).gameObject;
}
