/*
 * Shows a message by setting the text and activating the activator's object. Closing is delegated
 * to the activator's Hide, and visibility is read from that object's active state.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopupController : Fenlera.Singleton<PopupController>
{
	[SerializeField]
	private Text m_messageText;

	[SerializeField]
	private Fenlera.AnimationActivator m_animationActivator;

    public void ShowPopup(string message)
    {
		m_messageText.text = message;
		m_animationActivator.gameObject.SetActive (true);
    }

	public void ClosePopup()
	{
		m_animationActivator.Hide (0f, null);
	}

	public bool IsVisible()
	{
		return m_animationActivator.gameObject.activeSelf;
	}
}
