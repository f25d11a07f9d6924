// Stand-in for BitStrap's Create helper: instantiates a prefab under a parent.
using UnityEngine;

namespace BitStrap
{
    public static class Create
    {
        public static GameObject Prefab(GameObject prefab, Transform parent)
        {
            GameObject instance = Object.Instantiate(prefab);
            instance.transform.SetParent(parent, false);
            return instance;
        }
    }
}
