/*
 * Keeps the scene paths of objects the player has obtained. On load it hides each one through
 * GOCache so it stays gone. The list is created on first add; a save passes it into the DTO as it
 * is, and a load replaces it. Paths are not deduplicated.
 */
using System.Collections.Generic;
using System.Linq;

public static class ObtainablePersistence
{
    private static List<string> obtained;

    public static void Destroy()
    {
        obtained = new List<string>();
    }

    public static void IAmObtained(string path)
    {
        if (obtained == null)
        {
            obtained = new List<string>();
        }
        obtained.Add(path);
    }

    public static bool HasBeenObtained(string path)
    {
        return obtained != null && obtained.Contains(path);
    }
        
    public static ObtainablePersistenceDTO SaveGame()
    {
        return new ObtainablePersistenceDTO()
        {
            Obtained = obtained
        };
    }

    public static void LoadGame(ObtainablePersistenceDTO dto)
    {
        // The DTO's list is used directly and each path must resolve through GOCache.
        obtained = dto.Obtained;
        
        foreach (var o in obtained)
        {
            GOCache.Find(o).SetActive(false);
        }
    }
}

[System.Serializable]
public class ObtainablePersistenceDTO
{
    public List<string> Obtained;

    public ObtainablePersistenceDTO() { }
}
