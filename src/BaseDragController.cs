/*
 * Base for drag controllers: each hook is an empty virtual that subclasses override, and Draggable
 * sets isDragging as control passes between controllers.
 */
using UnityEngine;
using UnityEngine.UI;

public class BaseDragController : MonoBehaviour {
	
	public bool isDragging;
	
	public virtual void OnPickup(Vector2 mousePosition, Ray ray, Draggable draggable) { }
	
	public virtual void OnGainControl(Draggable draggable) { }
	
	public virtual void OnLoseControl(Draggable draggable) { }
	
	public virtual void OnDrop(Draggable draggable) { }
	
	public virtual void UpdateDrag(Vector2 mousePosition, Ray ray, Draggable draggable) { }
}
