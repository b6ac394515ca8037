using System.Collections;
using UnityEngine;
using Fenlera;

/// <summary>
/// A tap on this object's collider asks FocusableManager to focus the Focusable it belongs to.
/// </summary>
public class TapOnFocusable : MonoBehaviour {
	private bool m_tapEnabled = true;
	private bool m_showHint;

	public void SetTapEnabled(bool enabled) {
		m_tapEnabled = enabled;
		if(!enabled) {
			m_showHint = false;
		}
	}

	// Press and release on the same collider.
	private void OnMouseUpAsButton() {
		if(m_tapEnabled) {
			m_showHint = false;
			Singleton<FocusableManager>.Instance.OnFocusableSelected(GetComponentInParent<Focusable>());
		}
	}

	/// <summary>
	/// Repeats the hand's tap over this object until it is tapped or tapping is turned off.
	/// </summary>
	public void ShowTapHint() {
		if(!m_showHint) {
			m_showHint = true;
			StartCoroutine(TapHintCoroutine());
		}
	}

	private IEnumerator TapHintCoroutine() {
		yield return new WaitForSeconds(1f);
		while(m_showHint) {
			Singleton<HintHand>.Instance.ResetAnimation();
			yield return null;
			Singleton<HintHand>.Instance.Show(transform, Vector3.zero);
			Singleton<HintHand>.Instance.Hide();
			while(Singleton<HintHand>.Instance.IsShowing()) {
				yield return null;
			}
			yield return new WaitForSeconds(0.8f);
		}
	}
}
