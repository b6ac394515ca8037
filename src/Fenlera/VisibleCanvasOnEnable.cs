/*
 * On every enable, makes its CanvasGroup fully opaque but neither interactable nor catching
 * raycasts.
 */
using Fenlera;
using UnityEngine;

namespace Fenlera
{
    public class VisibleCanvasOnEnable : MonoBehaviour
    {
        private CanvasGroup canvasGroup;

        private void Awake()
        {
            canvasGroup = GetComponent<CanvasGroup>();
        }

        private void OnEnable()
        {
            canvasGroup.alpha = 1f;
            canvasGroup.interactable = false;
            canvasGroup.blocksRaycasts = false;
        }
    }
}
