using System.Collections;

public interface IFocusListener {
	IEnumerator OnFocusableLeft();
	IEnumerator OnFocusableSelected(Focusable focusable);
}
