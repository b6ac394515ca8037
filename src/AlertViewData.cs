/*
 * Settings handed to a new alert: whether it can be dismissed, plus its hide callbacks.
 */
using System;

public class AlertViewData
{
    public bool isDismissable = true;
    public Action<Fenlera.AlertViewNew> OnWillHide;
    public Action<Fenlera.AlertViewNew> OnHide;
}
