/*
 * Fires melee, projectile and explosion hits at a unit's torso and at plain objects. Afterwards it
 * counts the splats placed under each hit transform and checks their scale against an expected
 * strength. Each expected strength is written as a product ending in the factor 10, the BloodForce
 * set in the constructor, and each one works out to 10. AssertOneSplat also confirms that the
 * template's first emitter keeps its built values after a splat is made.
 */
using Example;
using Landfall.TABS;
using UnityEngine;
using Xunit;
using ZalneRen;

namespace Tests
{
    public class SpawnerTests : World
    {
        /// <summary>
        /// xUnit builds a new instance for every test, so each test gets its own torso at (0, 1,
        /// 5).
        /// </summary>
        readonly Collider torso = Host.PlaceUnit(new Vector3(0, 1, 5));

        public SpawnerTests()
        {
            // The slider's top: a spawner that leaves BloodForce out falls below the range below.
            UManager.BloodForce = 10f;
        }

        /// <summary>
        /// One splat under the transform, its first emitter scaled by the strength with at most one
        /// random boost of up to four, and the template still as it was built.
        /// </summary>
        Transform AssertOneSplat(Transform under, float strength)
        {
            Transform splat = Assert.Single(Host.Splats(under));
            // The scale must be the strength times 1 to 4, with a small tolerance at each end: a
            // strength of 10 gives 9.99 to 40.01.
            Assert.InRange(Host.Scale(splat, Template), strength * 0.999f, strength * 4.001f);
            // The first ParticleSystem in the template is midsplat, and its values are checked
            // here against their built numbers.
            ParticleSystem midsplat = Template.transform.GetComponentInChildren<ParticleSystem>();
            Assert.Equal(0.08f, midsplat.main.duration);
            Assert.Equal(1.3f, midsplat.main.startSpeedMultiplier);
            Assert.Equal(0.4f, midsplat.inheritVelocity.curveMultiplier);
            return splat;
        }

        [Fact]
        public void MeleeSplatsAtTheContactPointOncePerCooldown()
        {
            GameObject sword = Host.Place(content.Sword, new Vector3(0, 1, 4));
            Vector3 point = new Vector3(0, 1.2f, 4.8f);
            Host.MeleeHit(sword, torso, point, 70f);
            // The first hit leaves no splat.
            Assert.Empty(Host.Splats(torso.transform));

            for (int frame = 0; frame < 6; frame++)
            {
                Engine.RunFrame(0.02f);
            }
            // After six 0.02 s frames, 0.12 s in all, the first of these two back-to-back hits
            // makes the one splat that AssertOneSplat allows.
            Host.MeleeHit(sword, torso, point, 70f);
            Host.MeleeHit(sword, torso, point, 70f);
            // 100 / 70 × 0.7 × 10 = 10. The positions are compared as strings, which rounds both
            // vectors to the same default format.
            Assert.Equal(point.ToString(), AssertOneSplat(torso.transform, 100f / 70f * 0.7f * 10f).position.ToString());
        }

        [Fact]
        public void ProjectileSplatsOnlyOnAUnit()
        {
            GameObject arrow = Host.Place(content.Arrow, Vector3.zero);
            Collider ground = new GameObject("Ground").AddComponent<Collider>();
            // A bare collider is not a unit, so the hit reports false and places nothing under it.
            Assert.False(Host.ProjectileHit(arrow, ground));
            Assert.Empty(Host.Splats(ground.transform));

            Assert.True(Host.ProjectileHit(arrow, torso));
            // 100 / 40 × 0.4 × 10 = 10.
            AssertOneSplat(torso.transform, 100f / 40f * 0.4f * 10f);
        }

        [Fact]
        public void ExplosionSplatsOnlyOnAUnitAndStandsAfterAMiss()
        {
            GameObject blast = Host.Place(content.Explosion, Vector3.zero);
            GameObject crate = new GameObject("Crate");
            crate.AddComponent<Rigidbody>();
            Host.ExplosionHit(blast, crate);
            // Unity's bool conversion is true only while the object is not destroyed, so the blast
            // survives the miss on the crate.
            Assert.True(blast);
            Assert.Empty(Host.Splats(crate.transform));
            Host.ExplosionHit(blast, torso.gameObject);
            // 100 / 600 × 6 × 10 = 10.
            AssertOneSplat(torso.transform, 100f / 600f * 6f * 10f);

            GameObject weak = Host.Place(content.Explosion, Vector3.zero);
            weak.GetComponent<Explosion>().force = 200f;
            Host.ExplosionHit(weak, torso.gameObject);
            Assert.True(weak);
            // With its force set to 200, the second blast survives its hit and adds no splat, so
            // the torso still holds only the first.
            Assert.Single(Host.Splats(torso.transform));
        }
    }
}
