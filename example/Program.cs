using System;
using System.Linq;
using System.Reflection;
using BepInEx;
using UnityEngine;
using ZalneRen;

namespace Example
{
    public static class Program
    {
        public static void Main()
        {
            Content content = Host.LoadContent();
            BepInPlugin info = typeof(UManager).GetCustomAttribute<BepInPlugin>();
            Console.WriteLine($"Loading {info.Name} {info.Version} ({info.GUID})");
            UManager plugin = Host.LoadPlugin();

            GameObject template = content.Sword.GetComponent<MeleeWeaponSpawn_MC>().objectToSpawn;
            Transform pool = template.transform.parent;
            Console.WriteLine($"Template {template.name} under {pool.gameObject.name} (active: {pool.gameObject.activeSelf}, {pool.gameObject.hideFlags})");
            foreach (ParticleSystem emitter in template.GetComponentsInChildren<ParticleSystem>())
            {
                Console.WriteLine($"  emitter {emitter.gameObject.name} under {emitter.transform.parent.gameObject.name}, sub-emitters: {emitter.subEmitters.added.Count}");
            }
            foreach (GameObject target in new[] { content.Sword, content.Arrow, content.MovingProjectile, content.StillProjectile, content.Explosion })
            {
                string[] spawners = target.GetComponentsInChildren<MonoBehaviour>()
                    .Where(b => b is MeleeWeaponSpawn_MC || b is ProjectileHitSpawn_MC || b is ExplosionSpawn_MC)
                    .Select(b => b.GetType().Name + (Template(b) == template ? " -> the template" : " -> another object"))
                    .ToArray();
                Console.WriteLine($"{target.name}: {(spawners.Length == 0 ? "no spawner" : string.Join(", ", spawners))}");
            }
        }

        static GameObject Template(MonoBehaviour spawner) =>
            (spawner as MeleeWeaponSpawn_MC)?.objectToSpawn ?? (spawner as ProjectileHitSpawn_MC)?.objectToSpawn.objectToSpawn ?? ((ExplosionSpawn_MC)spawner).objectToSpawn;
    }
}
