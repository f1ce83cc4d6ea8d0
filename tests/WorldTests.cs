using System;
using Example;
using Obnerel.Gameplay;
using Obnerel.Gameplay.Dialogs;
using Obnerel.Gameplay.EnvironmentManagement;
using Obnerel.Input;
using Stubs;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.Video;
using Xunit;
using static Obnerel.Gameplay.EnvironmentManagement.EnvironmentManager;
using static UnityEngine.RenderSettings;
using Object = UnityEngine.Object;

namespace Tests
{
    public class WorldTests
    {
        static Controls.GameActions Game => InputManager.ControlsGame;
        static Controls.UIActions UI => InputManager.ControlsUI;
        /// <summary>
        /// The axis name passed to Engine.SetAxis to simulate the scroll wheel.
        /// </summary>
        const string Wheel = "Mouse ScrollWheel";

        static void Tap(InputAction action)
        {
            Engine.Press(action);
            Engine.Release(action);
            Engine.Frame();
        }

        static void Walk(float x, float seconds)
        {
            Engine.SetValue(Game.Move, new Vector2(x, 0));
            Engine.Run(seconds);
        }

        /// <summary>
        /// Counts live objects by exact name, such as "Unlock(Clone)" for instantiated prefabs.
        /// </summary>
        static int Count(string name) => Array.FindAll(Object.FindObjectsOfType<GameObject>(), g => g.name == name).Length;

        /// <summary>
        /// Places a bare object; y defaults to 1.
        /// </summary>
        static GameObject At(string name, float x, float y = 1, float z = 0)
            => new GameObject(name) { transform = { position = new Vector3(x, y, z) } };

        [Fact]
        public void Menu_PausesAndUnpausesTimePanelsAndInput_AndQuits()
        {
            var s = GameScene.Build();
            Scale();
            // Sensitivity 0.5 halves the look input, so 30 becomes a 15° yaw, and the slider shows
            // 0.5.
            s.Menu.SetSensitivity(0.5f);
            Engine.SetValue(Game.Look, new Vector2(30, 0));
            Engine.Frame();
            Assert.Equal((0.5f, 15f), (s.Menu.sens.value, MathF.Round(s.Player.transform.eulerAngles.y, 3)));
            // The internal menu pauses time, shows the inventory panel, disables game input and
            // frees the cursor. UI Quit undoes all four.
            Tap(Game.InternalMenu);
            Assert.Equal((0f, false, true, false, CursorLockMode.None), (Time.timeScale, s.Menu.pauseMenu.activeSelf, s.Menu.inventoryMenu.activeSelf, Game.Move.enabled, Cursor.lockState));
            Tap(UI.Quit);
            Assert.Equal((1f, false, true, CursorLockMode.Locked), (Time.timeScale, s.Menu.inventoryMenu.activeSelf, Game.Move.enabled, Cursor.lockState));
            // The game Menu action opens the pause panel instead.
            Tap(Game.Menu);
            Assert.Equal((0f, true, false), (Time.timeScale, s.Menu.pauseMenu.activeSelf, s.Menu.inventoryMenu.activeSelf));
            // Quit from the pause menu brings time back to 1.
            s.Menu.Quit();
            Assert.Equal(1f, Time.timeScale);
            Tap(UI.Quit);
            Tap(Game.Menu);
            // QuitToMenu loads scene 0 with time at 1 and destroys the player object.
            s.Menu.QuitToMenu();
            Engine.Frame();
            Assert.Equal((0, 1f, true), (SceneManager.GetActiveScene().buildIndex, Time.timeScale, s.Player == null));
        }

