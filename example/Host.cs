// The host's part, played here in place of the game and the loader: the content the game has loaded
// before the plugin starts, the loader's start of the plugin, and the game's later calls. Not the game.
using System.Linq;
using Landfall.TABS;
using UnityEngine;
using ZalneRen;

namespace Example
{
    /// <summary>
    /// What the game has loaded when the loader starts the plugin.
    /// </summary>
    public class Content
    {
        public GameObject Sword, Bow, Arrow, MovingProjectile, StillProjectile, Explosion;

        /// <summary>
        /// The game's services; its ServiceLocator comes later, with its scene.
        /// </summary>
        public GameObject Services;
    }

    public static class Host
    {
        public static Content LoadContent()
        {
            // A blank placeholder for the game's splat texture.
            new Texture2D { name = "particle-object-splat02" };
            Content content = new Content
            {
                Sword = new GameObject("Sword"),
                Bow = new GameObject("Bow"),
                Arrow = new GameObject("Arrow"),
                MovingProjectile = new GameObject("Spear"),
                StillProjectile = new GameObject("Mine"),
                Explosion = new GameObject("Explosion"),
                Services = new GameObject("Services")
            };
            content.Services.AddComponent<GlobalSettingsHandler>();
            content.Sword.AddComponent<CollisionWeapon>();
            content.Bow.AddComponent<RangeWeapon>().ObjectToSpawn = content.Arrow;
            content.Arrow.AddComponent<MoveTransform>().velocity = new Vector3(0, 0, 40);
            content.MovingProjectile.AddComponent<MoveTransform>().velocity = new Vector3(0, 0, 25);
            Explosion explosion = content.Explosion.AddComponent<Explosion>();
            explosion.damage = 100;
            explosion.force = 600;

            LandfallUnitDatabase.GetDatabase().WeaponList.Add(content.Sword);
            LandfallUnitDatabase.GetDatabase().WeaponList.Add(content.Bow);
            // The bow's arrow is in the projectile list too.
            LandfallUnitDatabase.AddProjectile(content.Arrow);
            LandfallUnitDatabase.AddProjectile(content.MovingProjectile);
            LandfallUnitDatabase.AddProjectile(content.StillProjectile);
            return content;
        }

        /// <summary>
        /// As the loader does: a GameObject, then AddComponent.
        /// </summary>
        public static UManager LoadPlugin() => new GameObject("Plugins").AddComponent<UManager>();

        public static void PlaceServiceLocator(Content content)
        {
            content.Services.AddComponent<ServiceLocator>();
        }

        /// <summary>
        /// A unit in the field: its root holds Unit, its body part a Rigidbody and a Collider.
        /// </summary>
        public static Collider PlaceUnit(Vector3 position)
        {
            GameObject unit = new GameObject("Unit");
            unit.AddComponent<Unit>();
            GameObject body = new GameObject("Torso");
            body.transform.position = position;
            body.transform.SetParent(unit.transform);
            body.AddComponent<Rigidbody>();
            return body.AddComponent<Collider>();
        }

        /// <summary>
        /// A copy of a loaded weapon, projectile or explosion in the field, as the game makes one.
        /// </summary>
        public static GameObject Place(GameObject original, Vector3 position) => Object.Instantiate(original, position, Quaternion.identity, null);

        public static void MeleeHit(GameObject weapon, Collider part, Vector3 point, float impulse)
        {
            Collision collision = new Collision
            {
                contacts = new[] { new ContactPoint { point = point, normal = -weapon.transform.forward } },
                impulse = new Vector3(0, 0, impulse)
            };
            weapon.GetComponent<CollisionWeaponEffect>().DoEffect(part.transform, collision);
        }

        public static bool ProjectileHit(GameObject projectile, Collider hit) =>
            projectile.GetComponent<ProjectileHitEffect>().DoEffect(new HitData { collider = hit, normal = -projectile.transform.forward, transform = hit.transform });

        public static void ExplosionHit(GameObject explosion, GameObject hit)
        {
            explosion.GetComponent<ExplosionEffect>().DoEffect(hit);
        }

        /// <summary>
        /// The splats standing under a transform, oldest first.
        /// </summary>
        public static Transform[] Splats(Transform under) =>
            Enumerable.Range(0, under.childCount).Select(under.GetChild).Where(child => child.gameObject.name == "E_BloodSplat(Clone)").ToArray();

        /// <summary>
        /// The splat's first emitter's duration against the template's.
        /// </summary>
        public static float Scale(Transform splat, GameObject template) =>
            splat.GetComponentInChildren<ParticleSystem>().main.duration / template.transform.GetComponentInChildren<ParticleSystem>().main.duration;

        /// <summary>
        /// The settings menu's entry with this name, as the player finds it.
        /// </summary>
        public static SettingsInstance Entry(string name) =>
            ServiceLocator.GetService<GlobalSettingsHandler>().BugsSettings.First(entry => entry.settingName == name);
    }
}
