/*
 * Spawns the blood-splat prefab on a struck unit part when an explosion deals damage with force
 * above 200, parented to the struck object. It then scales the clone's particle systems by a
 * strength that falls as explosion force rises and grows with the global BloodForce setting.
 */
using Landfall.TABS;
using UnityEngine;
using System;

namespace ZalneRen
{
    public class ExplosionSpawn_MC : ExplosionEffect
    {
        public GameObject objectToSpawn;

        void Start()
        {
        }
        public override void DoEffect(GameObject hit)
        {
            if (hit.GetComponent<Rigidbody>() && hit.transform.root.GetComponent<Unit>() && base.GetComponent<Explosion>().damage > 0f && base.GetComponent<Explosion>().force > 200f)
            {
                Quaternion spawnRotation = Quaternion.identity;

                // Example: force 300 with BloodForce 1 gives 100/300×6 = 2. Because force must
                // exceed 200, strength stays below 3×BloodForce before any random boost.
                float strength = 100f / base.GetComponent<Explosion>().force * 6f * UManager.BloodForce;

                GameObject go = Instantiate(objectToSpawn, hit.transform.position, spawnRotation, hit.transform);
                ParticleSystem[] systems = go.GetComponentsInChildren<ParticleSystem>();
                foreach (ParticleSystem particle in systems)
                {
                    if (UnityEngine.Random.Range(0f, 1f) > 0.8f)
                        strength *= UnityEngine.Random.Range(1f, 4f);

                    var main = particle.main;
                    var inherit = particle.inheritVelocity;

                    main.duration *= strength;
                    main.startSpeedMultiplier *= strength;
                    inherit.curveMultiplier *= strength;
                }
            }
        }
    }
}
