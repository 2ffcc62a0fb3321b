/*
 * Scales a unit with the main camera's zoom, multiplying the scale it had at Awake by a factor
 * recomputed each frame while isScale is set.
 */
using UnityEngine;

public class UnitScale : MonoBehaviour {
  private Transform cachedTransform;
  private Vector3 currentScale = Vector3.one;
  private Vector2 currentColSize = Vector2.one;
  public Vector3 offsetPos = Vector3.zero;
  public bool isMoveable;
  public bool isBuilding;
  public BoxCollider2D col;
  public Bounds colBounds;
  private Vector3 currentSize;
  private float UNIT_TO_CAM_SCALE = 500.0F;
  public float factor = 1.0F;
  public bool isScale = true;

  void Awake() {
    cachedTransform = transform;
    currentScale = cachedTransform.localScale;
    // A child named unit_barrel supplies its collider's box as colBounds, and that collider is
    // then destroyed.
    Transform barrel = transform.FindChild ("unit_barrel");
    if (barrel != null) {
      col = barrel.GetComponent<BoxCollider2D> ();
      colBounds = new Bounds ((Vector3)col.center, (Vector3)col.size);
      currentSize = colBounds.size;

      Destroy (barrel.GetComponent<BoxCollider2D> ());
    }
  }

  void Update() {
    if (isScale) {
      // Square root of orthographic size over 500: a size of 2000 gives 4, then 2, so the unit
      // doubles.
      factor = Camera.main.orthographicSize / UNIT_TO_CAM_SCALE;
      factor = Mathf.Sqrt (factor * 1.0F);
      cachedTransform.localScale = currentScale * factor;
    }
  }
}
