using UnityEngine;

/// <summary>
/// Something FocusableManager can focus: a board, a door, or on its own a spot the camera looks
/// from (a room's view, a door's unlock view).
/// </summary>
public class Focusable : MonoBehaviour {
	public virtual void FocusableWasSelected() {
	}

	public virtual void FocusableWasLeft() {
	}
}
