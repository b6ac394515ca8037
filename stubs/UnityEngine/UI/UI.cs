// Stand-in for the Unity engine: Canvas, CanvasGroup and UnityEngine.UI components, which keep their values (no layout, no drawing).
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
	public class Canvas : Behaviour { }

	public class CanvasRenderer : Component { }

	public class CanvasGroup : Behaviour
	{
		public float alpha = 1f;
		public bool interactable = true;
		public bool blocksRaycasts = true;
	}
}

namespace UnityEngine.UI
{
	public class Graphic : UIBehaviour
	{
		public Color color = Color.white;
		public bool raycastTarget = true;
	}

	public class MaskableGraphic : Graphic { }

	public class Text : MaskableGraphic
	{
		public string text = "";
	}

	public class Image : MaskableGraphic
	{
		public Sprite sprite;
		public float fillAmount = 1f;
	}

	public class RawImage : MaskableGraphic { }

	public class Selectable : UIBehaviour
	{
		public bool interactable = true;
		public Graphic targetGraphic;

		// The editor points a new Selectable at the Graphic beside it; done here on first use.
		public Image image
		{
			get { if (targetGraphic == null) targetGraphic = GetComponent<Graphic>(); return targetGraphic as Image; }
			set { targetGraphic = value; }
		}
	}

	public class Button : Selectable
	{
		[Serializable]
		public class ButtonClickedEvent : UnityEvent { }

		public ButtonClickedEvent onClick = new ButtonClickedEvent();
	}

	public class ScrollRect : UIBehaviour
	{
		public RectTransform content;
		public Vector2 velocity;
		public Vector2 normalizedPosition;
	}
}
