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
        /// The settings menu's entry with this name, as the player finds it.
        /// </summary>
        public static SettingsInstance Entry(string name) =>
            ServiceLocator.GetService<GlobalSettingsHandler>().BugsSettings.First(entry => entry.settingName == name);
    }
}
