/// <summary>
/// Shared enums and delegate types: axes, confirmation prompts, directions, quality levels, scenes,
/// sides and on/off or min/max choices, plus void callbacks taking a bool, an int or nothing. Axis
/// lists Z first, so Z has the value 0 and is default(Axis).
/// </summary>
public enum Axis
{
    Z,
    X,
    Y
}

public delegate void BoolFunction(bool value);
public enum ConfirmationType { overwrite, loadgame, deletesave, altf4, mainmenu, options_keep, options_reset, new_game, general_sure, keybinds_reset, duplicate_bindings, delete_photo, clear };
public enum Direction { Vertical, Horizontal };
// Positive, Neutral, Negative are 0, 1, 2, as LeftMidRight's left, mid, right (survey cable).
public enum HappyNeutralSad { Positive, Neutral, Negative };
public enum LeftMidRight { Left, Mid, Right };
public delegate void IntFunction(int value);
public enum MinMax { Min, Max };
public enum OnOff { On, Off };
public delegate void ParamlessFunction();
public enum Quality { Off, Low, Medium, High, Ultra, On };
public enum Scenes { Main, Menu, Load };
public enum Side { Left, Right };
public enum UpDown { Up, Down };
