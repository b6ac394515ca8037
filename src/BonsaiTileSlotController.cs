/*
 * Shows one bonsai branch slot whose tile grows over time. SetupWithSlotId loads the slot's
 * growing tile from save data, and while it grows Update scales the flower, lowers the material
 * cutoff and shows a countdown. Once InventoryDatasource reports the timestamp passed, the tile
 * goes to the drag session and the grown animation plays. A pick reaches TilePicked, which records
 * it in save data, loads the slot's next growing tile and notifies OnTilePicked. Start must finish
 * first, as it sets the growth duration.
 */
using System;
using System.Collections;
using Fenlera;
using UnityEngine;

public class BonsaiTileSlotController : MonoBehaviour
{
	public delegate void TilePickedListener(long tileId);

	[SerializeField]
	private TileSlotDragSession m_dragSession;

	[SerializeField]
	private MeshRenderer[] m_meshRenderers;

	[SerializeField]
	private Animation m_animation;

	[SerializeField]
	private ParticleSystem m_particleSystem;

	[SerializeField]
	private Transform m_flowerTransform;

	[SerializeField]
	private TextMesh m_timerTextMesh;

	private bool m_tileGrowing = false;

	private int m_slotId;

	private TileData m_tileData;

	private bool m_populated = false;

	/// <summary>
	/// Growth duration in ticks, from NEXT_REWARD_HOURS; zero until Start has run.
	/// </summary>
	private long m_ticksForGrowth = 0L;

	public TilePickedListener OnTilePicked;

	private bool m_showTimer = false;

	private bool m_showHint = false;

	private IEnumerator Start()
	{
		// Configuration is read only after SystemLoader is ready; Value throws if
		// NEXT_REWARD_HOURS is not configured.
		while (!Singleton<SystemLoader>.Instance.IsInitialised())
		{
			yield return null;
		}
		this.m_dragSession.OnTilePicked = TilePicked;
		float hoursForNextReward = Singleton<AppConfiguration>.Instance.GetConfigurationFloat("NEXT_REWARD_HOURS").Value;
		this.m_ticksForGrowth = TimeSpan.FromHours(hoursForNextReward).Ticks;
	}

	private void Update()
	{
		if (this.m_populated && this.IsTileGrowing())
		{
			this.SetFlowerToProgress(this.GetPercentageFinished());
			// Runs once per growth: clearing m_tileGrowing ends this block, and the drag session
			// starts at scale zero before the queued TileGrown animation plays.
			if (this.m_tileData != null && Singleton<InventoryDatasource>.Instance.HasPassedTimestamp(this.m_tileData))
			{
				this.m_tileGrowing = false;
				this.m_dragSession.SetupWithTileData(this.m_tileData);
				this.m_dragSession.transform.localScale = Vector3.zero;
				this.m_animation.PlayQueued("TileGrown");
				this.m_particleSystem.Play();
			}
		}
		this.UpdateTimerText();
	}

	public void SetTimerAllowed()
	{ 	this.m_showTimer = true; 	}

	public TileSlotDragSession GetDragSession()
	{ 	return this.m_dragSession; 	}

	public void SetupWithSlotId(int slotId)
	{
		this.m_slotId = slotId;
		this.m_tileData = Singleton<SaveDataManager>.Instance.GetSaveData().LocalInventory.GetGrowingTile(slotId);
		this.m_populated = true;
		this.SetupWithTileData(this.m_tileData);
	}

	private void SetupWithTileData(TileData tileData)
	{
		// Checks m_tileData, the same object SetupWithSlotId passes in.
		if (!Singleton<InventoryDatasource>.Instance.HasPassedTimestamp(this.m_tileData))
		{
			this.m_tileGrowing = true;
		}
		else
		{
			this.m_tileGrowing = false;
			this.m_flowerTransform.gameObject.SetActive(false);
			this.m_dragSession.SetupWithTileData(tileData);
		}
	}

	public void AnimateInFlower()
	{ 	this.m_animation.Play("TileSlotFlowerAppear"); 	}

	public void FinsishGrowingTile()
	{
		if (this.IsTileGrowing())
		{
			Singleton<SaveDataManager>.Instance.GetSaveData().LocalInventory.FinishGrowing(this.m_tileData.SlotID);
			// Moving Timestamp back to CreatedTimestamp makes the elapsed time in
			// GetPercentageFinished at least the full duration once now is past creation, so
			// progress clamps to 1.
			this.m_tileData.Timestamp = this.m_tileData.CreatedTimestamp;
		}
	}

