/*
 * Finds a component of type T in a scene by searching each root object's hierarchy in turn.
 */
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Quarara
{
    public static class SceneExtensions
    {
        public static T GetComponent<T>(this Scene scene, bool includeInactive = default)
            where T : class
        {
            var rootGameObjects = scene.GetRootGameObjects();
            T result = null;

            var count = rootGameObjects.Length;
            for (int i = 0; i < count; i++)
            {
                result = rootGameObjects[i].GetComponentInChildren<T>(includeInactive);

                // Stops at the first root that yields a match, so earlier roots win; returns null
                // when no root has one.
                if (result != null)
                    break;
            }

            return result;
        }
    }
}
