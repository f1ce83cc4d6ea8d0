// Stand-in for Unity.Cinemachine: a camera whose lens keeps its field of view, and an impulse
// source that counts the impulses it was asked for. Nothing moves or shakes a camera.
using UnityEngine;

namespace Unity.Cinemachine
{
    public struct LensSettings
    {
        public float FieldOfView;
    }

    public class CinemachineCamera : Behaviour
    {
        public LensSettings Lens = new() { FieldOfView = 60 };
    }

    public class CinemachineImpulseSource : Behaviour
    {
        /// <summary>How many impulses were generated: the stand-in's record, not Cinemachine's API.</summary>
        public int ImpulseCount { get; private set; }

        public void GenerateImpulse() => ImpulseCount++;
    }
}