	public void PickTile()
	{ 	this.m_dragSession.OnDragFinished(null); 	}

	public void TilePicked(long slotId)
	{
		Singleton<AnalyticsManager>.Instance.OnBonsaiPicked();
		Singleton<SaveDataManager>.Instance.GetSaveData().LocalInventory.PickGrownTile(slotId);
		this.m_tileData = null;
		this.m_populated = false;
		// Reloads the same slot id, so the slot shows whatever growing tile save data holds for it
		// after PickGrownTile.
		this.SetupWithSlotId(this.m_slotId);
		this.m_flowerTransform.gameObject.SetActive(true);
		this.m_animation.Play("TileSlotFlowerAppear");
		if (this.OnTilePicked != null)
		{
			this.OnTilePicked(slotId);
		}
		this.HideHint();
	}

	public bool IsTileGrowing()
	{ 	return this.m_tileGrowing; 	}

	private float GetPercentageFinished()
	{
		float progress = 0f;
		if (this.m_tileData != null)
		{
			// Timestamp is taken as the finish time, so Timestamp minus the duration is the start,
			// and DetractedTime from watering counts as extra elapsed time. Example: 4 h duration,
			// 1 h since start, 1 h detracted gives 2 h, progress 0.5.
			long elapsedTicks = DateTime.UtcNow.Ticks + this.m_tileData.DetractedTime - (this.m_tileData.Timestamp - this.m_ticksForGrowth);
			progress = (float)elapsedTicks / this.m_ticksForGrowth;
		}
		return Mathf.Clamp01(progress);
	}

	private void UpdateTimerText()
	{
		if (this.m_tileData != null && this.m_tileGrowing && this.m_showTimer)
		{
			long elapsedTicks = DateTime.UtcNow.Ticks + this.m_tileData.DetractedTime - (this.m_tileData.Timestamp - this.m_ticksForGrowth);
			if (elapsedTicks >= 0)
			{
				// Remaining ticks become a DateTime only so they can be formatted as minutes and
				// seconds.
				DateTime dateTime = DateTime.FromBinary(this.m_ticksForGrowth - elapsedTicks);
				this.m_timerTextMesh.text = dateTime.ToString("mm:ss");
				if (!this.m_timerTextMesh.gameObject.activeSelf)
				{
					this.m_timerTextMesh.gameObject.SetActive(true);
				}
			}
			else if (this.m_timerTextMesh.gameObject.activeSelf)
			{
				this.m_timerTextMesh.gameObject.SetActive(false);
			}
		}
		else if (this.m_timerTextMesh.gameObject.activeSelf)
		{
			this.m_timerTextMesh.gameObject.SetActive(false);
		}
	}

	private void SetFlowerToProgress(float progress)
	{
		// Progress 0 to 1 scales the flower from 0.4 to 0.5 and drops _CutoffLevel from 1 to 0; at
		// 0.5 that is scale 0.45, cutoff 0.5.
		this.m_flowerTransform.localScale = Vector3.one * (0.4f + progress * 0.1f);
		foreach (MeshRenderer meshRenderer in this.m_meshRenderers)
		{
			meshRenderer.material.SetFloat("_CutoffLevel", 1f - progress);
		}
	}

	public void ShowTapHint()
	{
		this.m_showHint = true;
		base.StartCoroutine(TapHintCoroutine());
	}

	public void HideHint()
	{ 	this.m_showHint = false; 	}

	private IEnumerator TapHintCoroutine()
	{
		yield return new WaitForSeconds(1f);
		// Each round waits a frame after ResetAnimation, shows the hand over the drag session,
		// then waits until it has hidden plus 0.8 s; HideHint ends the loop after the current
		// round.
		while (this.m_showHint)
		{
			HintHand hintHand = Singleton<HintHand>.Instance;
			hintHand.ResetAnimation();
			yield return null;

			hintHand.Show(this.m_dragSession.transform, Vector3.zero);
			Singleton<HintHand>.Instance.transform.rotation = Quaternion.Euler(-80f, 0f, 0f);
			hintHand.Hide();
			while (Singleton<HintHand>.Instance.IsShowing())
			{
				yield return null;
			}
			yield return new WaitForSeconds(0.8f);
		}
	}
}
