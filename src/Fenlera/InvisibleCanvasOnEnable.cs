/*
 * Each time the object is enabled, makes its CanvasGroup fully transparent and stops it from being
 * interactable or catching raycasts.
 */
using Fenlera;
using UnityEngine;

namespace Fenlera
{
    public class InvisibleCanvasOnEnable : MonoBehaviour
    {
        private CanvasGroup canvasGroup;

        private void Awake()
        {
            canvasGroup = GetComponent<CanvasGroup>();
        }

        private void OnEnable()
        {
            canvasGroup.alpha = 0f;
            canvasGroup.interactable = false;
            canvasGroup.blocksRaycasts = false;
        }
    }
}
