using UnityEngine;

public interface IDragSession {
	void OnDraggableSelected(Draggable draggable, int touchId);
	void OnDragStarted(Draggable draggable);
	void OnDragFinished(Draggable draggable);
	void UpdateSession(Vector2 mousePosition, Ray ray, Draggable draggable);
}
