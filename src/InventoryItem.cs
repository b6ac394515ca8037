/*
 * Moves an inventory item into place inside its slot: Insert either snaps it to the slot's origin,
 * unrotated and at unit scale, or eases it there. InventoryController and InventorySlot set index
 * and removed and read them for layout and clean-up.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;

public class InventoryItem : MonoBehaviour {

	public float targetXPosition;
	public bool isEasing;
	public float easingFactor = 10f;
	public float easingTreshold = 0.01f;
	public bool controlRotation = true;
	public bool canStack;
	public int index;
	private float _width;
	private bool _removed = true;

	public bool removed {
		get;
		set;
	}

	public void Insert(float duration, bool easePosition) {
		if (easePosition) {
			StartCoroutine (InsertCoroutine(duration));
		} else {
			this.transform.localPosition = Vector3.zero;
			this.transform.localRotation = Quaternion.identity;
			this.transform.localScale = Vector3.one;
		}
	}

	/// <summary>
	/// Eases from the pose kept when the item was reparented; Lerp and Slerp clamp t, so the last
	/// frame lands exactly.
	/// </summary>
	IEnumerator InsertCoroutine(float duration) {
		float t = 0f;
		Vector3 fromPosition = this.transform.localPosition;
		Vector3 fromScale = this.transform.localScale;
		Quaternion fromRotation = this.transform.localRotation;
		while (t < 1f) {
			t += Time.deltaTime/duration;
			this.transform.localPosition = Vector3.Lerp (fromPosition, Vector3.zero, t);
			this.transform.localRotation = Quaternion.Slerp (fromRotation, Quaternion.identity, t);
			this.transform.localScale = Vector3.Lerp (fromScale, Vector3.one, t);
			yield return null;
		}
	}
}
