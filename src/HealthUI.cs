/*
 * Draws a health slider for a Health component and refreshes it every physics step. Floating bars,
 * set up without a player, follow their anchor on screen and hide when it is off screen or health
 * is zero. Player bars stay visible and, while the player is respawning, switch to respawn
 * progress in the dead colour. Nothing is shown until SetSource supplies a Health, because the
 * slider starts inactive and the update skips a null source.
 */
using UnityEngine;
using UnityEngine.UI;

public class HealthUI : MonoBehaviour
{
    [SerializeField] private Slider slider;
    [SerializeField] private Image barColour;
    [SerializeField] private Image bg;
    [SerializeField] private Color barColourAlive;
    [SerializeField] private Color barColourDead;
    [SerializeField] private GameObject respawnIcon;
    [SerializeField] private GameObject bossText;


    private Health health;
    private float halfScreenHeight;
    private float halfScreenWidth;
    private Vector2 offset;
    private Transform anchor;

    private Player player;

    // Use this for initialization
    private void Start()
    {
        slider.gameObject.SetActive(false);
        halfScreenHeight = Screen.height / 2f;
        halfScreenWidth = Screen.width / 2f;
    }

    public void SetSource(Health health, Transform anchor, Color color, Vector2 offset, Player player)
    {
        this.player = player;
        this.offset = offset;
        this.anchor = anchor;
        this.health = health;
        barColour.color = color;
    }

    void FixedUpdate()
    {
        if (health != null)
        {
            var visible = false;

            if (player == null)
            {
                slider.value = health.currentHealth / health.maxHealth;

                //calcs pos
                foreach (Camera cam in Camera.allCameras)
                {
                    Vector3 viewPoint = cam.WorldToViewportPoint(anchor.transform.position);
                    Vector3 position = cam.WorldToScreenPoint(anchor.transform.position);

                    // The first camera whose viewport holds the anchor in front of it positions the
                    // bar; a point behind a camera has a negative depth.
                    if (viewPoint.z > 0 && viewPoint.x > 0 && viewPoint.x < 1 && viewPoint.y > 0 && viewPoint.y < 1)
                    {
                        visible = true;
                        // Screen coordinates start at the bottom-left corner, and subtracting half
                        // the screen size makes them relative to the centre. On a 1920x1080
                        // screen, an anchor at (960, 540) with offset (0, 15) puts the bar at (0,
                        // 15).
                        transform.localPosition = new Vector3(position.x + offset.x - halfScreenWidth, position.y + offset.y - halfScreenHeight);
                        break;
                    }
                }
                // A bar with zero health is hidden even when its anchor is on screen.
                slider.gameObject.SetActive(visible && slider.value > 0);
                if(bossText != null)
                {
                    bossText.SetActive(health.isBoss && visible);
                }
            }
            else
            {
                respawnIcon.SetActive(player.isRespawning);
                if (player.isRespawning)
                {
                    barColour.color = barColourDead;
                    // Progress fills the bar as a fraction of the respawn time: 2 seconds into a 5
                    // second respawn shows 0.4.
                    slider.value = player.respawningProgress / GameManager.instance.balancing.playerStats.respawnTime;

                }
                else
                {
                    slider.value = health.currentHealth / health.maxHealth;
                    barColour.color = barColourAlive;
                }
                slider.gameObject.SetActive(true);

            }
        }
    }
}
