/*
 * Plays scenes in order from firstSceneIndex. For each scene it sets the integer "Scene" parameter
 * of every listed Animator to that scene's animationIndex, then waits for the scene's length
 * before going to the next. ApplyEvent fires events by index against the scene that Play has
 * reached. It shares currentScene with Play, and a matched event shows its messages through their
 * handlers and plays its sounds.
 */
using UnityEngine;
using TMPro;
using Obnerel.Extensions;
using Cysharp.Threading.Tasks;

namespace Obnerel.Cutscenes
{
    [System.Serializable]
    public class CutsceneMessage
    {
        public CutsceneMessageHandler handler;
        public string who;
        public string message;
    }

    [System.Serializable]
    public class CutsceneEvent
    {
        public int eventIndex;
        public CutsceneMessage[] messages;
        public AudioSource[] sounds;
    }

    [System.Serializable]
    public class CutsceneScene
    {
        public int animationIndex;
        public float length;
        public CutsceneEvent[] cutsceneEvents;
    }
    public class Cutscene : MonoBehaviour
    {
        public bool playOnAwake;

        public Animator[] anims;
        public CutsceneScene[] scenes;

        public int firstSceneIndex;

        private static readonly int SceneHash = Animator.StringToHash("Scene");
        protected int currentScene;

        public void Start()
        {
            if (playOnAwake)
                Play();
        }

        /// <summary>
        /// As async void, Play returns at the first await, and callers cannot await the sequence. A
        /// firstSceneIndex at or beyond scenes.Length plays nothing.
        /// </summary>
        public async void Play()
        {
            currentScene = firstSceneIndex;
            while (currentScene < scenes.Length)
            {
                foreach (var anim in anims)
                    anim.SetInteger(SceneHash, scenes[currentScene].animationIndex);

                // The scene length is in seconds and is converted by the
                // ConvertSecondsToMiliseconds extension before the delay.
                await UniTask.Delay(scenes[currentScene].length.ConvertSecondsToMiliseconds());

                currentScene++;
            }
        }

        /// <summary>
        /// Only events of the current scene are searched, and every event with a matching
        /// eventIndex fires, so duplicate indices all run in list order.
        /// </summary>
        public void ApplyEvent(int eventIndex)
        {
            foreach (var _event in scenes[currentScene].cutsceneEvents)
            {
                if (_event.eventIndex == eventIndex)
                {
                    // Null or empty message and sound arrays are skipped, so an event may carry
                    // only messages, only sounds or neither.
                    if (_event.messages != null && _event.messages.Length > 0)
                        foreach (var message in _event.messages)
                            message.handler.ShowMessage(message.who, message.message);

                    if (_event.sounds != null && _event.sounds.Length > 0)
                        foreach (var sound in _event.sounds)
                            sound.Play();
                }
            }
        }
    }
}