        [Fact]
        public void Menu_IgnoresPauseAndUnpauseDuringADialog()
        {
            var s = GameScene.Build();
            Engine.Frame();
            // While a dialog runs, the quit action neither pauses nor opens the pause panel. A
            // pause opened before the dialog stays open, with time stopped.
            s.Dialog.StartDialog();
            Tap(UI.Quit);
            Assert.Equal((1f, false), (Time.timeScale, s.Menu.pauseMenu.activeSelf));
            s.Dialog.StopDialog();
            Tap(Game.Menu);
            s.Dialog.StartDialog();
            Tap(UI.Quit);
            Assert.Equal((0f, true), (Time.timeScale, s.Menu.pauseMenu.activeSelf));
        }

        /// <summary>
        /// Builds a pickup with a trigger sphere, a child model turned by rotateSpeed, and an
        /// Unlock prefab that appears on pickup.
        /// </summary>
        static ItemPickable Item(int index, float x)
        {
            var item = At("Item", x).AddComponent<ItemPickable>();
            item.gameObject.AddComponent<SphereCollider>().isTrigger = true;
            item.model = new GameObject("Model").transform;
            item.model.SetParent(item.transform);
            (item.itemIndex, item.rotateSpeed, item.unlockPrefab) = (index, 90, Engine.Prefab("Unlock"));
            return item;
        }

        [Fact]
        public void Items_SpinArePickedUpAndStayGone_AndAmmunitionSavesItsChoice()
        {
            var s = GameScene.Build();
            // Fresh prefs report item 0 as unlocked, sword 0 and cigarette 3.
            Assert.Equal((true, 0, 3), (AbillityAmmunition.ItemUnlocked(0), PlayerPrefs.GetInt("sword_id", -1), PlayerPrefs.GetInt("cigarette_id")));
            var blue = ScriptableObject.CreateInstance<Cigarette>();
            Engine.Set(blue, "Id", 5);
            // SetCigarette saves the new Id to cigarette_id.
            s.Ammunition.SetCigarette(blue);
            Assert.Equal((blue, 5), (s.Ammunition.Cigarette, PlayerPrefs.GetInt("cigarette_id")));
            var item = Item(7, -2);
            Engine.Run(0.2f);
            // At 90°/s, 0.2 s turns the model about 18°, inside the 10 to 30 window.
            Assert.InRange(item.model.eulerAngles.y, 10, 30);
            // Walking left for 0.5 s reaches the item at x -2. The item is destroyed, index 7 is
            // saved as unlocked, and one Unlock clone appears.
            Walk(-1, 0.5f);
            Assert.Equal((true, true, 1), (item == null, AbillityAmmunition.ItemUnlocked(7), Count("Unlock(Clone)")));
            // A new item whose index is already unlocked removes itself on its first frame.
            var again = Item(7, 20);
            Engine.Frame();
            Assert.True(again == null);
        }

        [Fact]
        public void ItemIndexZero_IsNeverRecordedAndAlwaysAppears()
        {
            GameScene.Build();
            // unlocked_0 is set: the default items have Id 0
            var item = Item(0, -2);
            Engine.Frame();
            // Index 0 still shows even though unlocked_0 is set.
            Assert.True(item != null);
            // Even after unlocked_0 is cleared, picking up index 0 does not record it.
            PlayerPrefs.SetInt("unlocked_0", 0);
            Walk(-1, 0.5f);
            Assert.Equal((true, false), (item == null, AbillityAmmunition.ItemUnlocked(0)));
        }

        /// <summary>
        /// Adds the parts to a fresh Bolt prefab: a disabled collider of radius 0.1, a layer mask
        /// defaulting to -1 (all layers), a renderer and two hit effects. It then spawns a copy at
        /// the given pose.
        /// </summary>
        static T Bolt<T>(Vector3 at, Quaternion rotation, int layers = -1) where T : Projectile
        {
            var prefab = Engine.Prefab("Bolt");
            var bolt = prefab.AddComponent<T>();
            bolt.Rigidbody = prefab.AddComponent<Rigidbody>();
            bolt.Collider = prefab.AddComponent<SphereCollider>();
            (bolt.Collider.enabled, ((SphereCollider)bolt.Collider).radius, bolt.Layers) = (false, 0.1f, layers);
            bolt.Renderers = new[] { prefab.AddComponent<Renderer>() };
            (bolt.HitParticles, bolt.HitSimpleParticles) = (Engine.Prefab("Hit"), Engine.Prefab("Dust"));
            return Object.Instantiate(bolt, at, rotation);
        }

