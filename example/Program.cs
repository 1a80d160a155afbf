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

            GlobalSettingsHandler settings = content.Services.GetComponent<GlobalSettingsHandler>();
            for (int frame = 0; frame < 3; frame++)
            {
                Engine.RunFrame(0.02f);
            }
            Console.WriteLine($"Settings after 3 frames without a ServiceLocator: {Names(settings)}");
            Host.PlaceServiceLocator(content);
            Engine.RunFrame(0.02f);
            Console.WriteLine($"Settings after a frame with the ServiceLocator: {Names(settings)}");
            Host.Entry("Blood Intensity").ChangeSliderValue(3f);
            Console.WriteLine($"Blood Intensity set to 3: BloodForce is {UManager.BloodForce}");
            Host.Entry("Blood Team Color").ChangeValue(1);
            Console.WriteLine("Blood Team Color set to Enable:");
            foreach (string emitter in new[] { "midsplat", "tinysplats", "bigsplats" })
            {
                GameObject obj = template.transform.FindChildRecursive(emitter).gameObject;
                TeamColor team = obj.GetComponent<TeamColor>();
                string colour = team ? $"TeamColor (red {Name(plugin, team.redMaterial)}, blue {Name(plugin, team.blueMaterial)})" : "no TeamColor";
                Console.WriteLine($"  {emitter}: {colour}, SetTeamColorOnStart: {(bool)obj.GetComponent<SetTeamColorOnStart>()}, renderer {Name(plugin, obj.GetComponent<Renderer>().material)}");
            }
        }

        static string Names(GlobalSettingsHandler settings) => string.Join(", ", settings.BugsSettings.Select(entry => $"\"{entry.settingName}\""));

        static string Name(UManager plugin, Material material) =>
            typeof(UManager).GetFields().First(field => field.FieldType == typeof(Material) && field.GetValue(plugin) == material).Name;

        static GameObject Template(MonoBehaviour spawner) =>
            (spawner as MeleeWeaponSpawn_MC)?.objectToSpawn ?? (spawner as ProjectileHitSpawn_MC)?.objectToSpawn.objectToSpawn ?? ((ExplosionSpawn_MC)spawner).objectToSpawn;
    }
}
