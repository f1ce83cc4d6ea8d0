/*
 * These tests check dialogs and cutscenes in a scene built by GameScene.Build, or by hand for the
 * cutscene, by stepping time with Engine.Frame and Engine.Run and then reading the UI texts,
 * cameras, materials and input state. They cover typing speed, choices and auto-ending, handing
 * over between two dialogs, hiding the cloud when its target is off screen, and a cutscene moving
 * from scene to scene. Each test asserts the state at a set point in scene time, so the durations
 * passed to Engine.Run are part of what is checked.
 */
using System.Linq;
using Example;
using Obnerel.Cutscenes;
using Obnerel.Gameplay.Dialogs;
using Obnerel.Input;
using Stubs;
using TMPro;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class DialogTests
    {
        /// <summary>
        /// Reads the text of each choice button found in the scene, so an empty array means no
        /// choice buttons exist at that moment.
        /// </summary>
        static string[] Choices() => Object.FindObjectsOfType<DialogChoiseUI>().Select(c => c.message.text).ToArray();

        [Fact]
        public void Dialog_TypesWithSoundThroughOverridesChoicesAndAutoSkipToTheEnd()
        {
            var s = GameScene.Build();
            var (d, ui) = (s.Dialog, s.DialogUI);
            var (chosen, stopped) = (0, 0);
            // One counter records picks of phrase 1's second choice, which is clicked further
            // down; the other checks that the dialog stops exactly once.
            d.phrases[1].choises[1].onChoise.AddListener(() => chosen++);
            d.onStopDialog.AddListener(() => stopped++);
            // Kept so that the texture offset a phrase sets on the face can be read back later.
            var face = s.HumanFace.faceRenderer.materials[0];
            Engine.Frame();
            d.StartDialog();
            // Starting a dialog takes the player's move input away until it stops.
            Assert.False(InputManager.ControlsGame.Move.enabled);
            Engine.Run(0.3f);
            // At 0.3 s and 20 characters a second, 0.3 × 20 = 6 characters are shown: "Hello "
            // with its space. The asserts below show this continue leaves them as they are.
            ui.ContinueDialogFromUI();
            Assert.Equal("Human", ui.whoTexts[0].text);
            // 20 characters a second.
            Assert.Equal("Hello ", ui.messageTexts[0].text);
            Assert.True(ui.typeSound.isPlaying);
            Assert.True(s.PhraseCamera.gameObject.activeSelf);
            // By 2 s in all, with the phrase camera still on, the player camera's field of view is
            // expected to be 30 and the face offset still zero.
            Engine.Run(1.7f);
            Assert.Equal(30, s.PlayerCamera.Lens.FieldOfView, 0);
            Assert.Equal(Vector2.zero, face.GetTextureOffset("_BaseMap"));

            // This continue moves to the next phrase, which turns the phrase camera off and sets
            // the face offset to (0.25, 0).
            ui.ContinueDialogFromUI();
            Assert.False(s.PhraseCamera.gameObject.activeSelf);
            Assert.Equal(new Vector2(0.25f, 0), face.GetTextureOffset("_BaseMap"));
            // Half a second is more than the 0.3 s that the six letters of "Fight?" need at 20 a
            // second.
            Engine.Run(0.5f);
            Assert.Equal("Fight?", ui.messageTexts[0].text);
            Assert.Equal(new[] { "Yes", "No" }, Choices());
            Assert.False(ui.dialogUIDefault.activeSelf);
            // While choice buttons are up, a continue does not leave the phrase: currentPhrase
            // stays 1.
            ui.ContinueDialogFromUI();
            Assert.Equal(1, d.currentPhrase);
            // Clicks the second button, "No", the one whose listener was added at the start.
            Object.FindObjectsOfType<DialogChoiseUI>()[1].Choise();
            Assert.Equal(1, chosen);

            // After the choice and 0.3 s, a continue lands on phrase 2, which has no buttons and
            // shows the cloud.
            Engine.Run(0.3f);
            ui.ContinueDialogFromUI();
            Assert.Equal(2, d.currentPhrase);
            Assert.Equal("Bye.", ui.messageTexts[0].text);
            Assert.Empty(Choices());
            Assert.True(ui.dialogUICloud.activeSelf);
            // The cloud's anchored position is expected at x 0 to one decimal place, with y
            // between −250 and −249.
            var cloud = ((RectTransform)ui.dialogUICloud.transform).anchoredPosition;
            Assert.Equal(0, cloud.x, 1);
            Assert.InRange(cloud.y, -250, -249);
            // With no choices and no continue, the dialog ends by itself within 0.5 s:
            // currentDialog clears, the stop listener fires once and move input returns.
            Engine.Run(0.5f);
            Assert.Null(Dialog.currentDialog);
            Assert.Equal(1, stopped);
            Assert.True(InputManager.ControlsGame.Move.enabled);
            Assert.False(ui.dialogUI.activeSelf);
            // Two more seconds let the field of view go back to 60.
            Engine.Run(2);
            Assert.Equal(60, s.PlayerCamera.Lens.FieldOfView, 0);
        }

        [Fact]
        public void SecondDialog_StopsTheFirstAndALateStopOfTheFirstIsIgnored()
        {
            var s = GameScene.Build();
            var a = s.Dialog;
            var b = new GameObject("Guard").AddComponent<Dialog>();
            b.phrases = new[] { new Phrase { who = "Guard", message = "Halt!" } };
            var stopped = 0;
            a.onStopDialog.AddListener(() => stopped++);
            // Starting b while a runs stops a first, which fires a's onStopDialog once and leaves
            // the phrase camera off.
            a.StartDialog();
            b.StartDialog();
            Assert.False(s.PhraseCamera.gameObject.activeSelf);
            Assert.Equal(1, stopped);
            Assert.Same(b, Dialog.currentDialog);
            // Stopping a dialog that is no longer current is ignored: there is no second stop
            // event, b stays current and input stays off.
            a.StopDialog();
            Assert.Equal(1, stopped);
            Assert.Same(b, Dialog.currentDialog);
            Assert.False(InputManager.ControlsGame.Move.enabled);

            // The next dialog types from its first letter, not from where this one ended.
            Engine.Run(0.5f);
            Assert.Equal("Halt!", s.DialogUI.messageTexts[0].text);
            // b has a single phrase. After this continue and a frame, a is started, and a frame
            // later its message is empty rather than showing b's leftover "Halt!".
            b.ContinueDialog();
            Engine.Frame();
            a.StartDialog();
            Engine.Frame();
            Assert.Equal("", s.DialogUI.messageTexts[0].text);
            // Replaced within a frame, at the same index.
            Engine.Run(0.5f);
            b.StartDialog();
            Engine.Frame();
            Assert.Equal("", s.DialogUI.messageTexts[0].text);

            // The buttons of a stopped dialog go with it.
            a.StartDialog();
            a.ContinueDialog();
            Engine.Run(0.5f);
            Assert.Equal(new[] { "Yes", "No" }, Choices());
            a.StopDialog();
            Engine.Frame();
            // b gets a one-choice phrase, so if "Obey" is the only button afterwards, a's "Yes"
            // and "No" went away when a stopped.
            b.phrases[0].hasChoise = true;
            b.phrases[0].choises = new[] { new Choise { message = "Obey" } };
            b.StartDialog();
            Engine.Run(0.5f);
            Assert.Equal(new[] { "Obey" }, Choices());

            // Destroyed mid-dialog, input goes back to the game.
            Object.Destroy(b.gameObject);
            Engine.Frame();
            Assert.True(InputManager.ControlsGame.Move.enabled);
        }

        [Fact]
        public void Cloud_HidesWhileItsTargetIsOffScreen()
        {
            var s = GameScene.Build();
            var target = new GameObject("Speaker").transform;
            // Phrase 0's cloud follows this transform, which the frames below move into and out of
            // view.
            s.Dialog.phrases[0].cloudPoint = target;
            s.Dialog.StartDialog();
            target.position = new Vector3(20, 0, 2);
            Engine.Frame();
            Assert.False(s.DialogUI.dialogUICloud.activeSelf);
            target.position = new Vector3(0, 1.6f, 5);
            Engine.Frame();
            Assert.True(s.DialogUI.dialogUICloud.activeSelf);
            // Behind the camera is off screen too.
            target.position = new Vector3(0, 1.6f, -5);
            Engine.Frame();
            Assert.False(s.DialogUI.dialogUICloud.activeSelf);
        }

        [Fact]
        public void Cutscene_PlaysScenesInTurnAndAppliesTheCurrentScenesEvents()
        {
            // Starts from an empty scene and builds the cutscene by hand instead of through
            // GameScene.
            Engine.Reset();
            var go = new GameObject("Cutscene");
            var anim = go.AddComponent<Animator>();
            var captions = go.AddComponent<CutsceneMessageHandler>();
            (captions.whoText, captions.messageText) = (go.AddComponent<TextMeshProUGUI>(), go.AddComponent<TextMeshProUGUI>());
            var thunder = go.AddComponent<AudioSource>();
            thunder.clip = Engine.Clip("thunder", 1);
            var c = go.AddComponent<Cutscene>();
            (c.playOnAwake, c.anims) = (true, new[] { anim });
            // Builds an event whose only effect is to show message m from "Elder" through the
            // captions handler.
            CutsceneEvent Say(string m) => new() { messages = new[] { new CutsceneMessage { handler = captions, who = "Elder", message = m } } };
            c.scenes = new[]
            {
                new CutsceneScene { animationIndex = 4, length = 1, cutsceneEvents = new[] { Say("Listen."), new CutsceneEvent { eventIndex = 1, sounds = new[] { thunder } } } },
                new CutsceneScene { animationIndex = 7, length = 0.5f, cutsceneEvents = new[] { Say("Go.") } },
            };
            try
            {
                Engine.Frame();
                // Scene 0 sets the animator's "Scene" integer to its animationIndex, 4.
                Assert.Equal(4, anim.GetInteger("Scene"));
                // ApplyEvent acts on the scene now playing: index 0 shows "Listen." and index 1
                // plays the thunder.
                c.ApplyEvent(0);
                Assert.Equal("Elder", captions.whoText.text);
                Assert.Equal("Listen.", captions.messageText.text);
                Assert.False(thunder.isPlaying);
                c.ApplyEvent(1);
                Assert.True(thunder.isPlaying);
                // Scene 0 lasts 1 s. At 0.9 s it is still playing; by 1.1 s scene 1 has set
                // "Scene" to 7, and ApplyEvent(0) then gives scene 1's "Go.".
                Engine.Run(0.9f);
                Assert.Equal(4, anim.GetInteger("Scene"));
                Engine.Run(0.2f);
                Assert.Equal(7, anim.GetInteger("Scene"));
                c.ApplyEvent(0);
                Assert.Equal("Go.", captions.messageText.text);
            }
            finally
            {
                // Play is async void: xunit waits for it to end.
                Engine.Run(1);
            }
        }
    }
}
