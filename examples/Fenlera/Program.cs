// A short example of the Fenlera library and the small helpers: their components on objects, as a caller
// sets them up, each used once through the engine stand-in's player.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using Fenlera;
using Newtonsoft.Json;
using TorroVel;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Has no members of its own; the JSON read in Main names no type, so TypeTransitionConverter
/// decides which subclass comes back, and Main then casts it to CoinReward.
/// </summary>
public abstract class Reward { }
public class CoinReward : Reward { public int coins; }

// MonoBehaviourBase's delegate invokes find the method by name on this component.
public class Ticker : MonoBehaviourBase {
	/// <summary>
	/// Counts Tick calls; Main reads it one second after End, so the figure covers only ticks
	/// before the cancel.
	/// </summary>
	public int ticks;
	/// <summary>
	/// Hello runs once after half a second; Tick runs at once and then every quarter second until
	/// End.
	/// </summary>
	public void Begin() { Invoke(Hello, 0.5f); InvokeRepeating(Tick, 0f, 0.25f); }
	/// <summary>
	/// Cancels only the repeating Tick.
	/// </summary>
	public void End() { CancelInvoke(Tick); }
	void Hello() { Console.WriteLine("  Invoke(Hello, 0.5): hello at " + Time.time.ToString("0.0") + " s"); }
	void Tick() { ticks++; }
}

public static class FenleraExample {
	static ViewController[] s_views;
	static AlertView s_alertA, s_alertB;
	static ChoiceAlertView s_choice;
	static AlertViewNew s_alertPrefab;
	static ChoiceAlertViewNew s_choicePrefab;
	static GameObject[] s_activators;
	static BlurTester s_blurTester;
	static PageIndicatorController s_pages;
	static ScrollViewSnapper s_snapper;
	static Transform s_strip, s_alertParent;
	static Ticker s_ticker;
	static PlaneScrollView s_plane;

	/// <summary>
	/// worldPositionStays false keeps the local position as set; active is applied only after
	/// parenting.
	/// </summary>
	static GameObject Go(string name, Transform parent, bool active = true) {
		var go = new GameObject(name, typeof(RectTransform));
		go.transform.SetParent(parent, false);
		go.SetActive(active);
		return go;
	}

	/// <summary>
	/// Unity defers Awake and OnEnable on an inactive object, so the component wakes only when
	/// active is true here or when the caller later activates it.
	/// </summary>
	static T Add<T>(string name, Transform parent, bool active = true) where T : Component {
		var go = Go(name, parent, false);
		T component = go.AddComponent<T>();
		go.SetActive(active);
		return component;
	}

