/*
 * Drives the level through a fixed session: Main builds the scene, then each step sets or presses
 * input actions, advances frames and prints one row with Show. Where clips would raise animation
 * events, it calls the proxies' methods itself. Each step starts from the state the one before
 * left, so reordering them changes what the rows show, and waits of unknown length go through
 * RunUntil with a time bound.
 */
using System;
using Obnerel.Gameplay.Dialogs;
using Obnerel.Input;
using Stubs;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Example
{
    /// <summary>
    /// The start: builds the example scene, plays a short session through the input actions on
    /// the stand-in's frame loop, calls the animation events where Unity's animator would, and
    /// prints what the game shows after each step.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Pads the step name to eight characters, left-aligned; an empty step gives a continuation
        /// row of eight spaces before the bar.
        /// </summary>
        static void Show(string step, string shows) => Console.WriteLine($"{step,-8}| {shows}");

        /// <summary>
        /// Tests done before each frame and adds 0.02 per frame, so 3 seconds allows about 150
        /// frames. On timeout it returns quietly, and the next row shows whatever state was
        /// reached.
        /// </summary>
        static void RunUntil(Func<bool> done, float seconds)
        {
            for (float t = 0; t < seconds && !done(); t += 0.02f)
                Engine.Frame();
        }

        public static void Main()
        {
            var scene = GameScene.Build();
            var game = InputManager.ControlsGame;
            var player = scene.Player.transform;
            var ammunition = scene.Ammunition;
            var targetHits = 0;
            scene.Target.onDamage.AddListener(() => targetHits++);

            Engine.Frame();
            Show("start", $"health {scene.Health.Health}, mana {ammunition.Mana}, sword {ammunition.Sword.name}, cigarette {ammunition.Cigarette.name}, {ammunition.AmmunitionState}, cursor {Cursor.lockState}");

            Engine.SetValue(game.Move, new Vector2(1, 0));
            Engine.Run(0.5f);
            Show("move", $"position {player.position}, speed {scene.Movement.GetSpeed()}");
            Engine.Press(game.Walk);
            Engine.Run(0.5f);
            Engine.Release(game.Walk);
            Show("walk", $"position {player.position}, speed {scene.Movement.GetSpeed()}");
            Engine.SetValue(game.Move, Vector2.zero);

            // A look of (30, -10) reaching AbillityMovement at sensitivity 1 yaws the body 30
            // degrees in the one frame and sets pitch to 10; the opposite look then returns yaw
            // and pitch to where they were.
            Engine.SetValue(game.Look, new Vector2(30, -10));
            Engine.Frame();
            Engine.SetValue(game.Look, Vector2.zero);
            Show("look", $"body turned {player.eulerAngles.y:F0} degrees, head tilted {scene.Head.eulerAngles.x:F0}");
            Engine.SetValue(game.Look, new Vector2(-30, 10));
            Engine.Frame();
            Engine.SetValue(game.Look, Vector2.zero);

            Engine.Press(game.Jump);
            Engine.Release(game.Jump);
            // With jumpSpeed 5 and gravity 9.81, an ideal peak is 25 / 19.62, about 1.27; frame
            // steps move the printed peak a little.
            float peak = 0;
            // One frame first lifts the player, since RunUntil tests done before its first frame
            // and would end at once while the player still stands.
            Engine.Frame();
            RunUntil(() => { peak = Math.Max(peak, player.position.y); return scene.Collisioner.IsGround(); }, 3);
            Show("jump", $"peak {peak:F2}, landed at {player.position.y:F2}, on ground {scene.Collisioner.IsGround()}");

            // Crouch is held along x to 10, the ceiling's middle, and released there; standing is
            // refused by TrySetBodyPosition because the standing capsule would overlap the
            // ceiling. Back at x 0 it is clear again.
            Engine.Press(game.Crouch);
            Engine.Frame();
            Engine.SetValue(game.Move, new Vector2(1, 0));
            RunUntil(() => player.position.x >= 10, 5);
            Engine.SetValue(game.Move, Vector2.zero);
            Engine.Release(game.Crouch);
            Engine.Frame();
            Show("crouch", $"under the ceiling at x {player.position.x:F1}, crouch released: {scene.Collisioner.BodyPosition}");
            Engine.SetValue(game.Move, new Vector2(-1, 0));
            RunUntil(() => player.position.x <= 0, 5);
            Engine.SetValue(game.Move, Vector2.zero);
            Engine.Frame();
            Show("stand", $"back at x {player.position.x:F1}: {scene.Collisioner.BodyPosition}");

            Engine.Press(game.Holster);
            Engine.Release(game.Holster);
            Show("holster", $"{ammunition.AmmunitionState}, sound {GameScene.Sounds()}");
            // Called by hand where the equip clip's animation event would fire.
            scene.AnimatorProxy.FinishEquip();
            Engine.Frame();
            Show("", $"animation event: {ammunition.AmmunitionState}");

            // The player is back near x 0 facing +z, so the reach box overlaps the target.
            // FinishAttack is then called by hand where the attack clip's event would fire, and
            // the next row counts hits, particles and impulses.
            Engine.Press(game.Attack);
            Engine.Release(game.Attack);
            Engine.Frame();
            Show("attack", $"swinging {ammunition.IsAttacking}, trigger Attack {scene.Animator.Anims[0].GetBool("Attack")}");
            scene.AnimatorProxy.FinishAttack();
            Show("", $"target hit {targetHits} time(s), sound {GameScene.Sounds()}, particles {Object.FindObjectsOfType<ParticleDestroyer>().Length}, impulses {ammunition.attackImpulse.ImpulseCount}");

            Engine.Press(game.Smoke);
            Engine.Release(game.Smoke);
            // Waits up to 10 seconds for smoking to start, then up to 5 for it to end, reading
            // mana before and after.
            RunUntil(() => ammunition.IsSmoking, 10);
            Show("smoke", $"smoking {ammunition.IsSmoking}, sound {GameScene.Sounds()}, smoke layer {scene.Animator.Anims[0].GetLayerWeight(scene.Animator.smokeLayer)}, mana {ammunition.Mana:F2}");
            RunUntil(() => !ammunition.IsSmoking, 5);
            Show("", $"mana {ammunition.Mana:F2}: smoking {ammunition.IsSmoking}, nicotine {ammunition.NicotineAmount:F2}, shader distance {Shader.GetGlobalFloat("_NicotineDistance")}");

            // Rows name the active input by whether the Game map's Move action is enabled.
            scene.Dialog.StartDialog();
            Engine.Run(1);
            Show("dialog", $"{scene.DialogUI.whoTexts[0].text}: \"{scene.DialogUI.messageTexts[0].text}\", phrase camera {scene.PhraseCamera.gameObject.activeSelf}, fov {scene.PlayerCamera.Lens.FieldOfView:F0}, input {(game.Move.enabled ? "game" : "UI")}");
            scene.DialogUI.ContinueDialogFromUI();
            Engine.Run(1);
            var choises = Object.FindObjectsOfType<DialogChoiseUI>();
            Show("", $"{scene.DialogUI.whoTexts[0].text}: \"{scene.DialogUI.messageTexts[0].text}\", choices {string.Join("/", Array.ConvertAll(choises, c => c.message.text))}");
            // The first choice found is picked; the third phrase skips itself after 0.5 seconds,
            // and a further second lets the dialog end, shown by Dialog.currentDialog being null.
            choises[0].Choise();
            Engine.Run(0.5f);
            Show("", $"auto-skip phrase \"{scene.DialogUI.messageTexts[0].text}\" over the cloud {scene.DialogUI.dialogUICloud.activeSelf}");
            Engine.Run(1);
            Show("", $"dialog over {Dialog.currentDialog == null}, input {(game.Move.enabled ? "game" : "UI")}");

            scene.GameManager.SetPlayerAlly(false);
            Show("fight", $"music {scene.Music.source.resource.name}");
            RunUntil(() => scene.Human.Anim.GetBool("Attack1"), 5);
            Show("", $"human at {scene.Human.DistanceToPlayer:F1} swings: Attack1 {scene.Human.Anim.GetBool("Attack1")}");
            // Block is held while the Human's hit events are called by hand; after the stun ends
            // and one more second, a second pair of events lands with Block released.
            Engine.Press(game.Block);
            scene.HumanProxy.FinishAttack();
            scene.HumanProxy.EndAttack();
            Show("block", $"parried: human stunned {scene.Human.IsStunned()}, sound {GameScene.Sounds()}, health {scene.Health.Health}");
            Engine.Release(game.Block);
            RunUntil(() => !scene.Human.IsStunned(), 3);
            Engine.Run(1);
            scene.HumanProxy.FinishAttack();
            scene.HumanProxy.EndAttack();
            Show("hit", $"unblocked swing: health {scene.Health.Health}, human's hit sound {scene.Human.AttackSource.isPlaying}");

            Engine.Press(game.Menu);
            Engine.Release(game.Menu);
            Engine.Frame();
            Show("pause", $"time scale {Time.timeScale}, pause panel {scene.Menu.pauseMenu.activeSelf}, cursor {Cursor.lockState}");
            Engine.Press(InputManager.ControlsUI.Quit);
            Engine.Release(InputManager.ControlsUI.Quit);
            Engine.Frame();
            Show("unpause", $"time scale {Time.timeScale}, pause panel {scene.Menu.pauseMenu.activeSelf}, cursor {Cursor.lockState}");
        }
    }
}
