/*
 * A mouse click on this object makes its own Draggable call Pickup with the assigned drag
 * controller, this session and touch id -1; the other session callbacks are left empty.
 */
using UnityEngine;

[RequireComponent(typeof(Draggable))]
public class SimpleDragSession : MonoBehaviour, IDragSession
{
    private Draggable draggable;
    public BaseDragController dragController;

    public SimpleDragSession()
    {
    }

    private void Awake()
    {
        // RequireComponent guarantees the Draggable exists, so this cached lookup succeeds before
        // any click.
        this.draggable = base.GetComponent<Draggable>();
    }

    private void Update()
    {
    }

    private void OnMouseDown()
    {
        // The cached Draggable is passed here, while other callers can supply any Draggable.
        this.OnDraggableSelected(this.draggable, -1);
    }

    public void OnDraggableSelected(Draggable draggable, int touchId)
    {
        draggable.Pickup(this.dragController, this, touchId);
    }

    public void OnDragStarted(Draggable draggable)
    {
    }

    public void OnDragFinished(Draggable draggable)
    {
    }

    public void UpdateSession(Vector2 mousePosition, Ray ray, Draggable draggable)
    {
    }
}
