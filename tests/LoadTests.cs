/*
 * Checks the state right after the content and plugin load. The sword, arrow, moving projectile
 * and explosion spawners all point at the one template that Template reads from the sword. The
 * template sits hidden inside an inactive pool, and its four particle emitters are wired to the
 * plugin's materials.
 */
using System.Linq;
using Landfall.TABS;
using UnityEngine;
using Xunit;
using ZalneRen;

namespace Tests
{
    public class LoadTests : World
    {
        [Fact]
        public void SpawnersPointAtOneHiddenTemplate()
        {
            MeleeWeaponSpawn_MC melee = content.Sword.GetComponent<MeleeWeaponSpawn_MC>();
            Assert.Equal(MeleeWeaponSpawn.Pos.ContactPoint, melee.pos);
            // Assert.Single also proves the arrow and its children carry exactly one hit spawner.
            // The doubled objectToSpawn reaches the template through the spawner's wrapper field.
            Assert.Same(Template, Assert.Single(content.Arrow.GetComponentsInChildren<ProjectileHitSpawn_MC>()).objectToSpawn.objectToSpawn);
            Assert.Same(Template, content.MovingProjectile.GetComponent<ProjectileHitSpawn_MC>().objectToSpawn.objectToSpawn);
            Assert.Same(Template, content.Explosion.GetComponent<ExplosionSpawn_MC>().objectToSpawn);
            Assert.Null(content.StillProjectile.GetComponent<ProjectileHitSpawn_MC>());
            Assert.Null(content.Bow.GetComponent<ProjectileHitSpawn_MC>());

            // The template's parent is the pool, so an inactive pool keeps the template itself
            // from running.
            GameObject pool = Template.transform.parent.gameObject;
            Assert.Equal("MC_ObjectPool", pool.name);
            Assert.False(pool.activeSelf);
            Assert.Equal(HideFlags.HideAndDontSave, Template.hideFlags);

            ParticleSystem[] emitters = Template.GetComponentsInChildren<ParticleSystem>();
            // The expected order is the order GetComponentsInChildren returns, so index 0 is
            // midsplat and index 1 is decals.
            Assert.Equal(new[] { "midsplat", "decals", "tinysplats", "bigsplats" }, emitters.Select(e => e.gameObject.name));
            // midsplat has exactly one added sub-emitter, and it is the decals system.
            Assert.Same(emitters[1], emitters[0].subEmitters.added.Single().system);
            Assert.Same(plugin.midred, emitters[0].GetComponent<Renderer>().material);
            Assert.Same(plugin.darkred, emitters[1].GetComponent<Renderer>().material);
            Assert.Equal("particle-object-splat02", plugin.darkred.mainTexture.name);
        }
    }
}
