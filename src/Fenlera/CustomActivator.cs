/*
 * Base for components that animate a GameObject in and out, with isActive reset to false whenever
 * the component is disabled.
 */
using System;
using UnityEngine;

namespace Fenlera
{
    public abstract class CustomActivator : MonoBehaviour
    {
        [HideInInspector]
        public bool isActive;

        public abstract void Show(float? delay, Action callback);
        public abstract void Hide(float? delay, Action callback);

        public virtual void OnDisable()
        {
            isActive = false;
        }
    }
}
