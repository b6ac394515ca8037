using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The prefabs the scenes and the game instantiate, each built once and kept as an asset (built
/// again if a reset of the player destroyed it).
/// </summary>
public static partial class Scenes {
	public const int FoliageLayer = 8;
	// The layer of the tree view's tapped objects: the tree's camera shows it (and the foliage) only.
	public const int TreeViewLayer = 9;

	static readonly Dictionary<string, GameObject> s_prefabs = new Dictionary<string, GameObject>();

	static GameObject Prefab(string name, Action<GameObject> build) {
		GameObject prefab;
		if(!s_prefabs.TryGetValue(name, out prefab) || prefab == null) {
			prefab = s_prefabs[name] = Player.Prefab(new GameObject(name));
			build(prefab);
		}
		return prefab;
	}

	static Material Material() {
		return new Material(Shader.Find("Standard"));
	}

	static AnimationCurve Linear() {
		return AnimationCurve.Linear(0f, 0f, 1f, 1f);
	}

	/// <summary>
	/// A letter tile: its mesh (edge and front materials), its letter, the animator whose `removed`
	/// leads to AnimatedOut, and what dragging it from the inventory or the board needs.
	/// </summary>
	static GameObject Tile(TileType type) {
		return Prefab(type == TileType.None ? "GrowingTile" : type.ToString(), go => {
			GameObject mesh = Go("Mesh", go.transform);
			MeshFilter meshFilter = mesh.AddComponent<MeshFilter>();
			mesh.AddComponent<MeshRenderer>().sharedMaterials = new[] { Material(), Material() };
			TileController tile = go.AddComponent<TileController>();
			tile.textMesh = Text("Text", go.transform, 0f, 0.21f);
			go.AddComponent<Animator>().runtimeAnimatorController = new RuntimeAnimatorController("Idle").AddTransition("removed", true, "AnimatedOut");
			Set(tile, "defaultMovementCurve", AnimationCurve.EaseInOut(0f, 0f, 1f, 1f));
			go.AddComponent<Draggable>();
			go.AddComponent<ThresholdDragController>().resetRotationCurve = Linear();
			go.AddComponent<InventoryItem>();
			if(type == TileType.ShuffleTile) {
				ShuffleTileController shuffle = go.AddComponent<ShuffleTileController>();
				shuffle.attractParticleSystem = Particles("Attract", go.transform);
				shuffle.burstParticleSystem = Particles("Burst", go.transform);
			}
			else if(type == TileType.StoneTile) {
				StoneTileController stone = go.AddComponent<StoneTileController>();
				stone.meshFilter = meshFilter;
				stone.meshes = new[] { new Mesh(), new Mesh(), new Mesh(), new Mesh() };
			}
			else if(type == TileType.GlyphTile) {
				GlyphController glyph = go.AddComponent<GlyphController>();
				TextMesh cover = Text("Glyph", go.transform, 0f, 0.22f);
				TextMeshAnimatableAlpha alpha = cover.gameObject.AddComponent<TextMeshAnimatableAlpha>();
				alpha.Alpha = 1f;
				Set(glyph, "m_transform", cover.transform);
				Set(glyph, "textAlpha", alpha);
				Set(glyph, "m_animation", go.AddComponent<Animation>());
				Set(glyph, "m_moveTime", 0.5f);
				Set(glyph, "m_animationCurveX", Linear());
				Set(glyph, "m_animationCurveY", Linear());
				Set(glyph, "m_animationCurveZ", Linear());
			}
		});
	}

	/// <summary>
	/// A board on its plinth. The hinged plate carries the tap collider and covers the unlock tile's
	/// slot until the board unlocks and the plate swings open.
	/// </summary>
	static GameObject Plinth {
		get {
			return Prefab("Plinth", go => {
				Transform t = go.transform;
				// The board is seen from its forward side: its tile and socket rows are turned to face
				// the viewer, so board x runs left to right on the screen.
				Transform tiles = Go("Tiles", t, 0f, 1f).transform;
				tiles.localScale = Vector3.one * 0.5f;
				tiles.localRotation = Quaternion.Euler(0f, 180f, 0f);
				BoardTilePlacement placement = go.AddComponent<BoardTilePlacement>();
				Set(placement, "m_tileTransformParent", tiles);
				BoardTileCreator creator = go.AddComponent<BoardTileCreator>();
				Set(creator, "m_tilePlacement", placement);
				BoardDragController drag = go.AddComponent<BoardDragController>();
				Set(drag, "m_dragTransform", tiles);
				// Board tiles are swiped, not picked up; placed tiles go back with undo.
				drag.canPickupTiles = false;
				LoadedBoard board = go.AddComponent<LoadedBoard>();
				BoardLogic logic = go.AddComponent<BoardLogic>();
				TileTintController tint = go.AddComponent<TileTintController>();
				Set(tint, "m_tilePlacement", placement);
				SwipeWordPreview preview = go.AddComponent<SwipeWordPreview>();
				TextMesh word = Text("WordPreview", t, 0f, 3f);
				Set(preview, "m_previewText", word);
				Set(preview, "m_particleSystem", Particles("WordParticles", word.transform));
				Set(preview, "m_animation", word.gameObject.AddComponent<Animation>());
				TileSwipeController swipe = go.AddComponent<TileSwipeController>();
				Set(swipe, "m_boardLogic", logic);
				Set(swipe, "m_tileTinter", tint);
				Set(swipe, "m_tilePlacement", placement);
				Set(swipe, "m_wordPreview", preview);
				SequenceHighlightController highlight = go.AddComponent<SequenceHighlightController>();
				Set(highlight, "m_tilePlacement", placement);
				Set(highlight, "m_targetBoardTilePlacement", placement);

				BoardButtonUnlockMechanism unlock = go.AddComponent<BoardButtonUnlockMechanism>();
				Set(unlock, "m_glyphSocketPrefab", GlyphSocket);
				Transform sockets = Go("Sockets", t, 0f, 0.2f, 2.2f).transform;
				sockets.localRotation = tiles.localRotation;
				Set(unlock, "m_glyphSocketTransform", sockets);
				Set(unlock, "m_tilePlacement", placement);
				Set(unlock, "m_boardLogics", logic);
				Set(unlock, "m_tileSocketPadding", 0.8f);
				TileMeterController meter = go.AddComponent<TileMeterController>();
				meter.container = Go("Meter", t, 0f, 1f).transform;
				meter.quads = new Transform[4];
				meter.backQuads = new Transform[4];
				for(int i = 0; i < 4; i++) {
					meter.quads[i] = Go("Bar" + i, meter.container).transform;
					meter.quads[i].gameObject.AddComponent<MeshRenderer>();
					meter.backQuads[i] = Go("BarBack" + i, meter.container).transform;
				}
				meter.maxPoints = 30;
				meter.size = 2f;
				Set(meter, "m_boardLoader", board);

				GameObject plate = Go("Plate", t, 0f, 0f, -1.8f);
				plate.AddComponent<MeshRenderer>();
				BoxCollider plateCollider = plate.AddComponent<BoxCollider>();
				plateCollider.center = new Vector3(0f, 0.5f, 1.8f);
				plateCollider.size = new Vector3(3.6f, 1f, 3.6f);
				TapOnFocusable tap = plate.AddComponent<TapOnFocusable>();
				GameObject slot = Go("UnlockSlot", t, 0f, 0.5f);
				slot.AddComponent<BoxCollider>().size = new Vector3(1f, 0.4f, 1f);
				TileSlotDragSession slotSession = slot.AddComponent<TileSlotDragSession>();
				slotSession.dragController = slot.AddComponent<ThresholdDragController>();
				slotSession.dragController.resetRotationCurve = Linear();
				Set(slotSession, "dummyDraggable", Add<Draggable>("Dummy", slot.transform));
				GameObject clip = Go("Clip", t);
				clip.SetActive(false);
				PlinthController plinth = go.AddComponent<PlinthController>();
				Set(plinth, "board", board);
				Set(plinth, "m_hingedPlate", plate);
				Set(plinth, "rotationCurve", AnimationCurve.EaseInOut(0f, 0f, 1f, 1f));
				Set(plinth, "tileSlotDragSession", slotSession);
				Set(plinth, "m_tilePhysicsPrefab", Prefab("TilePhysics", p => p.AddComponent<Rigidbody>()));
				Set(plinth, "m_tilePlacement", placement);
				Set(plinth, "m_clipObjects", clip.transform);

				Set(board, "m_boardLoader", creator);
				Set(board, "m_boardDrag", drag);
				Set(board, "m_boardLogics", logic);
				Set(board, "m_tileSwiper", swipe);
				Set(board, "m_unlockButtonMechanism", unlock);
				Set(board, "m_plinthController", plinth);
				Set(board, "m_tapOnFocusable", tap);
				Set(logic, "m_tilePlacement", placement);
				Set(logic, "m_boardDrag", drag);
				Set(logic, "m_loadedboard", board);
				Set(logic, "m_tileCreator", creator);
				Set(logic, "m_tileTinter", tint);
				Set(logic, "m_wordPreview", preview);
				Set(logic, "m_ghostTile", GhostTile(t, placement));
				Set(logic, "boardMechanics", new List<BaseBoardMechanic> { unlock, meter });
				Set(logic, "m_highlight", highlight);
			});
		}
	}

	static DragGhostTile GhostTile(Transform parent, BoardTilePlacement placement) {
		DragGhostTile ghost = Add<DragGhostTile>("GhostTile", parent);
		ghost.gameObject.AddComponent<MeshRenderer>();
		Set(ghost, "m_targetBoardTilePlacement", placement);
		Set(ghost, "m_transform", ghost.transform);
		Set(ghost, "m_animation", ghost.gameObject.AddComponent<Animation>());
		Set(ghost, "m_textMesh", Text("GhostText", ghost.transform, 0f, 0.21f));
		ghost.gameObject.SetActive(false);
		return ghost;
	}

	static GameObject GlyphSocket {
		get {
			return Prefab("GlyphSocket", go => {
				GlyphSocketController socket = go.AddComponent<GlyphSocketController>();
				GameObject active = Go("Active", go.transform);
				active.AddComponent<MeshRenderer>();
				Set(socket, "m_transform", go.transform);
				Set(socket, "m_activeHierarchy", active);
			});
		}
	}

	static GameObject DoorSlot {
		get { return Prefab("DoorSlot", go => Go("Sprite", go.transform).AddComponent<SpriteRenderer>()); }
	}

	static GameObject InventorySlot {
		get {
			return Prefab("InventorySlot", go => {
				InventorySlot slot = go.AddComponent<InventorySlot>();
				Set(slot, "m_animation", go.AddComponent<Animation>());
				Set(slot, "m_stackCountBadge", Text("Badge", go.transform, 0.4f, 0.4f));
			});
		}
	}

	/// <summary>
	/// A branch of the tree; its foliage collider is what the tile slots are placed on.
	/// </summary>
	static GameObject Branch {
		get {
			return Prefab("Branch", go => {
				go.AddComponent<MeshFilter>();
				go.AddComponent<MeshRenderer>();
				BranchMeshGenerator mesh = go.AddComponent<BranchMeshGenerator>();
				Rigidbody body = go.AddComponent<Rigidbody>();
				body.isKinematic = true;
				GameObject foliage = Go("Foliage", go.transform);
				foliage.layer = FoliageLayer;
				foliage.AddComponent<SphereCollider>();
				foliage.AddComponent<MeshRenderer>();
				BranchInstanceController branch = go.AddComponent<BranchInstanceController>();
				Set(branch, "m_meshGenerator", mesh);
				Set(branch, "m_endpointModel", foliage);
				Set(branch, "m_collisionCenter", foliage);
				Set(branch, "m_rigidBody", body);
				Set(branch, "m_joint", go.AddComponent<ConfigurableJoint>());
				Set(branch, "m_animation", go.AddComponent<Animation>());
			});
		}
	}

	static GameObject TreeSlot {
		get {
			return Prefab("TreeSlot", go => {
				BonsaiTileSlotController slot = go.AddComponent<BonsaiTileSlotController>();
				GameObject session = Go("DragSession", go.transform);
				session.layer = TreeViewLayer;
				Rigidbody body = session.AddComponent<Rigidbody>();
				body.isKinematic = true;
				session.AddComponent<BoxCollider>();
				PhysicsSpringDragController spring = session.AddComponent<PhysicsSpringDragController>();
				spring.resetRotationCurve = Linear();
				Set(spring, "m_rigidBody", body);
				Set(spring, "m_constantForce", session.AddComponent<ConstantForce>());
				TileSlotDragSession dragSession = session.AddComponent<TileSlotDragSession>();
				dragSession.dragController = spring;
				Set(dragSession, "dummyDraggable", Add<Draggable>("Dummy", session.transform));
				MeshRenderer flower = Add<MeshRenderer>("Flower", go.transform);
				TextMesh timer = Text("Timer", go.transform, 0f, -0.7f);
				timer.gameObject.SetActive(false);
				Set(slot, "m_dragSession", dragSession);
				Set(slot, "m_meshRenderers", new[] { flower });
				// TileGrown scales the grown tile's drag session up from zero.
				AnimationClip grown = new AnimationClip { name = "TileGrown" };
				foreach(string axis in new[] { "x", "y", "z" }) {
					grown.SetCurve("DragSession", typeof(Transform), "localScale." + axis, AnimationCurve.EaseInOut(0f, 0f, 0.3f, 1f));
				}
				Animation animation = go.AddComponent<Animation>();
				animation.AddClip(grown, grown.name);
				Set(slot, "m_animation", animation);
				Set(slot, "m_particleSystem", Particles("Particles", go.transform));
				Set(slot, "m_flowerTransform", flower.transform);
				Set(slot, "m_timerTextMesh", timer);
			});
		}
	}

	static GameObject Box {
		get {
			return Prefab("Box", go => {
				go.AddComponent<MeshRenderer>();
				OpenBoxController box = go.AddComponent<OpenBoxController>();
				Set(box, "m_layOutTransform", Go("Layout", go.transform, 0f, 1f).transform);
				Set(box, "m_particleSystem", Particles("Particles", go.transform));
				Set(box, "m_effectParticleSystem", Particles("Effect", go.transform));
				Set(box, "m_tileTimeOffset", 0.2f);
				Set(box, "m_animation", go.AddComponent<Animation>());
			});
		}
	}

	static GameObject StoreItem {
		get {
			return Prefab("StoreItem", go => {
				go.layer = TreeViewLayer;
				go.AddComponent<BoxCollider>().size = new Vector3(6f, 2.5f, 1f);
				StoreButton button = go.AddComponent<StoreButton>();
				Set(button, "m_descriptionText", Text("Description", go.transform, 0f, 0.5f));
				Set(button, "m_priceText", Text("Price", go.transform, 0f, -0.5f));
				Set(button, "m_modelContentTransform", Go("Model", go.transform, -2f).transform);
			});
		}
	}

	// The box model the store products name as "Prefabs/StoreBox".
	static GameObject StoreBox {
		get { return Prefab("StoreBox", go => go.AddComponent<MeshRenderer>()); }
	}
}
