/*
 * Tests that build a small scene on a hidden root, start it through the player and drive the
 * Fenlera navigation stack, the two alert managers, view activators, shake, blur, page dots,
 * scroll snapping and plane scrolling, then static helpers for tracking, JSON, errors, currency,
 * ordinals, colours and time windows. Boot is the entry for every scene test: it hands the
 * caller's builder the root and returns what start-up printed. The view and alert fields are
 * filled inside BootViewsAndAlerts' builder and are read only after Boot returns.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Fenlera;
using Newtonsoft.Json;
using TorroVel;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Reward types for the converter check: deserializing an object with a coins field as the abstract
/// FenleraReward must yield a FenleraCoinReward.
/// </summary>
public abstract class FenleraReward { }
public class FenleraCoinReward : FenleraReward { public int coins; }

// The Fenlera library and helpers (jobs 19-23), set up on objects as a caller would and run by the player.
public class FenleraTests
{
	/// <summary>
	/// Index 0 is the root Home, 1 Settings, 2 Profile and 3 the modal Dialog; tests refer to views
	/// by these indices.
	/// </summary>
	ViewController[] m_views;
	/// <summary>
	/// Scene objects for AlertViewManager, looked up by name, including the ChoiceAlertView under
	/// "Choice".
	/// </summary>
	Dictionary<string, AlertView> m_alerts;
	/// <summary>
	/// Prefabs for AlertViewManagerNew; the manager shows copies of them, whose names carry
	/// "(Clone)".
	/// </summary>
	Dictionary<string, AlertViewNew> m_prefabs;
	/// <summary>
	/// Parent of shown new-style alerts; its child count drops back to 0 once they have been
	/// hidden.
	/// </summary>
	Transform m_alertParent;

	/// <summary>
	/// Resets the player, registers a scene that runs the builder and boots it on a fresh temporary
	/// data folder, returning the console output of start-up.
	/// </summary>
	static string Boot(Action<Transform> build)
	{
		Player.Reset();
		Player.RegisterScene("Fenlera", () => {
			var root = new GameObject("Root");
			// Unity does not run Awake or OnEnable on components under an inactive object, so the
			// builder can set fields before any component starts, and they all start together when
			// the root is activated.
			root.SetActive(false);
			build(root.transform);
			root.SetActive(true);
		});
		return GameHarness.Capture(() => Player.Boot(Directory.CreateTempSubdirectory("fenlera-test-").FullName, "Fenlera"));
	}

	/// <summary>
	/// Passing false to SetParent keeps the new object's local position and scale rather than its
	/// world ones.
	/// </summary>
	static GameObject Go(string name, Transform parent, bool active = true)
	{
		var go = new GameObject(name, typeof(RectTransform));
		go.transform.SetParent(parent, false);
		go.SetActive(active);
		return go;
	}

	static T Add<T>(string name, Transform parent, bool active = true) where T : Component
	{
		// Added while inactive so the component does not start before the caller sets its fields;
		// Add with active false leaves it inactive for good.
		var go = Go(name, parent, false);
		T component = go.AddComponent<T>();
		go.SetActive(active);
		return component;
	}

	// Views Home (root), Settings, Profile and the modal Dialog; both alert managers, alerts A, B, C and Choice, prefabs A, B, C and Choice.
	void BootViewsAndAlerts(bool fadeSettings = false)
	{
		Boot(root => {
			m_views = new[] { "Home", "Settings", "Profile", "Dialog" }.Select(n => Add<ViewController>(n, root, false)).ToArray();
			m_views[3].isModal = true;
			if (fadeSettings) m_views[1].gameObject.AddComponent<FadeInActivator>();
			// Home becomes the navigation stack's root, the one view PopToRoot returns to and Pop
			// never removes.
			Scenes.Set(root.gameObject.AddComponent<NavigationManager>(), "rootViewController", m_views[0]);
			root.gameObject.AddComponent<AlertViewManager>();
			// The assignment inside the call also keeps the alert parent in m_alertParent.
			Scenes.Set(root.gameObject.AddComponent<AlertViewManagerNew>(), "alertViewParentTransform", m_alertParent = Go("Alerts", root).transform);
			m_alerts = new[] { "A", "B", "C" }.ToDictionary(n => n, n => Add<AlertView>(n, root, false));
			m_alerts["Choice"] = Add<ChoiceAlertView>("Choice", root, false);
			m_prefabs = new[] { "A", "B", "C" }.ToDictionary(n => n, n => Player.Prefab(new GameObject(n)).AddComponent<AlertViewNew>());
			m_prefabs["Choice"] = Player.Prefab(new GameObject("Choice")).AddComponent<ChoiceAlertViewNew>();
		});
	}

	string Views()
	{
		// Lists the active views, then the first one NavigationManager reports as active: Settings
		// with Dialog over it gives "Settings,Dialog top Dialog".
		return string.Join(",", m_views.Where(v => v.gameObject.activeSelf).Select(v => v.name)) + " top " + m_views.First(NavigationManager.Instance.IsActiveView).name;
	}

	[Fact]
	public void NavigationPushesPopsToAViewOrTheRootAndBacksOutWithTheBackKey()
	{
		BootViewsAndAlerts();
		var nav = NavigationManager.Instance;
		nav.Push(m_views[1]);
		nav.Push(m_views[2]);
		Assert.Equal("Profile top Profile", Views());
		nav.Pop();
		Assert.Equal("Settings top Settings", Views());
		// Popping to a view lower in the stack removes each view above it, including a modal on
		// top.
		nav.Push(m_views[2]);
		nav.PopToViewController(m_views[1]);
		Assert.Equal("Settings top Settings", Views());
		nav.Push(m_views[3]);
		nav.PopToViewController(m_views[1]);
		Assert.Equal("Settings top Settings", Views());
		nav.Push(m_views[2]);
		nav.Push(m_views[3]);
		nav.PopToViewController(m_views[1]);
		Assert.Equal("Settings top Settings", Views());
		nav.Push(m_views[2]);
		nav.PopToRoot();
		Assert.Equal("Home top Home", Views());
		// PopToRoot removed Settings from the stack, not just hid it.
		Assert.False(nav.HasViewControllerInStack(m_views[1]));
		nav.Push(m_views[1]);
		// Escape backs out of Settings to Home, as a Pop would.
		GameHarness.Run("key Escape");
		Assert.Equal("Home top Home", Views());
	}

	[Fact]
	public void AModalLeavesTheViewBelowShownAndAPushOverItHidesBoth()
	{
		BootViewsAndAlerts();
		var nav = NavigationManager.Instance;
		var events = new List<string>();
		nav.OnModalShown += v => events.Add("shown " + v.name);
		nav.OnModalHidden += v => events.Add("hidden " + v.name);
		nav.Push(m_views[1]);
		// Subscribed after Settings was pushed, so the count only catches a show caused by the
		// modal closing; it stays 0.
		int settingsShows = 0;
		m_views[1].OnWillShow += () => settingsShows++;
		nav.Push(m_views[3]);
		Assert.Equal("Settings,Dialog top Dialog", Views());
		nav.Pop();
		Assert.Equal("Settings top Settings", Views());
		Assert.Equal(0, settingsShows);
		Assert.Equal(new[] { "shown Dialog", "hidden Dialog" }, events);
		// A full-screen push over a modal hides both the modal and the view under it.
		nav.Push(m_views[3]);
		nav.Push(m_views[2]);
		Assert.Equal("Profile top Profile", Views());
	}

	[Fact]
	public void PoppingSkipsViewsNotKeptInHistoryAndNeverPopsTheRoot()
	{
		BootViewsAndAlerts();
		var nav = NavigationManager.Instance;
		// Settings is left out of history, so popping from Profile lands on Home and Settings is
		// gone from the stack.
		m_views[1].shouldKeepInHistory = false;
		nav.Push(m_views[1]);
		nav.Push(m_views[2]);
		nav.Pop();
		Assert.Equal("Home top Home", Views());
		Assert.False(nav.HasViewControllerInStack(m_views[1]));
		// A Pop at the root only logs this message and leaves Home shown.
		Assert.Contains("Tried to pop when stack only has one item", GameHarness.Capture(nav.Pop));
		Assert.Equal("Home top Home", Views());
		// A modal over a view kept out of history still pops back to that view.
		nav.Push(m_views[1]);
		nav.Push(m_views[3]);
		nav.Pop();
		Assert.Equal("Settings top Settings", Views());
	}

	[Fact]
	public void APushDuringARunningTransitionIsIgnored()
	{
		// A fade on Settings makes its push take time, so a second push lands while that
		// transition runs.
		BootViewsAndAlerts(fadeSettings: true);
		var nav = NavigationManager.Instance;
		nav.Push(m_views[1]);
		Assert.Contains("PUSH FAILED", GameHarness.Capture(() => nav.Push(m_views[2])));
		Assert.False(m_views[2].gameObject.activeSelf);
		// After the half-second wait the transition is over and the same push goes through.
		GameHarness.Run("wait 0.5");
		nav.Push(m_views[2]);
		GameHarness.Run("wait 0.5");
		Assert.Equal("Profile top Profile", Views());
	}

	[Fact]
	public void AlertsQueueAndChoiceAlertsConfirmOrCancel()
	{
		BootViewsAndAlerts();
		var log = new List<string>();
		var alerts = AlertViewManager.Instance;
		alerts.OnAlertShown += a => log.Add("shown " + a.name);
		alerts.Show(m_alerts["A"]);
		// B is queued behind A; dismissing A hides it and shows B.
		alerts.Show(m_alerts["B"]);
		alerts.DismissCurrentAlert();
		Assert.False(m_alerts["A"].gameObject.activeSelf);
		Assert.True(m_alerts["B"].gameObject.activeSelf);
		var choice = (ChoiceAlertView)m_alerts["Choice"];
		choice.OnConfirm += () => log.Add("confirm");
		// Choice waits behind B; dismissing B shows it, and Confirm both runs the handler and
		// closes it.
		alerts.Show(choice);
		alerts.DismissCurrentAlert();
		choice.Confirm();
		// Clearing the delegates drops the confirm handler, so the second round logs only the
		// cancel.
		choice.ClearDelegates();
		choice.OnCancel += () => log.Add("cancel");
		alerts.Show(choice);
		choice.Cancel();
		Assert.False(alerts.IsShowingAlert);
		Assert.Equal(new[] { "shown A", "shown B", "shown Choice", "confirm", "shown Choice", "cancel" }, log);

		var alertsNew = AlertViewManagerNew.Instance;
		AlertViewNew shown = null;
		alertsNew.OnAlertShown += a => shown = a;
		var choicePrefab = m_prefabs["Choice"];
		alertsNew.Show(choicePrefab, new ChoiceAlertData { OnConfirm = () => log.Add("new confirm"), OnHide = a => log.Add("new hidden") });
		// The second alert is queued; the test relies on OnAlertShown re-pointing `shown` to it
		// once the first is confirmed, so Cancel reaches the second one.
		alertsNew.Show(choicePrefab, new ChoiceAlertData { OnCancel = () => log.Add("new cancel") });
		((ChoiceAlertViewNew)shown).Confirm();
		((ChoiceAlertViewNew)shown).Cancel();
		GameHarness.Run("wait 0.1");
		// The first six entries came from the old manager.
		Assert.Equal(new[] { "new confirm", "new hidden", "new cancel" }, log.Skip(6));
		Assert.False(alertsNew.IsShowingAlert);
		Assert.Equal(0, m_alertParent.childCount);
	}

	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void AlertsShowInQueueOrderShowFirstNextAndANonDismissableOneStays(bool newManager)
	{
		BootViewsAndAlerts();
		var shown = new List<string>();
		Action<string, bool, bool> show;
		Action dismiss;
		Func<bool> showing;
		if (newManager)
		{
			var m = AlertViewManagerNew.Instance;
			m.OnAlertShown += a => shown.Add(a.name.Replace("(Clone)", ""));
			show = (n, first, dismissable) => {
				var data = new AlertViewData { isDismissable = dismissable };
				if (first) m.ShowFirst(m_prefabs[n], data); else m.Show(m_prefabs[n], data);
			};
			dismiss = m.DismissCurrentAlert;
			showing = () => m.IsShowingAlert;
		}
		else
		{
			var m = AlertViewManager.Instance;
			m.OnAlertShown += a => shown.Add(a.name);
			show = (n, first, dismissable) => {
				Scenes.Set(m_alerts[n], "isDismissable", dismissable);
				if (first) m.ShowFirst(m_alerts[n]); else m.Show(m_alerts[n]);
			};
			dismiss = m.DismissCurrentAlert;
			showing = () => m.IsShowingAlert;
		}
		// A shows at once; C, shown first, goes ahead of the queued B without displacing A. The
		// first dismiss shows C, the second B, and the third is refused because B is not
		// dismissable, so an alert is still showing.
		show("A", false, true);
		show("B", false, false);
		show("C", true, true);
		dismiss();
		dismiss();
		dismiss();
		Assert.Equal(new[] { "A", "C", "B" }, shown);
		Assert.True(showing());
	}

	[Fact]
	public void TheBackKeyClosesAnOpenAlertBeforeTheViewAndAViewMayRefuseIt()
	{
		BootViewsAndAlerts();
		NavigationManager.Instance.Push(m_views[1]);
		AlertViewManager.Instance.Show(m_alerts["A"]);
		// With an alert open the back key closes the alert only and leaves Settings on top.
		GameHarness.Run("key Escape");
		Assert.False(AlertViewManager.Instance.IsShowingAlert);
		Assert.Equal("Settings top Settings", Views());
		// With this flag off the view refuses the back key and stays on top.
		m_views[1].closeWithAndroidBackButton = false;
		GameHarness.Run("key Escape");
		Assert.Equal("Settings top Settings", Views());
	}

	[Theory]
	[InlineData(typeof(FadeInActivator))]
	[InlineData(typeof(ScaleInActivator))]
	[InlineData(typeof(DropInActivator))]
	[InlineData(typeof(AnimationActivator))]
	[InlineData(null)]
	public void ActivatorsShowAndHideAndCallBackWhenDone(Type activator)
	{
		GameObject go = null;
		Boot(root => {
			go = Go("View", root, false);
			// The null case adds no activator, so activation is immediate and the clips are not
			// needed.
			if (activator == null) return;
			go.AddComponent(activator);
			var animation = go.AddComponent<Animation>();
			// Both clips last 0.5 s, inside the 1 s waits below.
			animation.AddClip(new AnimationClip { length = 0.5f }, "Show");
			animation.AddClip(new AnimationClip { length = 0.5f }, "Hide");
		});
		var log = new List<string>();
		go.CustomActivate(true, null, () => log.Add("shown"));
		// Only the case without an activator is activated immediately; the others finish after the
		// wait.
		Assert.Equal(activator == null, go.IsActivated());
		GameHarness.Run("wait 1");
		Assert.Equal(new[] { "shown" }, log);
		Assert.True(go.IsActivated());
		var group = go.GetComponent<CanvasGroup>();
		// No CanvasGroup exists in every case; a missing group counts as full alpha.
		Assert.Equal(1f, group == null ? 1f : group.alpha);
		Assert.Equal(Vector3.one, go.transform.localScale);
		Assert.Equal(0f, go.transform.localPosition.y);
		go.CustomActivate(false, null, () => log.Add("hidden"));
		// With an activator the object stays active until its hide has run.
		Assert.Equal(activator != null, go.activeSelf);
		GameHarness.Run("wait 1");
		Assert.Equal(new[] { "shown", "hidden" }, log);
		Assert.False(go.activeSelf);
		Assert.False(go.IsActivated());
	}

	[Fact]
	public void DropInStartsItsHeightAboveItsPlaceInACanvas()
	{
		GameObject go = null;
		Boot(root => {
			var canvas = Go("Canvas", root);
			canvas.transform.position = new Vector3(540f, 960f, 0f);
			go = Go("View", canvas.transform, false);
			go.AddComponent<DropInActivator>();
		});
		go.CustomActivate(true);
		// Checked before any wait: the view starts exactly one rect height above its place.
		Assert.Equal(new Vector3(0f, ((RectTransform)go.transform).sizeDelta.y, 0f), go.transform.localPosition);
	}

	[Fact]
	public void ShakeBlurPageDotsScrollSnappingAndPlaneScrolling()
	{
		MeshRenderer quad = null;
		BlurTester blurTester = null;
		PageIndicatorController dots = null;
		ScrollViewSnapper snapper = null;
		PlaneScrollView plane = null;
		Transform strip = null;
		Boot(root => {
			root.gameObject.AddComponent<ShakeDetector>();
			var camera = Go("Main Camera", root);
			camera.tag = "MainCamera";
			camera.AddComponent<Camera>();
			camera.transform.position = new Vector3(0f, 0f, -10f);
			var blur = Go("Blur", camera.transform, false);
			blur.AddComponent<MeshFilter>();
			quad = blur.AddComponent<MeshRenderer>();
			// The quad starts hidden; the blur turns it on and off.
			quad.enabled = false;
			var fullScreenBlur = blur.AddComponent<FullScreenBlur>();
			fullScreenBlur.camerasToRenderFrom = new[] { camera.GetComponent<Camera>() };
			fullScreenBlur.blurMaterialHorizontal = fullScreenBlur.blurMaterialVertical = new Material((Shader)null);
			blurTester = blur.AddComponent<BlurTester>();
			blurTester.objectsToHide = new GameObject[0];
			blur.SetActive(true);
			dots = Add<PageIndicatorController>("Dots", root, false);
			dots.indicatorSpriteDefault = new Sprite();
			dots.indicatorSpriteActive = new Sprite();
			// Dots sit 30 apart, the 20 indicator size plus the 10 padding.
			dots.indicatorSize = 20;
			dots.padding = 10;
			dots.gameObject.SetActive(true);
			var snapperObject = Go("Snapper", root);
			snapperObject.transform.position = new Vector3(540f, 960f, 0f);
			var content = (RectTransform)Go("Content", snapperObject.transform).transform;
			content.anchorMax = new Vector2(3f, 0.5f);
			// Pages sit 100 apart, so page 1 is at local x 100.
			for (int i = 0; i < 4; i++) Go("Page" + i, content).transform.localPosition = new Vector3(100f * i, 0f, 0f);
			snapper = snapperObject.AddComponent<ScrollViewSnapper>();
			snapper.isVertical = false;
			snapper.velocitySnapMultiplier = 10f;
			snapper.snappingForce = 5f;
			snapperObject.GetComponent<ScrollRect>().content = content;
			plane = Add<PlaneScrollView>("Plane", root, false);
			plane.viewport = new Rect(-5f, -2f, 10f, 4f);
			plane.clampType = PlaneScrollView.ClampType.Hard;
			// The strip may range from -3 to 3 on x; the hard clamp keeps it inside.
			plane.bounding = new Rect(-3f, 0f, 6f, 0f);
			plane.content = strip = Go("Strip", root).transform;
			plane.gameObject.SetActive(true);
		});

		int shakes = 0;
		ShakeDetector.Instance.StartPollingForShake(() => shakes++);
		// With no acceleration, 2.5 s of polling finds no shake.
		GameHarness.Run("wait 2.5");
		Assert.Equal(0, shakes);
		// One jolt followed by the resting reading is counted as exactly one shake.
		Player.Accelerate(new Vector3(3f, 1.5f, -1f));
		GameHarness.Run("wait 0.5");
		Player.Accelerate(new Vector3(0f, 0f, -1f));
		Assert.Equal(1, shakes);

		// A 1.5 s blur leaves the quad shown, fully opaque and at scale 1; turning it off fades it
		// to alpha 0 and hides it.
		blurTester.test = true;
		GameHarness.Run("wait 1.5");
		Assert.True(quad.enabled);
		Assert.True(quad.material.color.a >= 1f);
		Assert.Equal(1f, quad.transform.localScale.x, 3);
		blurTester.test = false;
		GameHarness.Run("wait 1");
		Assert.False(quad.enabled);
		Assert.Equal(0f, quad.material.color.a, 3);
		// An instant blur while the fade-out still runs stays shown.
		blurTester.test = true;
		GameHarness.Run("wait 1.5");
		blurTester.test = false;
		GameHarness.Run("wait 0.1");
		quad.GetComponent<FullScreenBlur>().CaptureAndBlurInstant();
		GameHarness.Run("wait 1");
		Assert.True(quad.enabled);
		Assert.Equal(1f, quad.material.color.a, 3);

		dots.SetActivePage(2);
		var images = dots.GetComponentsInChildren<Image>();
		Assert.Equal(new[] { false, false, true, false, false }, images.Select(i => i.sprite == dots.indicatorSpriteActive));
		Assert.Equal(new[] { -65f, -35f, -5f, 25f, 55f }, images.Select(i => i.transform.localPosition.x));
		dots.gameObject.SetActive(false);
		// Re-enabling the dots makes the first indicator the active one again.
		dots.gameObject.SetActive(true);
		Assert.Same(dots.indicatorSpriteActive, images[0].sprite);

		// Let go 1.3 pages left still moving left; content reaching past the right edge keeps only rightward velocity, so page 1 is nearest.
		int snapped = -1;
		snapper.onMoveToSnapFinished += page => snapped = page;
		var scrollRect = snapper.GetComponent<ScrollRect>();
		var pointer = new PointerEventData(null);
		snapper.OnBeginDrag(pointer);
		scrollRect.content.position -= new Vector3(130f, 0f, 0f);
		scrollRect.velocity = new Vector2(-8f, 0f);
		snapper.OnEndDrag(pointer);
		GameHarness.Run("wait 3");
		Assert.Equal(1, snapped);
		// The snapper sits at x 540, so centring page 1 at local 100 puts the content at 540 - 100
		// = 440.
		Assert.InRange(scrollRect.content.position.x, 439f, 441f);

		// A 400 px leftward drag moves the strip between -2.5 and -1; once it rests, the momentum
		// has carried it to between -3 and -2.
		GameHarness.Run("drag 740 960 340 960");
		Assert.InRange(strip.localPosition.x, -2.5f, -1f);
		GameHarness.Run("wait 3");
		Assert.True(plane.resting);
		Assert.InRange(strip.localPosition.x, -3f, -2f);
		// A 1000 px drag would go further, but the hard clamp stops the strip at the bounding's
		// left edge, -3.
		GameHarness.Run("drag 1040 960 40 960");
		Assert.Equal(new Vector3(-3f, 0f, 0f), strip.localPosition);
	}

	[Fact]
	public void HelpersGiveTorroVelResults()
	{
		var vars = TrackVars.Create().Add("level", "3").Add("won", true).Add("score", 1.5m).Add("time", 2.25);
		// Entries keep their insertion order; the bool prints as True and the decimal and double
		// print their values.
		Assert.Equal("level=3 won=True score=1.5 time=2.25", string.Join(" ", vars.BackingMap.Select(p => p.Key + "=" + p.Value)));
		var reward = JsonConvert.DeserializeObject<FenleraReward>("{\"coins\":5}", new TypeTransitionConverter());
		Assert.Equal(5, Assert.IsType<FenleraCoinReward>(reward).coins);
		// Only a ServerError whose message matches gives true; another message or a plain Error
		// gives false.
		Assert.True(Utils.IsServerError(new ServerError("busy"), "busy"));
		Assert.False(Utils.IsServerError(new ServerError("busy"), "down"));
		Assert.False(Utils.IsServerError(new Error(), "busy"));
	}

	[Theory]
	[InlineData("en_US", "USD")]
	[InlineData("en-US", "N/A")]
	[InlineData("en_CA", "CAD")]
	[InlineData("de_CH", "CHF")]
	public void CurrencyCodeByLocale(string locale, string code)
	{
		string log = GameHarness.Capture(() => Assert.Equal(code, CurrencyHelper.GetCurrencyCode(locale)));
		// The failure log appears only when the lookup returns "N/A", here for the hyphenated
		// locale.
		Assert.Equal(code == "N/A", log.Contains("Failed to find currency code for locale - " + locale));
	}

	[Theory]
	[InlineData(101, "101st")]
	[InlineData(22, "22nd")]
	[InlineData(3, "3rd")]
	[InlineData(112, "112th")]
	[InlineData(0, "0")]
	public void OrdinalSuffixesWithTheTeensTakingTh(int number, string ordinal)
	{
		// 11 to 13 in the last two digits take "th", so 112 is "112th" while 101 and 22 take "st"
		// and "nd"; 0 gets no suffix.
		Assert.Equal(ordinal, number.ToOrdinalString());
	}

	[Theory]
	[InlineData("336699", "51,102,153")]
	[InlineData("0x00ff00", "0,255,0")]
	[InlineData("#FF8000", "255,128,0")]
	[InlineData("#FF800080", null)]
	public void HexColoursInTheirThreeFormsAndOthersRefused(string hex, string rgb)
	{
		if (rgb == null)
		{
			// An eight-digit value with alpha is refused with an InvalidOperationException.
			Assert.Throws<InvalidOperationException>(() => ColorHelper.HexToColor(hex));
			return;
		}
		Color32 c = ColorHelper.HexToColor(hex);
		// Each pair of hex digits is one channel: 33, 66 and 99 give 51, 102 and 153.
		Assert.Equal(rgb, c.r + "," + c.g + "," + c.b);
	}

	[Theory]
	[InlineData("23:30", true)]
	[InlineData("03:00", true)]
	[InlineData("06:59", true)]
	[InlineData("07:00", false)]
	[InlineData("22:00", false)]
	[InlineData("12:00", false)]
	public void QuietHoursRunFromTenAtNightToSevenInTheMorning(string time, bool quiet)
	{
		// The date only makes Parse return a full DateTime; the time of day is what is checked.
		var at = DateTime.Parse("2030-05-10 " + time, CultureInfo.InvariantCulture);
		// The 22:00 to 07:00 window crosses midnight; both boundary times count as outside it,
		// while 06:59 is inside.
		Assert.Equal(quiet, TimeUtils.IsTimeBetweenTwoTimes(at, new TimeSpan(22, 0, 0), new TimeSpan(7, 0, 0)));
		// In the 09:00 to 17:00 window, only noon among these times falls inside it.
		Assert.Equal(time == "12:00", TimeUtils.IsTimeBetweenTwoTimes(at, new TimeSpan(9, 0, 0), new TimeSpan(17, 0, 0)));
	}
}
