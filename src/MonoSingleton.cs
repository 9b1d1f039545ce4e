using UnityEngine;

namespace FrameWatch
{
    /// <summary>
    /// the one instance of T: the scene's, or a new game object holding it
    /// </summary>
    public class MonoSingleton<T> : MonoBehaviour where T : MonoSingleton<T>
    {
        private static T instance;

        public static T Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = FindObjectOfType<T>();
                    if (instance == null)
                        instance = new GameObject(typeof(T).Name).AddComponent<T>();
                }
                return instance;
            }
        }

        private void Awake()
        {
            instance = (T)this;
            Init();
        }

        // runs once when the object wakes
        protected virtual void Init()
        {
        }

        // does nothing but make the instance exist
        public void Touch()
        {
        }
    }
}
