// Stand-in for the smaller Unity modules the scripts use: UnityEngine.SceneManagement,
// UnityEngine.Video (VideoModule), UnityEngine.AI (AIModule: a NavMeshAgent that walks straight),
// UnityEngine.Events, CanvasGroup (UIModule) and UnityEngine.UI (the UGUI package).
using System;
using System.Collections.Generic;
using Stubs;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public int buildIndex { get; internal set; }
    }

    public static class SceneManager
    {
        internal static int buildIndex;

        public static Scene GetActiveScene() => new() { buildIndex = buildIndex };

        /// <summary>The current scene's objects go at the end of the frame; the new scene is empty.</summary>
        public static void LoadScene(int sceneBuildIndex)
        {
            Engine.UnloadScene();
            buildIndex = sceneBuildIndex;
        }
    }
}

namespace UnityEngine.Video
{
    /// <summary>Plays from Play until Stop: the host stops it where the video would end.</summary>
    public class VideoPlayer : Behaviour
    {
        public bool isPlaying { get; private set; }

        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
    }
}

namespace UnityEngine.AI
{
    /// <summary>Walks straight toward its destination at its speed each frame while enabled.</summary>
    public class NavMeshAgent : Behaviour
    {
        Vector3? destination;

        public float speed = 3.5f;
        public Vector3 velocity { get; private set; }

        public bool SetDestination(Vector3 target)
        {
            destination = target;
            return true;
        }

        /// <summary>Run by the frame loop after Update; a disabled agent drops its path.</summary>
        internal void Move(float deltaTime)
        {
            if (!enabled || destination == null)
            {
                destination = null;
                velocity = Vector3.zero;
                return;
            }
            Vector3 offset = destination.Value - transform.position;
            float step = speed * deltaTime;
            if (offset.magnitude <= step)
            {
                transform.position = destination.Value;
                destination = null;
                velocity = Vector3.zero;
                return;
            }
            velocity = offset.normalized * speed;
            transform.position += velocity * deltaTime;
        }
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    [Serializable]
    public class UnityEvent
    {
        readonly List<UnityAction> listeners = new();

        public void AddListener(UnityAction call) => listeners.Add(call);
        public void RemoveListener(UnityAction call) => listeners.Remove(call);

        public void Invoke()
        {
            foreach (var listener in listeners.ToArray())
                listener();
        }
    }
}

namespace UnityEngine
{
    public class CanvasGroup : Behaviour { }
}

namespace UnityEngine.UI
{
    public class Image : Behaviour
    {
        public Sprite sprite;
    }

    public class Slider : Behaviour
    {
        public float value;
    }
}
