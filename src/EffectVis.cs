/*
 * Floats an icon over a world object for a limited time. Spawn loads the EffectUI prefab from
 * Resources, parents it under GameUI and places it at the target's centre-relative screen position
 * plus the offset, using the first camera that sees the target. Setup stores the target, offset
 * and lifetime. Each fixed step re-projects the target, hides the icon while no camera sees it,
 * and destroys the object once the duration runs out.
 */
using UnityEngine;
using UnityEngine.UI;

public class EffectVis : MonoBehaviour {
  [SerializeField] Image icon;

  Transform target;
  Vector2 offset;

  float durationExpired;
  float duration;

  float halfScreenHeight;
  float halfScreenWidth;

  bool show = false;

  public static void Spawn(Transform target, Vector2 offset, string iconName, float duration) {
    var position = Vector3.zero;
    foreach (var camera in Camera.allCameras) {
      var viewPoint = camera.WorldToViewportPoint(target.transform.position);
      var screenPos = camera.WorldToScreenPoint(target.transform.position);
      if (viewPoint.x > 0 && viewPoint.x < 1 && viewPoint.y > 0 && viewPoint.y < 1) {
        // Screen coordinates are shifted to be relative to the screen centre. On a 1920x1080
        // screen, a target at (960, 540) maps to (0, 0) plus the offset.
        position = new Vector3(screenPos.x - Screen.width / 2f + offset.x,
          screenPos.y - Screen.height / 2f + offset.y, 0);
        break;
      }
    }

    var effect = Instantiate(Resources.Load<GameObject>("EffectUI"), position, Quaternion.identity,
      GameUI.Instance.transform).GetComponent<EffectVis>();
    effect.Setup(target, offset, iconName, duration);
  }

  public void Setup(Transform target, Vector2 offset, string iconName, float duration) {
    // The icon sprite is loaded by name from the sprites folder in Resources.
    icon.sprite = Resources.Load<Sprite>("sprites/" + iconName);
    this.duration = duration;
    this.target = target;
    this.offset = offset;
    halfScreenHeight = Screen.height / 2f;
    halfScreenWidth = Screen.width / 2f;
    show = true;
  }

  void FixedUpdate() {
    if (!show) return;
    var onscreen = false;
    foreach (var camera in Camera.allCameras) {
      var viewPoint = camera.WorldToViewportPoint(target.transform.position);
      var screenPos = camera.WorldToScreenPoint(target.transform.position);
      if (viewPoint.x > 0 && viewPoint.x < 1 && viewPoint.y > 0 && viewPoint.y < 1) {
        onscreen = true;
        transform.localPosition = new Vector3(screenPos.x - halfScreenWidth + offset.x,
          screenPos.y - halfScreenHeight + offset.y, 0);
        break;
      }
    }

    icon.gameObject.SetActive(onscreen);

    // The lifetime is counted down in fixed-step time, so a duration of 3 lasts about 3 seconds.
    duration -= Time.fixedDeltaTime;
    if (duration <= 0) {
      Destroy(gameObject);
    }
  }
}
