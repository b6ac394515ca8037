/*
 * Lays out a scrolling row of inventory slots, each holding a stack of items, and starts drags
 * from them. AddItem keeps m_slots sorted by slot index, stacking items with an equal index in one
 * slot and creating a slot for a new index. Each frame Update drops items and slots flagged as
 * removed, reporting the items to inventoryListener, and centres the row on the scroll position.
 * On a click it hands the top item of the slot under the pointer to targetDragSession. Slots tween
 * their own widths, so the layout is recomputed every frame.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(PlaneScrollView))]
public class InventoryController : MonoBehaviour {

	[SerializeField]
	private GameObject m_inventorySlotPrefab;

	private PlaneScrollView scrollView;
	public PlaneDragController m_planeDragController;
	private List<InventorySlot> m_slots = new List<InventorySlot>();
	public IDragSession targetDragSession;
	public IInventoryListener inventoryListener;
	public float itemWidth = 1f;
	public float insertRemoveDuration = 0.4f;
	
	private void Awake() {
		scrollView = GetComponent<PlaneScrollView>();
		// Includes inactive children; each gets index m_slots.Count, so each lands in its own slot
		// in child order, placed without easing.
		foreach (InventoryItem item in GetComponentsInChildren<InventoryItem>(true)) {
			AddItem(item, m_slots.Count, false);
		}
	}

	private void Update() {
		// Example: three slots of width 1 at scroll 0 give a total of 3, a left edge of -1.5 and
		// slot centres at -1, 0 and 1; the scroll bounds span the same width.
		float totalWidth = TotalWidth();
		float currentX = -totalWidth/2f + scrollView.scrollPosition.x;
		scrollView.bounding.x = -totalWidth/2f;
		scrollView.bounding.width = totalWidth;
		for (int i = 0; i < m_slots.Count; i++) {
			InventorySlot slot = m_slots[i];
			List<InventoryItem> items = slot.GetStackedItems();
			for (int j = 0; j < items.Count; j++) {
				InventoryItem item = items[j];
				// Items are flagged elsewhere and only taken out of their slot here.
				if (item.removed) {
					slot.RemoveStackedItem(item);
					if (inventoryListener != null) {
						inventoryListener.ItemRemoved(item);
					}
					// Steps back as the list has shrunk, so the next item is not skipped.
					j--;
				}
			}
			
			// A slot is flagged only after its width tween reaches zero, so it is destroyed once
			// it has visibly closed; i steps back as j does above.
			if (!slot.removed) {
				slot.targetXPosition = currentX + slot.width/2f;
				currentX += slot.width;
				slot.UpdatePosition();
			} else {
				m_slots.RemoveAt(i);
				i--;
				Destroy (slot.gameObject);
			}
		}
		if (Input.GetMouseButtonDown(0) && targetDragSession != null) {
			Ray screenPointRay = Camera.main.ScreenPointToRay(Input.mousePosition);
			Vector3 localPoint = scrollView.LocalPointFromRay(screenPointRay);
			if (scrollView.PointWithinViewport(localPoint)) {
				// Starts again from the left edge, since the layout loop moved currentX to the
				// right edge.
				currentX = - TotalWidth() /2f + scrollView.scrollPosition.x;
				for (int i = 0; i < m_slots.Count; i++) {
					InventorySlot slot = m_slots[i];
					// Only the top item of the slot under the pointer is offered, and only if it
					// has a Draggable.
					if (localPoint.x > currentX && localPoint.x < currentX + slot.width) {
						InventoryItem item = slot.GetNextStackedItem();
						if (item != null && item.GetComponent<Draggable> () != null) {
							targetDragSession.OnDraggableSelected(item.GetComponent<Draggable>(), 1);
						}
					}
					currentX += slot.width;
				}
			}
		}
	}

	/// <summary>
	/// Places one slot at its layout position at once, so a new slot is not drawn at the prefab's
	/// position until the next Update.
	/// </summary>
	private void UpdatePositionForSlot(InventorySlot slot) {
		float totalWidth = TotalWidth();
		float currentX = -totalWidth/2f + scrollView.scrollPosition.x;
		for (int i = 0; i < m_slots.Count; i++) {
			InventorySlot s = m_slots[i];
			if (slot == s) {
				slot.targetXPosition = currentX + slot.width/2f;
				slot.UpdatePosition();
			}
			currentX += s.width;
		}
	}


	public void CenterView() {
		scrollView.scrollPosition = Vector3.zero;
	}


	public void Clear() {
		foreach (InventorySlot slot in m_slots) {
			Destroy (slot.gameObject);
		}
		m_slots.Clear();
	}


	public void CancelInput() {
		scrollView.InputCancel();
	}


	/// <summary>
	/// Example: with slot indices 0, 2 and 5, index 2 stacks onto the second slot, index 3 makes a
	/// new slot before the one with 5, and index 7 appends. The sorted order holds as long as slots
	/// are created only here.
	/// </summary>
	public void AddItem(InventoryItem item, int index, bool easePosition) {
		for (int i = 0; i <= m_slots.Count; i++) {
			if (i == m_slots.Count) {
				GameObject slotGO = GameObject.Instantiate(m_inventorySlotPrefab);
				InventorySlot slot = slotGO.GetComponent<InventorySlot>();
				slot.transform.SetParent(transform, true);
				slot.index = index;
				item.index = index;
				m_slots.Add(slot);
				UpdatePositionForSlot(slot);
				slot.InsertAnimated (itemWidth, insertRemoveDuration, easePosition);
				slot.AddStackedItem (item);
				item.Insert(insertRemoveDuration, easePosition);
				break;
			} else {
				InventorySlot slot = m_slots[i];
				if (slot.index == index) {
					item.index = index;
					slot.InsertAnimated (itemWidth, insertRemoveDuration, easePosition);
					slot.AddStackedItem (item);
					item.Insert(insertRemoveDuration, easePosition);
					break;
				} else if (slot.index > index) {
					GameObject slotGO = GameObject.Instantiate(m_inventorySlotPrefab);
					InventorySlot newSlot = slotGO.GetComponent<InventorySlot>();
					newSlot.transform.SetParent(transform, true);
					newSlot.index = index;
					item.index = index;
					m_slots.Insert(i, newSlot);
					UpdatePositionForSlot(newSlot);
					newSlot.InsertAnimated (itemWidth, insertRemoveDuration, easePosition);
					newSlot.AddStackedItem (item);
					item.Insert(insertRemoveDuration, easePosition);
					break;
				}
			}
		}
		// Clears the flag, so an item taken out earlier can be added back without Update dropping
		// it again.
		item.removed = false;
		if (inventoryListener != null) {
			inventoryListener.ItemAdded(item);
		}
	}


	private void RemoveItem(InventoryItem item) {
		// Expects a slot with the item's index; GetSlotWithIndex returns null when none matches.
		InventorySlot slot = GetSlotWithIndex(item.index);
		slot.RemoveStackedItem (item);
	}


	private InventorySlot GetSlotWithIndex(int index) {
		foreach (InventorySlot slot in m_slots) {
			if (slot.index == index) {
				return slot;
			}
		}
		return null;
	}


	private float TotalWidth() {
		float total = 0f;
		foreach (InventorySlot slot in m_slots) {
			total += slot.width;
		}
		return total;
	}
}
