using System;
using UnityEngine;

namespace Fenlera
{
    /// <summary>
    /// Abstract class that works a lot like the UIViewController in iOS and has an empty lifecycle.
    /// Has callbacks to communicate when the view is about to be show, hidden, popped, etc.
    /// </summary>
    public class ViewController : MonoBehaviour
    {
        [TooltipAttribute("Is this view a modal?")]
        public bool isModal = false;

        [TooltipAttribute("Shade backgrond for modal view")]
        public bool useModalShade = true;

        [TooltipAttribute("Should this view stay in the history stack when pushed/popped off screen?")]
        public bool shouldKeepInHistory = true;

        [TooltipAttribute("Should this view be closed if the user press the Android native Back button? default: true")]
        public bool closeWithAndroidBackButton = true;

        #region Events
        public event Action OnWillShow;
        public event Action OnShown;
        public event Action OnWillHide;
        public event Action OnHidden;
        public event Action OnBackPressed;
        #endregion

        /// <summary>
        /// Activates the GameObject.
        /// </summary>
        /// <param name="animated">If set to <c>true</c> then animation is applied to all
        /// CanvasGroup components under the view.</param>
        public virtual void Push(bool animated = true)
        {
            // OnWillShow always fires before activation, whether or not the push is animated.
            TriggerOnWillShow();

            if (animated)
            {
                // TriggerOnShown is passed as the completion callback. NavigationManager unlocks
                // navigation only when OnShown fires.
                gameObject.CustomActivate(true, null, TriggerOnShown);
            }
            else
            {
                // Without animation the view is active and OnShown has fired before Push returns.
                gameObject.SetActive(true);
                TriggerOnShown();
            }
        }

        /// <summary>
        /// Deactivates the GameObject.
        /// </summary>
        /// <param name="animated">If set to <c>true</c> then animation is applied to all
        /// CanvasGroup components under the view.</param>
        public virtual void Pop(bool animated = true)
        {
            TriggerOnWillHide();

            if (animated)
            {
                // TriggerOnHidden is passed as the completion callback, and NavigationManager's
                // pop lock waits on OnHidden.
                gameObject.CustomActivate(false, null, TriggerOnHidden);
            }
            else
            {
                gameObject.SetActive(false);
                TriggerOnHidden();
            }
        }

        /// <summary>
        /// Called when on platforms that have a back button like tablets and androids it is called when pressed
        /// </summary>
        /// <returns>The button pressed.</returns>
        public virtual void OnBackButtonPressed()
        {
            // When disabled, a back press does nothing at all, and OnBackPressed listeners are not
            // called.
            if (!closeWithAndroidBackButton)
            {
                return;
            }

            // Pop may do nothing, for example when only the root is in the stack or a transition
            // is running. The listeners below are still called.
            NavigationManager.Instance.Pop();

            if (OnBackPressed != null)
            {
                OnBackPressed();
            }

            // Listeners are removed after one back press, so subscribers must register again for
            // each press.
            OnBackPressed = null;
        }

        #region Event Helpers
        protected void TriggerOnWillShow()
        {
            if (OnWillShow != null)
            {
                OnWillShow();
            }
        }

        protected void TriggerOnWillHide()
        {
            if (OnWillHide != null)
            {
                OnWillHide();
            }
        }

        protected void TriggerOnShown()
        {
            if (OnShown != null)
            {
                OnShown();
            }
        }

        protected void TriggerOnHidden()
        {
            if (OnHidden != null)
            {
                OnHidden();
            }
        }
        #endregion
    }
}
