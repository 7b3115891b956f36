using UnityEngine;

namespace HyperCasual
{
    /// <summary>
    /// Instance is the asset at Resources/&lt;type name&gt;, or a default one when there is no such asset.
    /// </summary>
    public class SettingsObject<T> : ScriptableObject where T : ScriptableObject
    {
        private static T instance;

        public static T Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = Resources.Load<T>(typeof(T).Name);
                    if (instance == null)
                    {
                        instance = CreateInstance<T>();
                    }
                }
                return instance;
            }
        }
    }
}
