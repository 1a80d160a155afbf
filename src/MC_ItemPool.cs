/*
 * Holds one process-wide pool that parks template GameObjects under an inactive, hidden root and
 * looks them up by DatabaseID. An added object is reparented under that root and flagged
 * HideAndDontSave along with its children, so it stays inactive and out of the hierarchy until
 * cloned. Materials are only flagged, not stored.
 */
using System.Collections.Generic;
using UnityEngine;
using Landfall.TABS;

namespace ZalneRen
{
    class MC_ItemPool
    {
        public static readonly MC_ItemPool _instance = new MC_ItemPool();

        public Dictionary<DatabaseID, GameObject> ObjectDict;

        public GameObject ObjectPool;

        private MC_ItemPool()
        {
            ObjectPool = new GameObject("MC_ObjectPool");
            SetFlagsChildren(ObjectPool.transform);
            ObjectPool.SetActive(false);
            ObjectDict = new Dictionary<DatabaseID, GameObject>();
        }

        public void AddObject(DatabaseID guid, ref GameObject asset)
        {
            asset.transform.SetParent(ObjectPool.transform);
            SetFlagsChildren(asset.transform);
            // Dictionary.Add throws on an ID already present, so each ID can be added only once.
            ObjectDict.Add(guid, asset);
        }

        public void SetFlagsChildren(Transform child)
        {
            child.gameObject.hideFlags = HideFlags.HideAndDontSave;
            for (int i = 0; i < child.childCount; i++)
            {
                SetFlagsChildren(child.GetChild(i));
            }
        }

        public void RemoveObject(DatabaseID guid)
        {
            if (ObjectDict.ContainsKey(guid))
            {
                // Destroys the pooled object before dropping its entry; an unknown ID does
                // nothing.
                GameObject.Destroy(ObjectDict[guid]);
                ObjectDict.Remove(guid);
            }
        }

        public GameObject GetObject(DatabaseID guid)
        {
            if (ObjectDict.ContainsKey(guid))
            {
                return ObjectDict[guid];
            }
            return null;
        }

        public void AddMaterial(ref Material material)
        {
            material.hideFlags = HideFlags.DontSave | HideFlags.HideInHierarchy;
        }

    }

}
