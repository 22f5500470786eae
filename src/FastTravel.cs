/*
 * Teleports the player to Target behind a fade to black and back, each lasting FadeTime.
 */
using UnityEngine;
using CMF;

public class FastTravel : MonoBehaviour
{
    public Transform Target;
    public float FadeTime = 4;

    private int timeoutId;

    public void OnTriggerEnter(Collider other) {
        // Entries during a running fade are ignored.
        if(other.name == "PLAYER" && !Timeout.IsTimeoutInProgress(timeoutId)) {
            BrightnessManager.FadeToBlack(FadeTime);
            timeoutId = Timeout.SetTimeout(FadeTime, doTeleport);
        }
    }

    private void doTeleport() {
        QHelpers.Player.transform.position = Target.position;
        // The yaw passed is the difference, for example target 90 and player 30 give 60.
        QHelpers.CamHolder.GetComponent<CameraController>().SetRotationAngles(0, Target.eulerAngles.y - QHelpers.Player.transform.eulerAngles.y);
        BrightnessManager.FadeFromBlack(FadeTime);
    }
}
