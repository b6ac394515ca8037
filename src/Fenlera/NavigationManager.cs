using Fenlera;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Fenlera
{
    /// <summary>
    /// Manage all views and transitions between them using a stack.
    /// </summary>
    public class NavigationManager : Singleton<NavigationManager>
    {
        [TooltipAttribute("The view controller to set as the root view of the game")]
        [SerializeField]
        protected ViewController rootViewController;

        /// <summary>
        /// The last element is the active view. After Awake the root is always at index 0, so
        /// Last() has something to return.
        /// </summary>
        protected List<ViewController> viewControllerStack = new List<ViewController>();

        /// <summary>
        /// Set when Push or Pop starts. It is cleared only when the pushed view raises OnShown or
        /// the popped view raises OnHidden; until then further Push and Pop calls are ignored.
        /// PopToRoot and PopToViewController neither check nor set it.
        /// </summary>
        private bool isRunningAction = false;

        protected NavigationManager() { }

        #region Events
        public event Action<ViewController> OnModalWillShow;
        public event Action<ViewController> OnModalShown;
        public event Action<ViewController> OnModalWillHide;
        public event Action<ViewController> OnModalHidden;
        #endregion

        #region Unity lifecycle
        /// <summary>
        /// rootViewController must be assigned in the inspector, or this throws.
        /// </summary>
        private void Awake()
        {
            if (!rootViewController.gameObject.activeSelf)
            {
                rootViewController.gameObject.SetActive(true);
            }

            // Forced to true so that GetPreviousView always finds at least the root when popping.
            rootViewController.shouldKeepInHistory = true;
            viewControllerStack.Add(rootViewController);
        }

        private IEnumerator Start()
        {
            // Unity returns only active objects here, so only views active at scene start are
            // hidden. Each deactivation waits for the end of a frame, so N views take N frames.
            var viewControllers = FindObjectsOfType(typeof(ViewController)) as ViewController[];

            foreach (var vc in viewControllers)
            {
                if (!vc.Equals(rootViewController))
                {
                    yield return new WaitForEndOfFrame();
                    vc.gameObject.SetActive(false);
                }
            }
        }

        private void Update()
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                // Escape, the Android back key, closes an open alert first. Only when no alert is
                // open does it reach the top view.
                if (AlertViewManager.Instance.IsShowingAlert)
                {
                    AlertViewManager.Instance.DismissCurrentAlert();
                }
                else if (viewControllerStack.Count > 0)
                {
                    viewControllerStack.Last().OnBackButtonPressed();
                }
            }
        }
        #endregion

        #region Navigation
        /// <summary>
        /// Pushes the view to the stack
        /// </summary>
        public void Push(ViewController pushedViewController)
        {
            if (isRunningAction) // failsafe for button mashing
            {
                Debug.Log(">>>>>>>>>>>>>>> PUSH FAILED ");
                return;
            }

            isRunningAction = true;

            var activeView = viewControllerStack.Last();

            if (activeView.isModal)
            {
                TriggerOnModalWillHide(activeView);
                activeView.OnHidden += () => {
                    TriggerOnModalHidden(activeView);
                };
            }

            // A modal push leaves the views below it visible. A non-modal push hides the current
            // view and, when that view is modal, also the view it was shown over.
            if (!pushedViewController.isModal)
            {
                if (activeView.isModal && viewControllerStack.Count > 1)
                {
                    InvokePopOnViewController(viewControllerStack[viewControllerStack.Count - 2]);
                }

                InvokePopOnViewController(activeView);
            }
            else
            {
                TriggerOnModalWillShow(pushedViewController);
            }

            // The lock is released only by this handler, so a pushed view that never raises
            // OnShown blocks all later pushes and pops.
            pushedViewController.OnShown += () =>
            {
                isRunningAction = false;

                if (pushedViewController.isModal)
                {
                    TriggerOnModalShown(pushedViewController);
                }
            };

            InvokePushOnViewController(pushedViewController);

            // Added after Push is invoked, so during the pushed view's OnWillShow handlers
            // IsActiveView still returns false for it.
            viewControllerStack.Add(pushedViewController);
        }

        /// <summary>
        /// Pops the active view on the stack.
        /// </summary>
        public void Pop()
        {
            // The root can never be popped. With one view in the stack this only logs.
            if (viewControllerStack.Count <= 1)
            {
                Debug.LogWarning("Tried to pop when stack only has one item. Doing nothing.");
                return;
            }

            if (isRunningAction) // failsafe for button mashing
            {
                return;
            }

            isRunningAction = true;

            var activeView = viewControllerStack.Last();
            // The active view must be removed before GetPreviousView runs, or the scan would
            // return the active view itself.
            viewControllerStack.Remove(activeView); // Needed so getPreviousView can verify if shouldKeepInHistory on the previous ones

            // A modal leaves the view beneath it on screen, so that view is returned to and kept.
            var previousView = activeView.isModal ? viewControllerStack.Last() : GetPreviousView();

            activeView.OnHidden += () =>
            {
                isRunningAction = false;

                if (activeView.isModal)
                {
                    TriggerOnModalHidden(activeView);
                }
            };

            InvokePopOnViewController(activeView);


            // A popped modal does not re-push the view beneath, because that view stayed visible
            // while the modal was open.
            if (!activeView.isModal)
            {
                InvokePushOnViewController(previousView);
            }
            else
            {
                TriggerOnModalWillHide(activeView);
            }

            if (previousView.isModal)
            {
                TriggerOnModalWillShow(previousView);

                previousView.OnShown += () =>
                {
                    TriggerOnModalShown(previousView);
                };
            }
        }

        /// <summary>
        /// Pops all actives views in the stack and leaves the one at the root level active.
        /// </summary>
        /// 
        public void PopToRoot()
        {
            if (viewControllerStack.Count <= 1)
            {
                Debug.LogWarning("Tried to pop to root when stack only has one item. Doing nothing.");
                return;
            }

            // The active view is hidden with animation and the rest without. The root is hidden
            // too and then pushed again, so it raises both its hide and show events.
            var activeView = viewControllerStack.Last();
            viewControllerStack.Remove(activeView);

            InvokePopOnViewController(activeView);

            if (activeView.isModal)
            {
                TriggerOnModalWillHide(activeView);
            }

            for (int i = 0; i < viewControllerStack.Count; i++)
            {
                viewControllerStack[i].Pop(animated: false);
            }

            // Whatever the stack held, it ends up containing only the root.
            viewControllerStack.Clear();
            viewControllerStack.Add(rootViewController);
            InvokePushOnViewController(rootViewController);
        }

        /// <summary>
        /// Pops the active views until the target one is active.
        /// </summary>
        /// <param name="targetViewController">Target view controller.</param>
        public void PopToViewController(ViewController targetViewController)
        {
            if (!viewControllerStack.Contains(targetViewController))
            {
                Debug.LogWarning("Target view not part of the view stack. Doing nothing.");
                return;
            }

            var activeView = viewControllerStack.Last();

            if (activeView == targetViewController)
            {
                Debug.LogWarning("Target view is already active. Doing nothing.");
                return;
            }

            ViewController lowestView = null;
            var viewsToRemove = new List<ViewController>();
            // Walks down from the top until the target is reached, collecting every view above it
            // for removal. lowestView is the first non-modal view met from the top; the modal views
            // met before it are still on screen and are hidden here.
            int index = viewControllerStack.Count - 2;

            while (activeView != targetViewController)
            {
                viewsToRemove.Add(activeView);

                if (!activeView.isModal)
                {
                    if (lowestView == null)
                    {
                        lowestView = activeView;
                    }
                }
                else if (lowestView == null)
                {
                    InvokePopOnViewController(activeView);
                    TriggerOnModalWillHide(activeView);
                }

                activeView = viewControllerStack[index--];
            }

            foreach (var view in viewsToRemove)
            {
                viewControllerStack.Remove(view);
            }

            // With only modal views above it, the target stayed visible and is not shown again.
            if (lowestView != null)
            {
                InvokePopOnViewController(lowestView);
                InvokePushOnViewController(targetViewController);
            }
        }

        /// <summary>
        /// This logic was separated so we can subclass this and add custom logic
        /// before making the view GameObject active.
        /// </summary>
        /// <param name="pushedViewController">Pushed view controller.</param>
        protected virtual void InvokePushOnViewController(ViewController pushedViewController)
        {
            pushedViewController.Push();
        }

        /// <summary>
        /// This logic was separated so we can subclass this and add custom logic
        /// before making the view GameObject active.
        /// </summary>
        /// <param name="viewControllerToPop">View controller to pop.</param>
        protected virtual void InvokePopOnViewController(ViewController viewControllerToPop)
        {
            viewControllerToPop.Pop();
        }
        
        /// <summary>
        /// Determines whether the view controller is on the history stack.
        /// </summary>
        /// <returns><c>true</c> if has view controller in stack the specified viewController; otherwise, <c>false</c>.</returns>
        /// <param name="viewController">View controller.</param>
        public bool HasViewControllerInStack(ViewController viewController)
        {
            return viewControllerStack.Contains(viewController);
        }

        /// <summary>
        /// Determines whether the view controller is on the active view (at the top of the stack).
        /// </summary>
        /// <returns><c>true</c> if is active view the specified viewController; otherwise, <c>false</c>.</returns>
        /// <param name="viewController">View controller.</param>
        public bool IsActiveView(ViewController viewController)
        {
            return viewController != null && viewController == viewControllerStack.Last();
        }
        #endregion Navigation

        #region Utils
        /// <summary>
        /// Try to retrieve the previous view from the bottom of the stack.
        /// <br/>Removes previous view from stack if <code>ViewController.shouldKeepInHistory</code> is false.
        /// </summary>
        private ViewController GetPreviousView()
        {
            // Scans from the top down, dropping views whose shouldKeepInHistory is false until one
            // that keeps history is found. That view stays and becomes the new top. Example: with
            // [root, A(keep), B(not kept)] after removing the active view, B is removed and A is
            // returned.
            List<ViewController> itemsToRemove = new List<ViewController> ();
            ViewController previousView = null;

            for(int i = viewControllerStack.Count - 1; i >= 0; i--)
            {
                ViewController vc = viewControllerStack.ElementAt(i);
                
                if (vc.shouldKeepInHistory)
                {
                    previousView = vc;
                    break;
                
                } 
                else 
                {
                    itemsToRemove.Add(vc);
                }
            }

            foreach (var item in itemsToRemove)
            {
                viewControllerStack.Remove(item);
            }

            return previousView;
        }

        /// <summary>
        /// A null check is needed because an event with no subscribers is null.
        /// </summary>
        private void TriggerOnModalWillShow(ViewController viewController)
        {
            if (OnModalWillShow != null)
            {
                OnModalWillShow(viewController);
            }
        }

        private void TriggerOnModalWillHide(ViewController viewController)
        {
            if (OnModalWillHide != null)
            {
                OnModalWillHide(viewController);
            }
        }

        private void TriggerOnModalShown(ViewController viewController)
        {
            if (OnModalShown != null)
            {
                OnModalShown(viewController);
            }
        }

        private void TriggerOnModalHidden(ViewController viewController)
        {
            if (OnModalHidden != null)
            {
                OnModalHidden(viewController);
            }
        }
        #endregion Utils
    }
}
