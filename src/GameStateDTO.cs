/// <summary>
/// GameManager's part of a save.
/// </summary>
[System.Serializable]
public class GameStateDTO
{
}
