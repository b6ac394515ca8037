/*
 * Builds a horizontal row of image dots under this transform, one per page, and marks one page as
 * current by swapping sprites. Awake creates the dots from the serialized pageCount, then OnEnable
 * marks page 0. SetActivePage indexes the indicators array, so Init must have run first.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Fenlera
{
    public class PageIndicatorController : MonoBehaviour
    {
		public Sprite indicatorSpriteDefault;
		public Sprite indicatorSpriteActive;

		public int indicatorSize;
		public int padding;


		private Image[] indicators;

		[SerializeField]
		private int pageCount = 5;

        private void Awake()
        {
			Init(pageCount);
        }

        private void OnEnable()
        {
			SetActivePage(0);
        }

	    private void Init(int pageCount)
		{
			indicators = new Image[pageCount];
			this.pageCount = pageCount;

			for (int i = 0; i < pageCount; ++i)
			{
				var indicatorGO = new GameObject();

				var indicatorRT = indicatorGO.AddComponent<RectTransform>();

				var image = indicatorGO.AddComponent<Image>();
				image.sprite = indicatorSpriteDefault;

				indicatorRT.SetParent(transform, false);

				indicatorRT.position = Vector3.zero;
				indicatorRT.localPosition = new Vector3(GetOffset(i), 0, 0);
				indicatorRT.sizeDelta = new Vector2(indicatorSize, indicatorSize);

				indicators[i] = image;
			}
		}

		private float GetOffset(int index)
		{
			// With pageCount 5, indicatorSize 20, padding 10: midPoint is -75, and index 0 gives
			// -65 while index 4 gives 55, so dot centres are 30 apart. indicatorSize / 2 is
			// integer division.
			float midPoint = -(pageCount * (indicatorSize + padding) / 2f);
			float firstPoint = index * indicatorSize;
			float middle = midPoint + firstPoint + indicatorSize / 2 + padding * index;

			return middle;
		}

		public void SetActivePage(int activePage)
		{
			for (int i = 0; i < pageCount; ++i)
			{
				var indicator = indicators[i];

				// An activePage outside 0 to pageCount - 1 matches no index, so every dot shows
				// the default sprite.
				if (i == activePage)
				{
					indicator.sprite = indicatorSpriteActive;
				}
				else
				{
					indicator.sprite = indicatorSpriteDefault;
				}
			}
		}

    }
}
