/*
 * Keeps an Entity's health within HealthRange and serves as its damage receiver, passing each
 * blockable hit to the same Entity's AbillityAmmunition first. Health regenerates slowly between
 * the bounds. A hit that leaves it at the minimum calls Dead, which switches input to the UI,
 * changes the music and pauses time; Init switches back to game input and a time scale of 1.
 */
using Obnerel.Input;
using System;
using UnityEngine;

namespace Obnerel.Gameplay
{
    public class AbillityHealth : Abillity, IDamageReciever
    {
        protected AbillityAmmunition abillityAmmunition;

        [field: SerializeField]
        public DamageRecieverMaterial Material { get; protected set; }

        public float Health = 100;
        public float MinHealth => HealthRange.x;
        public float MaxHealth => HealthRange.y;

        public Vector2 HealthRange = new Vector2(0, 100);
        public float PassiveRegeneration = 0.01f;

        public int deadMusic = 1;

        public event Action OnHurt;
        public event Action OnHeal;
        public event Action OnDead;

        protected override void Init()
        {
            abillityAmmunition = Entity.FindAbillity<AbillityAmmunition>();

            InputManager.SwitchGame();
            Time.timeScale = 1;
        }

        private void FixedUpdate()
        {
            // Regeneration runs only strictly between the bounds, so health at the minimum stays
            // there; smoking the cigarette with Id 2 multiplies it by 50, turning 0.01 into 0.5
            // per fixed step.
            if (Health < MaxHealth && Health > MinHealth)
            {
                Heal(PassiveRegeneration * (abillityAmmunition.IsSmoking && abillityAmmunition.Cigarette.Id == 2 ? 50 : 1));
            }
        }

        public void AddDamage()
        {
            AddDamage(10, true, out _);
        }

        public void Heal()
        {
            Heal(10);
        }

        public bool AddDamage(float damage, bool canBlock, out bool parried)
        {
            parried = false;
            // Blocked or parried hits leave health unchanged and return false; unblockable ones
            // are never blocked.
            if (canBlock && abillityAmmunition.AddDamageBlock(out parried)) return false;

            Health = Mathf.Clamp(Health - damage, MinHealth, MaxHealth);
            OnHurt?.Invoke();
            // Any hit that leaves health at the minimum calls Dead, even if health was already
            // there.
            if(Health == MinHealth)
            {
                Dead();
            }
            return true;
        }

        public void Heal(float amount)
        {
            Health = Mathf.Clamp(Health + amount, MinHealth, MaxHealth);
            OnHeal?.Invoke();
        }

        public void Dead()
        {
            OnDead?.Invoke();

            InputManager.SwitchUI();
            MusicManager.SetMusic(deadMusic);
            Time.timeScale = 0;
        }
    }
}
