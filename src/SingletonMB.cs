using UnityEngine;

public class SingletonMB<T> : MonoBehaviour where T : MonoBehaviour
{
    public static T Instance;

    /// <summary>
    /// Only the first instance is stored, and only it runs AwakeSpecific.
    /// </summary>
    protected void Awake()
    {
        if (!Instance)
        {
            Instance = this as T;
            AwakeSpecific();
        }
    }

    protected virtual void AwakeSpecific()
    {
    }

    public void SetActive(bool active)
    {
        gameObject.SetActive(active);
    }
}
