/*
 * One slot of the inventory row: it holds a stack of items, shows only the top one and shows a
 * count badge while two or more are stacked. Its width is tweened with DOTween on insert and
 * remove, and removed turns true only when a shrink to zero completes, which InventoryController
 * reads to destroy the slot. InventoryController sets targetXPosition and calls UpdatePosition,
 * which bends the flat row onto a curve.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using System.Collections;

public class InventorySlot : MonoBehaviour {
	[SerializeField]
	private Animation m_animation;
	[SerializeField]
	private TextMesh m_stackCountBadge;
	public float targetXPosition;
	public int index;
	private float _width;
	private Tween insertRemoveTween;
	private bool _removed;
	[SerializeField]
	private Vector3 m_stackOffset = new Vector3(0f, 0.2f, 0f);
	private List<InventoryItem> m_stackedItems = new List<InventoryItem>();
	public float easingFactor = 10f;
	public float easingTreshold = 0.01f;

	
	public float width {
		get { return _width; }
	}
	
	public bool removed {
		get { return _removed; }
	}
	
	public void InsertAnimated(float targetWidth, float duration, bool easePosition) {
		_removed = false;
		if (insertRemoveTween != null) {
			// Kill(false) drops the old tween without completing it, so a pending shrink never
			// sets removed once the slot is reused.
			insertRemoveTween.Kill(false);
			insertRemoveTween = null;
		}
		// Grows from the current width, zero for a new slot, up to targetWidth.
		insertRemoveTween = DOTween.To(()=> _width, x=> _width = x, targetWidth, duration);
	}
	
	public void RemoveAnimated(float duration) {
		if (insertRemoveTween != null) {
			insertRemoveTween.Kill(false);
			insertRemoveTween = null;
		}
		insertRemoveTween = DOTween.To(()=> _width, x=> _width = x, 0, duration).OnComplete(()=> _removed = true);
	}
	
	private Vector3 TargetPositionForX(float x) {
		if (x < -1f) {
			// Compresses positions far to the left: x = -5 maps to -1 - sqrt(4/4) = -2, so slots
			// scrolled off that side bunch together.
			x = -1f - Mathf.Sqrt((-x-1f)/4f);
		}
		// Puts slots on a circle of radius 8 centred 0.7 left and 8 behind the origin: at x = -0.7
		// z is 0, and z falls away as x moves off to either side.
		return new Vector3(x, 0f, -8 + Mathf.Sqrt(Mathf.Max (0f, 64 - (x + 0.7f)*(x + 0.7f))));
	}
	
	private Quaternion TargetRotationForX(float x) {
		if (x < -1f) {
			x = -1f - Mathf.Sqrt((-x-1f)/4f);
		}
		// Turns 7° per unit away from x = -0.7 so slots follow the curve, for example 7° at x =
		// 0.3, with a fixed -20° about z.
		return Quaternion.Euler(0f, (x + 0.7f)*7f, -20f);
	}
	
	public void UpdatePosition() {
		Vector3 targetPosition = TargetPositionForX(targetXPosition);
		Quaternion targetRotation = TargetRotationForX(targetXPosition);
		transform.localPosition = targetPosition;
		transform.localScale = Vector3.one;
		transform.localRotation = targetRotation;
	}

	public void AddStackedItem(InventoryItem item) {
		if (m_stackedItems.Count > 0) {
			// The old top hides after a short delay; the badge appears when the stack goes from
			// one item to two.
			StartCoroutine(HideItem(m_stackedItems[m_stackedItems.Count-1]));
			if (m_stackedItems.Count == 1) {
				ShowBadge();
			}
		}
		m_stackedItems.Add(item);
		// Keeps the world pose, so InventoryItem.Insert can ease the item from where it was.
		item.transform.SetParent(transform, true);
		m_stackCountBadge.text = m_stackedItems.Count.ToString();
	}

	public InventoryItem GetNextStackedItem() {
		if (m_stackedItems.Count == 0) {
			return null;
		}
		InventoryItem item = m_stackedItems[m_stackedItems.Count-1];
		return item;
	}

	public InventoryItem RemoveStackedItem(InventoryItem item) {
		// Only removing the top item shows the next one and may shrink the slot away; any other
		// item is dropped from the list and the badge follows the count.
		if (item == GetNextStackedItem()) {
			RemoveStackedItem ();
		} else {
			m_stackedItems.Remove(item);
			m_stackCountBadge.text = m_stackedItems.Count.ToString();
			if (m_stackedItems.Count == 1) {
				HideBadge();
			}
		}
		return item;
	}

	public InventoryItem RemoveStackedItem() {
		if (m_stackedItems.Count == 0) {
			return null;
		}
		InventoryItem item = m_stackedItems[m_stackedItems.Count-1];
		m_stackedItems.Remove(item);
		m_stackCountBadge.text = m_stackedItems.Count.ToString();
		if (m_stackedItems.Count > 0) {
			// The new top grows back from half scale at the stack offset over 0.2 s; an emptied
			// slot shrinks its width away over 0.4 s instead.
			StartCoroutine(ShowItem(m_stackedItems[m_stackedItems.Count-1]));
			if (m_stackedItems.Count == 1) {
				HideBadge();
			}
		} else {
			RemoveAnimated(0.4f);
		}
		return item;
	}

	private IEnumerator ShowItem(InventoryItem item) {
		item.gameObject.SetActive(true);
		float t = 0f;
		while (t < 1f) {
			t += Time.deltaTime / 0.2f;
			item.transform.localScale = Vector3.Lerp(Vector3.one * 0.5f, Vector3.one, t);
			item.transform.localPosition = Vector3.Lerp(m_stackOffset, Vector3.zero, t);
			yield return null;
		}
	}

	private IEnumerator HideItem(InventoryItem item) {
		float t = 0f;

		yield return new WaitForSeconds (0.2f);
		// Stops, and leaves the item shown, once it is on top again: the item above was removed.
		while (t < 1f && item != GetNextStackedItem()) {
			t += Time.deltaTime / 0.2f;
			item.transform.localScale = Vector3.Lerp(Vector3.one, Vector3.zero, t);
			item.transform.localPosition = Vector3.Lerp(Vector3.zero, m_stackOffset, t);
			yield return null;
		}
		// Leaves the item active only if it is the top one.
		item.gameObject.SetActive(item == GetNextStackedItem());
	}

	private void ShowBadge() {
		m_animation.Play("ShowBadge");
	}
	
	private void HideBadge() {
		m_animation.Play("HideBadge");
	}

	public List<InventoryItem> GetStackedItems() {
		return m_stackedItems;
	}
}
