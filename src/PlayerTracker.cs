/*
 * Shows one player's progress from start toward the boss on a slider and brings the leader's
 * tracker to the front. Setup must run first, since Update reads the other tracker's player.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayerTracker : MonoBehaviour
{
    [SerializeField] private Slider slider = null;
    [SerializeField] private Image nameBG = null;
    [SerializeField] private Image progressBG = null;
    [SerializeField] private Color defaultColour;
    [SerializeField] private Color winningColour;

    private float bossZ;
    private float startZ;

    private Player myPlayer;
    private PlayerTracker otherTracker;

    public void Setup(Character player, float startZ, float bossZ, PlayerTracker otherTracker)
    {
        myPlayer = (Player)player;
        this.otherTracker = otherTracker;

        this.bossZ = bossZ;
        this.startZ = startZ;

        slider.handleRect.sizeDelta = new Vector2(Screen.width * 0.05f, Screen.width * 0.2f);
    }

    private void Update()
    {
        if(myPlayer != null)
        {
            var newZ = myPlayer.transform.position.z;
            // Fraction of the distance covered, e.g. startZ 0, bossZ 100 and z 25 give 1 - 75/100
            // = 0.25.
            slider.value = 1f - (bossZ - newZ) / (bossZ - startZ);

            // Leading by more than one unit draws this tracker last, on top, and shows only its
            // handle; the other tracker hides its handle.
            if (newZ > otherTracker.myPlayer.transform.position.z + 1f)
            {
                SetPos(true);
                otherTracker.SetPos(false);
            }
        }
    }

    public void SetPos(bool first)
    {
        if (first)
        {
            gameObject.transform.SetAsLastSibling();
        }

        slider.handleRect.gameObject.SetActive(first);
    }
}
