/*
 * Drives the player through simulated input on a built GameScene and checks each player feature:
 * movement and look, crouch and jump, holstering, attacks on the target and a scripted human,
 * smoking with its mana and shader values, cigarette effects, block and parry, and health. Input
 * goes through InputManager's game controls. The animation events that end equip, dequip and
 * attack are fired by hand through the animator proxy, so any state change that waits on one of
 * them happens only after that call. GameScene.Sounds gives the current sound names joined by
 * commas, or "none".
 */
using System;
using System.Linq;
using Example;
using Obnerel.Gameplay;
using Obnerel.Input;
using Stubs;
using UnityEngine;
using UnityEngine.InputSystem;
using Xunit;

namespace Tests
{
    public class PlayerTests
    {
        /// <summary>
        /// Because it is expression-bodied, each use reads the controls InputManager holds at that
        /// moment.
        /// </summary>
        static Controls.GameActions G => InputManager.ControlsGame;

        /// <summary>
        /// The press is followed by a release with no frame in between. The holster test reads the
        /// new state straight after a Tap, so the press takes effect without a frame.
        /// </summary>
        static void Tap(InputAction action)
        {
            Engine.Press(action);
            Engine.Release(action);
        }

        /// <summary>
        /// Steps frames until done() holds or the budget runs out, counting 0.02 s per frame, so 3
        /// s allows at most 150 frames. A timeout passes silently, so callers assert the condition
        /// afterwards.
        /// </summary>
        static void Until(Func<bool> done, float seconds)
        {
            for (float t = 0; t < seconds && !done(); t += 0.02f)
                Engine.Frame();
        }

        /// <summary>
        /// Names of the ParticleDestroyer objects still alive, which are spawned hit effects such
        /// as "WoodChips(Clone)".
        /// </summary>
        static string[] Particles() => UnityEngine.Object.FindObjectsOfType<ParticleDestroyer>().Select(p => p.name).ToArray();

        /// <summary>
        /// The holster tap starts equipping, and FinishEquip stands in for the animation event. The
        /// 0.6 s run then matches the wait the holster tests leave between toggles.
        /// </summary>
        static GameScene Armed()
        {
            var s = GameScene.Build();
            Engine.Frame();
            Tap(G.Holster);
            s.AnimatorProxy.FinishEquip();
            Engine.Run(0.6f);
            return s;
        }

        // Hostile and still, inside the attack reach in front of the target
        static void HumanInReach(GameScene s)
        {
            s.GameManager.SetPlayerAlly(false);
            s.Human.EnableForceStop();
            s.Human.transform.position = new Vector3(0, 0, 1.2f);
            Engine.Frame();
        }

        [Fact]
        public void MoveLookCrouchJump_DriveThePlayerThroughTheInput()
        {
            var s = GameScene.Build();
            var player = s.Player.transform;
            Engine.Frame();

            Engine.SetValue(G.Move, new Vector2(1, 0));
            Engine.Run(0.5f);
            Engine.SetValue(G.Move, Vector2.zero);
            // Half a second of full rightward input lands the player at x 2, while GetSpeed
            // reports the input scale of 1.
            Assert.Equal(2, player.position.x, 2);
            Assert.Equal(1, s.Movement.GetSpeed());

            Engine.SetValue(G.Look, new Vector2(30, -10));
            Engine.Frame();
            Engine.SetValue(G.Look, Vector2.zero);
            // Look x yaws the body, and look y pitches the head; a negative y gives a positive x
            // angle.
            Assert.Equal(30, player.eulerAngles.y, 2);
            Assert.Equal(10, s.Head.eulerAngles.x, 2);

            Engine.Press(G.Crouch);
            Engine.Frame();
            Assert.Equal(BodyPosition.Crouch, s.Collisioner.BodyPosition);
            // The jump stands the body up in the air even while crouch is held. After landing it
            // crouches again, until crouch is released.
            Tap(G.Jump);
            Engine.Run(0.2f);
            Assert.True(s.Collisioner.IsAir());
            Assert.True(player.position.y > 0.5f);
            Assert.Equal(BodyPosition.Stand, s.Collisioner.BodyPosition);
            Until(s.Collisioner.IsGround, 3);
            Engine.Frame();
            Assert.Equal(0, player.position.y, 1);
            Assert.Equal(BodyPosition.Crouch, s.Collisioner.BodyPosition);
            Engine.Release(G.Crouch);
            Engine.Frame();
            Assert.Equal(BodyPosition.Stand, s.Collisioner.BodyPosition);
        }

