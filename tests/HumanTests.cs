/*
 * These tests drive one Human in a scene built by GameScene.Build through its calm, panic, attack,
 * death and block behaviour by moving the player, changing the alliance through GameManager and
 * stepping time. Each test checks the animator parameters, sounds, health and position at set
 * times. Before places the player straight along −z from the human, so the distance passed to it
 * sets how far apart the two stand.
 */
using Example;
using Obnerel.Gameplay;
using Obnerel.Gameplay.Dialogs;
using Stubs;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class HumanTests
    {
        /// <summary>
        /// A point distance units from the human along −z; the tests move the player there.
        /// </summary>
        static Vector3 Before(Human h, float distance) => h.transform.position - new Vector3(0, 0, distance);

        [Fact]
        public void Calm_WavesThenOpensItsDefaultDialogOnce()
        {
            var s = GameScene.Build();
            var h = s.Human;
            (h.DefaultDialog, h.CalmDefaultDialogDistance) = (s.Dialog, 4);
            // After 1 s with the player still too far away, the human waves but opens no dialog.
            Engine.Run(1);
            Assert.True(h.Anim.GetFloat("Waving") > 0.9f);
            Assert.Null(Dialog.currentDialog);

            // At 3, inside 4, the dialog opens on the next frame.
            s.Player.transform.position = Before(h, 3);
            Engine.Frame();
            Assert.Same(s.Dialog, Dialog.currentDialog);
            s.Dialog.StopDialog();
            // The player is still at 3, yet a second of frames opens nothing, so the dialog opens
            // only once; the wave has faded by then.
            Engine.Run(1);
            Assert.Null(Dialog.currentDialog);
            Assert.True(h.Anim.GetFloat("Waving") < 0.1f);
            Assert.Equal(0, h.Anim.GetInteger("State"));
            Assert.False(h.Weapon.activeSelf);
        }

        [Fact]
        public void Panic_FleesToTheExitThenSurrendersWithMercyPoseAndDialog()
        {
            var s = GameScene.Build();
            var h = s.Human;
            (h.CanAttack, h.AutoShowSurrenderDialog, h.MercyDialog) = (false, true, s.Dialog);
            s.GameManager.SetPlayerAlly(false);
            Engine.Run(0.5f);
            Assert.Equal(2, h.Anim.GetInteger("State"));
            Assert.Equal(1, h.Anim.GetFloat("Speed"), 3);
            Engine.Run(1);
            // Out of PanicSeeDistance 10 it stops.
            Assert.InRange(h.transform.position.z, 10, 10.1f);

            // Mercy grows as the player closes in: 0.25 at 2.5 and 0.75 at 1.5. The surrender
            // dialog opens only at 1.5, and SetFear then raises Mercy to 1.
            s.Player.transform.position = Before(h, 2.5f);
            Engine.Run(1);
            Assert.Equal(0.25f, h.Anim.GetFloat("Mercy"), 2);
            Assert.Null(Dialog.currentDialog);
            s.Player.transform.position = Before(h, 1.5f);
            Engine.Run(1);
            Assert.Equal(0.75f, h.Anim.GetFloat("Mercy"), 2);
            Assert.Same(s.Dialog, Dialog.currentDialog);
            h.SetFear();
            Engine.Run(1);
            Assert.Equal(1, h.Anim.GetFloat("Mercy"), 2);

            // Surrender holds until the player is out of sight.
            s.Player.transform.position = Before(h, 5);
            // At 5, still in sight, the human holds near z 10 instead of fleeing.
            Engine.Run(1);
            Assert.InRange(h.transform.position.z, 10, 10.1f);
            // One frame at 11, past the seeing distance of 10, ends the surrender. Back at 5 the
            // human flees again and passes z 11 within 0.5 s.
            s.Player.transform.position = Before(h, 11);
            Engine.Frame();
            s.Player.transform.position = Before(h, 5);
            Engine.Run(0.5f);
            Assert.True(h.transform.position.z > 11);
        }

        [Fact]
        public void Attack_ChasesSwingsAndHitsThePlayerUntilAllied()
        {
            var s = GameScene.Build();
            var h = s.Human;
            // Never stunned, it still counts as stunned for StunTime from time 0.
            Engine.Run(1.5f);
            // Turning hostile switches the music to the "fight" track.
            s.GameManager.SetPlayerAlly(false);
            Assert.Equal("fight", s.Music.source.resource.name);
            Engine.Run(0.5f);
            Assert.Equal(1, h.Anim.GetInteger("State"));
            Assert.True(h.Weapon.activeSelf);
            Assert.InRange(h.transform.position.z, 4.4f, 4.6f);
            // 1.5 s later the human is just under 1 unit from the player and has started its first
            // swing.
            Engine.Run(1.5f);
            Assert.True(h.Anim.GetBool("Attack1"));
            Assert.InRange(h.DistanceToPlayer, 0.9f, 1);

            // The proxy's FinishAttack lands the swing: the player's health drops from 100 to 90
            // and the attack sound plays.
            s.HumanProxy.FinishAttack();
            Assert.Equal(90, s.Health.Health);
            Assert.True(h.AttackSource.isPlaying);

            // Turning ally again calms the human on the next frame: calm music, State 0 and the
            // weapon put away.
            s.GameManager.SetPlayerAlly(true);
            Engine.Frame();
            Assert.Equal("calm", s.Music.source.resource.name);
            Assert.Equal(0, h.Anim.GetInteger("State"));
            Assert.False(h.Weapon.activeSelf);
        }

        [Fact]
        public void Death_GlowsOnMaterialCopiesLeavesASoulAndIsRemoved()
        {
            var s = GameScene.Build();
            var h = s.Human;
            // The shared skin material, kept to show that the glow never changes it.
            var skin = h.DeadRenderers[0].sharedMaterial;
            Engine.Frame();
            // Calm, so any hit kills.
            Assert.True(h.AddDamage(1, true, out _));
            Assert.True(h.IsDead);
            Assert.True(h.DeadSource.isPlaying);
            // Dying swaps in a copy of the material, so the glow below changes only the copy.
            var copy = h.DeadRenderers[0].sharedMaterial;
            Assert.NotSame(skin, copy);
            // At 0.25 s the emission is partway up; by 0.55 s it equals DeadEmissionColor, while
            // the original skin still has no emission.
            Engine.Run(0.25f);
            var glow = copy.GetColor("_EmissionColor");
            Assert.InRange(glow.r, 0.2f, 0.8f);
            Engine.Run(0.3f);
            Assert.Equal(h.DeadEmissionColor, copy.GetColor("_EmissionColor"));
            Assert.Equal(default, skin.GetColor("_EmissionColor"));
            Assert.Empty(Object.FindObjectsOfType<ParticleDestroyer>());

            // By 0.85 s a single Soul clone exists, and the human and its material copy compare
            // equal to null, as destroyed objects do.
            Engine.Run(0.3f);
            Assert.Equal("Soul(Clone)", Assert.Single(Object.FindObjectsOfType<ParticleDestroyer>()).name);
            Assert.True(h == null);
            Assert.True(copy == null);
        }

        [Fact]
        public void Block_RisesAfterDamageCountToBlockHitsAndBreaksIntoStunPastDamageCountToUnblock()
        {
            var s = GameScene.Build();
            var h = s.Human;
            // With no passive reduction, the damage count does not fall between hits, so only the
            // hits below decide it.
            h.PassiveDamageCountReducing = 0;
            s.GameManager.SetPlayerAlly(false);
            Engine.Frame();
            // Two hits of 10 leave the human unblocked (Meat). The third still lands, 100 − 3 × 10
            // = 70, and then raises the block (None).
            h.AddDamage(10, true, out _);
            h.AddDamage(10, true, out _);
            Engine.Frame();
            Assert.Equal(DamageRecieverMaterial.Meat, h.Material);
            h.AddDamage(10, true, out _);
            Engine.Frame();
            Assert.Equal(DamageRecieverMaterial.None, h.Material);
            Assert.Equal(70, h.Health);

            // Five more hits are all blocked: AddDamage returns false, health stays 70, the block
            // sound plays and only Block1 is set.
            for (var i = 0; i < 5; i++)
                Assert.False(h.AddDamage(10, true, out _));
            Assert.Equal(70, h.Health);
            Assert.True(h.BlockSource.isPlaying);
            Assert.True(h.Anim.GetBool("Block1"));
            Assert.False(h.Anim.GetBool("Block2"));

            // The ninth hit breaks the block into a stun with Block2, and the next hit lands
            // again: 70 − 10 = 60.
            h.AddDamage(10, true, out _);
            Assert.True(h.IsStunned());
            Assert.True(h.Anim.GetBool("Block2"));
            Assert.True(h.AddDamage(10, true, out _));
            Assert.Equal(60, h.Health);
        }

        [Fact]
        public void FinishAttack_MissesOutOfFinishAttackDistanceAndStillDelaysTheNextSwing()
        {
            var s = GameScene.Build();
            var h = s.Human;
            s.GameManager.SetPlayerAlly(false);
            // 3.5 s after the player turns hostile, the first swing has started.
            Engine.Run(3.5f);
            Assert.True(h.Anim.GetBool("Attack1"));
            // With the player at 1.6, the finishing hit misses: health stays 100 and no attack
            // sound plays. At 1.4 the later finishing hit lands, 100 − 10 = 90.
            s.Player.transform.position = Before(h, 1.6f);
            s.HumanProxy.FinishAttack();
            s.HumanProxy.EndAttack();
            Assert.Equal(100, s.Health.Health);
            Assert.False(h.AttackSource.isPlaying);

            // The miss still delays the next swing: there is no Attack2 0.4 s after it, and
            // Attack2 is set by 0.6 s.
            Engine.Run(0.4f);
            Assert.False(h.Anim.GetBool("Attack2"));
            Engine.Run(0.2f);
            Assert.True(h.Anim.GetBool("Attack2"));
            s.Player.transform.position = Before(h, 1.4f);
            s.HumanProxy.FinishAttack();
            Assert.Equal(90, s.Health.Health);
        }
    }
}
