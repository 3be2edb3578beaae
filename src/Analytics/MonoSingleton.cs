/*
 * Lazy singleton base for MonoBehaviour types. The first read of Instance reuses a T already in
 * the scene, or creates a GameObject named after T carrying a new T. Either way the object is
 * marked DontDestroyOnLoad so it survives scene loads. After the singleton is destroyed, Instance
 * returns null for the rest of the run instead of making another.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Analytics
{
    public class MonoSingleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        private static T s_Instance;
        /// <summary>
        /// Static fields of a generic class are separate for each T, so every subclass keeps its
        /// own instance and flag.
        /// </summary>
        private static bool s_IsDestroyed;

        public static T Instance
        {
            get
            {
                // After the singleton is destroyed this stays null, and no new object is created.
                if (s_IsDestroyed)
                {
                    return null;
                }

                if (s_Instance == null)
                {
                    s_Instance = FindObjectOfType(typeof(T)) as T;

                    if (s_Instance == null)
                    {
                        var go = new GameObject(typeof(T).Name);
                        DontDestroyOnLoad(go);

                        s_Instance = go.AddComponent(typeof(T)) as T;
                    }
                    else
                    {
                        DontDestroyOnLoad(s_Instance.gameObject);
                    }
                }

                return s_Instance;
            }
        }

        protected virtual void OnDestroy()
        {
            // Only the singleton itself ends it; a destroyed copy leaves it alone.
            if (s_Instance != this)
            {
                return;
            }

            if (s_Instance)
            {
                Destroy(s_Instance);
            }

            s_Instance = null;
            s_IsDestroyed = true;
        }
    }
}