        [Fact]
        public void Movement_WalkCapsSensitivityScalesLookAndTheCeilingKeepsTheCrouch()
        {
            var s = GameScene.Build();
            var player = s.Player.transform;
            Engine.Frame();

            Engine.Press(G.Walk);
            Engine.SetValue(G.Move, new Vector2(1, 0));
            Engine.Frame();
            // Walk caps full input at 0.5. An input of 0.3 is already under the cap, so it passes
            // through unchanged.
            Assert.Equal(0.5f, s.Movement.GetSpeed(), 3);
            Engine.SetValue(G.Move, new Vector2(0.3f, 0));
            Engine.Frame();
            Assert.Equal(0.3f, s.Movement.GetSpeed(), 3);
            Engine.Release(G.Walk);

            // Sensitivity 2 is saved to PlayerPrefs and doubles the look input. A yaw of 10
            // becomes 20, and a pitch of 100 becomes 200, which is clamped at 80.
            s.Menu.SetSensitivity(2);
            Engine.SetValue(G.Move, Vector2.zero);
            Engine.SetValue(G.Look, new Vector2(10, -100));
            Engine.Frame();
            Engine.SetValue(G.Look, Vector2.zero);
            Assert.Equal(2f, PlayerPrefs.GetFloat("sensitivity"));
            Assert.Equal(20, player.eulerAngles.y, 2);
            Assert.Equal(80, s.Head.eulerAngles.x, 2);

            // The yaw is reset so that the x input walks along world X toward x 10.
            player.rotation = Quaternion.identity;
            Engine.Press(G.Crouch);
            Engine.SetValue(G.Move, new Vector2(1, 0));
            Until(() => player.position.x >= 10, 5);
            Engine.SetValue(G.Move, Vector2.zero);
            Engine.Release(G.Crouch);
            Engine.Frame();
            // After crouch is released at x 10 or beyond, the body stays crouched, with collider 1
            // on and collider 0 off. Walking back for 1 s lets it stand.
            Assert.Equal(BodyPosition.Crouch, s.Collisioner.BodyPosition);
            Assert.True(s.Collisioner.bodyColliders[1].enabled);
            Assert.False(s.Collisioner.bodyColliders[0].enabled);

            Engine.SetValue(G.Move, new Vector2(-1, 0));
            Engine.Run(1);
            Assert.Equal(BodyPosition.Stand, s.Collisioner.BodyPosition);
        }

        [Fact]
        public void Holster_DrawsAndSheathesTheSwordThroughTheAnimationEvents()
        {
            var s = GameScene.Build();
            var anim = s.Animator.Anims[0];
            Engine.Frame();
            Assert.Equal(AmmunitionState.Dequipped, s.Ammunition.AmmunitionState);

            Tap(G.Holster);
            // The press alone moves the state from Dequipped to Equipping, plays "equip" and sets
            // the animator speed to 1. Reaching Equipped waits for FinishEquip.
            Assert.Equal(AmmunitionState.Equipping, s.Ammunition.AmmunitionState);
            Assert.Equal("equip", GameScene.Sounds());
            Assert.Equal(1, anim.speed);
            s.AnimatorProxy.FinishEquip();
            Assert.Equal(AmmunitionState.Equipped, s.Ammunition.AmmunitionState);
            Engine.Run(0.6f);

            Tap(G.Holster);
            Assert.Equal(AmmunitionState.Dequipping, s.Ammunition.AmmunitionState);
            Assert.Equal("dequip", GameScene.Sounds());
            // Dequipping sets the Dequip bool. FinishDequip completes it and stops the animator at
            // speed 0.
            Assert.True(anim.GetBool("Dequip"));
            s.AnimatorProxy.FinishDequip();
            Assert.Equal(AmmunitionState.Dequipped, s.Ammunition.AmmunitionState);
            Assert.Equal(0, anim.speed);
        }

