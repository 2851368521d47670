/*
 * Plays a character's idle, walk, attack, damage and death animations by their configured names.
 * It uses the legacy Animation component when one is assigned and the Animator otherwise. With
 * Animation, a clip that has finished falls back to looping idle in Update, but the death clip is
 * clamped and never replaced. With Animator, walk and die are bool parameters switched by on, and
 * the rest are triggers.
 */
using UnityEngine;

public class CharacterAnimations : MonoBehaviour
{
    public Animation anim;
    public Animator animator;

    public string idle;

    public string walk;

    public string attack;

    public string damage;

    public string die;

    // Use this for initialization
    void Start()
    {
        if (anim != null)
        {
            anim.clip = anim.GetClip(idle);
            anim.clip.wrapMode = WrapMode.Loop;
            anim.Play(idle);
        }
    }

    public void PlayAnimation(AnimationAction animAction, bool on)
    {
        string name = idle;
        // Attack and damage play once, which lets Update return the character to idle when they
        // end.
        WrapMode wrap = WrapMode.Once;
        switch (animAction)
        {
            case AnimationAction.ATTACK:
                name = attack;
                break;
            case AnimationAction.DAMAGE:
                name = damage;
                break;
            case AnimationAction.DIE:
                name = die;
                wrap = WrapMode.ClampForever;
                break;
            case AnimationAction.WALK:
                name = walk;
                wrap = WrapMode.Loop;
                break;
            case AnimationAction.IDLE:
                name = idle;
                wrap = WrapMode.Loop;
                break;
        }

        if (anim != null)
        {
            anim.clip = anim.GetClip(name);
            anim.clip.wrapMode = wrap;
            anim.Play();
        }
        else
        {
            // Only the bool parameters use on; trigger actions ignore it.
            if (animAction == AnimationAction.WALK || animAction == AnimationAction.DIE)
            {
                animator.SetBool(name, on);
            }
            else
            {
                animator.SetTrigger(name);
            }
        }
    }


    private void Update()
    {
        // Checking for the death clip keeps a dead character from getting up into idle.
        if(anim != null && !anim.isPlaying && anim.clip != anim.GetClip(die))
        {
            PlayAnimation(AnimationAction.IDLE, true);
        }
    }
}
