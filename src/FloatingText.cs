/*
 * Spawns short-lived floating text, with an optional icon, over the game UI. The GameObject
 * overload turns the target's world position into screen coordinates measured from the screen
 * centre. It passes them to the Vector2 overload, which instantiates the "FloatingText" resource
 * under GameUI's anchor and calls Setup. FinishedAnimation destroys the instance.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Animator))]
public class FloatingText : MonoBehaviour{
    [SerializeField]
    private Text textToFloat;
    [SerializeField]
    private Image iconToFloat;

    public static void Spawn(GameObject target, Vector2 offset, string content, Color colour, int fontSize = 25, string icon=""){
        // Uses the first camera whose viewport strictly contains the target; if no camera does,
        // nothing spawns.
        foreach(Camera camera in Camera.allCameras){
            Vector3 viewPos = camera.WorldToViewportPoint(target.transform.position);
            Vector3 screenPos = camera.WorldToScreenPoint(target.transform.position);
            if(viewPos.x>0 
                && viewPos.x<1 
                && viewPos.y>0 
                && viewPos.y<1){
                // For example, on a 576x1024 screen, a target at screen point (288, 512) gives (0,
                // 40) before the offset is added.
                Vector2 spawnPos = new Vector2
                    (
                        screenPos.x - Screen.width/2f,
                        screenPos.y - Screen.height/2f + 40f
                    ) + offset;

                Spawn(spawnPos, content, colour, fontSize, icon);
                return;
            }
        }
    }

    public static void Spawn(RectTransform target, Vector2 offset, string content, Color colour){
    }

    public static void Spawn(Vector2 screenPos, string content, Color colour, int fontSize = 25, string icon=""){
        GameObject instance = Instantiate
            (
                Resources.Load<GameObject>("FloatingText"),
                GameUI.Instance.floatingTextAnchor
            );

        instance.transform.localPosition = new Vector3(screenPos.x, screenPos.y);
        instance.GetComponent<FloatingText>().Setup(content, colour, fontSize, icon);
    }

    private void Setup(string content, Color colour, int fontSize, string icon){
        textToFloat.text = content;
        textToFloat.fontSize = fontSize;

        Color realColour = colour;
        // The text starts fully transparent, whatever alpha the caller passed.
        realColour.a = 0;
        textToFloat.color = realColour;

        // The icon is shown only when a sprite of that name loads from sprites/; otherwise it is
        // hidden.
        if (!string.IsNullOrEmpty(icon)) {
            Sprite spr = Resources.Load<Sprite>("sprites/" + icon);
            if (spr != null) {
                iconToFloat.sprite = spr;
                iconToFloat.gameObject.SetActive(true);
            } else {
                iconToFloat.gameObject.SetActive(false);
            }
        } else {
            iconToFloat.gameObject.SetActive(false);
        }
    }
    
    public void FinishedAnimation(){
        Destroy(gameObject);
    }
}
