/*
 * Draws a Vectrosity line and end point from a unit to the target of its army's current move
 * command. SetArmy picks the army and the own or enemy material, then StartDrawLine starts the
 * UpdateLine coroutine, which loops every frame. The first pass builds both objects at the target.
 * Later passes stretch the line from the Count child to the target, scale its width with the
 * camera zoom, fade it by zoom in UpdateAlpha and scroll the texture. OnDestroy releases both
 * objects.
 */
using System.Collections.Generic;
using Vectrosity;
using System.Collections;
using UnityEngine;

public class WayArrow : MonoBehaviour {

  private float lineSize = 7F;
  public Material lineMaterialOwn;
  public Material lineMaterialEnemy;
  private VectorLine moveLine;
  private VectorLine endCircle;
  public Army currentArmy;
  int lineLayer = 1;
  bool isUpdateLine = false;
  Vector3[] points = new Vector3[2];
  Vector3[] point = new Vector3[1];
  float animationSpeed = 2;
  Transform middle;
  float lineSizeWithFactor;

  public void Awake() {
    middle = transform.FindChild ("Count").transform;
    // Reads DisplayManager.Instance, so that singleton must exist before this Awake runs.
    lineSizeWithFactor = lineSize * DisplayManager.Instance.factor;
  }

  bool isOwn = false;

  public void SetArmy(Army army, bool own) {
    currentArmy = army;
    isOwn = own;
  }
 
  float timeDifference;
  float lastTime;
  float currentTime;
  
  IEnumerator UpdateLine() {
    while (true ) {
      this.timeDifference = Time.time - lastTime;
      // The texture phase runs from 0 to 1 at animationSpeed per second, so at 2 it wraps about
      // every half second and at 4 every quarter second.
      currentTime += this.timeDifference * animationSpeed;
      if (currentTime > 1) {
        currentTime = 0;
      }
      lastTime = Time.time;
      // Only the first queued command is drawn, and only when its type is exactly MoveCommand; its
      // Y is negated to place it in the scene.
      if (isUpdateLine && currentArmy._commands.Count > 0) {
        Command command = (Command) currentArmy._commands[0];
        if (command.GetType() == typeof(MoveCommand)) {
          MoveCommand move = (MoveCommand) command;
          points[1] = new Vector3(move._targetPos.X, move._targetPos.Y * -1.0F, -5F);
          points[0] = new Vector3(move._targetPos.X, move._targetPos.Y * -1.0F, -5F);
          point[0] = points[0];
          if (this.moveLine == null) {
            yield return new WaitForSeconds(0.1F);
            if (isOwn) {
              moveLine = new VectorLine("UnitMove", points, lineMaterialOwn, lineSizeWithFactor);
              endCircle = new VectorPoints("UnitCircle", point, lineMaterialOwn, lineSizeWithFactor); 
            } else {
              moveLine = new VectorLine("UnitMove", points, lineMaterialEnemy, lineSizeWithFactor);
              endCircle = new VectorPoints("UnitCircle", point, lineMaterialEnemy, lineSizeWithFactor);
            }
            
            moveLine.Draw3D();
            moveLine.vectorObject.layer = lineLayer;
            moveLine.SetTextureScale(1F);
            endCircle.Draw3D();
            endCircle.vectorObject.layer = lineLayer;
            endCircle.SetTextureScale(1F);
          } else {
            yield return new WaitForEndOfFrame();
            UpdateAlpha();
            points[1] = new Vector3(middle.position.x, middle.position.y, -5F);
            points[0] = new Vector3(move._targetPos.X, move._targetPos.Y * -1.0F, -5F);
            // The end point sits at z -7, two units off the line's -5.
            point[0] = new Vector3(points[0].x, points[0].y, -7F);

            moveLine.Resize(points);
            endCircle.Resize(point);

            // Width is inversely scaled by orthographic size: a size of 1000 gives a factor of
            // 0.5, halving the base width, and the end point is drawn twice as wide as the line.
            float cameraFactor = 500F / Camera.main.orthographicSize;
            float size = lineSizeWithFactor * cameraFactor;
            moveLine.lineWidth = size;
            endCircle.lineWidth = size * 2;
            moveLine.Draw3D();
            endCircle.Draw3D();
            moveLine.SetTextureScale(1F, currentTime);
            endCircle.SetTextureScale(1F);
          }
        }
      }
      yield return new WaitForEndOfFrame();
    }
  }

  private float cameraLastSize;

  void UpdateAlpha() {
    if (Camera.main.orthographicSize != cameraLastSize && moveLine != null) {
      // Alpha is (90 / size) to the fourth power: a size of 90 gives 1, which is capped to 0.5; a
      // size of 180 gives 0.0625, below 0.2, so the object moves to layer 13.
      float alpha = 90 / Camera.main.orthographicSize;
      alpha = Mathf.Pow(alpha, 4.0F);
      if (alpha > 0.3F) {
        alpha = 0.5F;
      }

      moveLine.SetColor(new Color(moveLine.color.r, moveLine.color.g, moveLine.color.b, alpha));
      if (moveLine.color.a < 0.2F) {
        moveLine.vectorObject.layer = 13;
      } else {
        moveLine.vectorObject.layer = lineLayer;
      }

      endCircle.SetColor(new Color(endCircle.color.r, endCircle.color.g, endCircle.color.b, alpha));
      if (endCircle.color.a < 0.2F) {
        endCircle.vectorObject.layer = 13;
      } else {
        endCircle.vectorObject.layer = lineLayer;
      }
    }
  }

  void OnDestroy() {
    VectorLine.Destroy(ref moveLine);
    VectorLine.Destroy(ref endCircle);
  }

  public void StartDrawLine() {
    if (currentArmy != null && currentArmy.isMoving()) {
      // A forced march value of 2 doubles the texture scroll speed.
      if (currentArmy._forcedMarch == 2) {
        animationSpeed = 4;
      } else {
        animationSpeed = 2;
      }

      isUpdateLine = true;
      StartCoroutine("UpdateLine");
    }
  }
}
