/*
 * Scales the player's jump inside the bounce zone within 4 units of a fixed point and plays the
 * net animation: 1.4× normally, or 1.85× if the last big jump was within 1.2 s. Any other jump
 * restores the default speed stored at construction.
 */
using CMF;
using UnityEngine;

public class Trampoline
{
  public Trampoline()
  {
    QHelpers.Player.GetComponent<AdvancedWalkerController>().OnJump += jump;
    defaultJumpSpeed = QHelpers.Player.GetComponent<AdvancedWalkerController>().jumpSpeed;
  }

  private void jump(Vector3 _momentum)
  {
    if (QHelpers.Player.GetComponent<Mover>().IsInsideCollider("player_bounce_zone") && playerIsSurelyInTheZone)
    {
      Helpers.PlayForward(GOCache.Find("/ZONE_OBJECTS/LANDING_PLATFORM/landing_platform/landing_platform/landing_platform_new/landing_platform_net_1").GetComponent<Animation>());
      QHelpers.Player.GetComponent<AdvancedWalkerController>().jumpSpeed = defaultJumpSpeed * (Helpers.SecondsPassedSince(1.2f, lastBigJump) ? 1.4f : 1.85f);
      lastBigJump = Time.time;
    }
    else
    {
      QHelpers.Player.GetComponent<AdvancedWalkerController>().jumpSpeed = defaultJumpSpeed;
    }
  }

  bool playerIsSurelyInTheZone => Vector3.Distance(QHelpers.Player.transform.position, new Vector3(46f, 1f, -285f)) < 4.0f;
  float defaultJumpSpeed;
  float lastBigJump;

}
