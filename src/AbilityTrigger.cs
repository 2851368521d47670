using UnityEngine;
using UnityEngine.UI;

public class AbilityTrigger : MonoBehaviour
{
    Animator anim;

    [SerializeField]
    Image icon;

    [SerializeField]
    Text titleLabel, descLabel;

    // Use this for initialization
    void Start ()
    {
        anim = GetComponent<Animator>();
    }

    public void TriggerAbility(Ability ability, bool show = true, bool permanent = false)
    {
        icon.sprite = ability.icon;
        titleLabel.text = ability.title;
        descLabel.text = ability.desc;

        // "show" must match the Animator's bool parameter name.
        anim.SetBool("show", show);
        // A hide still pending from an earlier temporary tooltip would close this one.
        CancelInvoke("HideAbility");

        if(!permanent && show)
        {
            // Invoked by method name, so renaming HideAbility silently breaks the auto-hide after
            // 1.5 seconds.
            Invoke("HideAbility",1.5f);
        }
    }

    public void HideAbility()
    {
        anim.SetBool("show", false);
    }
}
