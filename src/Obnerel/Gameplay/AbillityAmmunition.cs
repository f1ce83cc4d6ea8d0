/*
 * Holds a fighter's sword and cigarette loadout and runs attacking, blocking, smoking and
 * equipping. The animation side is handed to the AbillityAnimator on the same Entity. Attack,
 * Smoke(true) and Holster start an animation and set a transitional flag, and the animator's
 * finish events (OnAttackEnded, OnSmokeStartEnded, OnEquipEnded, OnDequipEnded) complete the
 * change. Update eases nicotine up and mana down while smoking, and it stops smoking when mana
 * runs out. OnAttackEnded resolves hits at the end of a swing, and AddDamageBlock lets incoming
 * damage be blocked or parried. Loadout choices and unlocks persist in PlayerPrefs.
 */
using Obnerel.Extensions;
using System;
using System.Linq;
using Unity.Cinemachine;
using UnityEngine;
using UnityEngine.Audio;

namespace Obnerel.Gameplay
{
    public class AbillityAmmunition : Abillity
    {
        /// <summary>
        /// Time.time of the last Block change, whether pressed or released; AddDamageBlock compares
        /// it with parryTime to tell a parry from a plain block.
        /// </summary>
        protected float blockActivatedTime;

        public bool HasGlasses = true;
        /// <summary>
        /// Without the cloak Attack refuses to start, and AbillityAnimator hides the sword
        /// renderers and gives the sword layer full weight.
        /// </summary>
        public bool HasCloak = true;
        /// <summary>
        /// When false, equipping and starting to smoke are refused, but dequipping and stopping
        /// still work.
        /// </summary>
        public bool CanHolster = true;

        public int DefaultSwordId;
        public int DefaultCigaretteId;

        public float NicotineAmount { get; protected set; }
        /// <summary>
        /// Starts full. Smoke(true) needs it at 1 or above, smoking drains it, and Update stops
        /// smoking once it reaches 0.
        /// </summary>
        public float Mana { get; protected set; } = 1;

        public Sword Sword { get; protected set; }
        public Cigarette Cigarette { get; protected set; }

        public float damage = 20;
        public float parryTime = 0.1f;

        public LayerMask attackLayers;
        public CinemachineImpulseSource attackImpulse;
        public Collider attackCollider;
        /// <summary>
        /// Reusable result buffers for the attack overlap and the camera raycast, so a swing
        /// allocates no new arrays; the raycast stores at most 16 hits.
        /// </summary>
        protected Collider[] attackColliders = new Collider[16];
        protected RaycastHit[] attackHits = new RaycastHit[16];

        public float nicotineSpeedUp = 1;
        public float nicotineSpeedDown = 1;

        public float manaSpeedUp = 1;
        public float manaSpeedDown = 1;

        public bool IsAttacking { get; protected set; }
        public bool IsSmoking { get; protected set; }
        public bool IsBlocking { get; protected set; }

        /// <summary>
        /// Holster sets Equipping or Dequipping, and the animator's finish events set Equipped or
        /// Dequipped; attacking and starting to smoke both need Equipped.
        /// </summary>
        public AmmunitionState AmmunitionState { get; protected set; }

        protected AbillityAnimator abillityAnimator;

        public AudioResource hitNothing;
        public AudioResource hitWood;
        public AudioResource hitStone;
        public AudioResource hitMetal;
        public AudioResource hitMeat;
        public AudioResource blockSound;
        public AudioResource parrySound;
        public AudioResource smokeStartSound;

        public GameObject particleWood;
        public GameObject particleStone;
        public GameObject particleMetal;
        public GameObject particleMeat;
        public Transform mainCamera;

        public Renderer swordRenderer;
        public Renderer cigaretteRenderer;

        public event Action OnSmokeChanged;
        public event Action OnBlockChanged;
        public event Action OnHolsterChanged;

        protected override void Init()
        {
            // Subscribes to the animator's four finish events; OnDestroy removes the same
            // handlers, so any new subscription needs a matching removal there.
            abillityAnimator = Entity.FindAbillity<AbillityAnimator>();
            abillityAnimator.OnAttackEnded += OnAttackEnded;
            abillityAnimator.OnSmokeStartEnded += OnSmokeStartEnded;
            abillityAnimator.OnEquipEnded += OnEquipEnded;
            abillityAnimator.OnDequipEnded += OnDequipEnded;

            // Feeds the nicotine display a 0 amount before Update starts sending the eased value.
            NicotineManager.SetValues(0, 200, 0.01f);

            // The default sword and cigarette are unlocked on every start, so they stay available
            // even if no unlock was saved.
            if(ItemLocked(DefaultSwordId))
            {
                UnlockItem(DefaultSwordId);
            }
            if (ItemLocked(DefaultCigaretteId))
            {
                UnlockItem(DefaultCigaretteId);
            }

            // Restores the saved choice by id, using the default id when none is saved; if no item
            // has that id, the first item in the list is used. SetSword writes the id back to
            // PlayerPrefs.
            SetSword(Sword.Swords.FirstOrDefault(x => x.Id == PlayerPrefs.GetInt("sword_id", DefaultSwordId)) ?? Sword.Swords[0]);
            SetCigarette(Cigarette.Cigarettes.FirstOrDefault(x => x.Id == PlayerPrefs.GetInt("cigarette_id", DefaultCigaretteId)) ?? Cigarette.Cigarettes[0]);
        }

