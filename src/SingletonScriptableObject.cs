/*
 * Base for assets that exist once. The instance is loaded from Resources by the type's name on
 * first use and kept.
 */
using UnityEngine;
using Sirenix.OdinInspector;

public class SingletonScriptableObject<T> : SerializedScriptableObject where T : SingletonScriptableObject<T>
{
    static T _instance;

    public static T instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = Resources.Load<T>(typeof(T).Name);
            }

            return _instance;
        }
    }
}