        [Fact]
        public void Holster_IgnoresPressesMidTransitionAndCanHolsterOnlyBlocksDrawing()
        {
            var s = GameScene.Build();
            Engine.Frame();

            Tap(G.Holster);
            // The second tap lands during Equipping and changes nothing, so only one equip sound
            // plays.
            Tap(G.Holster);
            Assert.Equal(AmmunitionState.Equipping, s.Ammunition.AmmunitionState);
            Assert.Equal("equip", GameScene.Sounds());
            s.AnimatorProxy.FinishEquip();
            Engine.Run(0.6f);

            // With holstering turned off the sword can still be sheathed. A second tap during
            // Dequipping is ignored here too.
            s.Ammunition.ToggleCanHolster(false);
            Tap(G.Holster);
            Tap(G.Holster);
            Assert.Equal(AmmunitionState.Dequipping, s.Ammunition.AmmunitionState);
            Assert.Equal("dequip", GameScene.Sounds());
            s.AnimatorProxy.FinishDequip();
            Engine.Run(0.6f);

            // Drawing is refused: the state stays Dequipped and no sound starts.
            Tap(G.Holster);
            Assert.Equal(AmmunitionState.Dequipped, s.Ammunition.AmmunitionState);
            Assert.Equal("none", GameScene.Sounds());
        }

        [Fact]
        public void Attack_HitsTheTargetWithItsParticleSoundAndImpulse()
        {
            var s = Armed();
            var hits = 0;
            s.Target.onDamage.AddListener(() => hits++);

            Tap(G.Attack);
            Engine.Frame();
            // The tap sets IsAttacking and the Attack bool, but the hit itself waits for
            // FinishAttack.
            Assert.True(s.Ammunition.IsAttacking);
            Assert.True(s.Animator.Anims[0].GetBool("Attack"));
            s.AnimatorProxy.FinishAttack();

            // The single hit fires onDamage once, plays the wood sound, and leaves one WoodChips
            // particle and one impulse.
            Assert.False(s.Ammunition.IsAttacking);
            Assert.Equal(1, hits);
            Assert.Equal("hitWood", GameScene.Sounds());
            Assert.Equal(new[] { "WoodChips(Clone)" }, Particles());
            Assert.Equal(1, s.Ammunition.attackImpulse.ImpulseCount);
        }

        [Fact]
        public void Attack_IsDroppedUnlessEquippedAndNotBlocking()
        {
            var s = GameScene.Build();
            var anim = s.Animator.Anims[0];
            Engine.Frame();

            // An attack is dropped while the sword is sheathed, while it is being equipped, and
            // while Block is held. It is accepted once Block is released.
            Tap(G.Attack);
            Assert.False(s.Ammunition.IsAttacking);
            Tap(G.Holster);
            Tap(G.Attack);
            Assert.False(s.Ammunition.IsAttacking);
            Assert.False(anim.GetBool("Attack"));

            s.AnimatorProxy.FinishEquip();
            Engine.Press(G.Block);
            Tap(G.Attack);
            Assert.True(s.Ammunition.IsBlocking);
            Assert.False(s.Ammunition.IsAttacking);
            Assert.False(anim.GetBool("Attack"));

            Engine.Release(G.Block);
            Tap(G.Attack);
            Assert.True(s.Ammunition.IsAttacking);
        }

        [Fact]
        public void Attack_TwoReceiversTakeScaledDamageWithOneSoundAndOneImpulse()
        {
            var s = Armed();
            var hits = 0;
            s.Target.onDamage.AddListener(() => hits++);
            HumanInReach(s);

            Tap(G.Attack);
            s.AnimatorProxy.FinishAttack();

            // 20 damage × the Katana's 1.5
            Assert.Equal(70, s.Human.Health, 3);
            Assert.Equal(1, hits);
            // One swing hits both receivers. Only one of hitMeat and hitWood plays and one impulse
            // fires, but each receiver leaves its own particle.
            Assert.Single(GameScene.Sounds().Split(", "), n => n == "hitMeat" || n == "hitWood");
            Assert.Equal(1, s.Ammunition.attackImpulse.ImpulseCount);
            Assert.Equal(new[] { "Blood(Clone)", "WoodChips(Clone)" }, Particles().OrderBy(n => n));
        }

