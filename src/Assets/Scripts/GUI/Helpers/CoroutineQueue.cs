/*
 * Runs queued coroutines one at a time on a host MonoBehaviour. The constructor starts a loop that
 * takes the oldest queued coroutine, starts it and waits for it to finish before taking the next.
 * While the queue is empty it checks again each frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CoroutineQueue
{
    private MonoBehaviour monobehaviour;
    private bool isChecking;
    private List<IEnumerator> coroutineList = new List<IEnumerator>();

    public CoroutineQueue(MonoBehaviour monobehaviour)
    {
        this.monobehaviour = monobehaviour;
        this.monobehaviour.StartCoroutine(CheckCoroutines());
    }

    public void AddCoroutine(IEnumerator coroutine)
    {
        coroutineList.Add(coroutine);
    }

    public IEnumerator CheckCoroutines()
    {
        // The flag stops a second call from starting a parallel loop. It is never reset, so only
        // the first call ever polls.
        if (isChecking)
        {
            yield break;
        }

        isChecking = true;
        while (true)
        {
            if (coroutineList.Count > 0)
            {
                IEnumerator coroutine = coroutineList[0];
                coroutineList.Remove(coroutine);
                yield return monobehaviour.StartCoroutine(coroutine);
            }
            else
            {
                yield return null;
            }
        }
    }
}
