/*
 * An alert set up from AlertViewData. Dismissing it fires OnWillHide, hides it through
 * CustomActivate, then fires OnHide and destroys the GameObject.
 */
namespace Fenlera
{
    using System;
    using UnityEngine;

    public class AlertViewNew : MonoBehaviour
    {
        private bool isDismissable;

        public event Action<AlertViewNew> OnHide;

        public event Action<AlertViewNew> OnWillHide;

        public virtual void Init(AlertViewData data)
        {
            // The data callbacks are added to the events, so Init must run before Show, and a
            // second Init would add them again.
            OnHide += data.OnHide;
            OnWillHide += data.OnWillHide;
            isDismissable = data.isDismissable;
        }

        public virtual void Show(Action showCallback = null)
        {
            gameObject.CustomActivate(true, callback:showCallback);
        }

        public virtual void Dismiss()
        {
            if (isDismissable)
            {
                if (OnWillHide != null) OnWillHide(this);
                gameObject.CustomActivate(false, callback:() => OnDismissed());
            }
        }

        private void OnDismissed()
        {
            if (OnHide != null) OnHide(this);
            Destroy(gameObject);
        }
    }
}
