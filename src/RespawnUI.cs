/*
 * Shows the respawn icon fully opaque while the source player is respawning and fully transparent
 * otherwise, set once in SetSource and then polled each fixed step.
 */
using UnityEngine;
using UnityEngine.UI;

public class RespawnUI : MonoBehaviour
{
    [SerializeField] private Image respawnIcon = null;

    private Player player;

    private float halfScreenHeight;
    private float halfScreenWidth;

    private void Start()
    {
        halfScreenHeight = Screen.height / 2f;
        halfScreenWidth = Screen.width / 2f;
    }

    public void SetSource(Player player)
    {
        this.player = player;
        respawnIcon.color = player.isRespawning ? Color.white : new Color(1,1,1,0);
    }

    private void FixedUpdate()
    {
        if (player != null)
        {
            respawnIcon.color = player.isRespawning ? Color.white : new Color(1, 1, 1, 0);
        }
    }
}