        protected void OnDestroy()
        {
            abillityAnimator.OnAttackEnded -= OnAttackEnded;
            abillityAnimator.OnSmokeStartEnded -= OnSmokeStartEnded;
            abillityAnimator.OnEquipEnded -= OnEquipEnded;
            abillityAnimator.OnDequipEnded -= OnDequipEnded;
        }

        protected virtual void Update()
        {
            // Nicotine eases toward 1 while smoking and toward 0 otherwise, with separate up and
            // down rates; mana moves the opposite way.
            NicotineAmount = MathE.LerpToSpeed(NicotineAmount, IsSmoking ? 1 : 0, Time.deltaTime, nicotineSpeedUp, nicotineSpeedDown);
            NicotineManager.SetValues(NicotineAmount, 200, 0.01f);

            Mana = MathE.LerpToSpeed(Mana, IsSmoking ? 0 : 1, Time.deltaTime, manaSpeedUp, manaSpeedDown);
            // Running out of mana ends smoking through the normal stop path, so OnSmokeChanged
            // fires and the animator drops the smoke layer.
            if(Mana == 0 && IsSmoking)
            {
                Smoke(false);
            }
        }

        public void SetSword(Sword sword)
        {
            // A null sword is ignored, leaving the current sword, its material and the saved id
            // unchanged.
            if (sword == null) return;

            Sword = sword;
            swordRenderer.sharedMaterial = sword.material;
            PlayerPrefs.SetInt("sword_id", sword.Id);
        }

        public void SetCigarette(Cigarette cigarette)
        {
            if (cigarette == null) return;

            Cigarette = cigarette;
            cigaretteRenderer.sharedMaterial = cigarette.material;
            PlayerPrefs.SetInt("cigarette_id", cigarette.Id);
        }

        public void Attack()
        {
            // Refused without the cloak, during a running swing, unless fully equipped, or while
            // blocking; IsAttacking stays true until the animator reports the end of the swing.
            if (!HasCloak || IsAttacking || AmmunitionState != AmmunitionState.Equipped || IsBlocking)
                return;

            IsAttacking = true;
            abillityAnimator.StartAttack();
        }

        public void ToggleGlasses(bool value)
        {
            HasGlasses = value;
        }

        public void ToggleCloak(bool value)
        {
            HasCloak = value;
        }

        public void ToggleCanHolster(bool value)
        {
            CanHolster = value;
        }

        public void Smoke(bool value)
        {
            // Starting needs CanHolster, full equipment and mana at 1 or more, while stopping is
            // always allowed; asking for the current state does nothing.
            if (IsSmoking == value || (value && (!CanHolster || AmmunitionState != AmmunitionState.Equipped || Mana < 1)))
                return;

            if (value)
            {
                // Starting only asks the animator to blend in the smoke layer. IsSmoking becomes
                // true later, in OnSmokeStartEnded, so mana and nicotine do not change until then.
                abillityAnimator.StartSmoke();
            }
            else
            {
                // Stopping takes effect at once, unlike starting.
                abillityAnimator.StopSmoke();
                IsSmoking = false;
                OnSmokeChanged?.Invoke();
            }
        }

        public void Block(bool value)
        {
            // Pressing is allowed while equipped or during an attack; releasing always goes
            // through. Both pressing and releasing reset blockActivatedTime.
            if (IsBlocking == value || (value && AmmunitionState != AmmunitionState.Equipped && !IsAttacking))
                return;

            blockActivatedTime = Time.time;
            IsBlocking = value;
            OnBlockChanged?.Invoke();
        }

        public void Holster(bool value)
        {
            // Equipping is refused when CanHolster is false; dequipping always goes ahead, even
            // when already dequipped or mid-transition.
            if(!CanHolster)
            {
                if (value) return;
            }

            if (value)
            {
                abillityAnimator.StartEquip();
                AmmunitionState = AmmunitionState.Equipping;
            }
            else
            {
                abillityAnimator.StartDequip();
                AmmunitionState = AmmunitionState.Dequipping;
            }

            // Raised when the transition starts, not when it finishes.
            OnHolsterChanged?.Invoke();
        }

