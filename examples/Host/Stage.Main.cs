using System;
using Cinemachine;
using Cinemachine.PostFX;
using CMF;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;

namespace GameHost
{
    public static partial class Stage
    {
        // The project's layer names (project settings): the ones the code asks for by name.
        static readonly string[] layers = { "PLAYER", "drag", "static", "slot" };

        const string Cams = "/PLAYER/CameraRoot/CameraControls/camera_bob_container/";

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

        /// <summary>
        /// The player with its body, look controls and virtual cameras, the main camera and the
        /// focus target. The fishing scene has the same player.
        /// </summary>
        static void Player()
        {
            for (int i = 0; i < layers.Length; i++) LayerMask.SetLayerName(8 + i, layers[i]);

            GameObject player = Build.Make("/PLAYER", typeof(CapsuleCollider), typeof(Rigidbody), typeof(Mover),
                typeof(AdvancedWalkerController), typeof(CMF.CharacterSystemInput), typeof(FreeFlight));
            player.tag = "Player";
            player.Layer("PLAYER");
            player.GetComponent<Rigidbody>().useGravity = false;
            Build.Clip("/PLAYER", "player_crouch", 0.3f);

            GameObject controls = Build.Make("/PLAYER/CameraRoot/CameraControls", typeof(CameraController), typeof(CMF.CameraSystemInput));
            Build.Make("/PLAYER/CameraRoot").At(0, 1.6f, 0);
            CameraController look = controls.GetComponent<CameraController>();
            look.upperVerticalLimit = 88f;
            look.lowerVerticalLimit = 77f;
            player.GetComponent<AdvancedWalkerController>().cameraTransform = controls.transform;

            Build.Make(Cams, typeof(Animator));
            foreach (string vc in new[] { "MainCamera_VC", "escmenu_camera_VC", "inventory_camera_VC", "inspect_camera_VC", "PhotoCamera_VC", "NotebookCamera_VC" })
                Build.Add<CinemachineVirtualCamera>(Cams + vc).Priority = vc == "MainCamera_VC" ? 5 : 0;
            Build.Make(Cams + "escmenu_camera_VC", typeof(CinemachinePostProcessing));

            Build.Make("/Main Camera", typeof(Camera), typeof(CinemachineBrain), typeof(PostProcessLayer)).tag = "MainCamera";
            Build.Make("/FOCUSTARGET");
        }
    }
}
