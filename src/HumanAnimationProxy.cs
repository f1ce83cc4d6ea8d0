/*
 * Forwards animation events raised on the Animator's GameObject to the Human that handles them.
 */
using UnityEngine;

public class HumanAnimationProxy : MonoBehaviour
{
    public Human human;

    public void FinishAttack()
    {
        human.FinishAttack();
    }

    public void EndAttack()
    {
        human.EndAttack();
    }

    public void EndDead()
    {
        human.EndDead();
    }
}
