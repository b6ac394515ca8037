/*
 * Drives one letter tile's look and motion from its TileData. Colors come from a BoardColor
 * blended toward a fog color and are tweened with DOTween. Three tween handles are kept so that
 * each new color animation kills the previous one. AnimateToBoardPosition arms a curve-driven move
 * that Update advances each frame. Animator bools carry hover, selection and suggestion states.
 * Setup, Place and Swipe broadcast messages so sibling components on the same object can react.
 */
using UnityEngine;
using DG.Tweening;

public class TileController : MonoBehaviour {
	public const float tileHeight = 0.32f;
	public TextMesh textMesh;
	public MeshRenderer lightShaft;
	private MeshRenderer meshRenderer;
	private MeshRenderer textMeshRenderer;
	private Animator animator;

	[SerializeField]
	private BoardColor boardColor;
	/// <summary>
	/// When false, the serialized boardColor is kept unless it is null.
	/// </summary>
	public bool useTileDataColor = true;

	public TileData tileData = new TileData();

	public int PositionX { get { return tileData.PositionX; } }
	public int PositionY { get { return tileData.PositionY; } }
	public int PositionZ { get { return tileData.PositionZ; } }
	public bool inBoard;
	public Vector3 BoardPosition { get { return tileData.GetBoardPosition(); } }

	private Color fogColor = Color.white;
	private float fogAlpha;

	private Tweener colorTween;
	private Tweener colorTween2;
	private Tweener colorTween3;
	private Tweener moveTween;
	private Tweener rotateTween;
	private Tweener scaleTween;

	private int _height;
	public int height {
		get { return _height; }
	}

	[SerializeField]
	private AnimationCurve defaultMovementCurve;
	private AnimationCurve movementCurve;
	/// <summary>
	/// While true, Update leaves the transform alone.
	/// </summary>
	private bool reachedTargetPosition = true;
	private Vector3 fromPosition;
	private Vector3 toPosition;
	private Quaternion fromRotation;
	private Quaternion toRotation;
	private Vector3 fromScale;
	private Vector3 toScale;
	private float t;
	private float movementDuration;

	private void Awake() {
		meshRenderer = GetComponentInChildren<MeshRenderer>(true);
		if(textMesh != null) {
			textMeshRenderer = textMesh.GetComponent<MeshRenderer>();
		}
		animator = GetComponentInChildren<Animator>(true);
		movementCurve = defaultMovementCurve;
	}

	public void Setup(TileData tileData) {
		this.tileData = tileData;
		// SendMessage is sent without DontRequireReceiver. SetupWithTile on this component always
		// answers it, and other components with that method also run after tileData is assigned.
		SendMessage("SetupWithTile", tileData);
	}

	//Base behaviour
	public void SetupWithTile(TileData tileData) {
		Setup(tileData.Letter.ToString(), Fenlera.Singleton<BoardColorDatasource>.Instance.GetColor(tileData.ColorID), tileData.Type);
	}

	public void Setup(string letter, BoardColor color, TileType tileType) {
		textMesh.text = letter;
		if(useTileDataColor || boardColor == null) {
			boardColor = color;
		}
		meshRenderer.materials[0].color = boardColor.edgeColor;
		if(meshRenderer.materials.Length > 1) {
			meshRenderer.materials[1].color = boardColor.frontColor;
		}
	}
	
	public void Place() {
		SendMessage("OnPlace", SendMessageOptions.DontRequireReceiver);
	}

	public void Swipe() {
		SendMessage("OnSwipe", SendMessageOptions.DontRequireReceiver);
	}

	public void SetLetter(char letter) {
		tileData.Letter = letter;
		textMesh.text = tileData.Letter.ToString();
	}

	public void Place(Vector3 position) {
		// Coordinates are truncated toward zero, so 2.9 becomes 2 and -0.5 becomes 0. Only the
		// data changes, not the transform.
		tileData.SetPosition((int)position.x, (int)position.y, (int)position.z);
		inBoard = true;
	}

	public void ResetFog() {
		//Animate to original color;
		AnimateToFog(fogColor, 0f, .5f);
	}

	public void AnimateToFog(Color fogColor, float fogAlpha, float duration) {
		this.fogColor = fogColor;
		this.fogAlpha = fogAlpha;
		// A selected tile keeps its orange, but the new fog values are still stored and are
		// applied when SetUnselected recolors it.
		if(!animator.GetBool("selected")) {
			AnimateToColor(boardColor, duration);
		}
	}

	public void Update() {
		if(!reachedTargetPosition) {
			// Progress advances by movementDuration and is remapped through movementCurve. The
			// move stops once t reaches 1.
			t += Time.deltaTime / movementDuration;

			transform.localPosition = Vector3.Lerp(fromPosition, toPosition, movementCurve.Evaluate(t));
			transform.localScale = Vector3.Lerp(fromScale, toScale, movementCurve.Evaluate(t));
			transform.localRotation = Quaternion.Slerp(fromRotation, toRotation, movementCurve.Evaluate(t));

			if(t >= 1f) {
				reachedTargetPosition = true;
			}
		}
	}

