/*
 * Queues alerts like AlertViewManager, but each Show or ShowFirst call instantiates a fresh copy
 * of the given prefab under alertViewParentTransform, inactive and initialised with the supplied
 * data. TryShowNext shows the queue head only when nothing is current. When that copy's OnHide
 * fires, OnDismiss drops it from the queue, raises OnAlertHidden and starts the next. Each copy
 * destroys itself after hiding.
 */
namespace Fenlera
{
    using System;
    using System.Collections.Generic;
    using UnityEngine;

    public class AlertViewManagerNew : Singleton<AlertViewManagerNew>
    {
        public event Action<AlertViewNew> OnAlertWillShow;
        public event Action<AlertViewNew> OnAlertShown;
        public event Action<AlertViewNew> OnAlertWillHide;
        public event Action<AlertViewNew> OnAlertHidden;

        [SerializeField]
        private Transform alertViewParentTransform;

        private AlertViewNew currentAlert;

        private readonly LinkedList<AlertViewNew> alertViewQueue = new LinkedList<AlertViewNew>();

        public void ShowFirst (AlertViewNew alertToShow, AlertViewData data = null)
        {
            alertViewQueue.AddFirst(CreateAndSetup(alertToShow, data));
            TryShowNext();
        }

        public void Show(AlertViewNew alertToShow, AlertViewData data = null)
        {
            alertViewQueue.AddLast(CreateAndSetup(alertToShow, data));
            TryShowNext();
        }

        private AlertViewNew CreateAndSetup(AlertViewNew alertToShow, AlertViewData data)
        {
            var alertObject = Fenlera.SpawningHelper.InstantiateUnderWithIdentityTransforms(alertToShow.gameObject, alertViewParentTransform);
            // The copy is kept inactive because CustomActivate runs an activator's show only on an
            // inactive object, so the alert can animate in later.
            alertObject.SetActive(false);
            var newAlert = alertObject.GetComponent<AlertViewNew>();
            // A null data becomes a default AlertViewData, so the alert is dismissable and has no
            // extra callbacks.
            newAlert.Init(data == null ? new AlertViewData() : data);
            return newAlert;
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

        private void OnWillDismiss(AlertViewNew alertView)
        {
            if (OnAlertWillHide != null) OnAlertWillHide(alertView);
        }

        private void OnDismiss(AlertViewNew alertView)
        {
            // The alert is removed by value, so this works even if ShowFirst has since put another
            // alert ahead of the current one.
            alertViewQueue.Remove(currentAlert);
            currentAlert = null;
            if (OnAlertHidden != null) OnAlertHidden(alertView);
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
