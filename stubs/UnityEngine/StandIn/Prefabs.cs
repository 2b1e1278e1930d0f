// Prefabs of the engine stand-in: a template is made by a builder, and Instantiate calls the builder again for each copy.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace StandIn
{
    public static class Prefabs
    {
        // A template GameObject that is in no scene and gets no life cycle.
        public static GameObject Template(Func<GameObject> build)
        {
            GameObject.TemplateDepth++;
            GameObject template;
            try
            {
                template = build();
            }
            finally
            {
                GameObject.TemplateDepth--;
            }
            template._prefabBuild = build;
            return template;
        }

        // Object.Instantiate: builds a new copy of the template that original (or its object) belongs to;
        // Awake/OnEnable run once the copy is named, placed and parented.
        internal static T Copy<T>(T original, Transform parent, (Vector3 position, Quaternion rotation)? placement) where T : UnityEngine.Object
        {
            if (original == null)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null)
            {
                throw new NotSupportedException("Instantiate of a " + original.GetType().Name + " is not supported by the engine stand-in.");
            }
            List<int> path = new List<int>();
            GameObject prefabRoot = source;
            while (prefabRoot._prefabBuild == null)
            {
                Transform up = prefabRoot.transform.parent;
                if (up == null)
                {
                    throw new NotSupportedException("Instantiate: '" + source.name + "' was not made by StandIn.Prefabs.Template, so there is nothing to copy it from.");
                }
                path.Insert(0, prefabRoot.transform.GetSiblingIndex());
                prefabRoot = up.gameObject;
            }
            GameObject copy;
            GameObject.BeginDefer();
            try
            {
                GameObject built = prefabRoot._prefabBuild();
                built._prefabBuild = prefabRoot._prefabBuild;
                copy = built;
                foreach (int index in path)
                {
                    copy = copy.transform.GetChild(index).gameObject;
                }
                if (copy != built)
                {
                    copy.transform.SetParent(null, false);
                    UnityEngine.Object.DestroyNow(built);
                }
                copy.name = source.name + "(Clone)";
                if (parent != null)
                {
                    copy.transform.SetParent(parent, false);
                }
                if (placement.HasValue)
                {
                    copy.transform.position = placement.Value.position;
                    copy.transform.rotation = placement.Value.rotation;
                }
            }
            finally
            {
                GameObject.EndDefer();
            }
            if (original is GameObject)
            {
                return (T)(object)copy;
            }
            // the component at the same place among the components of its type
            Type type = original.GetType();
            List<Component> before = source._components.FindAll(c => c.GetType() == type);
            List<Component> after = copy._components.FindAll(c => c.GetType() == type);
            int at = before.IndexOf((Component)(object)original);
            return at >= 0 && at < after.Count ? (T)(object)after[at] : null;
        }
    }
}
