/*
 * Drives a smoke fade and shared parameters on a set of Animators. Each frame, every Animator gets
 * the same smoke-layer weight, the Speed float and the Smoke bool. ToggleSmoke flips the state and
 * records when the fade started, and Dequip and Attack fire triggers on all of them.
 */
using UnityEngine;

public class AnimationTest : MonoBehaviour
{
    public float speed;

    public Animator[] anims;

    public int smokeLayer;

    public float smokeEnter = 0.2f;
    public float smokeExit = 0.6f;
    private float lastSmoke;
    private bool smoke;

    public void Update()
    {
        foreach (Animator anim in anims)
        {
            // Fade progress runs 0 to 1 over smokeEnter seconds after switching on, or smokeExit
            // seconds after switching off. For example, with lastSmoke 10 and smokeEnter 0.2, at
            // time 10.1 the value is 0.5.
            float value = Mathf.InverseLerp(lastSmoke, lastSmoke + (smoke ? smokeEnter : smokeExit), Time.time);
            // Switching off uses 1 - value, so the weight falls from 1 to 0 over smokeExit.
            anim.SetLayerWeight(smokeLayer, smoke ? value : 1f - value);
            anim.SetFloat("Speed", speed);
            anim.SetBool("Smoke", smoke);
        }
    }

    bool canAttack = true;

    public void Dequip()
    {
        foreach (Animator anim in anims)
        {
            anim.SetTrigger("Dequip");
        }
    }

    public void ToggleSmoke()
    {
        smoke = !smoke;
        // Restarts the fade clock that Update measures from.
        lastSmoke = Time.time;
    }

    public void Attack()
    {
        if (canAttack)
        {
            foreach (Animator anim in anims)
            {
                anim.SetTrigger("Attack");
            }
        }
    }
}