        [Fact]
        public void Attack_OnANoneMaterialOrABlockingHumanGivesNoEffectsAndPlaysHitNothing()
        {
            var s = Armed();
            var hits = 0;
            s.Target.onDamage.AddListener(() => hits++);
            // Engine.Set writes the target's Material to None. The hit still counts as damage, but
            // it gives no particle and no impulse, and the sound is hitNothing.
            Engine.Set(s.Target, "Material", DamageRecieverMaterial.None);
            Tap(G.Attack);
            s.AnimatorProxy.FinishAttack();
            Assert.Equal(1, hits);
            Assert.Equal("hitNothing", GameScene.Sounds());
            Assert.Empty(Particles());
            Assert.Equal(0, s.Ammunition.attackImpulse.ImpulseCount);

            // With the target switched off, three hits land on the human and each adds an impulse.
            // After 1.2 s the human's material reads None.
            s.Target.gameObject.SetActive(false);
            HumanInReach(s);
            for (var i = 0; i < 3; i++)
            {
                Tap(G.Attack);
                s.AnimatorProxy.FinishAttack();
            }
            Engine.Run(1.2f);
            Assert.Equal(DamageRecieverMaterial.None, s.Human.Material);
            var health = s.Human.Health;

            // While the human's material is None, a hit leaves its health as it was and plays its
            // BlockSource and hitNothing. No impulse is added, so the count stays at the three
            // earlier hits.
            Tap(G.Attack);
            s.AnimatorProxy.FinishAttack();

            Assert.Equal(health, s.Human.Health);
            Assert.True(s.Human.BlockSource.isPlaying);
            Assert.Equal("hitNothing", GameScene.Sounds());
            Assert.Empty(Particles());
            Assert.Equal(3, s.Ammunition.attackImpulse.ImpulseCount);

            // After 6 s, one hit kills the human with hitMeat. A hit on the dead human then plays
            // hitNothing, and only the killing hit adds a particle and the fourth impulse.
            Engine.Run(6);
            Tap(G.Attack);
            s.AnimatorProxy.FinishAttack();
            Assert.True(s.Human.IsDead);
            Tap(G.Attack);
            s.AnimatorProxy.FinishAttack();
            Assert.Equal("hitMeat, hitNothing", GameScene.Sounds());
            Assert.Single(Particles());
            Assert.Equal(4, s.Ammunition.attackImpulse.ImpulseCount);
        }

        [Fact]
        public void Smoke_BlendsInThenDrainsManaAndDrivesTheNicotineShader()
        {
            var s = Armed();
            var anim = s.Animator.Anims[0];

            // The Smoke bool is set at once, but IsSmoking turns true only after the smoke layer
            // reaches weight 1, which can take up to 6 s.
            Tap(G.Smoke);
            Engine.Frame();
            Assert.True(anim.GetBool("Smoke"));
            Assert.False(s.Ammunition.IsSmoking);
            Until(() => s.Ammunition.IsSmoking, 6);
            Assert.True(s.Ammunition.IsSmoking);
            Assert.Equal(1, anim.GetLayerWeight(s.Animator.smokeLayer));
            Assert.Equal("lighter", GameScene.Sounds());
            Assert.Equal(1, s.Ammunition.Mana);

            // Mana drains at 1 per second here: half a second leaves 0.5, and _NicotineAmount
            // follows it.
            Engine.Run(0.5f);
            Assert.Equal(0.5f, s.Ammunition.Mana, 2);
            Assert.Equal(0.5f, Shader.GetGlobalFloat("_NicotineAmount"), 2);
            Assert.Equal(200, Shader.GetGlobalFloat("_NicotineDistance"));

            // Smoking ends when mana reaches 0, which clears the Smoke bool. Half a second later
            // _NicotineAmount has gone on to -0.5.
            Until(() => !s.Ammunition.IsSmoking, 1);
            Assert.False(s.Ammunition.IsSmoking);
            Assert.Equal(0, s.Ammunition.Mana);
            Assert.False(anim.GetBool("Smoke"));
            Engine.Run(0.5f);
            Assert.Equal(-0.5f, Shader.GetGlobalFloat("_NicotineAmount"), 2);
            Assert.Equal(0.49f, Shader.GetGlobalFloat("_NicotineLineMin"), 2);
        }