        [Fact]
        public void ProjectileFollow_FliesAtThePlayersHeadAndHurtsThePlayer()
        {
            var s = GameScene.Build();
            Engine.Frame();
            var bolt = Bolt<ProjectileFollow>(new Vector3(6, 1.6f, 0), Quaternion.identity);
            // After Init the renderer and collider start off.
            bolt.Init(null, 20);
            Assert.False(bolt.Renderers[0].enabled || bolt.Collider.enabled);
            Engine.Run(0.1f);
            var at = bolt.transform.position;
            // After 0.1 s both are on, and the bolt has moved left of x 5 and below its starting
            // height of 1.6.
            Assert.True(bolt.Renderers[0].enabled && bolt.Collider.enabled && at.x < 5 && at.y < 1.6f);
            Engine.Run(0.4f);
            // By 0.5 s it has hit the player, destroying itself and leaving one Hit particle.
            // Health ends between 90 and 90.5, which allows for up to 0.5 of regeneration.
            Assert.Equal((true, 1), (bolt == null, Count("Hit(Clone)")));
            Assert.InRange(s.Health.Health, 90, 90.5f);
        }

        [Fact]
        public void Projectile_PassesOtherLayers_Expires_AndHitsOthersWithSimpleParticles()
        {
            var s = GameScene.Build();
            var hits = 0;
            s.Target.onDamage.AddListener(() => hits++);
            // This bolt is masked to the player layer only and flies along -X without damaging the
            // target. Its 0.4 s lifetime keeps it alive at 0.36 s and gone by 0.42 s.
            var through = Bolt<Projectile>(new Vector3(3, 1, 2), Quaternion.LookRotation(-Vector3.right), 1 << GameScene.PlayerLayer);
            through.Lifetime = 0.4f;
            through.Init(null, 10);
            // With all layers in its mask, this bolt fired straight down from x 20 is destroyed
            // within 0.36 s and leaves one Dust particle, the simple effect.
            var down = Bolt<Projectile>(new Vector3(20, 1, 0), Quaternion.LookRotation(Vector3.down));
            down.Init(null, 10);
            Engine.Run(0.36f);
            Assert.Equal((false, 0, true, 1), (through == null, hits, down == null, Count("Dust(Clone)")));
            Engine.Run(0.06f);
            Assert.True(through == null);
        }

        [Fact]
        public void Hud_ShowsManaAndScrollChangesTimeScale()
        {
            var s = GameScene.Build();
            var text = Scale();
            // Mana of 0.6 selects the mana1 sprite.
            Engine.Set(s.Ammunition, "Mana", 0.6f);
            Engine.Frame();
            Assert.Equal("mana1", s.ManaUI.manaImage.sprite.name);
            // Each frame with the wheel at -1 lowers the time scale by 0.1. fixedDeltaTime follows
            // as 0.02 times the scale, so 0.9 gives 0.018.
            Engine.SetAxis(Wheel, -1);
            Engine.Frame();
            Assert.Equal((0.9f, 0.018f, "Time Scale : 0.9"), (MathF.Round(Time.timeScale, 4), MathF.Round(Time.fixedDeltaTime, 4), text.text));
            // Ten notches down in all reach 0.1 and stay there.
            Engine.Run(0.18f);
            Assert.Equal((0.1f, "Time Scale : 0.1"), (MathF.Round(Time.timeScale, 4), text.text));
        }

