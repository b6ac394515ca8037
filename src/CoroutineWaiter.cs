using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Gathers coroutines already started so that one caller can wait for all of them.
/// </summary>
public class CoroutineWaiter
{
    private List<Coroutine> m_coroutines = new List<Coroutine>();

    public void AddCoroutine(Coroutine coroutine)
    {
        m_coroutines.Add(coroutine);
    }

    /// <summary>
    /// Waits for each in turn; one that has already finished is passed at once.
    /// </summary>
    public IEnumerator WaitForCompletion()
    {
        foreach (Coroutine coroutine in m_coroutines)
        {
            yield return coroutine;
        }
    }
}
