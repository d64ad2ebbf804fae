using System.Collections;
using UnityEngine;

public delegate void Invokable();

/// <summary>
/// Runs actions once after a delay of game time, from an object kept across scenes.
/// </summary>
public class CInvoker : MonoBehaviour
{
    private static CInvoker instance;

    public static void InvokeDelayed(Invokable action, float delay, string name = "")
    {
        if (instance == null)
        {
            GameObject obj = new GameObject("CInvoker");
            DontDestroyOnLoad(obj);
            instance = obj.AddComponent<CInvoker>();
        }
        instance.StartCoroutine(instance.RunDelayed(action, delay));
    }

    IEnumerator RunDelayed(Invokable action, float delay)
    {
        yield return new WaitForSeconds(delay);
        action();
    }
}