        /// <summary>
        /// A HUD text with AdjustTimeScale on the same object, which writes its "Time Scale : x"
        /// label.
        /// </summary>
        static TextMeshProUGUI Scale()
        {
            var text = new GameObject("TimeScale").AddComponent<TextMeshProUGUI>();
            text.gameObject.AddComponent<AdjustTimeScale>();
            return text;
        }

        [Fact]
        public void Sounds_OneShotsRemoveThemselves_AndMusicPlaysTheChosenTrack()
        {
            var s = GameScene.Build();
            // The 0.1 s one-shot is gone after 0.1 s. SetMusic(2) plays the "fight" track.
            SoundPlayer.Play(Engine.Clip("beep", 0.1f));
            MusicManager.SetMusic(2);
            Engine.Frame();
            Assert.Equal(("beep", "fight", true), (GameScene.Sounds(), s.Music.source.resource.name, s.Music.source.isPlaying));
            Engine.Run(0.1f);
            Assert.Equal("none", GameScene.Sounds());
        }

        [Fact]
        public void Environment_RenderDistanceFollowsFog()
        {
            // RenderSettings are global, so the finally block restores the fog whatever the
            // asserts do.
            try
            {
                Engine.Reset();
                // With linear fog, the render distance equals the fog end distance, 300.
                new GameObject("Environment").AddComponent<EnvironmentManager>();
                (fog, fogMode, fogEndDistance) = (true, FogMode.Linear, 300);
                Engine.Frame();
                Assert.Equal(300, RenderDistance);
                (fogMode, fogDensity) = (FogMode.Exponential, 0.01f);
                // Exponential fog at density 0.01 gives about 626.6, and density 0 gives 1000.
                Engine.Frame();
                Assert.Equal(626.6f, RenderDistance, 0.1f);
                fogDensity = 0;
                Engine.Frame();
                Assert.Equal(1000, RenderDistance);
                // GetDensity and GetRenderDistance undo each other for both exponential modes,
                // while Linear gives 0 from each.
                foreach (var mode in new[] { FogMode.Exponential, FogMode.ExponentialSquared })
                    Assert.Equal(250, GetRenderDistance(GetDensity(250, mode), mode), 0.01f);
                Assert.Equal(0, GetDensity(250, FogMode.Linear) + GetRenderDistance(0.01f, FogMode.Linear));
            }
            finally
            {
                (fog, fogMode, fogDensity, fogEndDistance) = (false, FogMode.ExponentialSquared, 0.01f, 300);
            }
        }

        [Fact]
        public void SceneFlow_IntroLoadsTheLevel_AndThePlayersTriggerSwapsTheWavesOnce()
        {
            Engine.Reset();
            var intro = new GameObject("Intro").AddComponent<IntroVideo>();
            intro.player = intro.gameObject.AddComponent<VideoPlayer>();
            intro.player.Play();
            // While the intro video plays, the scene stays 0. Stopping it loads scene 1 and
            // destroys the intro.
            Engine.Run(0.1f);
            Assert.Equal(0, SceneManager.GetActiveScene().buildIndex);
            intro.player.Stop();
            Engine.Frame();
            Assert.Equal((1, true), (SceneManager.GetActiveScene().buildIndex, intro == null));
            GameScene.Build();
            var level = new GameObject("Level2").AddComponent<Level2Helper>();
            (level.firstWave, level.secondWave) = (new GameObject("Wave1"), new GameObject("Wave2"));
            level.secondWave.SetActive(false);
            var zone = At("Zone", -2).AddComponent<TriggerActivator>();
            zone.gameObject.AddComponent<BoxCollider>().isTrigger = true;
            // A crate sitting in the zone does not fire enter.
            At("Crate", -2).AddComponent<BoxCollider>();
            var (enters, exits) = (0, 0);
            zone.enterEvent.AddListener(() => enters++);
            zone.enterEvent.AddListener(level.Agressive2Stage);
            zone.exitEvent.AddListener(() => exits++);
            Engine.Run(0.1f);
            Assert.Equal(0, enters);
            // Walking left through the zone fires enter and exit once each and swaps the first
            // wave for the second. Walking back fires exit again but not enter.
            Walk(-1, 1);
            Assert.Equal((1, 1, false, true), (enters, exits, level.firstWave.activeSelf, level.secondWave.activeSelf));
            Walk(1, 1);
            Assert.Equal((1, 2), (enters, exits));
        }

