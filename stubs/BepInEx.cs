// Stand-in for the BepInEx plugin loader (BepInEx, BepInEx.Configuration): the plugin's base class and
// its attribute. It loads nothing itself; the host's part (example/Host.cs) creates the plugin as the
// loader does.
using System;
using UnityEngine;

namespace BepInEx
{
    public abstract class BaseUnityPlugin : MonoBehaviour
    {
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class BepInPlugin : Attribute
    {
        public BepInPlugin(string GUID, string Name, string Version)
        {
            this.GUID = GUID;
            this.Name = Name;
            this.Version = Version;
        }

        public string GUID { get; }

        public string Name { get; }

        public string Version { get; }
    }
}

namespace BepInEx.Configuration
{
    /// <summary>
    /// Empty: src/ only imports this namespace.
    /// </summary>
    public static class Placeholder
    {
    }
}
