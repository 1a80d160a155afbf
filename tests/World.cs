using System;
using System.Collections.Generic;
using System.Reflection;
using Example;
using Landfall.TABS;
using UnityEngine;
using Xunit;
using ZalneRen;

// The engine stand-in and the plugin keep static state, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// The example's content with the plugin loaded on it; disposing it clears the scene and the
    /// database, so that each test sees only its own.
    /// </summary>
    public class World : IDisposable
    {
        protected readonly Content content = Host.LoadContent();

        protected readonly UManager plugin = Host.LoadPlugin();

        protected GameObject Template => content.Sword.GetComponent<MeleeWeaponSpawn_MC>().objectToSpawn;

        public void Dispose()
        {
            foreach (GameObject obj in Resources.FindObjectsOfTypeAll(typeof(GameObject)))
            {
                if (obj && obj.transform.parent == null && obj.hideFlags == HideFlags.None)
                {
                    UnityEngine.Object.Destroy(obj);
                }
            }
            LandfallUnitDatabase.GetDatabase().WeaponList.Clear();
            ((List<GameObject>)typeof(LandfallUnitDatabase).GetField("Projectiles", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
            UManager.BloodForce = 1f;
        }
    }
}
