/*
 * Drives every Animator in Anims from the state of the Entity's AbillityAmmunition and
 * AbillityMovement, and reports animation milestones back as events. The animators stay frozen at
 * speed 0 until StartEquip, and FinishDequip freezes them again. Each frame Update eases the block
 * and speed parameters, scales playback during attacks and ramps the smoke layer, raising the
 * smoke-start event once that layer is fully in. Attack, equip and dequip completion arrive from
 * animation events through AbillityAnimatorProxy.
 */
using Obnerel.Extensions;
using System;
using UnityEngine;
using UnityEngine.Audio;
using Random = UnityEngine.Random;

namespace Obnerel.Gameplay
{
    public class AbillityAnimator : Abillity
    {
        public float speedLerp = 1;
        public float blockLerp = 1;

        public float smokeEnter = 0.2f;
        public float smokeExit = 0.6f;

        public int smokeLayer = 1;
        public int swordLayer = 2;

        protected AbillityMovement abillityMovement;
        protected AbillityAmmunition abillityAmmunition;

        public AudioResource equipSound;
        public AudioResource equipNoCloakSound;
        public AudioResource dequipSound;
        public AudioResource dequipNoCloakSound;

        public GameObject glasses;
        public GameObject cloak;

        public Animator[] Anims;
        public Renderer[] SwordRenderers;

        /// <summary>
        /// Eased copies of the Block and Speed parameters, written to every animator each frame.
        /// </summary>
        protected float cachedBlocking;
        protected float cachedSpeed;

        protected float smokeWeight;

        private static readonly int SpeedHash = Animator.StringToHash("Speed");
        private static readonly int BlockHash = Animator.StringToHash("Block");
        private static readonly int SmokeHash = Animator.StringToHash("Smoke");

        /// <summary>
        /// Which of the two block poses is in use, 1 or 2; it is also the Block parameter's target
        /// while blocking.
        /// </summary>
        protected int lastBlockIndex = 1;

        /// <summary>
        /// Set at once by StartSmoke and StopSmoke; AbillityAmmunition.IsSmoking only follows after
        /// the smoke layer has blended in.
        /// </summary>
        protected bool isSmoking;

        public event Action OnAttackEnded;
        public event Action OnSmokeStartEnded;
        public event Action OnEquipEnded;
        public event Action OnDequipEnded;

        protected override void Init()
        {
            abillityMovement = Entity.FindAbillity<AbillityMovement>();
            abillityAmmunition = Entity.FindAbillity<AbillityAmmunition>();
            abillityAmmunition.OnSmokeChanged += OnSmokeChanged;
            abillityAmmunition.OnBlockChanged += OnBlockChanged;

            foreach (var anim in Anims)
            {
                // Frozen until the first equip, so nothing plays before StartEquip.
                anim.speed = 0;
            }
        }

        protected void OnDestroy()
        {
            abillityAmmunition.OnSmokeChanged -= OnSmokeChanged;
            abillityAmmunition.OnBlockChanged -= OnBlockChanged;
        }

