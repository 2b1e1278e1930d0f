// What the engine stand-in holds: the roots of the loaded scenes and of DontDestroyOnLoad.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace StandIn
{
    public static class World
    {
        // Roots of loaded scenes in load order, then DontDestroyOnLoad roots, each in creation/sibling order.
        public static IEnumerable<GameObject> Roots()
        {
            List<GameObject> roots = new List<GameObject>();
            foreach (SceneData scene in SceneManager.Loaded)
            {
                roots.AddRange(scene.Roots);
            }
            roots.AddRange(SceneManager.DontDestroyScene.Roots);
            return roots;
        }

        // Every object active in the hierarchy, parents before children.
        internal static List<GameObject> ActiveObjects()
        {
            List<GameObject> found = new List<GameObject>();
            foreach (GameObject root in Roots())
            {
                Collect(root, found);
            }
            return found;
        }

        private static void Collect(GameObject go, List<GameObject> found)
        {
            if (!go._activeSelf || go._destroyed)
            {
                return;
            }
            found.Add(go);
            foreach (Transform child in go._transform._children)
            {
                Collect(child._gameObject, found);
            }
        }
    }
}
