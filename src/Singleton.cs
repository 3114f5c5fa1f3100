/*
 * Gives each component type T one shared instance. The Instance getter creates it on demand, from
 * a Resources prefab when T carries SingletonLoadPrefab or otherwise as a new GameObject. Awake
 * registers the first copy and destroys any later ones. Unless T carries SingletonDestroyOnLoad,
 * the instance survives scene loads. OnDestroy clears the reference, so the next access creates a
 * fresh instance.
 */
using System;
using System.Reflection;
using UnityEngine;

[AttributeUsage(AttributeTargets.Class, Inherited = true)]
public class SingletonLoadPrefab : Attribute
{
    private readonly string path;

    public string Path => path;

    public SingletonLoadPrefab(string path = "")
    {
        this.path = path;
    }
}

[AttributeUsage(AttributeTargets.Class, Inherited = true)]
public class SingletonDestroyOnLoad : Attribute
{
}

public class Singleton<T> : MonoBehaviour where T : Component
{
    private static T instance;

    public static T Instance
    {
        get
        {
            if (instance == null)
            {
                bool customAttributeIsDefined = Attribute.IsDefined(typeof(T), typeof(SingletonLoadPrefab));

                if (customAttributeIsDefined)
                {
                    string path =
                        ((SingletonLoadPrefab)Attribute.GetCustomAttribute(typeof(T), typeof(SingletonLoadPrefab)))
                        .Path;

                    // An empty path falls back to the type's full name as the Resources path.
                    if (path == "")
                    {
                        path = typeof(T).ToString();
                    }

                    // Instantiate runs the copy's Awake immediately, and that Awake sets instance.
                    // The getter therefore returns a value only if the prefab root holds this
                    // component.
                    Instantiate(Resources.Load<GameObject>(path));
                }

                else
                {
                    new GameObject(typeof(T).ToString()).AddComponent<T>();
                }
            }

            return instance;
        }
    }

    public virtual void Awake()
    {
        if (instance != null)
        {
            Destroy(this.gameObject);
        }
        else
        {
            instance = GetComponent<T>();

            bool customAttributeIsDefined = Attribute.IsDefined(typeof(T), typeof(SingletonDestroyOnLoad));

            if (!customAttributeIsDefined)
            {
                DontDestroyOnLoad(this.gameObject);
            }
        }
    }

    public virtual void OnDestroy()
    {
        if (instance == this)
        {
            instance = null;
        }
    }
}
