public interface IInventoryListener {
	void ItemAdded(InventoryItem item);
	void ItemRemoved(InventoryItem item);
}