        [Fact]
        public void Smoke_NeedsTheSwordDrawnAndManaRefilledToOne()
        {
            var s = GameScene.Build();
            var anim = s.Animator.Anims[0];
            Engine.Frame();
            // The smoke press is ignored while the sword is sheathed.
            Tap(G.Smoke);
            Engine.Frame();
            Assert.False(anim.GetBool("Smoke"));

            Tap(G.Holster);
            s.AnimatorProxy.FinishEquip();
            Tap(G.Smoke);
            Until(() => s.Ammunition.IsSmoking, 6);
            Until(() => !s.Ammunition.IsSmoking, 2);
            Engine.Run(0.9f);
            // 0.9 s after smoking ends, mana is still below 1, so the press is refused. It works
            // once Until sees mana at exactly 1.
            Tap(G.Smoke);
            Engine.Frame();
            Assert.False(anim.GetBool("Smoke"));

            Until(() => s.Ammunition.Mana == 1, 1);
            Tap(G.Smoke);
            Engine.Frame();
            Assert.True(anim.GetBool("Smoke"));
        }

        [Fact]
        public void CigaretteEffects_FollowTheSmokedCigarettesId()
        {
            var s = Armed();
            HumanInReach(s);
            // The slow drain of 0.1 keeps the smoke going through the timed checks below. Health
            // at 50 leaves room to heal.
            s.Ammunition.manaSpeedDown = 0.1f;
            s.Health.Health = 50;
            try
            {
                // Engine.Set changes the cigarette's Id mid-test. With Id 2 the player heals, and
                // the human's target speed stays 1.
                Engine.Set(s.Cigarette, "Id", 2);
                Tap(G.Smoke);
                Until(() => s.Ammunition.IsSmoking, 6);
                var health = s.Health.Health;
                Engine.Run(1);
                // 0.01 × 50 a 0.02 s step
                Assert.Equal(health + 25, s.Health.Health, 2);
                Assert.Equal(1, s.Human.GetTargetSpeed());

                // Id 4 slows the human: its target speed and animator speed become 0.25 and its
                // agent speed 0.75. The player gains only 0.5 health per second, the same rate as
                // plain regeneration in the health test.
                Engine.Set(s.Cigarette, "Id", 4);
                Engine.Frame();
                Assert.Equal(0.25f, s.Human.GetTargetSpeed());
                Assert.Equal(0.75f, s.Human.Agent.speed);
                Assert.Equal(0.25f, s.Human.Anim.speed);
                health = s.Health.Health;
                Engine.Run(1);
                Assert.Equal(health + 0.5f, s.Health.Health, 2);

                // Id 5 doubles the attack animator speed as the attack starts.
                Engine.Set(s.Cigarette, "Id", 5);
                Tap(G.Attack);
                Engine.Frame();
                Assert.Equal(2, s.Animator.Anims[0].speed);

                // Id 3 is swapped in before the hit lands, and the damage doubles. So the damage
                // reads the cigarette at FinishAttack.
                Engine.Set(s.Cigarette, "Id", 3);
                s.AnimatorProxy.FinishAttack();
                // 20 × 1.5 × 2
                Assert.Equal(40, s.Human.Health, 3);
            }
            finally
            {
                // Puts Id 3 back even when an assertion throws; 3 is the cigarette_id the item
                // test finds by default.
                Engine.Set(s.Cigarette, "Id", 3);
            }
        }

        [Fact]
        public void BlockAndParry_AHitJustAfterBlockingStunsTheHuman()
        {
            var s = Armed();
            s.GameManager.SetPlayerAlly(false);
            // Waits until the hostile human starts its first attack.
            Until(() => s.Human.Anim.GetBool("Attack1"), 5);
            Assert.True(s.Human.Anim.GetBool("Attack1"));

            // Block is pressed one frame before the human's attack lands, inside the parry window.
            // The hit then stuns the human, costs no health, plays parry and stops the human's
            // attack sound.
            Engine.Press(G.Block);
            Engine.Frame();
            s.HumanProxy.FinishAttack();
            s.HumanProxy.EndAttack();

            Assert.True(s.Human.IsStunned());
            Assert.Equal(100, s.Health.Health);
            Assert.Equal("parry", GameScene.Sounds());
            Assert.False(s.Human.AttackSource.isPlaying);
        }

