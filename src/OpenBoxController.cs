/*
 * Presents a reward box. SetupWithTiles parents the tiles into a grid inside the box, and
 * AnimateIn scales the box up and then drops it onto its target. OpenBox plays the opening clip,
 * flies the tiles out one by one, credits water drops to the save data while a particle and
 * counter effect runs, hands each tile to the inventory logic, and then plays the exit clip.
 * SetupWithTiles must run before OpenBox, because both read the shared m_rewardedTiles list.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class OpenBoxController : MonoBehaviour {

	[SerializeField]
	private Transform m_layOutTransform;
	[SerializeField]
	private ParticleSystem m_particleSystem;
	[SerializeField]
	private ParticleSystem m_effectParticleSystem;
	[SerializeField]
	private float m_tileTimeOffset;
	[SerializeField]
	private Animation m_animation;

	private List<TileController> m_rewardedTiles;
	private int m_waterPointsAdded;

	public void SetupWithTiles(List<TileController> tiles, int waterPointsAdded) {
		// LayOutRewards reads m_rewardedTiles, so the list must be stored before it is called.
		m_rewardedTiles = tiles;
		LayOutRewards();
		m_waterPointsAdded = waterPointsAdded;
	}

	public IEnumerator AnimateIn(Vector3 fromPosition, Vector3 targetPosition) {
		float deltaY = fromPosition.y - targetPosition.y;

		transform.localRotation = Quaternion.Euler(0f, Random.Range(-40f, 40f), 0f);

		//scale up
		float t = 0;
		float duration = .3f;
		while (t < 1f) {
			t += Time.deltaTime / duration;
			transform.localScale = new Vector3(t, t, t);

			yield return null;
		}
		//gravity down
		float g = 3f; //m/s^2

		t = 0;
		// The duration is the free-fall time over deltaY at g, and fallFraction reduces to t
		// squared, so the box accelerates. For example, deltaY 6 gives a 2 second fall, and the
		// box is a quarter of the way down at t 0.5.
		duration = Mathf.Sqrt(2f * deltaY / g);
		while (t < 1f) {
			t += Time.deltaTime / duration;
			float fallFraction = 0.5f * t * t * duration * duration / deltaY * g;
			transform.localPosition = Vector3.Lerp(fromPosition, targetPosition, fallFraction);

			yield return null;
		}
	}

	private void LayOutRewards() {
		// Tiles fill rows of three, and the offsets centre the grid on the layout transform. With
		// 5 tiles there are 2 rows and offsetZ is 0.5, so tile 4 (row 1, column 1) sits at (0, 0,
		// 0.5), while columns map to x -1, 0 and 1.
		int rows = Mathf.CeilToInt(m_rewardedTiles.Count / 3f);
		float offsetZ = (rows - 1.0f) / 2f;
		float offsetX = 1f;
		for(int index = 0; index < m_rewardedTiles.Count; index++) {
			int row = index / 3;
			int column = index % 3;

			m_rewardedTiles[index].transform.SetParent(m_layOutTransform);

			m_rewardedTiles[index].transform.localScale = Vector3.one;

			m_rewardedTiles[index].transform.localRotation = Quaternion.identity;
			m_rewardedTiles[index].transform.localPosition = new Vector3(column - offsetX, 0f, row - offsetZ);
		}
	}

	public IEnumerator OpenBox() {
		yield return OpenBoxAnimation();

		for(int index = 0; index < m_rewardedTiles.Count; index++) {
			// Each tile flight runs as its own coroutine and is not awaited. Only the
			// m_tileTimeOffset wait staggers them.
			StartCoroutine(AnimateInTile(m_rewardedTiles[index], Fenlera.Singleton<InventoryDatasource>.Instance.addedTilesTransform, m_rewardedTiles.Count, index));
			yield return new WaitForSeconds(m_tileTimeOffset);
		}

		// The saved total is raised before the counter animation because AnimateWaterPointsUp ends
		// by copying the saved value onto the display.
		Fenlera.Singleton<SaveDataManager>.Instance.GetSaveData().BonsaiWaterDrops += m_waterPointsAdded;
		yield return AnimateWaterPointsUp(m_waterPointsAdded);

		for(int index = 0; index < m_rewardedTiles.Count; index++) {
			var inventoryLogics = Fenlera.Singleton<BaseInventoryLogics>.Instance;
			inventoryLogics.AddTile(m_rewardedTiles[index]);
			yield return new WaitForSeconds(m_tileTimeOffset);
		}

		yield return AnimateOut();
	}

	private IEnumerator OpenBoxAnimation() {
		m_animation.Play("BoxOpen");
		while(m_animation.isPlaying) {
			yield return null;
		}
	}

	private IEnumerator AnimateOut() {
		m_animation.Play("AnimateOutBox");
		while(m_animation.isPlaying) {
			yield return null;
		}
	}

	private IEnumerator AnimateWaterPointsUp(int pointsAdded) {

		m_particleSystem.gameObject.SetActive(true);
		m_particleSystem.Play();

		var emission = m_particleSystem.emission;
		var rate = emission.rate;
		// The rate is eight particles per second per point, so 5 points emit 40 per second. The
		// same rate is then given to the effect system.
		rate.constant = pointsAdded * 8;
		emission.rate = rate;

		emission = m_effectParticleSystem.emission;
		emission.rate = rate;

		m_effectParticleSystem.gameObject.SetActive(true);
		m_effectParticleSystem.Play();


		// Waiting until 0.3 seconds before the particle lifetime ends lets the 0.3 second counter
		// ramp below finish as the particles expire.
		yield return new WaitForSeconds(m_particleSystem.startLifetime - 0.3f);

		float t = 0f;
		
		float fromPoints = Fenlera.Singleton<BoardButtonController>.Instance.CurrentWaterDrops;
		float toPoints = fromPoints + pointsAdded;

		while(t < 1f) {
			t += Time.deltaTime / 0.3f;
			int dropsToShow = (int)Mathf.Lerp(fromPoints, toPoints, t);
			Fenlera.Singleton<BoardButtonController>.Instance.CurrentWaterDrops = dropsToShow;
			yield return null;
		}
		
		// Snaps the display to the saved total, which also corrects the int truncation of the
		// lerped values.
		Fenlera.Singleton<BoardButtonController>.Instance.CurrentWaterDrops = Fenlera.Singleton<SaveDataManager>.Instance.GetSaveData().BonsaiWaterDrops;

		yield return new WaitForSeconds(1f);

		m_particleSystem.gameObject.SetActive(false);
		m_effectParticleSystem.gameObject.SetActive(false);
	}

	public IEnumerator AnimateInTile(TileController tile, Transform fromTransform, int tileCount, int index) {
		// Assigning parent keeps the world pose, so the local values recorded below start the
		// flight from where the tile sat in the box.
		tile.transform.parent = fromTransform;

		float t = 0;
		float duration = .5f;

		Vector3 fromPosition = tile.transform.localPosition;
		Vector3 fromScale = tile.transform.localScale;
		Quaternion fromRotation = tile.transform.localRotation;


		Quaternion toRotation = Quaternion.Euler(-80f, 0f, 0f);
		Vector3 toPosition;

		if(tileCount == 1) {
			toPosition = Vector3.zero;
		}
		else {
			// Tiles spread on a ring of radius 1.5 around the local z axis. The ring starts at 45
			// degrees with steps of 360/tileCount and is shifted back by 1. With 4 tiles, index 1
			// sits at 135 degrees.
			toPosition = Quaternion.Euler(0f, 0f, 45f + (360f / tileCount) * index) * Vector3.left * 1.5f + Vector3.back * 1f;
		}
		
		while(t < 1f) {
			t += Time.deltaTime / duration;
			tile.transform.localPosition = Vector3.Lerp(fromPosition, toPosition, t);
			tile.transform.localRotation = Quaternion.Slerp(fromRotation, Quaternion.Euler(-80f, 0, 0f), t);
			tile.transform.localScale = Vector3.Lerp(fromScale, Vector3.one, t);
			yield return null;
		}
	}
}
