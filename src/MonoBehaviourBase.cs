using System;
using UnityEngine;

/// <summary>
/// Class to support some basic actions from MonoBehaviour.
/// <para/>
/// Used to extend Unity MonoBehaviour with a more functional/delegate friendly approach to some of
/// the functions.
/// </summary>
public class MonoBehaviourBase : MonoBehaviour
{
    /// <summary>
    /// Invokes the method passed in with the delay passed in.
    /// </summary>
    /// <param name="method">Method that you want to invoke.</param>
    /// <param name="delay">Delay that you want before the method is invoked.</param>
    public void Invoke(Action method, float delay)
    {
        // Unity finds the method by name on this component. A lambda or a method of another object
        // is not found this way.
        base.Invoke(method.Method.Name, delay);
    }

    /// <summary>
    /// Invokes the method passed in repeatedly each time the repeatRate has passed in since the
    /// method was started.
    /// </summary>
    /// <param name="method">Method that you want to invoke repeatedly.</param>
    /// <param name="delay">Delay before invoking the method.</param>
    /// <param name="repeatRate">Time in between each invoke.</param>
    public void InvokeRepeating(Action method, float delay, float repeatRate)
    {
        // Same rule as Invoke: only a method of this component, found by its name.
        base.InvokeRepeating(method.Method.Name, delay, repeatRate);
    }

    /// <summary>
    /// Cancels the invokes that are being called repeatedly.
    /// </summary>
    /// <param name="method">Method that you want to cancel.</param>
    public void CancelInvoke(Action method)
    {
        // Cancels every pending invoke with that method name.
        base.CancelInvoke(method.Method.Name);
    }
}
