/*
 * A scene-placed alert that shows and hides its GameObject through CustomActivate and raises hide
 * events, which are cleared whenever the component is disabled.
 */
namespace Fenlera
{
    using System;
    using UnityEngine;

    public class AlertView : MonoBehaviour
    {
        [Tooltip("Can this alert be dismissed? Should only ever be false for things like force update.")]
        [SerializeField]
        protected bool isDismissable = true;

        public event Action OnHide;

        public event Action OnWillHide;

        public virtual void Show(Action showCallback = null)
        {
            gameObject.CustomActivate(true, callback:showCallback);
        }

        public virtual void Dismiss()
        {
            // When isDismissable is false, Dismiss does nothing and no hide event fires.
            if (isDismissable)
            {
                if (OnWillHide != null) OnWillHide();
                // OnHide is read here and handed to CustomActivate, so clearing it in OnDisable
                // during deactivation does not stop that call.
                gameObject.CustomActivate(false, callback:OnHide);
            }
        }

        protected virtual void OnDisable()
        {
            OnHide = null;
            OnWillHide = null;
        }
    }
}