        protected void Update()
        {
            glasses.SetActive(abillityAmmunition.HasGlasses);
            cloak.SetActive(abillityAmmunition.HasCloak);

            cachedBlocking = MathE.LerpTo(cachedBlocking, abillityAmmunition.IsBlocking ? lastBlockIndex : 0, Time.deltaTime, blockLerp / abillityAmmunition.Sword.speedMultiplier, MathE.InterpolationType.EaseOut);
            // Blocking holds the Speed parameter at 0 whatever the movement speed.
            cachedSpeed = MathE.LerpTo(cachedSpeed, abillityAmmunition.IsBlocking ? 0 : abillityMovement.GetSpeed(), Time.deltaTime, speedLerp, MathE.InterpolationType.EaseOut);

            // If the first animator is frozen, the set counts as dequipped and stays frozen.
            // Otherwise attacks play at the sword's speedMultiplier, doubled while smoking the
            // cigarette with Id 5 (1.25 × 2 = 2.5), and everything else plays at 1.
            if(Anims[0].speed > 0)
            {
                foreach (var anim in Anims)
                {
                    anim.speed = abillityAmmunition.IsAttacking ? abillityAmmunition.Sword.speedMultiplier * (abillityAmmunition.IsSmoking && abillityAmmunition.Cigarette.Id == 5 ? 2 : 1) : 1;
                }
            }

            var smokeTargetWeight = isSmoking ? 1 : 0;
            var swordTargetWeight = abillityAmmunition.HasCloak ? 0 : 1;
            smokeWeight = MathE.LerpToSpeed(smokeWeight, smokeTargetWeight, Time.deltaTime, smokeEnter, smokeExit);
            // Smoke start completes once the layer weight reaches 1; AbillityAmmunition then sets
            // IsSmoking, so this fires once per start.
            if
                (
                smokeWeight == 1 &&
                !abillityAmmunition.IsSmoking
            )
            {
                FinishSmokeStart();
            }

            foreach (var swordRenderer in SwordRenderers)
            {
                swordRenderer.enabled = abillityAmmunition.HasCloak;
            }

            foreach (var anim in Anims)
            {
                anim.SetFloat(SpeedHash, cachedSpeed);
                anim.SetFloat(BlockHash, cachedBlocking);
                anim.SetBool(SmokeHash, isSmoking);
                anim.SetLayerWeight(smokeLayer, smokeWeight);
                anim.SetLayerWeight(swordLayer, swordTargetWeight);
            }
        }

        public void StartAttack()
        {
            foreach (var anim in Anims)
            {
                anim.SetTrigger("Attack");
            }
        }

        public void StartSmoke()
        {
            isSmoking = true;
        }

        public void StopSmoke() 
        {
            isSmoking = false;
        }

        public void StartEquip()
        {
            // No trigger is set here; unfreezing the animators is all equipping does, and
            // AbillityAmmunition waits for FinishEquip to mark itself equipped.
            SoundPlayer.Play(abillityAmmunition.HasCloak ? equipSound : equipNoCloakSound, 1, 0);
            foreach (var anim in Anims)
            {
                anim.speed = 1;
            }
        }

        public void StartDequip()
        {
            SoundPlayer.Play(abillityAmmunition.HasCloak ? dequipSound : dequipNoCloakSound, 1, 0);
            foreach (var anim in Anims)
            {
                anim.SetTrigger("Dequip");
            }
        }

        public void StartBlock()
        {
            // One index for all animators, so they stay in step.
            RandomizeBlockIndex();
            // Snapping cachedBlocking to the new index skips the eased blend, so the triggered
            // Block1 or Block2 pose starts at once.
            cachedBlocking = lastBlockIndex;
            foreach (var anim in Anims)
            {
                anim.SetFloat(BlockHash, cachedBlocking);
                anim.SetTrigger("Block" + lastBlockIndex);
            }
        }

        public void FinishAttack()
        {
            OnAttackEnded?.Invoke();
        }

        public void FinishSmokeStart()
        {
            OnSmokeStartEnded?.Invoke();
        }

        public void FinishEquip()
        {
            OnEquipEnded?.Invoke();
        }

        public void FinishDequip()
        {
            // The animators are frozen before the event, so they have already stopped when
            // AbillityAmmunition marks itself dequipped.
            foreach (var anim in Anims)
            {
                anim.speed = 0;
            }
            OnDequipEnded?.Invoke();
        }

        public void OnSmokeChanged()
        {
        }

        public void OnBlockChanged()
        {
            // A new block press picks a fresh pose, and a release leaves the index alone.
            if (!abillityAmmunition.IsBlocking) return;

            RandomizeBlockIndex();
        }

        public void RandomizeBlockIndex() 
        {
            // The integer overload excludes the upper bound, so the result is 1 or 2.
            lastBlockIndex = Random.Range(1, 3);
        }
    }
}
