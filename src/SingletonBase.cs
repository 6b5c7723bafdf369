using UnityEngine;

/// <summary>
/// The scene's one T; when the scene has none, one is made on first use.
/// </summary>
public abstract class SingletonBase<T> : MonoBehaviour where T : SingletonBase<T>
{
    private static T _instance;

    public static T Instance
    {
        get
        {
            if (_instance == null)
            {
                new GameObject(typeof(T).Name).AddComponent<T>();
            }

            return _instance;
        }
    }

    private void Awake()
    {
        _instance = (T) this;
        OnAwake();
    }

    private void Update()
    {
        OnUpdate();
    }

    protected virtual void OnAwake()
    {
    }

    protected virtual void OnUpdate()
    {
    }
}

public delegate void Task();
