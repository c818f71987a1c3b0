/*
 * Keeps the latest awakened instance in a static field; RunEvents logs every event number except
 * 0.
 */
using UnityEngine;

public class SceneEvents : MonoBehaviour
{
    public static SceneEvents Instance;

    void Awake()
    {
        Instance = this;
    }

    public virtual void RunEvents(int which)
    {
        if (which != 0)
        {
            Debug.Log("Unsupported event #" + which);
        }
    }

    public virtual void Update()
    {

    }
}
