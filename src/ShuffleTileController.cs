/*
 * When the tile is placed, this plays the attract particles at 0.2 seconds, fires the
 * activateShuffle trigger, plays the burst at 0.9 seconds, and destroys the tile after 2 seconds.
 * Invoke finds both methods by name.
 */
using UnityEngine;

[RequireComponent(typeof(TileController))]
public class ShuffleTileController : MonoBehaviour {

	private TileController tileController;
	public ParticleSystem attractParticleSystem;
	public ParticleSystem burstParticleSystem;

	private void Awake() {
		tileController = GetComponent<TileController>();
	}

	public void OnPlace() {
		Invoke("ShowAttract", 0.2f);
		tileController.GetAnimator().SetTrigger("activateShuffle");
		Invoke("ShowBurst", 0.9f);
		Destroy(gameObject, 2f);
	}	

	public void ShowAttract() {
		attractParticleSystem.Play();
	}

	public void ShowBurst() {
		burstParticleSystem.Play();
	}
}