        [Fact]
        public void Level3Helper_BossStopsAttackingAtHalfHealth_AndOnceGoneStartsTheEndOnce()
        {
            var s = GameScene.Build();
            var helper = new GameObject("Level3").AddComponent<Level3Helper>();
            (helper.life, helper.blackScreen, helper.endDialog) = (s.Human, new GameObject("Black"), s.Dialog);
            helper.blackScreen.SetActive(false);
            s.GameManager.SetPlayerAlly(false);
            Engine.Frame();
            // At half health the boss stops attacking, and its animator State becomes 2.
            s.Human.AddDamage(50, false, out _);
            Engine.Run(0.1f);
            Assert.Equal((50f, false, 2), (s.Human.Health, s.Human.CanAttack, s.Human.Anim.GetInteger("State")));
            // One more point of damage kills it. Within 1.5 s it is destroyed, the black screen
            // shows and the end dialog starts.
            s.Human.AddDamage(1, false, out _);
            Engine.Run(1.5f);
            Assert.Equal((true, true, s.Dialog), (s.Human == null, helper.blackScreen.activeSelf, Dialog.currentDialog));
            // Stopping the dialog clears Dialog.currentDialog, and it stays clear.
            s.Dialog.StopDialog();
            Engine.Run(0.1f);
            Assert.Null(Dialog.currentDialog);
        }

        static CopyTransform Copier(CopyTransformUpdateMethod mode)
        {
            var copy = new GameObject("Copy").AddComponent<CopyTransform>();
            copy.UpdateMode = mode;
            return copy;
        }

        [Fact]
        public void Helpers_CopyRotateDestroyCenterAndAnimate()
        {
            Engine.Reset();
            // Creates one copier for each update mode, all following a Rotate object.
            var copies = Array.ConvertAll(Enum.GetValues<CopyTransformUpdateMethod>(), Copier);
            var from = new GameObject("From");
            from.AddComponent<Rotate>();
            foreach (var copy in copies)
                copy.From = from.transform;
            // The source sits at (1, 2, 3) with a 90° yaw and scale 2. The copy adds another 90°
            // yaw, a forward position offset and a scale offset of 1.
            var offset = Copier(default);
            offset.From = At("Source", 1, 2, 3).transform;
            (offset.From.rotation, offset.From.localScale) = (Quaternion.Euler(0, 90, 0), Vector3.one * 2);
            (offset.RotationOffset, offset.PositionOffset, offset.Scale, offset.ScaleOffset) = (Quaternion.Euler(0, 90, 0), Vector3.forward, true, Vector3.one);
            At("Spark", 0).AddComponent<ParticleDestroyer>().destroyAfter = 0.01f;
            Engine.Frame();
            Engine.Frame(0.01f);
            // After one default frame and one 0.01 s frame, the three modes end at 0.2°, 0° and
            // 0.3° of yaw, in enum order.
            Assert.Equal(new[] { 0.2f, 0, 0.3f }, Array.ConvertAll(copies, c => MathF.Round(c.transform.eulerAngles.y, 3)));
            // The combined 180° yaw turns the forward offset into -Z, giving z 2, and the scale is
            // 2 + 1.
            Assert.True(offset.transform.position == new Vector3(1, 2, 2) && offset.transform.forward == -Vector3.forward && offset.transform.localScale == Vector3.one * 3);
            offset.PositionOffsetSpace = CopyTransformSpace.World;
            Engine.Frame();
            // In world space the offset stays +Z, giving z 4.
            Assert.True(offset.transform.position == new Vector3(1, 2, 4));
            // The spark with destroyAfter 0.01 is gone.
            Assert.Equal(0, Count("Spark"));
            // After Center, the bone sits on the camera position, both for a plain model and for
            // one under a turned parent.
            var center = Rig(At("Model", 5).transform);
            Assert.True(center.Bone.position == center.Camera.position);
            // Under a turned parent, too.
            var turned = At("Model", 5).transform;
            turned.SetParent(At("Player", 0, 0).transform);
            turned.parent.rotation = Quaternion.Euler(0, 90, 0);
            center = Rig(turned);
            Assert.True(center.Bone.position == center.Camera.position);
            // TestAnimation sets State, Speed and Attack1 on its animator. AnimationTest's
            // ToggleSmoke brings the smoke layer to 0.5 after 0.1 s, and its Attack sets the
            // Attack bool.
            var test = new GameObject("Test").AddComponent<TestAnimation>();
            test.anim = test.gameObject.AddComponent<Animator>();
            (test.state, test.speed) = (2, 0.5f);
            var smoke = new GameObject("AnimTest").AddComponent<AnimationTest>();
            smoke.anims = new[] { smoke.gameObject.AddComponent<Animator>() };
            smoke.smokeLayer = 1;
            smoke.ToggleSmoke();
            smoke.Attack();
            test.Attack1();
            Engine.Run(0.1f);
            Assert.Equal((2, 0.5f, true), (test.anim.GetInteger("State"), test.anim.GetFloat("Speed"), test.anim.GetBool("Attack1")));
            var anim = smoke.anims[0];
            Assert.Equal((0.5f, true, true), (MathF.Round(anim.GetLayerWeight(1), 3), anim.GetBool("Smoke"), anim.GetBool("Attack")));
        }