	public void AnimateToBoardPosition(Vector3 position, bool ignoreCurrentPosition = false) {
		// The move starts from the current pose, so calling this mid-move restarts from where the
		// tile is. It lasts 0.2 seconds and restores the default curve.
		fromPosition = transform.localPosition;
		toPosition = position;
		fromRotation = transform.localRotation;
		toRotation = Quaternion.identity;
		fromScale = transform.localScale;
		toScale = Vector3.one;
		movementDuration = 0.2f;
		movementCurve = defaultMovementCurve;

		reachedTargetPosition = false;
		t = 0f;
	}

	public void CancelMoveAnimation() {
		reachedTargetPosition = true;
	}

	public void SetHovering(Vector3 selectionPoint) {
		// The selection point is converted to an offset from the tile before being passed to the
		// animator.
		selectionPoint -= transform.localPosition;
		animator.SetBool("hovering", true);
		animator.SetFloat("selectionPointX", selectionPoint.x);
		animator.SetFloat("selectionPointZ", selectionPoint.y);
	}

	public void SetSelected() {
		if(!animator.GetBool("selected")) {
			AnimateToColor(new Color(1f, .5f, .1f, 1f), new Color(1f, .5f, .1f, 1f), .3f);
		}
		animator.SetBool("selected", true);
	}

	public void SetSelectedSuggestion() {
		animator.SetBool("suggestion", true);
	}

	public void SetTextVisible(bool visible) {
		textMeshRenderer.enabled = visible;
	}

	public void SetHologram() {
		// A zero-duration fade sets alpha 0.5 at once. The tweens are stored so the next color
		// animation kills them.
		colorTween = meshRenderer.material.DOFade(.5f, 0f);
		if(meshRenderer.materials.Length > 1) {
			colorTween2 = meshRenderer.materials[1].DOFade(.5f, 0f);
		}
	}


	public void SetNotHovering() {
		animator.SetBool("hovering", false);
	}

	public void SetUnselected() {
		if(animator.GetBool("selected")) {
			AnimateToColor(boardColor, .3f);
		}
		animator.SetBool("selected", false);
		animator.SetBool("hovering", false);
		animator.SetBool("suggestion", false);
	}

	public Animator GetAnimator() {
		return animator;
	}

	public void AnimateToLetter(float delay) {
		// ShowRandomLetter first runs at 0.3 seconds and then every 0.05 seconds while the count
		// is above zero, so it shows 11 random letters, the last at 0.8 seconds. Separately, the
		// text fades out over 0.1 seconds after delay, switches to the real letter, and fades back
		// in over 0.7 seconds.
		randomLetterCount = 10;
		Invoke("ShowRandomLetter", 0.3f);

		textMesh.GetComponent<MeshRenderer>().materials[0].DOFade(0f, .1f).SetDelay(delay).OnComplete(() => {
			textMesh.text = tileData.Letter.ToString();
			textMesh.GetComponent<MeshRenderer>().materials[0].DOFade(1f, .7f);
		});
	}

	private int randomLetterCount = 10;
	private void ShowRandomLetter() {
		textMesh.text = Fenlera.Singleton<Board>.Instance.GetRandomLetter().ToString();
		if(randomLetterCount > 0) {
			Invoke("ShowRandomLetter", 0.05f);
		}
		randomLetterCount--;
	}

	private void AnimateToColor(BoardColor color, float duration) {
		// Running tweens are killed first so they do not fight the new ones. Each target is lerped
		// toward fogColor by fogAlpha, so fogAlpha 0.25 gives 75 percent own color. The text's
		// base color is black.
		if(colorTween != null) {
			colorTween.Kill();
			colorTween = null;
		}
		if(colorTween2 != null) {
			colorTween2.Kill();
			colorTween2 = null;
		}
		if(colorTween3 != null) {
			colorTween3.Kill();
			colorTween3 = null;
		}
		colorTween = meshRenderer.material.DOColor(Color.Lerp(color.edgeColor, fogColor, fogAlpha), duration);
		if(meshRenderer.materials.Length > 1) {
			colorTween2 = meshRenderer.materials[1].DOColor(Color.Lerp(color.frontColor, fogColor, fogAlpha), duration);
		}
		if(textMeshRenderer != null) {
			colorTween3 = textMeshRenderer.material.DOColor(Color.Lerp(Color.black, fogColor, fogAlpha), duration);
		}
	}

	private void AnimateToColor(Color edgeColor, Color frontColor, float duration) {
		// This overload ignores fog and uses the given colors as they are.
		if(colorTween != null) {
			colorTween.Kill();
			colorTween = null;
		}
		if(colorTween2 != null) {
			colorTween2.Kill();
			colorTween2 = null;
		}
		if(colorTween3 != null) {
			colorTween3.Kill();
			colorTween3 = null;
		}
		colorTween = meshRenderer.material.DOColor(edgeColor, duration);
		if(meshRenderer.materials.Length > 1) {
			colorTween2 = meshRenderer.materials[1].DOColor(frontColor, duration);
		}
		if(textMeshRenderer != null) {
			colorTween3 = textMeshRenderer.material.DOColor(Color.black, duration);
		}
	}

