/*
 * Owns the list of live puzzles. Start builds a fresh set for the scene unless a save was loaded,
 * and Update forwards to each puzzle. SaveGame and LoadGame swap the whole list through
 * PuzzleManagerDTO, and LoadGame calls LoadState on each restored puzzle.
 */
using System.Collections.Generic;

public static class PuzzleManager
{
    static List<Puzzle> puzzles;

    public static void Start()
    {
        // On a loaded game the list comes from LoadGame instead.
        if (Persistence.GetInstance.LoadedGame)
        {
            return;
        }
        if (QHelpers.MainScene || QHelpers.NightScene)
        {
            puzzles = new List<Puzzle>
            {
                new SurveyPuzzle(),
                new TicketGatePuzzle(),
                new EngineerBoxPuzzle(),
                new BenzinPuzzle(),
                new VendingMachinePuzzle(),
                new JigsawPuzzle(),
                new ArrowTowerLatchPuzzle(),
                new TelephonePuzzle(),
                new CalendarPuzzle(),
                new KnightMovePuzzle(),
                new VisaOfficePuzzle(),
                new RotatingDoorPuzzle(),
                new PhotoBoothPuzzle(),
                new LandingMapInteractionsPuzzle()
            };
        }
        else
        {
            puzzles = new List<Puzzle>
            {
                new FishingPuzzle()
            };
        }
    }

    public static void Update()
    {
        foreach (Puzzle p in puzzles)
        {
            p.Update();
        }
    }

    public static List<string> AllInsideIntems()
    {
        List<string> items = new List<string>();
        foreach (Puzzle p in puzzles)
        {
            items.AddRange(p.ItemsInside);
        }
        return items;
    }

    public static T GetPuzzle<T>() where T : Puzzle
    {
        // Matches the exact type only, so a subclass of T is not found; returns null when nothing
        // matches.
        return (T) puzzles.Find(p => p.GetType() == typeof(T));
    }

    public static PuzzleManagerDTO SaveGame()
    {
        // Wraps the live list itself, not a copy.
        return new PuzzleManagerDTO
        {
            Puzzles = puzzles
        };
    }

    public static void LoadGame(PuzzleManagerDTO dto)
    {
        puzzles = dto.Puzzles;
        foreach (Puzzle p in puzzles)
        {
            p.LoadState();
        }
    }
}
