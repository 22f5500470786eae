using System.Collections.Generic;

/// <summary>
/// Serializable so JsonUtility can write it as the PhotoSystem field of SavedGame.
/// </summary>
[System.Serializable]
public class PhotoSystemDTO
{
    // This list will be extended with the photoidentifier objects
    public List<PhotoIdentifier> Photos = new List<PhotoIdentifier>();
}
