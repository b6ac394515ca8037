/*
 * Serializable entry pairing an event Name with per-store Adjust codes; GetEvent wraps the Google
 * Play code in an AdjustEvent.
 */
using com.adjust.sdk;
using UnityEngine;

[System.Serializable]
public class AttributionEvent
{
    public string Name;
    public bool FacebookAttributionEvent;

    // Adjust.
    public string EventCode_iOS;
    public string EventCode_GooglePlay;
    public string EventCode_Amazon;
    public string EventCode_Web;

    public AdjustEvent GetEvent()
    {
        return new AdjustEvent(EventCode_GooglePlay);
    }
}
