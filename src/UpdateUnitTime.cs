/*
 * Shows a countdown to an army's arrival above a unit and drives its walk animation. Awake finds
 * the Time text, its background and the UnitAnimation animator and sets their depths. Each frame,
 * Update refreshes the countdown when isUpdateTime is set and the army has an arrival time, then
 * UpdateAnimation switches the animation and label by the army's moving and fighting state.
 */
using UnityEngine;
using System;

public class UpdateUnitTime : MonoBehaviour {

  public bool isUpdateTime;
  public long currentTime;
  public Army army;

  private TextMesh textMesh;
  private MeshRenderer mesh;
  private SpriteRenderer background;

  private Animator anim;
  public long rest = -1L;

  void Awake() { 
    textMesh = transform.FindChild ("Time").GetComponent<TextMesh> ();
    mesh = transform.FindChild ("Time").GetComponent<MeshRenderer>();
    background = transform.FindChild ("TimeBackgroundUnit").GetComponent<SpriteRenderer> ();
    anim = transform.FindChild ("UnitAnimation").GetComponent<Animator> ();
    background.transform.position = new Vector3(background.transform.position.x, 
                                                background.transform.position.y, -190.0F);
    mesh.transform.position = new Vector3(mesh.transform.position.x,
                                          mesh.transform.position.y, -200.0F);
  }

  /// <summary>
  /// Clamps z so the text never goes below -900 and the background never below -850.
  /// </summary>
  private void CheckDepth() {
    if (background.transform.position.z < -850.0F) {
      background.transform.position = new Vector3 (background.transform.position.x,
                                                   background.transform.position.y,
                                                   -850.0F);
    }

    if (mesh.transform.position.z < -900.0F) {
      mesh.transform.position = new Vector3 (mesh.transform.position.x,
                                             mesh.transform.position.y,
                                             -900.0F);
    }
  }

  void Update() {
    if (isUpdateTime && army != null && army._targetArrivalTime > 0) {
      CheckDepth ();
      mesh.enabled = true;
      background.enabled = true;
      currentTime = DateTime.UtcNow.ToUnixTimestamp();
      // Arrival time and lag are in milliseconds and are turned into seconds before subtracting:
      // an arrival of 1,000,090,000 ms, no lag and a clock of 1,000,000 s leave 90, shown as
      // 00:01:30.
      long targetTime = army._targetArrivalTime / 1000 + DateExtension.EstimatedLag() / 1000;
      long rest = targetTime - currentTime;
      if (rest <= 0) {
        rest = 0;
      }

      // The clamped remainder is published through the public rest field, which holds -1 until a
      // countdown first runs.
      this.rest = rest;
      TimeSpan t = TimeSpan.FromSeconds(rest);
      string answer = string.Format("{0:D2}:{1:D2}:{2:D2}", 
                                    t.Hours, 
                                    t.Minutes, 
                                    t.Seconds);
      textMesh.text = answer;
    }
    UpdateAnimation ();
  }

  private void UpdateAnimation() {
    // When the army is not moving, the animation and label visibility are left as they are.
    if (army != null && army.isMoving ()) {
      if (army.isFighting ()) {
        if (anim.GetBool ("isAnimated")) {
          anim.SetBool ("isAnimated", false);
        }

        if (mesh.enabled) {
          mesh.enabled = false;
          background.enabled = false;
        }
      } else {
        if (!anim.GetBool ("isAnimated")) {
          anim.SetBool ("isAnimated", true);
        }

        if (!mesh.enabled) {
          mesh.enabled = true;
          background.enabled = true;
        }
      }
    }
  }

  
}
