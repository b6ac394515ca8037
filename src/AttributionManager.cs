using System.Collections.Generic;
using com.adjust.sdk;
using Facebook.Unity;
using UnityEngine;

public class AttributionManager : Fenlera.Singleton<AttributionManager>
{
    [SerializeField] private bool m_useDevelopmentServers = false;
    [SerializeField] private string m_appTokenIOS;
    [SerializeField] private string m_appTokenAndroid;
    [SerializeField] private bool m_enableFacebookAttribution = false;
	[SerializeField] private List<AttributionEvent> m_events;

    public List<AttributionEvent> AllEvents
    {
        get { return m_events; }
    }

    public AttributionEvent EventForName(string name)
    {
        foreach ( var attributionEvent in m_events ) {
            if ( attributionEvent.Name == name ) {
                return attributionEvent;
            }
        }

        return null;
    }

    public void PostUniqueEvent(string eventNameReference)
    {
        if ( string.IsNullOrEmpty(eventNameReference) == false ) {
            PostUniqueEvent(this.EventForName(eventNameReference));
        } else {
            DebugLog.LogWarning ("[AdjustAttribution] Post Unique Event - eventNameReference == null, not sending any attribution.");
        }
    }

    public void PostUniqueEvent(AttributionEvent attributionEvent)
    {
        if ( attributionEvent != null ) {
            // Check if we've already sent it.
            if ( PlayerPrefsWrapper.GetInt("Attribution_" + attributionEvent.Name) == 0 ) {
                DebugLog.Log("[AdjustAttribution] Posting Unique Event - " + attributionEvent.Name);
                Adjust.trackEvent(attributionEvent.GetEvent());

                PlayerPrefsWrapper.SetInt("Attribution_" + attributionEvent.Name, 1);
                PlayerPrefsWrapper.Save();
            }
        } else {
            DebugLog.LogWarning ("[AdjustAttribution] PostEvent - AdjustAttributionEvent == null, not sending any attribution.");
        }
    }

	void Awake() {
        // Initalise attribution.
        #if UNITY_STANDALONE || UNITY_EDITOR_WIN
        string appToken = m_appTokenAndroid;
        #elif UNITY_IOS
        string appToken = m_appTokenIOS;
        #elif UNITY_ANDROID
        string appToken = m_appTokenAndroid;
        #else
        string appToken = m_appTokenIOS;
        #endif

        if ( m_useDevelopmentServers ) {
            AdjustConfig adjustConfig = new AdjustConfig(appToken, AdjustEnvironment.Sandbox);
            Adjust.start(adjustConfig);
        } else {
            AdjustConfig adjustConfig = new AdjustConfig(appToken, AdjustEnvironment.Production);
            Adjust.start(adjustConfig);
        }

        // Init Facebook SDK.
        FB.Init(OnFacebookInitialised);
    }


    void OnFacebookInitialised()
    {
        FB.ActivateApp();
    }
}
