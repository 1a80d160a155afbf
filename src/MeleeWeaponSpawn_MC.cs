/*
 * Spawns the blood-splat prefab at a melee weapon's collision point, parented to the struck
 * transform, at most once per cd seconds. Update accumulates elapsed time into counter, and each
 * accepted hit resets it, so counter gates DoEffect. Each particle system in the clone then has
 * its duration, start speed and inherited-velocity multiplier scaled by a strength that shrinks as
 * the impulse grows.
 */
using Landfall.TABS;
using UnityEngine;
using System;

namespace ZalneRen
{
    public class MeleeWeaponSpawn_MC : CollisionWeaponEffect
    {
        public MeleeWeaponSpawn.Rot rot;

        public MeleeWeaponSpawn.Pos pos;

        public GameObject objectToSpawn;

        public float cd = 0.1f;

        private float counter;

        public enum Pos
        {
            TransformPos,
            ContactPoint
        }

        public enum Rot
        {
            TowardsHit,
            Normal,
            InverseNormal
        }

        void Start()
        {
        }

        /// <summary>
        /// Counter keeps growing between hits. With cd 0.1, a second contact 0.05 s after a spawn
        /// is skipped.
        /// </summary>
        private void Update()
        {
            counter += Time.deltaTime;
        }

        public override void DoEffect(Transform hitTransform, Collision collision)
        {
            // A contact with no impulse spawns nothing, because the strength below divides by it.
            if (counter >= cd && collision.impulse.magnitude > 0f)
            {
                counter = 0;
                // Overwrites pos on every accepted hit, so the position branches below resolve to
                // the first contact point.
                pos = MeleeWeaponSpawn.Pos.ContactPoint;

                Quaternion quaternion = Quaternion.identity;
                // rot picks the orientation; the TowardsHit case faces from this weapon to the
                // struck transform.
                if (rot == MeleeWeaponSpawn.Rot.Normal)
                {
                    quaternion = Quaternion.LookRotation(collision.contacts[0].normal);
                }
                if (rot == MeleeWeaponSpawn.Rot.InverseNormal)
                {
                    quaternion = Quaternion.LookRotation(-collision.contacts[0].normal);
                }
                if (rot == MeleeWeaponSpawn.Rot.TowardsHit)
                {
                    quaternion = Quaternion.LookRotation(hitTransform.position - base.transform.position);
                }
                Vector3 position = Vector3.zero;
                if (pos == MeleeWeaponSpawn.Pos.TransformPos)
                {
                    position = base.transform.position;
                }
                if (pos == MeleeWeaponSpawn.Pos.ContactPoint)
                {
                    position = collision.contacts[0].point;
                }

                // Strength is inversely proportional to the impulse. Example: an impulse of 70
                // with BloodForce 1 gives 100/70×0.7 = 1.0.
                float strength = 100f / collision.impulse.magnitude * 0.7f * UManager.BloodForce;

                GameObject go = Instantiate(objectToSpawn, position, quaternion, hitTransform);
                ParticleSystem[] systems = go.GetComponentsInChildren<ParticleSystem>();
                foreach (ParticleSystem particle in systems)
                {
                    // Each system has about a one-in-five chance to multiply strength by 1 to 4.
                    // Because strength is reused across the loop, a boost carries over to every
                    // later system in the same clone.
                    if (UnityEngine.Random.Range(0f,1f) > 0.8f)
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
