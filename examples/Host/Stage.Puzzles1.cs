namespace GameHost
{
    public static partial class Stage
    {
        static void Puzzles1()
        {
        }
    }
}
