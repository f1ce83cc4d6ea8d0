/*
 * Builds a complete level from code for the example program and tests to drive. Build resets the
 * engine, loads build index 1 and registers shared resources through Assets, then Make creates
 * every parentless object inactive, adds components and points their fields at one another. Build
 * activates the roots only after all the wiring is done, so each component's Awake already sees
 * its references. The static helpers attach colliders, sounds, texts, renderers and effect
 * prefabs, the public fields hand the finished components to callers, and Sounds reports what the
 * SoundPlayer objects hold.
 */
using System;
using System.Collections.Generic;
using Obnerel.Gameplay;
using Obnerel.Gameplay.Dialogs;
using Obnerel.Gameplay.EnvironmentManagement;
using Stubs;
using TMPro;
using Unity.Cinemachine;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Example
{
    /// <summary>
    /// One level scene, joined as the game's scenes join its classes: the game manager with its
    /// music, the player on a ground under a low ceiling, a wooden target, a Human, a dialog with
    /// its UI, the menu and the mana HUD. Art is blank placeholders. The tests build it too.
    /// </summary>
    public class GameScene
    {
        /// <summary>
        /// Layer given to the player root in MakePlayer. WorldLayers is this bit cleared: 1
        /// &lt;&lt; 3 is 8, so the mask keeps every bit but 8, and the player's own capsules and
        /// feet sphere stay out of its ground, obstacle and attack checks.
        /// </summary>
        public const int PlayerLayer = 3;
        /// <summary>Every layer but the player's: what attacks hit and the player stands on.</summary>
        public static readonly int WorldLayers = ~(1 << PlayerLayer);

        public GameManager GameManager;
        public MusicManager Music;
        public EntityPlayer Player;
        public AbillityMovement Movement;
        public AbillityCollisioner Collisioner;
        public AbillityAmmunition Ammunition;
        public AbillityAnimator Animator;
        public AbillityAnimatorProxy AnimatorProxy;
        public AbillityHealth Health;
        public Transform Head;
        public DamageTarget Target;
        public Human Human;
        public HumanAnimationProxy HumanProxy;
        public FaceHandler HumanFace;
        public Dialog Dialog;
        public DialogUI DialogUI;
        public CinemachineCamera PlayerCamera;
        public CinemachineCamera PhraseCamera;
        public Menu Menu;
        public ManaUI ManaUI;
        public Sword Sword;
        public Cigarette Cigarette;

        /// <summary>
        /// Parentless objects made through Make, held inactive until Build turns them on in
        /// creation order; children are not listed because they wake with their root.
        /// </summary>
        readonly List<GameObject> roots = new();

        /// <summary>
        /// A fresh scene at build index 1. Objects are made inactive and wired first, then woken
        /// together, as Unity loads a scene.
        /// </summary>
        public static GameScene Build()
        {
            Engine.Reset();
            SceneManager.LoadScene(1);
            var scene = new GameScene();
            // Resources are registered before any root is activated, so a component that loads
            // them when it wakes can already find them.
            scene.Assets();
            scene.Make();
            // Activation follows creation order, so GameManager wakes first and MusicManager's
            // Awake sets the static instance that SetMusic uses before the player, Human, UI and
            // Dialog roots wake.
            foreach (var root in scene.roots)
                root.SetActive(true);
            return scene;
        }

        /// <summary>
        /// Types go to the GameObject constructor, so a RectTransform passed here replaces the
        /// plain Transform from the start. Without a parent the object is made inactive and listed
        /// as a root; with one it is attached keeping its local values. position is local, so Head
        /// at (0, 1.6, 0) sits 1.6 above the player's feet.
        /// </summary>
        GameObject Make(string name, Transform parent = null, Vector3 position = default, params Type[] types)
        {
            var gameObject = new GameObject(name, types);
            if (parent == null)
            {
                gameObject.SetActive(false);
                roots.Add(gameObject);
            }
            else
                gameObject.transform.SetParent(parent, false);
            gameObject.transform.localPosition = position;
            return gameObject;
        }

        /// <summary>
        /// center and size are in the object's local space: the ground's centre at y -0.5 with
        /// height 1 puts its top face at y 0, where the player stands.
        /// </summary>
        static T Box<T>(GameObject gameObject, Vector3 center, Vector3 size) where T : BoxCollider
        {
            var box = gameObject.AddComponent<T>();
            box.center = center;
            box.size = size;
            return box;
        }

        /// <summary>
        /// Adds an AudioSource whose clip Engine.Clip makes from the name and a length of 0.5
        /// unless one is given.
        /// </summary>
        static AudioSource Source(GameObject gameObject, string clip, float length = 0.5f)
        {
            var source = gameObject.AddComponent<AudioSource>();
            source.clip = Engine.Clip(clip, length);
            return source;
        }

        static T Text<T>(GameObject gameObject) where T : TMP_Text => gameObject.AddComponent<T>();

        static Renderer Renderer(GameObject gameObject, string material)
        {
            var renderer = gameObject.AddComponent<Renderer>();
            renderer.sharedMaterial = new Material((Shader)null) { name = material };
            return renderer;
        }

        /// <summary>
        /// Every effect prefab carries a ParticleDestroyer, the type the example counts after an
        /// attack.
        /// </summary>
        static GameObject Particle(string name)
        {
            var particle = Engine.Prefab(name);
            particle.AddComponent<ParticleDestroyer>();
            return particle;
        }

        /// <summary>Resources are loaded once a run, as Unity's are, so they go in once.</summary>
        void Assets()
        {
            // Resources.Load finds the SoundPlayer once an earlier build has registered it, so a
            // second Build in the same run skips all three registrations.
            if (Resources.Load<SoundPlayer>("SoundPlayer") == null)
            {
                var soundPlayer = Engine.Prefab("SoundPlayer");
                soundPlayer.AddComponent<SoundPlayer>().source = soundPlayer.AddComponent<AudioSource>();
                Engine.AddResource("SoundPlayer", soundPlayer);

                var sword = ScriptableObject.CreateInstance<Sword>();
                sword.name = "Katana";
                sword.material = new Material((Shader)null) { name = "Steel" };
                sword.damageMultiplier = 1.5f;
                Engine.AddResource("Items/Katana", sword);

                var cigarette = ScriptableObject.CreateInstance<Cigarette>();
                cigarette.name = "Red";
                Engine.Set(cigarette, "Id", 3);
                cigarette.material = new Material((Shader)null) { name = "Paper" };
                Engine.AddResource("Items/Red", cigarette);
            }
            // Read on every build, even when registration was skipped; index 0 needs each list to
            // hold at least one item.
            Sword = Sword.Swords[0];
            Cigarette = Cigarette.Cigarettes[0];
        }

        void Make()
        {
            // Game manager and music: track 0 calm, 1 dead, 2 fight.
            var manager = Make("GameManager");
            Music = manager.AddComponent<MusicManager>();
            Music.source = manager.AddComponent<AudioSource>();
            Music.music = new[] { Engine.Clip("calm", 60), Engine.Clip("dead", 60), Engine.Clip("fight", 60) };
            // Indices into music: agressiveMusic 2 picks the fight clip, and defaultMusic, left at
            // 0, picks the calm one. PlayMusic indexes the array directly, so an index above 2
            // throws.
            Music.agressiveMusic = 2;
            GameManager = manager.AddComponent<GameManager>();
            GameManager.musicManager = Music;

            // Ground at y 0, and a ceiling at x 10 that only a crouching player passes under.
            Box<BoxCollider>(Make("Ground"), new Vector3(0, -0.5f, 0), new Vector3(100, 1, 100));
            // The ceiling spans x 9 to 11 and y 1.3 to 1.7. The standing capsule reaches from 0.1
            // to 1.9 and so overlaps it, while the crouching one ends at 1.2, below it.
            Box<BoxCollider>(Make("Ceiling"), new Vector3(10, 1.5f, 0), new Vector3(2, 0.4f, 2));

            MakePlayer();

            // The target's box covers z 1.5 to 2.5 and y 0 to 2, in front of a player standing at
            // the origin facing +z.
            var target = Make("Target", null, new Vector3(0, 0, 2));
            Box<BoxCollider>(target, new Vector3(0, 1, 0), new Vector3(1, 2, 1));
            Target = target.AddComponent<DamageTarget>();
            Engine.Set(Target, "Material", DamageRecieverMaterial.Wood);

            MakeHuman();
            MakeUI();
        }

        void MakePlayer()
        {
            var player = Make("Player");
            // Only the root gets the player layer; children made below, such as AttackReach and
            // Model, keep the default layer and so stay inside WorldLayers.
            player.layer = PlayerLayer;
            // AbillityMovement finds the collisioner and camera through its entity at init, and
            // Entity gathers abilities from this object and its children when it wakes, so each
            // ability must be added before Build activates the root.
            Player = player.AddComponent<EntityPlayer>();
            player.AddComponent<AbillityInputPlayer>();
            Movement = player.AddComponent<AbillityMovement>();
            Collisioner = player.AddComponent<AbillityCollisioner>();
            Ammunition = player.AddComponent<AbillityAmmunition>();
            Animator = player.AddComponent<AbillityAnimator>();
            Health = player.AddComponent<AbillityHealth>();
            var camera = player.AddComponent<AbillityCamera>();

            // Body colliders start 0.1 above the feet, as a character's step offset does.
            var stand = player.AddComponent<CapsuleCollider>();
            (stand.center, stand.height, stand.radius) = (new Vector3(0, 1, 0), 1.8f, 0.3f);
            // Starts disabled: Stand indexes the first collider, so BodyPosition's default is
            // Stand and only the standing capsule is on until TrySetBodyPosition switches.
            var crouch = player.AddComponent<CapsuleCollider>();
            (crouch.center, crouch.height, crouch.radius, crouch.enabled) = (new Vector3(0, 0.65f, 0), 1.1f, 0.3f, false);
            // A trigger, so it blocks nothing, and the ground check ignores triggers it touches.
            // With centre 0.1 and radius 0.15 it reaches down to y -0.05, just into the ground,
            // whenever the feet rest at y 0.
            var feet = player.AddComponent<SphereCollider>();
            (feet.center, feet.radius, feet.isTrigger) = (new Vector3(0, 0.1f, 0), 0.15f, true);
            Collisioner.groundCheck = feet;
            // Indexed by BodyPosition: Stand at 0, Crouch at 1. Only these two postures have a
            // collider here.
            Collisioner.bodyColliders = new Collider[] { stand, crouch };
            Collisioner.groundLayers = Collisioner.obstacleLayers = WorldLayers;

            // AbillityMovement yaws the player root and pitches this Head, so the camera under it
            // follows both.
            Head = camera.head = Make("Head", player.transform, new Vector3(0, 1.6f, 0)).transform;
            var eyes = Make("MainCamera", Head);
            eyes.tag = "MainCamera";
            eyes.AddComponent<Camera>();
            PlayerCamera = eyes.AddComponent<CinemachineCamera>();
            eyes.AddComponent<EnvironmentHandlerCinemachineCamera>().cam = PlayerCamera;

            var attack = Make("AttackReach", player.transform);
            // The reach box spans z 0.4 to 2.0 and x -0.5 to 0.5 in front of the player, so at the
            // origin facing +z it overlaps the target's box from z 1.5.
            Ammunition.attackCollider = Box<BoxCollider>(attack, new Vector3(0, 1, 1.2f), new Vector3(1, 1.5f, 1.6f));
            Ammunition.attackCollider.enabled = false;
            Ammunition.attackLayers = WorldLayers;
            // The impulse source sits on the camera object; the example prints its ImpulseCount
            // after a hit.
            Ammunition.attackImpulse = eyes.AddComponent<CinemachineImpulseSource>();
            Ammunition.mainCamera = eyes.transform;
            Ammunition.swordRenderer = Renderer(Make("Sword", player.transform), "Sword");
            Ammunition.cigaretteRenderer = Renderer(Make("Cigarette", player.transform), "Cigarette");
            Ammunition.particleWood = Particle("WoodChips");
            Ammunition.particleStone = Particle("StoneDust");
            Ammunition.particleMetal = Particle("Sparks");
            Ammunition.particleMeat = Particle("Blood");
            Ammunition.hitNothing = Engine.Clip("hitNothing", 0.5f);
            Ammunition.hitWood = Engine.Clip("hitWood", 0.5f);
            Ammunition.hitStone = Engine.Clip("hitStone", 0.5f);
            Ammunition.hitMetal = Engine.Clip("hitMetal", 0.5f);
            Ammunition.hitMeat = Engine.Clip("hitMeat", 0.5f);
            Ammunition.blockSound = Engine.Clip("block", 0.5f);
            Ammunition.parrySound = Engine.Clip("parry", 0.5f);
            Ammunition.smokeStartSound = Engine.Clip("lighter", 0.5f);

            var model = Make("Model", player.transform);
            Animator.Anims = new[] { model.AddComponent<UnityEngine.Animator>() };
            // Animation events call methods on the Animator's own object, which is why the proxy
            // sits on the model; the example calls its FinishEquip and FinishAttack itself.
            AnimatorProxy = model.AddComponent<AbillityAnimatorProxy>();
            AnimatorProxy.anim = Animator;
            Animator.SwordRenderers = new[] { Ammunition.swordRenderer };
            Animator.glasses = Make("Glasses", model.transform);
            Animator.cloak = Make("Cloak", model.transform);
            Animator.equipSound = Engine.Clip("equip", 0.5f);
            Animator.equipNoCloakSound = Engine.Clip("equipNoCloak", 0.5f);
            Animator.dequipSound = Engine.Clip("dequip", 0.5f);
            Animator.dequipNoCloakSound = Engine.Clip("dequipNoCloak", 0.5f);
        }

        void MakeHuman()
        {
            var human = Make("Human", null, new Vector3(0, 0, 6));
            Box<BoxCollider>(human, new Vector3(0, 0.9f, 0), new Vector3(0.8f, 1.8f, 0.8f));
            Human = human.AddComponent<Human>();
            Human.Player = Player;
            Human.Agent = human.AddComponent<NavMeshAgent>();
            (Human.AttackSpeed, Human.CalmSpeed, Human.PanicSpeed, Human.CanAttack) = (3, 1, 4, true);
            Human.AttackSource = Source(human, "humanHit");
            Human.BlockSource = Source(human, "humanBlock");
            Human.DeadSource = Source(human, "humanDead");
            Human.ExitPortal = Make("ExitPortal", null, new Vector3(0, 0, 30)).transform;
            Human.DeadParticle = Particle("Soul");
            (Human.DeadEmissionColor, Human.DeadColorTime, Human.DeadColorAfterTime) = (new Color(1, 0.2f, 0.2f), 0.5f, 0.2f);

            var model = Make("HumanModel", human.transform);
            Human.Anim = model.AddComponent<UnityEngine.Animator>();
            HumanProxy = model.AddComponent<HumanAnimationProxy>();
            HumanProxy.human = Human;
            // The one Skin renderer serves both as the dead-colour renderer and as the face
            // renderer set below.
            Human.DeadRenderers = new[] { Renderer(model, "Skin") };
            Human.Weapon = Make("Club", model.transform);
            HumanFace = model.AddComponent<FaceHandler>();
            HumanFace.faceRenderer = Human.DeadRenderers[0];
        }

        void MakeUI()
        {
            var canvas = Make("Canvas", null, default, typeof(RectTransform));

            var ui = Make("DialogUI", canvas.transform);
            DialogUI = ui.AddComponent<DialogUI>();
            DialogUI.dialogUI = Make("DialogPanel", canvas.transform, default, typeof(RectTransform));
            ((RectTransform)DialogUI.dialogUI.transform).sizeDelta = new Vector2(1920, 1080);
            DialogUI.dialogUIDefault = Make("Default", DialogUI.dialogUI.transform);
            DialogUI.dialogUICloud = Make("Cloud", DialogUI.dialogUI.transform, default, typeof(RectTransform));
            DialogUI.choiseRoot = Make("Choises", DialogUI.dialogUI.transform).transform;
            DialogUI.whoTexts = new TMP_Text[] { Text<TextMeshProUGUI>(Make("Who", DialogUI.dialogUIDefault.transform)) };
            DialogUI.messageTexts = new TMP_Text[] { Text<TextMeshProUGUI>(Make("Message", DialogUI.dialogUIDefault.transform)) };
            DialogUI.charsAppearanceSpeed = 20;
            DialogUI.typeSound = Source(ui, "type", 0.05f);
            var choise = Engine.Prefab("Choise");
            DialogUI.choisePrefab = choise.AddComponent<DialogChoiseUI>();
            DialogUI.choisePrefab.message = Text<TextMeshProUGUI>(choise);

            var phraseCamera = Make("PhraseCamera", canvas.transform);
            PhraseCamera = phraseCamera.AddComponent<CinemachineCamera>();
            // Switched off on its own object, so it stays off when the canvas root is activated;
            // the first phrase's override names this camera.
            phraseCamera.SetActive(false);
            Dialog = Make("Dialog").AddComponent<Dialog>();
            // Three phrases in order: the Human greets with a face offset and FOV and camera
            // overrides, the player answers with two choices whose events are empty, and a closing
            // line skips itself after 0.5 seconds with its cloud anchored to the Human.
            Dialog.phrases = new[]
            {
                new Phrase { who = "Human", message = "Hello there.", faceOverride = HumanFace, face = new Vector2(0.25f, 0), overrides = PhraseOverrides.FOV | PhraseOverrides.Camera, cameraOverrided = PhraseCamera },
                new Phrase { who = "Player", message = "Fight?", hasChoise = true, choises = new[] { new Choise { message = "Yes", onChoise = new UnityEvent() }, new Choise { message = "No", onChoise = new UnityEvent() } } },
                new Phrase { who = "Human", message = "Bye.", autoSkip = true, autoSkipTime = 0.5f, cloudPoint = Human.transform },
            };

            var menu = Make("Menu", canvas.transform);
            Menu = menu.AddComponent<Menu>();
            Menu.sens = menu.AddComponent<Slider>();
            Menu.pauseMenu = Make("PausePanel", menu.transform);
            Menu.inventoryMenu = Make("InventoryPanel", menu.transform);
            Menu.pauseMenu.SetActive(false);
            Menu.inventoryMenu.SetActive(false);

            var mana = Make("Mana", canvas.transform);
            ManaUI = mana.AddComponent<ManaUI>();
            ManaUI.manaImage = mana.AddComponent<Image>();
            ManaUI.hp = 4;
            ManaUI.healSprites = new Sprite[5];
            for (var i = 0; i < 5; i++)
                ManaUI.healSprites[i] = Engine.Asset<Sprite>("mana" + i);
        }

        /// <summary>The sounds SoundPlayer is playing now, by clip name.</summary>
        public static string Sounds()
        {
            // Every active SoundPlayer found is listed by its source's resource name, playing or
            // not; two players give a row such as "block, parry", and none gives "none".
            var names = new List<string>();
            foreach (var player in Object.FindObjectsOfType<SoundPlayer>())
                names.Add(player.source.resource.name);
            return names.Count == 0 ? "none" : string.Join(", ", names);
        }
    }
}
