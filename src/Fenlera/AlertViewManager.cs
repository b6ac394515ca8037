/*
 * Queues AlertView instances and shows them one at a time. Show appends and ShowFirst prepends,
 * then TryShowNext starts the head of the queue only when no alert is current. The current alert
 * stays in the queue until its OnHide fires. OnDismiss then removes it, clears currentAlert and
 * tries the next one. Manager events are raised around each show and hide.
 */
namespace Fenlera
{
    using System;
    using System.Collections.Generic;
    using UnityEngine;

    public class AlertViewManager : Singleton<AlertViewManager>
    {
        public event Action<AlertView> OnAlertWillShow;
        public event Action<AlertView> OnAlertShown;
        public event Action OnAlertWillHide;
        public event Action OnAlertHidden;

        private AlertView currentAlert;

        private readonly LinkedList<AlertView> alertViewQueue = new LinkedList<AlertView>();

        public void ShowFirst (AlertView alertToShow)
        {
            // Calling ShowFirst while an alert is showing puts the new one ahead of the current
            // one. That is fine because OnDismiss removes the current alert by value, not by
            // position, and the new head is shown next.
            alertViewQueue.AddFirst(alertToShow);
            TryShowNext();
        }

        public void Show(AlertView alertToShow)
        {
            alertViewQueue.AddLast(alertToShow);
            TryShowNext();
        }

        private void TryShowNext()
        {
            if (currentAlert == null &&
                alertViewQueue.Count > 0)
            {
                currentAlert = alertViewQueue.First.Value;
                currentAlert.OnWillHide += OnWillDismiss;
                currentAlert.OnHide += OnDismiss;
                if (OnAlertWillShow != null) OnAlertWillShow(currentAlert);
                currentAlert.Show(() => {
                    if (OnAlertShown != null) OnAlertShown(currentAlert);
                });
            }
        }

        private void OnWillDismiss()
        {
            if (OnAlertWillHide != null) OnAlertWillHide();
        }

        private void OnDismiss()
        {
            alertViewQueue.Remove(currentAlert);
            currentAlert = null;
            if (OnAlertHidden != null) OnAlertHidden();
            TryShowNext();
        }

        public bool IsShowingAlert
        {
            get
            {
                return currentAlert != null;
            }
        }

        public void DismissCurrentAlert()
        {
            if (IsShowingAlert)
            {
                currentAlert.Dismiss();
            }
        }
    }
}
