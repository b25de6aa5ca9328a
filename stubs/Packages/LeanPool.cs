// Stand-in for the Lean Pool package, written for this project's build: Spawn reuses a despawned copy
// of the prefab or instantiates one; Despawn deactivates the copy and keeps it for reuse.
using System.Collections.Generic;
using UnityEngine;

namespace Lean.Pool
{
    public static class LeanPool
    {
        private static readonly Dictionary<GameObject, List<GameObject>> despawned = new Dictionary<GameObject, List<GameObject>>();
        private static readonly Dictionary<GameObject, GameObject> prefabOf = new Dictionary<GameObject, GameObject>();

        public static T Spawn<T>(T prefab, Vector3 position, Quaternion rotation, Transform parent = null) where T : Component =>
            Spawn(prefab.gameObject, position, rotation, parent).GetComponent<T>();

        public static GameObject Spawn(GameObject prefab, Vector3 position, Quaternion rotation, Transform parent = null)
        {
            if (despawned.TryGetValue(prefab, out List<GameObject> free))
            {
                free.RemoveAll(clone => clone == null);
                if (free.Count > 0)
                {
                    GameObject clone = free[free.Count - 1];
                    free.RemoveAt(free.Count - 1);
                    if (parent != null) clone.transform.SetParent(parent, false);
                    clone.transform.position = position;
                    clone.transform.rotation = rotation;
                    clone.SetActive(true);
                    return clone;
                }
            }
            GameObject copy = Object.Instantiate(prefab, position, rotation, parent);
            prefabOf[copy] = prefab;
            return copy;
        }

        public static void Despawn(GameObject clone)
        {
            if (clone == null) return;
            if (!prefabOf.TryGetValue(clone, out GameObject prefab))
            {
                Object.Destroy(clone);
                return;
            }
            if (!clone.activeSelf) return;
            clone.SetActive(false);
            if (!despawned.TryGetValue(prefab, out List<GameObject> free)) despawned[prefab] = free = new List<GameObject>();
            free.Add(clone);
        }
    }
}
