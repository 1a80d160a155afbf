/*
 * Runs the example end to end: Host loads the content, then starts the plugin. Main reads the
 * template object that the sword's MeleeWeaponSpawn_MC points at, prints its pool and emitters,
 * and lists which loaded objects carry a spawner aimed at that same template. It then steps frames
 * before and after the ServiceLocator exists and changes two settings entries. Hits places a unit
 * and copies of the content, and counts the splats each simulated hit leaves.
 */
using System;
using System.Linq;
using System.Reflection;
using BepInEx;
using Landfall.TABS;
using UnityEngine;
using ZalneRen;

namespace Example
{
    public static class Program
    {
        public static void Main()
        {
            // LoadContent runs before LoadPlugin, so the weapons and projectiles are already in
            // the database when the plugin is added.
            Content content = Host.LoadContent();
            // GetCustomAttribute gives null when UManager lacks the attribute, and the next line
            // would then throw.
            BepInPlugin info = typeof(UManager).GetCustomAttribute<BepInPlugin>();
            Console.WriteLine($"Loading {info.Name} {info.Version} ({info.GUID})");
            UManager plugin = Host.LoadPlugin();

            // GetComponent gives null when the sword has no MeleeWeaponSpawn_MC, and this line
            // then throws.
            GameObject template = content.Sword.GetComponent<MeleeWeaponSpawn_MC>().objectToSpawn;
            Transform pool = template.transform.parent;
            Console.WriteLine($"Template {template.name} under {pool.gameObject.name} (active: {pool.gameObject.activeSelf}, {pool.gameObject.hideFlags})");
            foreach (ParticleSystem emitter in template.GetComponentsInChildren<ParticleSystem>())
            {
                Console.WriteLine($"  emitter {emitter.gameObject.name} under {emitter.transform.parent.gameObject.name}, sub-emitters: {emitter.subEmitters.added.Count}");
            }
            // For each object, names every spawner on it or its children, and whether that
            // spawner's object is the very template read above (a reference comparison).
            foreach (GameObject target in new[] { content.Sword, content.Arrow, content.MovingProjectile, content.StillProjectile, content.Explosion })
            {
                string[] spawners = target.GetComponentsInChildren<MonoBehaviour>()
                    .Where(b => b is MeleeWeaponSpawn_MC || b is ProjectileHitSpawn_MC || b is ExplosionSpawn_MC)
                    .Select(b => b.GetType().Name + (Template(b) == template ? " -> the template" : " -> another object"))
                    .ToArray();
                Console.WriteLine($"{target.name}: {(spawners.Length == 0 ? "no spawner" : string.Join(", ", spawners))}");
            }

            GlobalSettingsHandler settings = content.Services.GetComponent<GlobalSettingsHandler>();
            // ServiceLocator.GetService gives null while no ServiceLocator exists, so these three
            // frames show the settings list as it stands before any service can be found.
            for (int frame = 0; frame < 3; frame++)
            {
                Engine.RunFrame(0.02f);
            }
            Console.WriteLine($"Settings after 3 frames without a ServiceLocator: {Names(settings)}");
            Host.PlaceServiceLocator(content);
            Engine.RunFrame(0.02f);
            Console.WriteLine($"Settings after a frame with the ServiceLocator: {Names(settings)}");
            // Entry uses First, so it throws if no entry has this name; ChangeSliderValue raises
            // OnSliderValueChanged with 3.
            Host.Entry("Blood Intensity").ChangeSliderValue(3f);
            Console.WriteLine($"Blood Intensity set to 3: BloodForce is {UManager.BloodForce}");
            Host.Entry("Blood Team Color").ChangeValue(1);
            Console.WriteLine("Blood Team Color set to Enable:");
            foreach (string emitter in new[] { "midsplat", "tinysplats", "bigsplats" })
            {
                // FindChildRecursive gives null for a missing name, and .gameObject would then
                // throw.
                GameObject obj = template.transform.FindChildRecursive(emitter).gameObject;
                TeamColor team = obj.GetComponent<TeamColor>();
                // The condition uses Object's implicit bool, so a missing TeamColor prints "no
                // TeamColor".
                string colour = team ? $"TeamColor (red {Name(plugin, team.redMaterial)}, blue {Name(plugin, team.blueMaterial)})" : "no TeamColor";
                Console.WriteLine($"  {emitter}: {colour}, SetTeamColorOnStart: {(bool)obj.GetComponent<SetTeamColorOnStart>()}, renderer {Name(plugin, obj.GetComponent<Renderer>().material)}");
            }

            Hits(content, template);
        }

