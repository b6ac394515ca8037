using System.Collections.Generic;
using UnityEngine;
using WingroveAudio;

/// <summary>
/// Audio for a swipe: a note for each tile added or taken back, and the word's result.
/// </summary>
public class BoardSoundController : MonoBehaviour {
	public void SelectionAdd(List<TileController> selection) {
		WingroveRoot.Instance.PostEvent("SELECTIONADD");
	}

	public void SelectionRetract(List<TileController> selection) {
		WingroveRoot.Instance.PostEvent("SELECTIONRETRACT");
	}

	public void SelectionDone(List<TileController> selection) {
		WingroveRoot.Instance.PostEvent("SELECTIONDONE");
	}

	public void SelectionFailed(List<TileController> selection) {
		WingroveRoot.Instance.PostEvent("SELECTIONFAILED");
	}
}
