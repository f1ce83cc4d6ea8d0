/*
 * Forwards attack, equip and dequip animation events from this object to the AbillityAnimator set
 * in anim.
 */
using UnityEngine;

namespace Obnerel.Gameplay
{
    public class AbillityAnimatorProxy : MonoBehaviour
    {
        public AbillityAnimator anim;

        public void FinishAttack()
        {
            anim.FinishAttack();
        }

        public void FinishEquip()
        {
            anim.FinishEquip();
        }

        public void FinishDequip()
        {
            anim.FinishDequip();
        }
    }
}