        static void Hits(Content content, GameObject template)
        {
            // The torso is at (0, 1, 5), the sword one unit short of it, the arrow at the origin
            // and the blast one unit to the side. Ten frames of 0.02 step Update and any started
            // routines through 0.2 seconds before the first hit.
            Collider torso = Host.PlaceUnit(new Vector3(0, 1, 5));
            GameObject sword = Host.Place(content.Sword, new Vector3(0, 1, 4));
            GameObject arrow = Host.Place(content.Arrow, new Vector3(0, 1, 0));
            GameObject blast = Host.Place(content.Explosion, new Vector3(1, 0, 5));
            for (int frame = 0; frame < 10; frame++)
            {
                Engine.RunFrame(0.02f);
            }

            Hit("Sword hits the torso", torso.transform, template, () => Host.MeleeHit(sword, torso, new Vector3(0, 1.2f, 4.8f), 70f));
            // No frame runs between the two sword hits, so the splat count shows what an immediate
            // repeat hit adds.
            Hit("Sword hits the torso again at once", torso.transform, template, () => Host.MeleeHit(sword, torso, new Vector3(0, 1.2f, 4.8f), 70f));
            // Each lambda assigns this captured local, so it holds the result of the latest
            // projectile hit.
            bool returned = false;
            Hit("Arrow hits the torso", torso.transform, template, () => returned = Host.ProjectileHit(arrow, torso));
            Console.WriteLine($"  the arrow's DoEffect returned {returned}");
            // A bare collider with no Rigidbody and no Unit above it, unlike the torso.
            Collider ground = new GameObject("Ground").AddComponent<Collider>();
            Hit("Arrow hits the ground", ground.transform, template, () => returned = Host.ProjectileHit(arrow, ground));
            Console.WriteLine($"  the arrow's DoEffect returned {returned}");
            Hit("Explosion hits the torso", torso.transform, template, () => Host.ExplosionHit(blast, torso.gameObject));

            GameObject secondBlast = Host.Place(content.Explosion, new Vector3(5, 0, 5));
            // A Rigidbody but no Unit, hit by a fresh copy of the explosion.
            GameObject crate = new GameObject("Crate");
            crate.AddComponent<Rigidbody>();
            Hit("Second explosion hits a crate", crate.transform, template, () => Host.ExplosionHit(secondBlast, crate));
            // The bool casts use the implicit operator, which is false once an object has been
            // destroyed.
            Console.WriteLine($"  the second explosion still stands: {(bool)secondBlast}; the first: {(bool)blast}");
        }

        static void Hit(string hit, Transform under, GameObject template, Action game)
        {
            // Only counts are compared, so a hit that adds one splat and removes another reads as
            // "no splat".
            int before = Host.Splats(under).Length;
            game();
            Transform[] splats = Host.Splats(under);
            if (splats.Length == before)
            {
                Console.WriteLine($"{hit}: no splat");
                return;
            }
            // Splats come oldest first, so Last is the newest. A first emitter whose duration is
            // half again the template's prints x1.50.
            Transform splat = splats.Last();
            Console.WriteLine($"{hit}: splat at {splat.position} under {under.gameObject.name}, first emitter's duration x{Host.Scale(splat, template):F2} of the template's");
        }

        static string Names(GlobalSettingsHandler settings) => string.Join(", ", settings.BugsSettings.Select(entry => $"\"{entry.settingName}\""));

        /// <summary>
        /// Finds UManager's public Material field that holds this very object (object == compares
        /// references). First throws when no field matches.
        /// </summary>
        static string Name(UManager plugin, Material material) =>
            typeof(UManager).GetFields().First(field => field.FieldType == typeof(Material) && field.GetValue(plugin) == material).Name;

        /// <summary>
        /// Melee spawners hold the GameObject directly, and projectile ones hold it inside an
        /// ObjectToSpawn. Anything the first two casts miss is cast to ExplosionSpawn_MC, which
        /// throws for any other type.
        /// </summary>
        static GameObject Template(MonoBehaviour spawner) =>
            (spawner as MeleeWeaponSpawn_MC)?.objectToSpawn ?? (spawner as ProjectileHitSpawn_MC)?.objectToSpawn.objectToSpawn ?? ((ExplosionSpawn_MC)spawner).objectToSpawn;
    }
}