        [Fact]
        public void Block_ParriesInsideParryTimeThenOnlyBlocksAndNotWhileAttacking()
        {
            var s = Armed();
            // A second animator is added so the block pose can be compared across every entry of
            // Anims.
            var anims = s.Animator.Anims = new[] { s.Animator.Anims[0], new GameObject("Second").AddComponent<Animator>() };
            Engine.Press(G.Block);
            // At 0.06 s into the block, AddDamage returns false and reports the hit as parried.
            Engine.Run(0.06f);
            Assert.False(s.Health.AddDamage(10, true, out var parried));
            Assert.True(parried);
            Assert.Equal("parry", GameScene.Sounds());

            // Past the parry window, a blocked hit is still refused, but it plays the block sound
            // and is not a parry.
            Engine.Run(0.6f);
            Assert.False(s.Health.AddDamage(10, true, out parried));
            Assert.False(parried);
            Assert.Equal("block", GameScene.Sounds());
            Assert.Equal(100, s.Health.Health);
            // Every animator gets the same block pose.
            for (var i = 0; i < 8; i++)
            {
                s.Health.AddDamage(10, true, out _);
                Assert.Equal(anims[0].GetFloat("Block"), anims[1].GetFloat("Block"));
            }
            // Unblockable damage goes through a block.
            Assert.True(s.Health.AddDamage(10, false, out parried));
            Assert.Equal(90, s.Health.Health);

            Engine.Release(G.Block);
            Tap(G.Attack);
            Engine.Press(G.Block);
            Assert.True(s.Ammunition.IsBlocking);
            // If an attack started before Block was pressed, IsBlocking is true, yet the hit gets
            // through.
            Assert.True(s.Health.AddDamage(10, true, out parried));
            Assert.Equal(80, s.Health.Health);

            // Holstered while blocking: the release still ends the block.
            s.AnimatorProxy.FinishAttack();
            Tap(G.Holster);
            s.AnimatorProxy.FinishDequip();
            Engine.Release(G.Block);
            Assert.False(s.Ammunition.IsBlocking);
            Assert.True(s.Health.AddDamage(10, true, out parried));
        }

        [Fact]
        public void Health_TakesDamageHealsRegeneratesAndDies()
        {
            var s = GameScene.Build();
            Engine.Frame();
            int hurt = 0, dead = 0;
            s.Health.OnHurt += () => hurt++;
            s.Health.OnDead += () => dead++;

            // AddDamage returns true when the damage lands.
            Assert.True(s.Health.AddDamage(30, true, out _));
            Assert.Equal(70, s.Health.Health);
            // Regeneration adds 0.5 per second. Heal with no argument adds 10.
            Engine.Run(1);
            Assert.Equal(70.5f, s.Health.Health, 2);
            s.Health.Heal();
            Assert.Equal(80.5f, s.Health.Health, 2);

            // Lethal damage clamps health at 0 and fires OnHurt and OnDead once each. It also
            // pauses time, leaves only UI input on, frees the cursor and switches the music to the
            // "dead" track. Health then stays at 0.
            s.Health.AddDamage(100, true, out _);
            Assert.Equal(0, s.Health.Health);
            Assert.Equal((2, 1), (hurt, dead));
            Assert.Equal(0, Time.timeScale);
            Assert.False(G.Move.enabled);
            Assert.True(InputManager.ControlsUI.Quit.enabled);
            Assert.Equal(CursorLockMode.None, Cursor.lockState);
            Assert.Equal("dead", s.Music.source.resource.name);
            Engine.Run(1);
            Assert.Equal(0, s.Health.Health);
        }

        [Fact]
        public void Health_ClampsToItsRangeAndDoesNotRegenerateAtTheEnds()
        {
            var s = GameScene.Build();
            // Health starts at the top of a 20 to 80 range, where it does not regenerate or fire
            // OnHeal.
            s.Health.HealthRange = new Vector2(20, 80);
            s.Health.Health = 80;
            Engine.Frame();
            var heals = 0;
            s.Health.OnHeal += () => heals++;

            Engine.Run(1);
            Assert.Equal(0, heals);
            // Healing 50 clamps to 80 but still fires OnHeal once.
            s.Health.Heal(50);
            Assert.Equal(80, s.Health.Health);

            // Damage clamps at the lower bound of 20, which counts as death and pauses time. With
            // time restored, health stays at 20 without regenerating.
            s.Health.AddDamage(500, true, out _);
            Assert.Equal(20, s.Health.Health);
            Assert.Equal(0, Time.timeScale);
            Time.timeScale = 1;
            Engine.Run(1);
            Assert.Equal(20, s.Health.Health);
            Assert.Equal(1, heals);
        }
    }
}