        [Fact]
        public void CopyTransform_TurnsAWorldRotationOffsetAboutWorldAxes()
        {
            Engine.Reset();
            var copy = Copier(default);
            copy.From = At("Source", 0).transform;
            copy.From.rotation = Quaternion.Euler(0, 90, 0);
            (copy.RotationOffset, copy.RotationOffsetSpace) = (Quaternion.Euler(90, 0, 0), CopyTransformSpace.World);
            // The source faces +X, and a 90° pitch about world X leaves that forward unchanged.
            Engine.Frame();
            Assert.True(copy.transform.forward == Vector3.right);
        }

        /// <summary>
        /// Places the eyes at (0, 1.7, 0.2) and the bone at (0, 1.5, 0) under the model, then calls
        /// Center before returning.
        /// </summary>
        static CamerCenter Rig(Transform model)
        {
            var center = new GameObject("Rig").AddComponent<CamerCenter>();
            (center.Camera, center.Model, center.Bone) = (At("Eyes", 0, 1.7f, 0.2f).transform, model, At("Bone", 0, 1.5f).transform);
            center.Bone.SetParent(model);
            center.Center();
            return center;
        }

        /// <summary>
        /// Snapshot of game attack, UI quit and cursor state, boxed so one assert can compare it.
        /// </summary>
        static object Maps() => (Game.Attack.enabled, UI.Quit.enabled, Cursor.visible, Cursor.lockState);

        [Fact]
        public void InputManager_SwitchesMapsAndCursor_AndTheMainSceneStartsOnUI()
        {
            Engine.Reset();
            new GameObject("Menu").AddComponent<Menu>();
            InputManager.SwitchGame();
            // SwitchGame turns game input on and locks and hides the cursor; SwitchUI does the
            // reverse.
            Assert.Equal<object>((true, false, false, CursorLockMode.Locked), Maps());
            InputManager.SwitchUI();
            Assert.Equal<object>((false, true, true, CursorLockMode.None), Maps());
            InputManager.SwitchGame();
            // After one frame, the Menu object has put input back on UI.
            Engine.Frame();
            Assert.Equal<object>((false, true, true, CursorLockMode.None), Maps());
        }
    }
}
