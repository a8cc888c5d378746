/*
 * Extension methods for Unity scene objects. Search walks a transform hierarchy depth-first,
 * parent before children, and returns the first object with the given name. SetLayerRecursively
 * assigns one layer to an object and all its descendants, by layer index or by layer name.
 */
using UnityEngine;

namespace Cyrotor.Extensions
{
    /// <summary>
    /// Provides extension methods for GameObjects
    /// </summary>
    public static class GameObjectExtension
    {
        /// <summary>
        /// Try and find a child object with the specified name in a parent gameobject
        /// </summary>
        /// <returns>The search.</returns>
        /// <param name="instance">Instance.</param>
        /// <param name="name">Name.</param>
        public static Transform Search(this Transform instance, string name)
        {
            // The starting transform is checked first, so searching a root by its own name returns
            // the root itself.
            if (instance.name == name)
                return instance;

            // Children are tried in index order, and each subtree is searched fully before the
            // next sibling. Recursion depth equals the depth of the hierarchy.
            for (int childIndex = 0; childIndex != instance.childCount; childIndex++)
            {
                var result = GameObjectExtension.Search(instance.GetChild(childIndex), name);
                if (result != null)
                    return result;
            }

            return null;
        }

        /// <summary>
        /// Ensure every child GameObject is in the correct layer.
        /// </summary>
        /// <param name="instance">Instance.</param>
        /// <param name="layer">Layer.</param>
		public static void SetLayerRecursively(this GameObject instance, int layer)
		{
			// GetComponentsInChildren returns the ones where a Component was not null only
			var components = instance.GetComponentsInChildren<Transform>(true);

			// Passing true includes inactive objects, and the result also holds the instance
			// itself, since every GameObject has a Transform.
			for (int i = 0; i < components.Length; i++)
			{
				components[i].gameObject.layer = layer;
			}
		}

        public static void SetLayerRecursively(this GameObject instance, string layerName)
        {
            // Convert layer name into index
            int layer = LayerMask.NameToLayer(layerName);
            // NameToLayer returns -1 for an unknown name, in which case no layer is changed.
            if (0 <= layer)
                instance.SetLayerRecursively(layer);
        }
    }
}
