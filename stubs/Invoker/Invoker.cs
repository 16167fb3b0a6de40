// Stand-in for Invoker (a delayed-call utility package): runs a callback after a real-time delay on a hidden runner object.
using System;
using System.Collections;
using UnityEngine;

public static class Invoker
{
    class Runner : MonoBehaviour
    {
    }

    static Runner runner;

    public static void InvokeDelayed(Action callback, float delay)
    {
        if (runner == null)
        {
            GameObject go = new GameObject("Invoker");
            UnityEngine.Object.DontDestroyOnLoad(go);
            runner = go.AddComponent<Runner>();
        }
        runner.StartCoroutine(Delayed(callback, delay));
    }

    static IEnumerator Delayed(Action callback, float delay)
    {
        yield return new WaitForSecondsRealtime(delay);
        callback();
    }
}