	/// <summary>
	/// Root stays inactive until the end, so every component below wakes only after all fields are
	/// set.
	/// </summary>
	static void Setup() {
		var root = new GameObject("Example");
		root.SetActive(false);
		var camera = Go("Main Camera", root.transform);
		camera.tag = "MainCamera";
		camera.AddComponent<Camera>();
		camera.transform.position = new Vector3(0f, 0f, -10f);
		Transform canvas = Go("Canvas", root.transform).AddComponent<Canvas>().transform;

		// Main picks views by index: 0 Home, 1 Settings, 2 Profile, 3 Dialog, the modal one; all
		// start inactive and Home is passed as the root.
		s_views = new[] { "Home", "Settings", "Profile", "Dialog" }.Select(n => Add<ViewController>(n, canvas, false)).ToArray();
		s_views[3].isModal = true;
		Scenes.Set(root.AddComponent<NavigationManager>(), "rootViewController", s_views[0]);
		root.AddComponent<AlertViewManager>();
		s_alertA = Add<AlertView>("AlertA", canvas, false);
		s_alertB = Add<AlertView>("AlertB", canvas, false);
		s_choice = Add<ChoiceAlertView>("Choice", canvas, false);
		Scenes.Set(root.AddComponent<AlertViewManagerNew>(), "alertViewParentTransform", s_alertParent = Go("Alerts", canvas).transform);
		s_alertPrefab = Player.Prefab(new GameObject("Alert")).AddComponent<AlertViewNew>();
		s_choicePrefab = Player.Prefab(new GameObject("ChoiceAlert")).AddComponent<ChoiceAlertViewNew>();

		// Order matters to Main's loop: Fade, Scale, DropIn, Animation, then Plain, which gets no
		// activator component at all.
		s_activators = new[] { Add<FadeInActivator>("Fade", canvas, false).gameObject, Add<ScaleInActivator>("Scale", canvas, false).gameObject,
			Add<DropInActivator>("DropIn", canvas, false).gameObject, Add<AnimationActivator>("Animation", canvas, false).gameObject, Go("Plain", canvas, false) };
		// AnimationActivator's Awake has not run yet, so it will find this Animation by
		// GetComponent; the clip names match its defaults.
		var animation = s_activators[3].AddComponent<Animation>();
		animation.AddClip(new AnimationClip { length = 0.5f }, "Show");
		animation.AddClip(new AnimationClip { length = 0.5f }, "Hide");

		root.AddComponent<ShakeDetector>();
		// Inactive until its fields are set; the renderer starts disabled.
		var blur = Go("Blur", camera.transform, false);
		blur.AddComponent<MeshFilter>();
		blur.AddComponent<MeshRenderer>().enabled = false;
		var fullScreenBlur = blur.AddComponent<FullScreenBlur>();
		fullScreenBlur.camerasToRenderFrom = new[] { camera.GetComponent<Camera>() };
		fullScreenBlur.blurMaterialHorizontal = fullScreenBlur.blurMaterialVertical = new Material((Shader)null);
		s_blurTester = blur.AddComponent<BlurTester>();
		s_blurTester.objectsToHide = new GameObject[0];
		blur.SetActive(true);

		var dots = Go("Dots", canvas, false);
		s_pages = dots.AddComponent<PageIndicatorController>();
		// The sprite names are single characters so Main's printout shows each dot's state by
		// name.
		s_pages.indicatorSpriteDefault = new Sprite { name = "o" };
		s_pages.indicatorSpriteActive = new Sprite { name = "*" };
		s_pages.indicatorSize = 20;
		s_pages.padding = 10;
		dots.SetActive(true);

		var snapperObject = Go("Snapper", canvas);
		snapperObject.transform.position = new Vector3(540f, 960f, 0f);
		var content = (RectTransform)Go("Content", snapperObject.transform).transform;
		content.anchorMax = new Vector2(3f, 0.5f);
		// Four pages 100 units apart, at local x 0, 100, 200 and 300.
		for (int i = 0; i < 4; i++) Go("Page" + i, content).transform.localPosition = new Vector3(100f * i, 0f, 0f);
		s_snapper = snapperObject.AddComponent<ScrollViewSnapper>();
		s_snapper.isVertical = false;
		s_snapper.velocitySnapMultiplier = 10f;
		s_snapper.snappingForce = 5f;
		snapperObject.GetComponent<ScrollRect>().content = content;

		var plane = s_plane = Go("Plane", root.transform, false).AddComponent<PlaneScrollView>();
		// The viewport spans x −5 to 5 and y −2 to 2; bounding spans x −3 to 3 with zero height.
		plane.viewport = new Rect(-5f, -2f, 10f, 4f);
		plane.clampType = PlaneScrollView.ClampType.Hard;
		plane.bounding = new Rect(-3f, 0f, 6f, 0f);
		plane.content = s_strip = Go("Strip", root.transform).transform;
		plane.gameObject.SetActive(true);
		s_ticker = root.AddComponent<Ticker>();
		root.SetActive(true);
	}

	static void Say(string line) { Console.WriteLine(line); }
	/// <summary>
	/// Formats with InvariantCulture so the command reads, for example, "wait 0.5" and never "wait
	/// 0,5".
	/// </summary>
	static void Wait(float seconds) { Player.Command("wait " + seconds.ToString(CultureInfo.InvariantCulture)); }

	/// <summary>
	/// Lists views whose own active flag is set, then the one NavigationManager reports active;
	/// First throws InvalidOperationException if none does.
	/// </summary>
	static string Views() {
		return "visible " + string.Join(",", s_views.Where(v => v.gameObject.activeSelf).Select(v => v.name)) +
			", top " + s_views.First(v => NavigationManager.Instance.IsActiveView(v)).name;
	}

	/// <summary>
	/// An object without a CanvasGroup reports alpha 1; scale is the x component only.
	/// </summary>
	static string Look(GameObject g) {
		var group = g.GetComponent<CanvasGroup>();
		return string.Format("active {0}, activated {1}, alpha {2:0.##}, scale {3:0.##}, y {4:0.#}", g.activeSelf, g.IsActivated(),
			group == null ? 1f : group.alpha, g.transform.localScale.x, g.transform.localPosition.y);
	}

