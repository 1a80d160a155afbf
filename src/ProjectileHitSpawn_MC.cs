/*
 * Spawns the blood-splat prefab when a projectile hits a collider whose rigidbody belongs to a
 * Unit, parented to the hit transform, and returns true only when it spawned. Particle scaling
 * follows the same strength scheme as the melee and explosion effects, here based on the
 * projectile's current speed.
 */
using Landfall.TABS;
using UnityEngine;
using System;

namespace ZalneRen
{
	public class ProjectileHitSpawn_MC : ProjectileHitEffect
	{

		public ObjectToSpawn objectToSpawn;
		
		void Start()
		{
		}
		
		public override bool DoEffect(HitData hit)
		{
			if (hit.collider && hit.collider.attachedRigidbody && hit.collider.attachedRigidbody.transform.root.GetComponent<Unit>())
			{
				Quaternion spawnRotation = Quaternion.identity;
				if (objectToSpawn.spawnRotation == ObjectToSpawn.SpawnRotation.Forward)
				{
					spawnRotation = Quaternion.LookRotation(base.transform.forward);
				}
				if (objectToSpawn.spawnRotation == ObjectToSpawn.SpawnRotation.TowardsProjectile)
				{
					spawnRotation = Quaternion.LookRotation(hit.normal);
				}

				// Example: speed 40 with BloodForce 1 gives 100/40×0.4 = 1.0, so faster
				// projectiles give weaker splats.
				float strength = 100f / base.GetComponent<MoveTransform>().velocity.magnitude * 0.4f * UManager.BloodForce;

				GameObject go = Instantiate(objectToSpawn.objectToSpawn, hit.transform.position, spawnRotation, hit.transform);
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
				return true;
			}
			return false;
		}
	}
}