	public void AnimateOut(Transform showOnTransform) {
		// Drops the tile 6 units over 0.5 seconds and then destroys it.
		transform.DOBlendableLocalMoveBy(new Vector3(0f, -6f, 0), .5f).OnComplete(delegate {
			Destroy(gameObject);
		});
	}

	public void AnimateIn(Transform showOnTransform) {
		// SetParent keeps the world pose. The tile then tweens over 1 second to the parent's
		// origin, an -80 degree tilt and unit scale. The zero move works only as a 2 second timer
		// started alongside, so the acceptance check runs about 1 second after arrival. A rejected
		// tile falls away and is destroyed.
		transform.SetParent(showOnTransform);
		transform.DOLocalRotate(new Vector3(-80f, 0f, 0f), 1f);
		transform.DOLocalMove(Vector3.zero, 1f);
		transform.DOScale(Vector3.one, 1f);
		transform.DOBlendableLocalMoveBy(Vector3.zero, 2f).OnComplete(delegate {
			BaseInventoryLogics inventoryLogics = Fenlera.Singleton<BaseInventoryLogics>.Instance;
			//check if tile was accepted
			if(inventoryLogics && inventoryLogics.AcceptsTile(tileData)) {
				inventoryLogics.AddTile(this);
			}
			else {
				transform.DOBlendableLocalMoveBy(new Vector3(0f, -6f, 0), .5f).OnComplete(delegate {
					Destroy(gameObject);
					});
			}
		});
	}

	public void AnimateOutToTransform(Transform showOnTransform, Transform targetTransform) {
		// The tile first settles on showOnTransform for 1 second, then moves to targetTransform's
		// origin while shrinking to zero over 1 second. Finally it plays AnimatedOut, the state
		// that IsRemoved checks.
		transform.SetParent(showOnTransform);
		transform.DOLocalRotate(new Vector3(-80f, 0f, 0f), 1f);
		transform.DOLocalMove(Vector3.zero, 1f);
		transform.DOScale(Vector3.one, 1f);
		transform.DOBlendableLocalMoveBy(Vector3.zero, 1f).OnComplete(
			delegate {
				transform.SetParent(targetTransform);
				transform.DOLocalRotate(new Vector3(-80f, 0f, 0f), 0.8f);
				transform.DOLocalMove(Vector3.zero, .8f);
				transform.DOScale(Vector3.zero, 1f).OnComplete(
					delegate {
						animator.Play("AnimatedOut");
					}
				);
			}
		);
	}

	public void AnimateIn(Transform fromTransform, int tileCount, int index) {
		transform.position = fromTransform.position;
		transform.SetParent(fromTransform);
		transform.localRotation = Quaternion.Euler(-80f, 0f, 0f);
		gameObject.SetActive(true);
		Vector3 moveTo;
		if(tileCount == 1) {
			moveTo = Vector3.zero;
		}
		else {
			// The ring has radius 1 with no back offset, starting at 45 degrees. Each index waits
			// index * 0.4 seconds, so with 3 tiles, index 2 goes to 285 degrees after 0.8 seconds.
			// The chest animation is invoked with the same delay.
			moveTo = Quaternion.Euler(0f, 0f, 45f + (360f / tileCount) * index) * Vector3.left;
		}
		transform.localScale = Vector3.one;
		transform.DOLocalMove(moveTo, .5f).SetDelay(index * 0.4f).OnComplete(delegate {
			transform.DOBlendableLocalMoveBy(Vector3.zero, 2f).OnComplete(delegate {
				BaseInventoryLogics inventoryLogics = Fenlera.Singleton<BaseInventoryLogics>.Instance;
				//check if tile was accepted
				if(inventoryLogics && inventoryLogics.AcceptsTile(tileData)) {
					inventoryLogics.AddTile(this);
				}
				else {
					transform.DOBlendableLocalMoveBy(new Vector3(0f, -6f, 0), .5f).OnComplete(delegate {
						Destroy(gameObject);
					});
				}
			});
		});
		animator.Play("IdleAnimateInChest");
		Invoke("AnimateInFromChest", index * 0.4f);
	}

	public void AnimateOutWhite(float duration) {
		if(colorTween != null) {
			colorTween.Kill();
			colorTween = null;
		}
		if(colorTween2 != null) {
			colorTween2.Kill();
			colorTween2 = null;
		}
		if(colorTween3 != null) {
			colorTween3.Kill();
			colorTween3 = null;
		}
		colorTween = meshRenderer.material.DOColor(Color.white, duration);
		if(meshRenderer.materials.Length > 1) {
			colorTween2 = meshRenderer.materials[1].DOColor(Color.white, duration);
		}
		if(textMeshRenderer != null) {
			colorTween3 = textMeshRenderer.material.DOColor(Color.white, duration);
		}
	}
	public void AnimateInFromChest() {
		animator.Play("AnimateInChest");
	}
	public void DoRemoveAnimation() {
		animator.SetBool("removed", true);
	}

	public bool IsRemoved() {
		// Checks only the current state of animator layer 0.
		return animator.GetCurrentAnimatorStateInfo(0).IsName("AnimatedOut");
	}
}
