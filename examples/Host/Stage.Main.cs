using UnityEngine;

namespace GameHost
{
    public static partial class Stage
    {
        static void MainScene()
        {
            // First, so Program's Awake runs before any other component's.
            Build.Make("/PROGRAM", typeof(Program), typeof(CullDistance));
            Player();
            SharedUi();
            Hud();
            Photo();
            Puzzles1();
            Puzzles2();
            Puzzles3();
        }

        static void Player()
        {
        }
    }
}
