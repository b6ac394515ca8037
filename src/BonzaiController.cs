/*
 * Runs the bonsai screen. Once SystemLoader is ready, Update sets how many ticks each water drop
 * takes off growing tiles, loads the saved tree, builds and fills the slot list, and starts the
 * intro at level 0. FixedUpdate turns drops into growth while rain is on, spending pending water
 * in simulation steps only while physics is off. Reaching the required water starts LevelUpTree,
 * which adds slots and moves the simulator to the next level. Holding the mouse over a slot picks
 * its tile up.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Fenlera;
using UnityEngine;
using UnityEngine.UI;

public class BonzaiController : MonoBehaviour
{
	[SerializeField]
	private float m_simulationStepsPerWaterUnit;

	[SerializeField]
	private BonsaiGrowthSimulator m_growthSimulator;

	[SerializeField]
	private BonsaiModelGenerator m_modelGenerator;

	[SerializeField]
	private BonsaiLevelSettings m_levelSettings;

	[SerializeField]
	private ParticleSystem m_rainParticleSystem;

	[SerializeField]
	private Animation m_animation;

	[SerializeField]
	private Button m_waterButton;

	[SerializeField]
	private ParticleSystem m_waterButtonParticleSystem;

	[SerializeField]
	private TextMeshAnimatableAlpha m_welcomeTextAlpha;

	[SerializeField]
	private TextMesh m_welcomeText;

	[SerializeField]
	private Animation m_acornAnimation;

	[SerializeField]
	private Animation m_waterButtonAnimation;

	private BonsaiData m_bonsaiData;

	/// <summary>
	/// Ticks added to each slot's DetractedTime per drop; set once in Update.
	/// </summary>
	private double m_ticksRemovedPerWater;

	private bool waterButtonPressed = false;

	private bool physicsEnabled = false;

	private bool physicsDisabling = false;

	[SerializeField]
	private bool testGrowth = false;

	private bool m_generated = false;

	private List<BonsaiTileSlotController> tileSlots = new List<BonsaiTileSlotController>();

	private bool canEnablePhysics = false;

	/// <summary>
	/// Set after the first level-up; TilePicked counts picks until two close the view.
	/// </summary>
	private bool m_waitForTilePick = false;

	private int m_tilesPicked = 0;

	public float scrollMultiplier = 100f;


	private void Awake()
	{
	}

	private IEnumerator Start()
	{
		while (!Singleton<SystemLoader>.Instance.IsInitialised())
		{
			yield return null;
		}
	}

	private void OnApplicationQuit()
	{
		// FixedUpdate changes drop and water counts in save data, so they are written out on quit.
		Singleton<SaveDataManager>.Instance.Save();
	}

	/// <summary>
	/// Counts only while the first level-up tutorial waits; the second pick starts
	/// BonsaiViewController's close sequence and stops counting.
	/// </summary>
	public void TilePicked(long slotId)
	{
		if (this.m_waitForTilePick)
		{
			this.m_tilesPicked++;
			if (this.m_tilesPicked >= 2)
			{
				base.StartCoroutine(Singleton<BonsaiViewController>.Instance.CloseSequenceAfterFirstLevelUp());
				this.m_waitForTilePick = false;
			}
		}
	}

	private void Update()
	{
		// Runs once, on the first frame after SystemLoader is ready, since configuration and save
		// data are read here.
		if (!this.m_generated && Singleton<SystemLoader>.Instance.IsInitialised())
		{
			double timePercentPerWater = 0.03f;

			float? configuredPercent = Singleton<AppConfiguration>.Instance.GetConfigurationFloat("TIME_PERCENT_PER_WATER");
			if (configuredPercent.HasValue)
			{
				timePercentPerWater = configuredPercent.GetValueOrDefault();
			}
			// Without NEXT_REWARD_HOURS the percentage applies to a quarter hour; with it, to the
			// reward period. Example: 0.03 and 4 hours give 0.12 h, 7.2 minutes per drop.
			long ticksPerWater = TimeSpan.FromHours(timePercentPerWater * 0.25).Ticks;

			float? configuredRewardHours = Singleton<AppConfiguration>.Instance.GetConfigurationFloat("NEXT_REWARD_HOURS");
			float rewardHours = configuredRewardHours.GetValueOrDefault();
			if (configuredRewardHours.HasValue)
			{
				ticksPerWater = TimeSpan.FromHours(timePercentPerWater * rewardHours).Ticks;
			}
			this.m_ticksRemovedPerWater = ticksPerWater;
			this.SetupWithBonsaiData(Singleton<SaveDataManager>.Instance.GetSaveData().BonsaiTreeData);
			this.UpdateTileSlotList();
			this.FillWithTiles();
			if (this.m_bonsaiData.currentLevel == 0)
			{
				base.StartCoroutine(this.PlayIntroSequence());
			}
			this.m_generated = true;
		}
		// While the button is held, each slot whose drag session is idle and whose BoxCollider the
		// camera ray hits is picked up; each drag session needs a BoxCollider.
		if (UnityEngine.Input.GetMouseButton(0))
		{
			Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
			foreach (BonsaiTileSlotController tileSlot in this.tileSlots)
			{
				RaycastHit raycastHit;
				TileSlotDragSession dragSession = tileSlot.GetDragSession();
				if (!dragSession.IsDragging() && dragSession.GetComponent<BoxCollider>().Raycast(ray, out raycastHit, float.MaxValue))
				{
					dragSession.Pickup();
				}
			}
		}
	}

	public void SetupWithBonsaiData(BonsaiData bonsaiData)
	{
		this.m_bonsaiData = bonsaiData;
		this.m_growthSimulator.SetupWithBonsaiData(this.m_bonsaiData);
		// The simulator works toward currentLevel + 1, the level the tree is growing into.
		this.m_growthSimulator.SetupWithLevel(this.m_levelSettings.GetLevel(this.m_bonsaiData.currentLevel + 1));
		this.m_modelGenerator.SetupWithBonsaiData(this.m_bonsaiData);
		this.m_modelGenerator.RefreshBonsai();
	}

	public void ShowInstant()
	{ 	this.canEnablePhysics = true; 	}

	public void Show()
	{ 	base.StartCoroutine(ShowCoroutine()); 	}

	private IEnumerator ShowCoroutine()
	{
		while (!this.m_generated)
		{
			yield return null;
		}
		// Physics stays off through ShowTree; FixedUpdate may turn it on only after the animation
		// ends.
		this.canEnablePhysics = false;
		this.m_animation.Play("ShowTree");
		while (this.m_animation.isPlaying)
		{
			yield return null;
		}
		this.canEnablePhysics = true;
	}

	public void Hide()
	{ 	base.StartCoroutine(HideCoroutine()); 	}

	private IEnumerator HideCoroutine()
	{
		this.canEnablePhysics = false;
		// Physics is fully off before HideTree plays.
		yield return DisablePhysicsCoroutine();
		this.m_animation.Play("HideTree");
	}

	public void StartRain()
	{
		Singleton<AnalyticsManager>.Instance.OnBonsaiWatered();
		this.m_rainParticleSystem.Play();
		this.waterButtonPressed = true;
		if (this.m_bonsaiData.currentLevel == 0)
		{
			// At level 0 the first watering shrinks away the planted acorn.
			base.StartCoroutine(HideAcorn());
		}
	}

	public IEnumerator HideAcorn()
	{
		this.m_acornAnimation.Play("AcornShrink");
		while (this.m_acornAnimation.isPlaying)
		{
			yield return null;
		}
		this.m_acornAnimation.gameObject.SetActive(false);
	}

	public void StopRain()
	{
		this.m_rainParticleSystem.Stop();
		this.waterButtonPressed = false;
	}

	private void EnablePhysics()
	{
		this.m_modelGenerator.EnablePhysics();
		this.physicsEnabled = true;
	}

	private IEnumerator DisablePhysicsCoroutine()
	{
		float duration;
		float t;
		this.physicsDisabling = true;
		duration = 0.4f;
		t = 0f;
		// The model settles over 0.3 s while this waits about 0.4 s, so the flags clear after it
		// is done; physicsDisabling keeps FixedUpdate from starting a second run.
		this.m_modelGenerator.DisablePhysics(duration - 0.1f);
		while (t < 1.0)
		{
			t = t + Time.deltaTime / duration;
			yield return null;
		}
		this.physicsEnabled = false;
		this.physicsDisabling = false;
	}

	private void UpdateTileSlotList()
	{
		tileSlots.Clear();
		// List order is the index FillWithTiles and SpreadOutWaterOnGrowingTiles use as slot id,
		// and each slot's pick is routed to TilePicked.
		foreach (GameObject slotInstance in m_modelGenerator.GetAllTileSlots())
		{
			tileSlots.Add(slotInstance.GetComponentInChildren<BonsaiTileSlotController>());
			slotInstance.GetComponentInChildren<BonsaiTileSlotController>().OnTilePicked = TilePicked;
		}
	}

	public IEnumerator FadeOutWelcomeText()
	{
		float t = 0f;
		float duration = 0.5f;

		while (t < 1f)
		{
			t += Time.deltaTime / duration;
			this.m_welcomeTextAlpha.Alpha = 1f - t;
			yield return null;
		}
		this.m_welcomeTextAlpha.gameObject.SetActive(false);
	}

	public IEnumerator ShowWelcomeTextWithMessage(string message)
	{
		float duration = 0.5f;
		float t = 0f;
		this.m_welcomeTextAlpha.Alpha = 0f;
		this.m_welcomeTextAlpha.gameObject.SetActive(true);
		this.m_welcomeText.text = message;
		while (t < 1f)
		{
			t = t + Time.deltaTime / duration;
			this.m_welcomeTextAlpha.Alpha = t;
			yield return null;
		}
	}

	public IEnumerator PlayIntroSequence()
	{
		// The water button stays hidden until the acorn is planted, so no drop is spent before.
		this.m_waterButton.gameObject.SetActive(false);
		this.m_acornAnimation.gameObject.SetActive(true);
		yield return new WaitForSeconds(2f);
		yield return ShowWelcomeTextWithMessage("Mighty Oaks\ngrows from\nsmall acorns...");
		yield return new WaitForSeconds(2f);
		this.m_acornAnimation.CrossFade("AcornPlant", 0.5f);
		while (this.m_acornAnimation.isPlaying)
		{
			yield return null;
		}
		yield return new WaitForSeconds(0.5f);
		this.m_waterButton.gameObject.SetActive(true);
		this.m_waterButtonAnimation.Play();
	}

	private void FixedUpdate()
	{
		if (this.m_bonsaiData == null)
		{
			return;
		}
		// SimulationStepLength is 1 / steps per water. Example: 4 steps gives 0.25; a drop is
		// taken only when under 0.25 is pending, raising it to 1.0 or more, which the block below
		// spends 0.25 per fixed step.
		if (this.m_bonsaiData.waterToConsume < this.SimulationStepLength())
		{
			if (this.testGrowth || (Singleton<SaveDataManager>.Instance.GetSaveData().BonsaiWaterDrops > 0 && this.waterButtonPressed))
			{
				this.m_bonsaiData.waterToConsume = this.m_bonsaiData.waterToConsume + 1;
				Singleton<SaveDataManager>.Instance.GetSaveData().BonsaiWaterDrops = Singleton<SaveDataManager>.Instance.GetSaveData().BonsaiWaterDrops - 1;
				this.m_bonsaiData.currentWater = this.m_bonsaiData.currentWater + 1;
				Singleton<BoardButtonController>.Instance.CurrentWaterDrops = Singleton<SaveDataManager>.Instance.GetSaveData().BonsaiWaterDrops;
				this.SpreadOutWaterOnGrowingTiles(1f);
				// Rain stops at once; LevelUpTree subtracts the required water, so excess carries
				// over.
				if (this.m_bonsaiData.currentWater >= this.GetCurrentRequiredWater())
				{
					this.StopRain();
					base.StartCoroutine(this.LevelUpTree());
				}
			}
		}
		// Rain stops when no drop could be added, as when drops run out, or when slots exist but
		// none is growing.
		if ((this.tileSlots.Count != 0 && this.GrowingTileCount() == 0) || this.m_bonsaiData.waterToConsume < this.SimulationStepLength())
		{
			if (this.waterButtonPressed)
			{
				this.StopRain();
			}
		}
		if (this.m_bonsaiData.waterToConsume >= this.SimulationStepLength())
		{
			// Growth needs physics off: while it is on, disabling starts and pending water waits
			// until it finishes.
			if (this.physicsEnabled && !this.physicsDisabling)
			{
				base.StartCoroutine(this.DisablePhysicsCoroutine());
			}
			if (!this.physicsEnabled)
			{
				this.m_bonsaiData.waterToConsume = this.m_bonsaiData.waterToConsume - this.SimulationStepLength();
				this.m_growthSimulator.StepSimulation();
				this.m_modelGenerator.RefreshBonsai();
			}
		}
		else if (!this.physicsEnabled && this.canEnablePhysics)
		{
			this.EnablePhysics();
		}
		// The water button is usable only while drops remain, rain is off and some slot grows, or
		// no slots exist yet.
		if (Singleton<SaveDataManager>.Instance.GetSaveData().BonsaiWaterDrops == 0 || this.waterButtonPressed || (this.tileSlots.Count != 0 && this.GrowingTileCount() == 0))
		{
			this.m_waterButton.interactable = false;
			if (this.m_waterButtonParticleSystem.isPlaying)
			{
				this.m_waterButtonParticleSystem.Stop();
			}
		}
		else
		{
			this.m_waterButton.interactable = true;
			if (!this.m_waterButtonParticleSystem.isPlaying)
			{
				this.m_waterButtonParticleSystem.Play();
			}
		}
	}

	public int GetCurrentRequiredWater()
	{ 	return this.m_levelSettings.GetLevel(this.m_bonsaiData.currentLevel + 1).RequiredWater(); 	}

	private float SimulationStepLength()
	{ 	return 1f / this.m_levelSettings.GetLevel(this.m_bonsaiData.currentLevel + 1).SimulationStepsPerWater(); 	}

	private IEnumerator LevelUpTree()
	{
		// Subtracting rather than resetting keeps water beyond the requirement for the next level.
		m_bonsaiData.currentWater -= GetCurrentRequiredWater();
		if (m_bonsaiData.currentLevel == 0)
		{
			yield return FadeOutWelcomeText();
		}
		m_bonsaiData.currentLevel++;
		m_modelGenerator.LevelUpAnimation();
		yield return new WaitForSeconds(1f);
		// At level 1 each added slot points 180 degrees further round from 45, give or take 10;
		// other levels pass -1.
		for (int i = 0; i < m_levelSettings.GetLevel(m_bonsaiData.currentLevel).TileSlotsAdded(); i++)
		{
			float direction = -1f;
			if (m_bonsaiData.currentLevel == 1)
			{
				direction = UnityEngine.Random.Range(-10f, 10f) + 45f + i * 180f;
			}
			int slotId = m_modelGenerator.AddNewTileSlot(direction);
			GameObject slot = m_modelGenerator.GetSlotInstanceWithId(slotId);
			BonsaiTileSlotController controller = slot.GetComponent<BonsaiTileSlotController>();
			controller.SetupWithSlotId(slotId);
			// Each new slot's first tile is finished at once so it is ready to pick; the model is
			// then refreshed for 0.4 s while the flower appears.
			controller.FinsishGrowingTile();
			m_modelGenerator.RefreshBonsai();
			controller.AnimateInFlower();
			yield return null;
			float t = 0f;
			while (t < 1f)
			{
				t += Time.deltaTime / 0.4f;
				m_modelGenerator.RefreshBonsai();
				yield return null;
			}
		}
		m_modelGenerator.EndLevelUpAnimation();
		UpdateTileSlotList();
		// At level 2 existing slots are finished and show timers; FillWithTiles enables timers on
		// later loads.
		if (m_bonsaiData.currentLevel == 2)
		{
			foreach (BonsaiTileSlotController tileSlot in tileSlots)
			{
				tileSlot.FinsishGrowingTile();
				tileSlot.SetTimerAllowed();
			}
		}
		m_growthSimulator.SetupWithLevel(m_levelSettings.GetLevel(m_bonsaiData.currentLevel + 1));
		// Level 1 starts the tutorial: a tap hint on the first slot, a message, then waiting for
		// two picks in TilePicked.
		if (m_bonsaiData.currentLevel == 1)
		{
			tileSlots[0].ShowTapHint();
			yield return ShowWelcomeTextWithMessage("...but we do not\ngrow from the ground\nlike a tree.\n");
			m_waitForTilePick = true;
		}
	}

	private void FillWithTiles()
	{
		for (int i = 0; i < tileSlots.Count; i++)
		{
			// Save-data slot ids equal list positions, so UpdateTileSlotList must run first.
			tileSlots[i].SetupWithSlotId(i);
			if (m_bonsaiData.currentLevel >= 2)
			{
				tileSlots[i].SetTimerAllowed();
			}
		}
		// At level 1 a ready first tile gets the tap hint again when the screen loads.
		if (m_bonsaiData.currentLevel == 1 && !tileSlots[0].IsTileGrowing())
		{
			tileSlots[0].ShowTapHint();
		}
	}

	private void SpreadOutWaterOnGrowingTiles(float waterAmount)
	{
		int growingCount = GrowingTileCount();

		// Each slot's growing tile in save data gains waterAmount × m_ticksRemovedPerWater of
		// DetractedTime, which the slot counts as elapsed growth.
		for (int i = 0; i < tileSlots.Count; i++)
		{
			TileData growingTile = Singleton<SaveDataManager>.Instance.GetSaveData().LocalInventory.GetGrowingTile(i);
			growingTile.DetractedTime += (long)(waterAmount * m_ticksRemovedPerWater);
		}
	}

	public int GrowingTileCount()
	{
		int count = 0;
		for (int i = 0; i < tileSlots.Count; i++)
		{
			if (tileSlots[i].IsTileGrowing())
			{
				count++;
			}
		}
		return count;
	}

	public IEnumerator PickTilesIfAnyDone()
	{
		bool foundNonGrowing = false;
		// Picks every ready slot 0.1 s apart, then pauses 0.3 s more if any was picked.
		for (int i = 0; i < tileSlots.Count; i++)
		{
			if (!tileSlots[i].IsTileGrowing())
			{
				tileSlots[i].PickTile();
				foundNonGrowing = true;
				yield return new WaitForSeconds(0.1f);
			}
		}
		if (foundNonGrowing)
		{
			yield return new WaitForSeconds(0.3f);
		}
	}
}