	public static void Main() {
		// Invariant culture for this and new threads, so every number Main prints uses a dot.
		CultureInfo.DefaultThreadCurrentCulture = CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
		// Setup is registered under the scene name Boot is then given, along with a new temporary
		// folder whose name starts with fenlera-.
		Player.RegisterScene("Example", Setup);
		Player.Boot(Directory.CreateTempSubdirectory("fenlera-").FullName, "Example");

		Say("== Navigation (job 19)");
		var nav = NavigationManager.Instance;
		nav.OnModalShown += v => Say("  modal shown: " + v.name);
		nav.Push(s_views[1]); nav.Push(s_views[2]);
		Say("  push Settings, Profile: " + Views());
		nav.Pop();
		Say("  pop: " + Views());
		nav.Push(s_views[3]);
		Say("  push modal Dialog: " + Views());
		nav.Push(s_views[2]);
		Say("  push Profile over the modal: " + Views());
		nav.PopToRoot();
		Say("  pop to root: " + Views());
		nav.Push(s_views[1]);
		Player.Command("key Escape");
		Say("  push Settings, back key: " + Views());
		nav.Push(s_views[1]); nav.Push(s_views[2]);
		nav.PopToViewController(s_views[1]);
		Say("  push Settings, Profile, pop to Settings: " + Views());
		nav.Pop();
		Say("  pop with only the root left:");
		nav.Pop();

		Say("== Alerts (job 20)");
		var alerts = AlertViewManager.Instance;
		alerts.OnAlertShown += a => Say("  shown " + a.name);
		alerts.OnAlertHidden += () => Say("  hidden");
		// Two old-style alerts are shown before either is dismissed; then DismissCurrentAlert and
		// the Escape key are each used once.
		alerts.Show(s_alertA); alerts.Show(s_alertB);
		alerts.DismissCurrentAlert();
		Player.Command("key Escape");
		Say("  back key closed the alert, showing " + alerts.IsShowingAlert + ", " + Views());
		s_choice.OnConfirm += () => Say("  choice confirmed");
		alerts.Show(s_choice); s_choice.Confirm();
		s_choice.ClearDelegates();
		s_choice.OnCancel += () => Say("  choice cancelled");
		alerts.Show(s_choice); s_choice.Cancel();
		var alertsNew = AlertViewManagerNew.Instance;
		// Last alert OnAlertShown reported; the cast to ChoiceAlertViewNew throws
		// InvalidCastException if that was a plain AlertViewNew, NullReferenceException if none
		// was shown.
		AlertViewNew shown = null;
		alertsNew.OnAlertShown += a => { shown = a; Say("  new: shown " + a.name); };
		alertsNew.Show(s_alertPrefab, new AlertViewData { OnHide = a => Say("  new: first hidden") });
		alertsNew.Show(s_alertPrefab, new AlertViewData { OnHide = a => Say("  new: second hidden") });
		alertsNew.DismissCurrentAlert(); alertsNew.DismissCurrentAlert();
		alertsNew.Show(s_choicePrefab, new ChoiceAlertData { OnConfirm = () => Say("  new: choice confirmed") });
		alertsNew.Show(s_choicePrefab, new ChoiceAlertData { OnCancel = () => Say("  new: choice cancelled") });
		((ChoiceAlertViewNew)shown).Confirm(); ((ChoiceAlertViewNew)shown).Cancel();
		Wait(0.1f);
		Say("  new: showing " + alertsNew.IsShowingAlert + ", copies left " + s_alertParent.childCount);

		Say("== Activators (job 21)");
		// Shows, waits 1 s, hides, waits 1 s, reports; each callback captures its own g, as a
		// foreach variable is new per pass.
		foreach (var g in s_activators) {
			g.CustomActivate(true, null, () => Say("  " + g.name + " shown: " + Look(g)));
			Wait(1f);
			g.CustomActivate(false, null, () => Say("  " + g.name + " hidden"));
			Wait(1f);
			Say("    then " + Look(g));
		}

		Say("== Shake, blur, page dots, scroll snapping, plane scroll view (job 22)");
		// Held still 2.5 s, then (3, 1.5, −1), magnitude √(9 + 2.25 + 1) = 3.5, for 0.5 s, then
		// back to (0, 0, −1), magnitude 1.
		ShakeDetector.Instance.StartPollingForShake(() => Say("  shake! |acceleration| " + Input.acceleration.magnitude.ToString("0.00")));
		Wait(2.5f);
		Say("  held still for 2.5 s");
		Player.Accelerate(new Vector3(3f, 1.5f, -1f));
		Wait(0.5f);
		Player.Accelerate(new Vector3(0f, 0f, -1f));
		var quad = s_blurTester.GetComponent<MeshRenderer>();
		// The quad's state is printed 1.5 s after test goes true and 1 s after it goes false.
		s_blurTester.test = true;
		Wait(1.5f);
		Say(string.Format("  blur in: quad shown {0}, alpha {1:0.##}, scale {2:0.##}", quad.enabled, quad.material.color.a, quad.transform.localScale.x));
		s_blurTester.test = false;
		Wait(1f);
		Say(string.Format("  blur out: quad shown {0}, alpha {1:0.##}, scale {2:0.##}", quad.enabled, quad.material.color.a, quad.transform.localScale.x));
		// Main prints index 2 as page 3, counting from zero; each dot is listed as sprite name @
		// local x.
		s_pages.SetActivePage(2);
		Say("  page 3 of 5: " + string.Join(" ", s_pages.GetComponentsInChildren<Image>().Select(i => i.sprite.name + "@" + i.transform.localPosition.x)));
		s_snapper.onMoveToSnapFinished += page => Say("  snapped to page " + page);
		// A hand-made drag: begin, move content 130 units (1.3 pages) left, set velocity −8, end,
		// then 3 s to settle.
		var pointer = new PointerEventData(null);
		var scrollRect = s_snapper.GetComponent<ScrollRect>();
		s_snapper.OnBeginDrag(pointer);
		scrollRect.content.position -= new Vector3(130f, 0f, 0f);
		scrollRect.velocity = new Vector2(-8f, 0f);
		s_snapper.OnEndDrag(pointer);
		Wait(3f);
		Say("  after dragging 1.3 pages left: page " + s_snapper.CurrentSnapIndex() + ", content x " + scrollRect.content.position.x.ToString("0"));
		// Drags from x 740 to 340 at y 960, 400 px left; the strip is read at once and again after
		// 3 s.
		Player.Command("drag 740 960 340 960");
		Say("  plane scroll view, dragged 400 px left: strip x " + s_strip.localPosition.x.ToString("0.00"));
		Wait(3f);
		Say("  after coasting: strip x " + s_strip.localPosition.x.ToString("0.00") + ", resting " + s_plane.resting);

		Say("== Helpers (job 23)");
		Say("  currency: " + string.Join(", ", new[] { "en_US", "de_AT", "pt_BR", "en_CA" }.Select(l => l + " " + CurrencyHelper.GetCurrencyCode(l))));
		Say("  sv_SE: " + CurrencyHelper.GetCurrencyCode("sv_SE"));
		// The list mixes endings 1, 2 and 3 inside and outside the teens (11–13, 111, 112) with
		// plain cases.
		Say("  ordinals: " + string.Join(" ", new[] { 1, 2, 3, 4, 11, 12, 13, 21, 22, 101, 111, 112 }.Select(n => n.ToOrdinalString())));
		Say("  colours: " + string.Join(", ", new[] { "#FF8000", "0x336699", "00FF00" }.Select(h => { Color32 c = ColorHelper.HexToColor(h); return h + " = " + c.r + "," + c.g + "," + c.b; })));
		Say("  device tier: " + (DevicePerformanceHelper.IsHighPerformanceDevice() ? "high" : "low"));
		s_ticker.Begin();
		Wait(1f);
		s_ticker.End();
		Wait(1f);
		Say("  InvokeRepeating(Tick, 0, 0.25) for 1 s then CancelInvoke(Tick): " + s_ticker.ticks + " ticks");
		// Values of four types go in: string, bool, decimal and double; printing goes through
		// BackingMap.
		var vars = TrackVars.Create().Add("level", "3").Add("won", true).Add("score", 1.5m).Add("time", 2.25);
		Say("  TrackVars: " + string.Join(", ", vars.BackingMap.Select(p => p.Key + "=" + p.Value)));
		// The JSON carries only a coins field and no type name.
		var reward = JsonConvert.DeserializeObject<Reward>("{\"coins\":5}", new TypeTransitionConverter());
		Say("  TypeTransitionConverter: Reward read as " + reward.GetType().Name + " with " + ((CoinReward)reward).coins + " coins");
		Say("  Utils.IsServerError: " + Utils.IsServerError(new ServerError("busy"), "busy") + ", " + Utils.IsServerError(new Error(), "busy"));
	}
}
