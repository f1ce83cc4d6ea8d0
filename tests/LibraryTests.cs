using System;
using Obnerel.AssetsManagement;
using Obnerel.Extensions;
using Stubs;
using UnityEngine;
using Xunit;
using static Obnerel.Extensions.MathE;

namespace Tests
{
    public class LibraryTests
    {
        [Fact]
        public void Library_CallsGiveTheirResults()
        {
            Engine.Reset();
            var wall = new GameObject("Wall").AddComponent<BoxCollider>();
            var probe = new GameObject("Probe").AddComponent<SphereCollider>();
            probe.transform.position = new Vector3(0.9f, 0, 0);
            var asset = ScriptableObject.CreateInstance<ContainerSOPolymorphic<ArgumentException, Exception>>();
            asset.value = new();
            // Going from 0 toward 5 at speed 2 for 0.5 s gives 1. EaseIn at half time gives 0.25
            // of 10. The overlap count of 2 covers the wall and the probe itself.
            Assert.Equal((1f, 2.5f, 2), (0f.LerpToSpeed(5, 0.5f, 2), 0f.LerpTo(10, 0.5f, 1, InterpolationType.EaseIn), probe.OverlapColliderNonAlloc(new Collider[4])));
            Assert.True(new Vector2(1, 2).Flatten() == new Vector3(1, 0, 2) && new Vector3(3, 4, 5).Flatten() == new Vector3(3, 0, 5) && new Vector3(3, 4, 0).ClampMagnitude() == new Vector3(0.6f, 0.8f, 0));
            // Mask 8 has only bit 3 set. 0.0027 s comes out as 2 ms, with the fraction dropped.
            Assert.Equal((wall, true, false, 2, true), (new object[] { 1, wall }.FindByType<Collider>(), ((LayerMask)8).HasLayer(3), ((LayerMask)8).HasLayer(2), 0.0027f.ConvertSecondsToMiliseconds(), probe.CheckCollider()));
            Assert.Same(asset.value, ((ContainerSO<Exception>)asset).Value);
        }

        [Fact]
        public void Interpolation_EveryCurveMapsZeroToZeroAndOneToOne_AndClamps()
        {
            foreach (InterpolationType curve in Enum.GetValues<InterpolationType>())
            {
                Assert.Equal(0, 0f.LerpTo(1, 0, 1, curve), 6);
                Assert.Equal(1, 0f.LerpTo(1, 1, 1, curve), 6);
            }
            // EaseIn at time 0.5 of duration 2 gives 0.25 squared, 0.0625. A time past the
            // duration clamps to the end, and a zero duration returns the target.
            Assert.Equal((0.0625f, 1f, 1f), (0f.LerpTo(1, 0.5f, 2, InterpolationType.EaseIn), 0f.LerpTo(1, 3, 2, InterpolationType.Cubic), 0f.LerpTo(1, 0, 0)));
        }

        [Fact]
        public void LerpToSpeed_SnapsWithoutOvershoot_AndTakesEachDirectionsSpeed()
        {
            Assert.Equal((0.5f, 4f, 1f), (0f.LerpToSpeed(0.5f, 1, 10), 0f.LerpToSpeed(4, 1, 0), 0.5f.LerpToSpeed(1, 1, -1)));
            // This overload takes separate rising and falling speeds. Rising 0→1 for 0.5 s at 0.5
            // gives 0.25, and falling 1→0 for 0.25 s at 2 gives 0.5. A zero speed in the direction
            // of travel holds the value, but when both speeds are zero the value snaps to the
            // target.
            Assert.Equal((0.25f, 0.5f, 0f, 1f, 0.3f), (0f.LerpToSpeed(1, 0.5f, 0.5f, 2), 1f.LerpToSpeed(0, 0.25f, 0.5f, 2), 0f.LerpToSpeed(1, 1, 0, 1), 1f.LerpToSpeed(0, 1, 1, 0), 0f.LerpToSpeed(0.3f, 1, 0, 0)));
        }

        [Fact]
        public void PhysicsE_QueriesEachColliderShape_AndRejectsOthers()
        {
            Engine.Reset();
            new GameObject("Wall").AddComponent<BoxCollider>().transform.position = new Vector3(2, 0, 0);
            var probe = new GameObject("Probe") { layer = 3 };
            var sphere = probe.AddComponent<SphereCollider>();
            (sphere.center, sphere.radius) = (Vector3.right, 0.6f);
            var wheel = probe.AddComponent<WheelCollider>();
            (wheel.center, wheel.radius) = (Vector3.right, 0.4f);
            var capsule = probe.AddComponent<CapsuleCollider>();
            (capsule.height, capsule.direction) = (3.2f, 0);
            var box = probe.AddComponent<BoxCollider>();
            box.size = new Vector3(3.2f, 1, 1);
            var hits = new Collider[4];
            // The wall spans x 1.5 to 2.5. The radius-0.6 sphere at x 1, and the 3.2-long capsule
            // and box on X, reach 1.6 and hit it; the 0.4 wheel reaches only 1.4. Mask 1 leaves
            // out the probe's own layer-3 colliders.
            Assert.Equal((1, 0, 1, 1), (sphere.OverlapColliderNonAlloc(hits, 1), wheel.OverlapColliderNonAlloc(hits, 1), capsule.OverlapColliderNonAlloc(hits, 1), box.OverlapColliderNonAlloc(hits, 1)));
            Assert.Equal((true, false, true), (wheel.CheckCollider(1, centerOffset: new Vector3(0.2f, 0, 0)), sphere.CheckCollider(1, tolerance: 0.5f), capsule.CheckCollider(1, tolerance: 0.5f)));
            // Direction 1 stands the capsule along Y, so only its radius reaches across X.
            capsule.direction = 1;
            Assert.Equal(0, capsule.OverlapColliderNonAlloc(hits, 1));
            // The 90° yaw turns the box's long side onto Z, away from the wall.
            probe.transform.rotation = Quaternion.Euler(0, 90, 0);
            Assert.False(box.CheckCollider(1));
            Assert.Throws<NotSupportedException>(() => probe.AddComponent<Collider>().OverlapColliderNonAlloc(hits));
        }

        [Fact]
        public void FindByType_GenericTakesSubtypes_ExactTypeSkipsThem()
        {
            var (derived, plain) = (new ArgumentException(), new Exception());
            object[] items = { 1, derived, plain };
            Assert.Same(derived, items.FindByType<Exception>());
            // The generic lookup returned the derived item because it comes first; the Type
            // overload matches only the exact type.
            Assert.Same(plain, items.FindByType(typeof(Exception)));
            Assert.Null(items.FindByType(typeof(string)) ?? items.FindByType<string>());
        }
    }
}