        /// <summary>
        /// Runs through the animator at the end of the swing, so hits are found where the sword
        /// collider is at that moment rather than at the button press.
        /// </summary>
        public void OnAttackEnded()
        {
            IsAttacking = false;

            // The overlap decides who is hit; the camera raycast, up to 10 units along the view,
            // only places hit particles on those colliders.
            var hit = attackCollider.OverlapColliderNonAlloc(attackColliders, attackLayers);
            var rayCount = Physics.RaycastNonAlloc(mainCamera.position, mainCamera.forward, attackHits, 10, attackLayers);

            var playedHitSound = false;

            for (var i = 0; i < hit; i++)
            {
                if (attackColliders[i].TryGetComponent<IDamageReciever>(out var damageReceiver))
                {
                    // Damage is the base times the sword multiplier, doubled while smoking the
                    // cigarette with Id 3; for example 20 × 1.5 × 2 = 60. Passing canBlock as true
                    // lets the receiver block or parry the hit.
                    var added = damageReceiver.AddDamage(damage * Sword.damageMultiplier * (IsSmoking && Cigarette.Id == 3 ? 2 : 1), true, out var parried);
                    // None-material targets take damage but produce no particle, sound or
                    // impulse. Effects need AddDamage to return true, so blocked hits get none.
                    if (damageReceiver.Material != DamageRecieverMaterial.None)
                    {
                        if (added)
                        {
                            // A particle spawns at each camera-ray hit on this collider, facing
                            // along the surface normal; a target caught by the overlap but missed
                            // by the ray takes damage without particles.
                            for (var j = 0; j < rayCount; j++)
                            {
                                var ray = attackHits[j];
                                if (ray.collider == attackColliders[i])
                                {
                                    var particlePrefab = damageReceiver.Material switch
                                    {
                                        DamageRecieverMaterial.Wood => particleWood,
                                        DamageRecieverMaterial.Stone => particleStone,
                                        DamageRecieverMaterial.Metal => particleMetal,
                                        DamageRecieverMaterial.Meat => particleMeat,
                                        _ => throw new NotImplementedException()
                                    };

                                    Instantiate(particlePrefab, ray.point, Quaternion.LookRotation(ray.normal));
                                }
                            }

                            // Only the first effective hit plays a sound and the camera impulse,
                            // so a swing through several targets still gives one of each.
                            if (!playedHitSound)
                            {
                                var sound = damageReceiver.Material switch
                                {
                                    DamageRecieverMaterial.Wood => hitWood,
                                    DamageRecieverMaterial.Stone => hitStone,
                                    DamageRecieverMaterial.Metal => hitMetal,
                                    DamageRecieverMaterial.Meat => hitMeat,
                                    _ => throw new NotImplementedException()
                                };

                                SoundPlayer.Play(sound, 1, 0);
                                playedHitSound = true;

                                attackImpulse.GenerateImpulse();
                            }
                        }
                    }
                }
            }

            // Also plays when every target blocked or was None material.
            if (!playedHitSound)
            {
                SoundPlayer.Play(hitNothing, 1, 0);
            }
        }

        public void OnEquipEnded()
        {
            AmmunitionState = AmmunitionState.Equipped;
        }

        public void OnDequipEnded()
        {
            AmmunitionState = AmmunitionState.Dequipped;
        }

        public void OnSmokeStartEnded()
        {
            SoundPlayer.Play(smokeStartSound, 1, 0);
            IsSmoking = true;
            OnSmokeChanged?.Invoke();
        }

        /// <summary>
        /// AbillityHealth calls this before applying damage; a true result means the hit is
        /// absorbed and health is left unchanged.
        /// </summary>
        public bool AddDamageBlock(out bool parry)
        {
            parry = false;

            // A block held during an attack absorbs nothing, even though Block allows pressing it
            // then.
            if (IsBlocking && !IsAttacking)
            {
                abillityAnimator.StartBlock();

                // A parry is a hit within parryTime of the last Block change. With the block
                // pressed at 5.00 and parryTime 0.1, a hit at 5.08 is parried and a hit at 5.15 is
                // only blocked.
                parry = blockActivatedTime + parryTime > Time.time;
                if(parry)
                {
                    SoundPlayer.Play(parrySound, 1, 0);
                }
                else
                {
                    SoundPlayer.Play(blockSound, 1, 0);
                }
                return true;
            }

            return false;
        }

        /// <summary>
        /// Unlock flags live in PlayerPrefs under unlocked_ plus the index; a missing key reads as
        /// 0, so every item starts locked.
        /// </summary>
        public static bool ItemUnlocked(int index)
        {
            return PlayerPrefs.GetInt($"unlocked_{index}", 0) != 0;
        }

        public static bool ItemLocked(int index)
        {
            return !ItemUnlocked(index);
        }

        public static void UnlockItem(int index)
        {
            PlayerPrefs.SetInt($"unlocked_{index}", 1);
        }
    }
}
