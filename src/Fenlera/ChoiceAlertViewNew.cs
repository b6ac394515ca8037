/*
 * Confirm and cancel variant of AlertViewNew whose actions come from ChoiceAlertData in Init; each
 * handler runs its action and then dismisses.
 */
namespace Fenlera
{
    using System;
    using UnityEngine;

    public class ChoiceAlertViewNew : AlertViewNew
    {
        private event Action OnConfirm;

        private event Action OnCancel;

        public override void Init(AlertViewData data)
        {
            base.Init(data);
            // Plain AlertViewData is accepted too; the alert then has no confirm or cancel
            // actions.
            var choiceAlertData = (data as ChoiceAlertData);
            if (choiceAlertData != null)
            {
                this.OnConfirm += choiceAlertData.OnConfirm;
                this.OnCancel += choiceAlertData.OnCancel;
            }
        }

        public virtual void Confirm()
        {
            if (OnConfirm != null) OnConfirm();
            Dismiss();
        }

        public virtual void Cancel()
        {
            if (OnCancel != null) OnCancel();
            Dismiss();
        }
    }
}
