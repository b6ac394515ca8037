/*
 * Alerts with confirm and cancel actions. Each action fires its event, then calls Dismiss, which
 * does nothing on a non-dismissable alert. ChoiceAlertData carries the same two actions for the
 * new alerts.
 */
namespace Fenlera
{
    using System;
    using UnityEngine;

    public class ChoiceAlertData : AlertViewData
    {
        public Action OnConfirm;
        public Action OnCancel;
    }

    public class ChoiceAlertView : AlertView
    {
        public event Action OnConfirm;

        public event Action OnCancel;

        public virtual void Confirm()
        {
            if(OnConfirm != null) OnConfirm();
            Dismiss();
        }

        public virtual void Cancel()
        {
            if(OnCancel != null) OnCancel();
            Dismiss();
        }

        public void ClearDelegates()
        {
            OnConfirm = null;
            OnCancel = null;
        }
    }
}
