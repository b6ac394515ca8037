/*
 * GameObject helpers that route activation through a CustomActivator when one is attached, so show
 * and hide can be animated, and fall back to plain SetActive otherwise. IsActivated reads the
 * activator's flag, and GetAddComponent returns an existing component or adds one.
 */
using System;
using UnityEngine;

namespace Fenlera
{
    public static class GameObjectExtensions
    {
        public static void CustomActivate(this GameObject gameObject, bool activate, float? delay = null, Action callback = null)
        {
            var customActivator = gameObject.GetComponent<CustomActivator>();

            if (customActivator != null)
            {
                if (activate)
                {
                    // With an activator, showing an already active object or hiding an inactive
                    // one does nothing, and the callback is not invoked.
                    if (!gameObject.activeInHierarchy)
                    {
                        gameObject.SetActive(true);
                        customActivator.Show(delay, callback);
                    }
                }
                else
                {
                    if (gameObject.activeInHierarchy)
                    {
                        customActivator.Hide(delay, callback);
                    }
                }
            }
            else
            {
                if (activate)
                {
                    gameObject.SetActive(true);
                    // Without an activator the callback runs at once and delay is ignored.
                    if (callback != null) callback();
                }
                else
                {
                    gameObject.SetActive(false);
                    if (callback != null) callback();
                }
            }
        }

        public static bool IsActivated(this GameObject g)
        {
            var customActivator = g.GetComponent<CustomActivator>();
            if (customActivator != null)
            {
                // Reports the activator's flag rather than activeInHierarchy, which is already
                // true while a show animation runs.
                return customActivator.isActive;
            }
            else
            {
                return g.activeInHierarchy;
            }
        }

        public static T GetAddComponent<T>(this GameObject g) where T : Component
        {
            var c = g.GetComponent<T>();
            if (c == null)
            {
                c = g.AddComponent<T>();
            }
            return c;
        }
    }
}
