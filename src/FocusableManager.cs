/*
 * Tracks the one focused object and broadcasts focus changes. Leaving calls FocusableWasLeft, runs
 * every listener's OnFocusableLeft coroutine in parallel and waits for all of them before clearing
 * the focus. Selecting does nothing unless the focus is empty. TransitionToNextFocusable chains a
 * leave, a delay and the selection of the current room's first locked board, or of its door when
 * every board is unlocked. During that chain a transitioning flag drops outside requests.
 */
using System.Collections;
using System.Linq;
using UnityEngine;
using System.Collections.Generic;
using System;

public class FocusableManager : Fenlera.Singleton<FocusableManager> {
    private List<IFocusListener> m_lifecycleListeners = new List<IFocusListener>();

	private bool m_transitioning = false;
	private Focusable m_currentlyFocused = null;

	[SerializeField]
	private float m_transitionDelay = 0.4f;
	
	public void RegisterListener(IFocusListener listener){
		// Duplicate listeners are ignored, so each listener receives an event only once.
		if(!m_lifecycleListeners.Contains(listener)){
			m_lifecycleListeners.Add(listener);
		}
	}
	
	public void UnregisterListener(IFocusListener listener){
		if(m_lifecycleListeners.Contains(listener)){
			m_lifecycleListeners.Remove(listener);
		}
	}
	
	/// <summary>
	/// Requests made during a transition are dropped, not queued.
	/// </summary>
	public void OnFocusableLeft(){
		if(!m_transitioning){
			StartCoroutine(OnFocusableLeftCoroutine());
		}
	}

	public void OnFocusableSelected(Focusable focusedObject){
		if(!m_transitioning){
			StartCoroutine(OnFocusableSelectedCoroutine(focusedObject));
		}
	}

	public IEnumerator TransitionToNextFocusable(){
		m_transitioning = true;

		yield return StartCoroutine(OnFocusableLeftCoroutine());

		yield return new WaitForSeconds(m_transitionDelay);		

		RoomLoader currentRoom = Fenlera.Singleton<WorldLoader>.Instance.GetCurrentRoom();

		LoadedBoard lb = currentRoom.GetIncompleteBoard();
		if(lb != null){
			yield return StartCoroutine(OnFocusableSelectedCoroutine(lb));
		}
		else{
			DoorController dc = currentRoom.GetDoor();
			// Yielding the enumerator directly also runs it as a nested coroutine.
			yield return OnFocusableSelectedCoroutine(dc);
		}
		
		m_transitioning = false;	
	}

	public void DebugCompleteCurrentFocused(){
		if(m_currentlyFocused != null){
			LoadedBoard lb = m_currentlyFocused.GetComponent<LoadedBoard>();
			if(lb != null){
				lb.Unlock();
			}
			else{
				DoorController dc = m_currentlyFocused.GetComponent<DoorController>();
				if(dc != null){
					dc.DebugUnlock();
				}
			}
		}
	}

	private IEnumerator OnFocusableLeftCoroutine(){
		if(m_currentlyFocused != null){
			m_currentlyFocused.FocusableWasLeft();
			
			CoroutineWaiter cw = new CoroutineWaiter();
			foreach(IFocusListener listener in m_lifecycleListeners){
				cw.AddCoroutine(StartCoroutine(listener.OnFocusableLeft()));
			}
			yield return StartCoroutine(cw.WaitForCompletion());

			m_currentlyFocused = null;
		}
	}

	private IEnumerator OnFocusableSelectedCoroutine(Focusable focusedObject){
		// Selecting while another object is focused has no effect, so the current object must be
		// left first.
		if(m_currentlyFocused == null){
			m_currentlyFocused = focusedObject;

			m_currentlyFocused.FocusableWasSelected();
			
			CoroutineWaiter cw = new CoroutineWaiter();
			foreach(IFocusListener listener in m_lifecycleListeners){
				cw.AddCoroutine(StartCoroutine(listener.OnFocusableSelected(m_currentlyFocused)));
			}
			yield return StartCoroutine(cw.WaitForCompletion());
		}
	}
}
