/*
 * Shows points as a bar whose segments wrap around the object's up axis in 90-degree steps. Added
 * points are saved to BonsaiWaterDrops at once and tween barAlpha, whose setter resizes the
 * segments. When a tween ends, each full maxPoints is paid out as a tile and the remainder kept.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using Fenlera;
using System.Collections.Generic;

public class TileMeterController : BaseBoardMechanic {
	
	/// <summary>
	/// SetupBackgroundQuads indexes backQuads up to quads.Length, so backQuads needs at least as
	/// many entries.
	/// </summary>
	public Transform[] quads;
	public Transform[] backQuads;

	public Transform container;

	public int maxPoints;
	public int m_points;

	public float barValue;
	private float _barAlpha;
    [SerializeField]
    private LoadedBoard m_boardLoader;

    public float size = 3f;
    public float barThickness = 0.1f;
	
	/// <summary>
	/// Fill fraction m_points / maxPoints; the setter redraws only on an actual change.
	/// </summary>
	public float barAlpha {
		get {
			return _barAlpha;
		}
		set {
			if (_barAlpha != value) {
				_barAlpha = value;
				SetBarsToAlpha(value);
			}
		}
	}
	
	void Update () {
		SetupBackgroundQuads();
	}
	
	/** Implementation of virtual function from BaseBoardMechanic */
	public override IEnumerator TriggerForSequence(List<TileController> tiles) {
		int pointsAdded = PointsForSelectedTiles(tiles);
		
		m_points += pointsAdded;

        Singleton<SaveDataManager>.Instance.GetSaveData().BonsaiWaterDrops = m_points;

		// Animate to new water position
		DOTween.To(() => barAlpha, x => barAlpha = x, (float)m_points / (float)maxPoints, 0.5f).OnComplete(
			() => {
				// Refill as many times as required
				if (m_points >= maxPoints) {
                    // With maxPoints 10 and 23 points, two tiles are rewarded, 3 points remain and
                    // the bar tweens down to 0.3; the check uses m_points as it stands when the
                    // first tween ends.
                    Singleton<TileGiftManager>.Instance.RewardTiles(m_points / maxPoints, m_boardLoader.GetBoardData().ColorID);
					m_points %= maxPoints;

                    Singleton<SaveDataManager>.Instance.GetSaveData().BonsaiWaterDrops = m_points;

					// Animate down to what is left and start over
					DOTween.To(() => barAlpha, x => barAlpha = x, (float)m_points / (float)maxPoints, 0.5f);
				}
			}
		);

        container.DOPunchScale(new Vector3(0, 2, 0), 1, 0, 1);
        
		// Yields one frame and ends; the tweens run on by themselves.
		yield return null;
	}
	
	int PointsForSelectedTiles(List<TileController> selection) {
		int result = 0;
		
		// i steps up per tile, so the first two tiles add nothing and each later one adds one
		// more: four tiles give 0+0+1+2 = 3, an empty list 0.
		int i = -1; // 0, 1, 2...
		foreach (TileController tile in selection) {
			result += Mathf.Max(0, i);
			Mathf.Min(1, i++);
		}
		
		return result;
	}

	public void OnBoardEntered() {
        SetPoints(Singleton<SaveDataManager>.Instance.GetSaveData().BonsaiWaterDrops);
        ShowBar();
	}

	public void OnBoardLeft() {
		HideBar();
	}

    public void ShowBar() {
        foreach (Transform quad in quads) {
            quad.GetComponent<MeshRenderer>().material.DOFade(1, 1);
        }

        container.DOPunchScale(new Vector3(0, 2, 0), 1, 0, 1);
    }

    public void HideBar() {
        foreach (Transform quad in quads) {
            quad.GetComponent<MeshRenderer>().material.DOFade(0, 1);
        }
    }
	
	/// <summary>
	/// Sets the bar directly with no tween and no reward, even if points reach maxPoints.
	/// </summary>
	public void SetPoints(int points) {
		m_points = points;

		barAlpha = (float)points / (float)maxPoints;
	}
    public void AddPointsAnimated(int points) {
        m_points += points;

        Singleton<SaveDataManager>.Instance.GetSaveData().BonsaiWaterDrops = m_points;

        // Animate to new water position
        DOTween.To(() => barAlpha, x => barAlpha = x, (float)m_points / (float)maxPoints, 0.5f).OnComplete(
            () => {
                // Refill as many times as required
                if (m_points >= maxPoints) {
                    Singleton<TileGiftManager>.Instance.RewardTiles(m_points / maxPoints, m_boardLoader.GetBoardData().ColorID);
                    m_points %= maxPoints;

                    Singleton<SaveDataManager>.Instance.GetSaveData().BonsaiWaterDrops = m_points;

                    // Animate down to what is left and start over
                    DOTween.To(() => barAlpha, x => barAlpha = x, (float)m_points / (float)maxPoints, 0.5f);
                }
            }
        );

        container.DOPunchScale(new Vector3(0, 2, 0), 1, 0, 1);
    }

	/** Places the background quads at the correct positions. */
	void SetupBackgroundQuads() {
		// With size 3 and barThickness 0.1 a side is 6.1 long, half 3.05; x works out to 0,
		// centering the background, and z = size moves it out from the center.
		float fullLength = size * 2 + barThickness;
		float halfLength = fullLength / 2.0f;
		
		for (int i = 0; i < quads.Length; i ++) {
			Transform trans = backQuads[i];
			
			trans.localScale = new Vector3(fullLength, barThickness, barThickness * 2);
			trans.localPosition = new Vector3(-halfLength + fullLength / 2.0f, backQuads[i].localPosition.y, size);
			trans.localRotation = Quaternion.Euler(90, 0, 0);
			
			trans.RotateAround(this.transform.position, this.transform.up, 90 * i);
		}
	}
	
	void SetBarsToAlpha(float alpha) {
		float fullLength = size * 2 + barThickness;
		float halfLength = fullLength / 2.0f;
		
		float floatQuantity = alpha * quads.Length;
		int intQuantity = Mathf.FloorToInt(floatQuantity);
		// Alpha 0.6 over 4 quads gives 2.4, so quads 0 and 1 are full, quad 2 is 0.4 long and quad
		// 3 empty.
		floatQuantity = Mathf.Repeat(floatQuantity, 1.0f);
		
		for (int i = 0; i < quads.Length; i ++) {
			Transform trans = quads[i];
			
			float normalizedLength = floatQuantity;
			
			if (i < intQuantity) {
				normalizedLength = 1.0f;
			} else if (i > intQuantity) {
				normalizedLength = 0.0f;
			}
			
			trans.localScale = new Vector3(normalizedLength * fullLength, barThickness, barThickness * 2);
			// Pinning the left end at -halfLength makes a segment grow from one end: length 0.4 of
			// 6.1 gives scale 2.44 centered at -1.83.
			trans.localPosition = new Vector3(-halfLength + normalizedLength * fullLength / 2.0f, quads[i].localPosition.y, size);
			// Position and rotation are reset before RotateAround, so repeated calls place each
			// segment the same way instead of turning it further.
			trans.localRotation = Quaternion.Euler(90, 0, 0);
			
			trans.RotateAround(this.transform.position, this.transform.up, 90 * i);
		}
	}
}
