// Stand-in for the game's own assembly (Landfall.TABS, Landfall.TABS.WorldEditor): the types that the
// plugin reads and extends, with plain data. The game's part, which fills the database, calls the
// effects on a hit and changes settings, is played by the host's part (example/Host.cs).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Landfall.TABS
{
    public abstract class CollisionWeaponEffect : MonoBehaviour
    {
        public abstract void DoEffect(Transform hitTransform, Collision collision);
    }

    public abstract class ProjectileHitEffect : MonoBehaviour
    {
        public abstract bool DoEffect(HitData hit);
    }

    public abstract class ExplosionEffect : MonoBehaviour
    {
        public abstract void DoEffect(GameObject hit);
    }

    public class Unit : MonoBehaviour
    {
    }

    public class CollisionWeapon : MonoBehaviour
    {
    }

    public class RangeWeapon : MonoBehaviour
    {
        public GameObject ObjectToSpawn;
    }

    public class MoveTransform : MonoBehaviour
    {
        public Vector3 velocity;
    }

    public class Explosion : MonoBehaviour
    {
        public float damage, force;
    }

    public class HitData
    {
        public Collider collider;
        public Vector3 normal;
        public Transform transform;
    }

    public class ObjectToSpawn
    {
        public GameObject objectToSpawn;
        public SpawnRotation spawnRotation;

        public enum SpawnRotation
        {
            Forward,
            TowardsProjectile
        }
    }

    public class MeleeWeaponSpawn
    {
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
    }

    public class TeamColor : MonoBehaviour
    {
        public Material redMaterial, blueMaterial;
    }

    public class SetTeamColorOnStart : MonoBehaviour
    {
    }

    /// <summary>
    /// Unique per NewID; compared by reference, so it serves as a dictionary key.
    /// </summary>
    public class DatabaseID
    {
        public static DatabaseID NewID() => new DatabaseID();
    }

    public class LandfallUnitDatabase
    {
        static readonly LandfallUnitDatabase database = new LandfallUnitDatabase();

        private static List<GameObject> Projectiles = new List<GameObject>();

        public readonly List<GameObject> WeaponList = new List<GameObject>();

        public static LandfallUnitDatabase GetDatabase() => database;

        /// <summary>
        /// The stand-in's own call, by which the host's part loads a projectile.
        /// </summary>
        public static void AddProjectile(GameObject projectile)
        {
            Projectiles.Add(projectile);
        }
    }

    /// <summary>
    /// The game puts one in its scene; each service is a component beside it.
    /// </summary>
    public class ServiceLocator : MonoBehaviour
    {
        public static T GetService<T>() where T : Component => FindObjectOfType<ServiceLocator>()?.GetComponent<T>();
    }

    public class GlobalSettingsHandler : MonoBehaviour
    {
        // One entry stands for the game's own.
        private SettingsInstance[] m_bugsSettings =
        {
            new SettingsInstance { settingName = "Physics Fix", m_settingsKey = "Physics Fix", settingsType = SettingsInstance.SettingsType.Dropdown, options = new[] { "Off", "On" } }
        };

        public SettingsInstance[] BugsSettings => m_bugsSettings;
    }

    public class SettingsInstance
    {
        public string settingName, m_settingsKey, toolTip;
        public string[] options;
        public SettingsType settingsType;
        public Platform m_platform;
        public bool m_hideSetting;
        public int currentValue, defaultValue;
        public float currentSliderValue, defaultSliderValue, min, max;

        public event Action<int> OnValueChanged;

        public event Action<float> OnSliderValueChanged;

        /// <summary>
        /// The game's menu calls this when the player picks an option.
        /// </summary>
        public void ChangeValue(int value)
        {
            currentValue = value;
            OnValueChanged?.Invoke(value);
        }

        /// <summary>
        /// The game's menu calls this when the player moves a slider.
        /// </summary>
        public void ChangeSliderValue(float value)
        {
            currentSliderValue = value;
            OnSliderValueChanged?.Invoke(value);
        }

        public enum SettingsType
        {
            Dropdown,
            Slider
        }

        [Flags]
        public enum Platform
        {
            Win = 1,
            Consoles = 2,
            Steamdeck = 4
        }
    }

    public static class TransformExtensions
    {
        /// <summary>
        /// The first descendant with this name, depth first; null when there is none.
        /// </summary>
        public static Transform FindChildRecursive(this Transform transform, string name)
        {
            for (int i = 0; i < transform.childCount; i++)
            {
                Transform child = transform.GetChild(i);
                Transform found = child.gameObject.name == name ? child : child.FindChildRecursive(name);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }
    }
}

namespace Landfall.TABS.WorldEditor
{
    /// <summary>
    /// Empty: src/ only imports this namespace.
    /// </summary>
    public static class Placeholder
    {
    }
}
