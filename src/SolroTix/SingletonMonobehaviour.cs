using UnityEngine;

namespace SolroTix
{
    /// <summary>
    /// The first instance registers itself and survives scene loads; a copy from a reloaded scene destroys its own
    /// GameObject.
    /// </summary>
    public class SingletonMonobehaviour<T> : MonoBehaviour where T : MonoBehaviour
    {
        private static T instance;

        public static T Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = FindObjectOfType<T>();
                }
                return instance;
            }
        }

        protected virtual void Awake()
        {
            if (instance == null || instance == this)
            {
                instance = this as T;
                DontDestroyOnLoad(gameObject);
            }
            else
            {
                Destroy(gameObject);
            }
        }

        protected virtual void Start()
        {
        }
    }
}
