/*
 * Checks core systems either alone or on a booted game: scene-bound singleton lookup, the
 * dependency-ordered SystemLoader, the board's dictionary and letter helpers, tile raycasts in the
 * BoardTest scene, and typed reads from AppConfiguration. Tests that build components themselves
 * call Player.Reset first. NewBoard seeds Random with 7 so that random words and letters repeat
 * from run to run.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Fenlera;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class SystemsTests
{
	[Fact]
	public void SingletonFindsTheNextSceneInstanceAndNullWhenNoneIsLeft()
	{
		GameHarness.Boot();
		GameHarness.Run("wait 3");
		WorldInstance first = WorldInstance.Instance;
		// World1 has two rooms. Loading World2 destroys the first instance, which Unity's
		// overloaded == reports as null, and Instance then finds World2's single room.
		Assert.Equal(2, first.GetRooms().Length);
		SceneManager.LoadScene("World2");
		GameHarness.Run("wait 0.2");
		Assert.True(first == null);
		Assert.Single(WorldInstance.Instance.GetRooms());
		// An empty scene has no WorldInstance, so Instance is null, while the SaveDataManager
		// singleton survives the scene change.
		Player.RegisterScene("Empty", () => { });
		SceneManager.LoadScene("Empty");
		GameHarness.Run("wait 0.2");
		Assert.True(WorldInstance.Instance == null);
		Assert.True(Singleton<SaveDataManager>.Instance != null);
	}

	/// <summary>
	/// Test system that records its name in a shared list when started. LoadsAtOnce sets Loaded
	/// inside StartLoad; otherwise the test sets Loaded by hand.
	/// </summary>
	class Loadable : LoadableSystem
	{
		public string Name;
		public bool Loaded, LoadsAtOnce;
		public List<string> Started;
		/// <summary>
		/// An empty array by default, so a system without dependencies may start at once.
		/// </summary>
		public LoadableSystem[] Dependencies = new LoadableSystem[0];
		public void StartLoad() { Started.Add(Name); Loaded = LoadsAtOnce; }
		public bool IsLoaded() { return Loaded; }
		public LoadableSystem[] GetDependencies() { return Dependencies; }
	}

	// Registered dependants first: each starts only once what it depends on has loaded, in one
	// frame when each loads at once.
	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void SystemLoaderStartsEachSystemAfterItsDependencies(bool loadsAtOnce)
	{
		Player.Reset();
		// A bare scene holding only a SystemLoader, so only the three test systems are registered.
		Player.RegisterScene("Loader", () => new GameObject("Loader").AddComponent<SystemLoader>());
		Player.Boot(Directory.CreateTempSubdirectory("game-test-").FullName, "Loader");
		var started = new List<string>();
		var c = new Loadable { Name = "c", Started = started, LoadsAtOnce = loadsAtOnce };
		var b = new Loadable { Name = "b", Started = started, LoadsAtOnce = loadsAtOnce, Dependencies = new LoadableSystem[] { c } };
		// a needs b and c, and b needs c. Registering them in the order a, b, c means the loader
		// must start them as c, b, a.
		var a = new Loadable { Name = "a", Started = started, LoadsAtOnce = loadsAtOnce, Dependencies = new LoadableSystem[] { b, c } };
		SystemLoader loader = Singleton<SystemLoader>.Instance;
		loader.RegisterLoadable(a, "a");
		loader.RegisterLoadable(b, "b");
		loader.RegisterLoadable(c, "c");
		// When every system loads at once, all three start and finish within this short wait.
		GameHarness.Run("wait 0.04");
		if (!loadsAtOnce)
		{
			// Each pending system is the latest started and holds back its dependant until it is
			// marked loaded. The loader stays uninitialised until a, the last, loads.
			foreach (Loadable system in new[] { c, b })
			{
				Assert.Equal(system.Name, started.Last());
				Assert.False(loader.IsInitialised());
				system.Loaded = true;
				GameHarness.Run("wait 0.04");
			}
			Assert.False(loader.IsInitialised());
			// No wait follows, so IsInitialised must reflect a's state as soon as it reports
			// loaded.
			a.Loaded = true;
		}
		Assert.Equal(new[] { "c", "b", "a" }, started);
		Assert.True(loader.IsInitialised());
	}

	static Board NewBoard()
	{
		Player.Reset();
		// A fixed seed makes the draws repeat across runs.
		Random.InitState(7);
		return new GameObject("Board").AddComponent<Board>();
	}

	[Theory]
	[InlineData(1, false)]
	[InlineData(2, true)]
	[InlineData(3, true)]
	[InlineData(5, true)]
	[InlineData(7, false)]
	public void RandomWordsAreDictionaryWordsOfTheAskedLength(int length, bool given)
	{
		// Lengths 2, 3 and 5 give words, while 1 and 7 give null. Each of the 20 draws must have
		// the asked length and pass LookUpWordDawg.
		Board board = NewBoard();
		for (int i = 0; i < 20; i++)
		{
			string word = board.GetRandomWord(length);
			Assert.Equal(given, word != null);
			if (given)
			{
				Assert.Equal(length, word.Length);
				Assert.True(board.dictionary.LookUpWordDawg(word), word);
			}
		}
	}

	// A word walked down the word data may start with any letter and ends where a word ends.
	[Fact]
	public void WalkedRandomWordsAreDictionaryWords()
	{
		Board board = NewBoard();
		// Among 200 draws at least one must start with Z, showing the walk reaches late letters.
		string[] words = Enumerable.Range(0, 200).Select(i => board.dictionary.RandomWord()).ToArray();
		Assert.All(words, word => Assert.True(board.dictionary.LookUpWordDawg(word), word));
		Assert.Contains(words, word => word[0] == 'Z');
	}

	[Theory]
	[InlineData('A', true)]
	[InlineData('Y', false)]
	[InlineData('a', false)]
	public void VowelsAreTheUpperCaseAEIOU(char letter, bool vowel)
	{
		// Only upper-case A, E, I, O and U count, so Y and lower-case a are rejected.
		Assert.Equal(vowel, Board.IsVowel(letter));
	}

	// A drawn vowel is kept with the rate modifier's probability: never at 0, always at 1.
	[Fact]
	public void RandomLettersAreUpperCaseAndTheRateModifierDropsVowels()
	{
		Board board = NewBoard();
		// A rate modifier of 0 drops every drawn vowel, so none of 300 letters is a vowel; the
		// default keeps some.
		char[] noVowels = Enumerable.Range(0, 300).Select(i => board.GetRandomLetter(0f)).ToArray();
		char[] all = Enumerable.Range(0, 300).Select(i => board.GetRandomLetter()).ToArray();
		Assert.DoesNotContain(noVowels, Board.IsVowel);
		Assert.Contains(all, Board.IsVowel);
		Assert.All(all.Concat(noVowels), c => Assert.InRange(c, 'A', 'Z'));
	}

	// The BoardTest level's top layer (z 0) holds tiles at (1,1) and (2,2) only, over a full layer.
	[Fact]
	public void RaycastForTileFindsTheTopTileUnderTheRayOrNone()
	{
		InitialSceneLoader.BootedWithInitialScene = false;
		GameHarness.Boot("BoardTest");
		GameHarness.Run("wait 3");
		// The BoardTest scene's loader object carries the placement component.
		BoardTilePlacement placement = Object.FindObjectOfType<BoardDevSceneLoader>().GetComponent<BoardTilePlacement>();
		Transform parent = placement.GetTileTransformParent();
		Vector3 hit;
		// (1,1,0) is a top-layer tile, while (0,0,1) and (3,2,1) have nothing above them, so the
		// ray reaches the lower layer.
		foreach (var (x, y, z) in new[] { (1, 1, 0), (0, 0, 1), (3, 2, 1) })
		{
			Vector3 local = placement.BoardToLocalSpace(new Vector3(x, y, 1));
			// The ray starts 5 units above the point along the parent's up and points down,
			// crossing every layer there.
			Ray ray = new Ray(parent.TransformPoint(local) + parent.up * 5f, -parent.up);
			Assert.Same(placement.GetTileController(x, y, z), placement.RaycastForTile(ray, out hit));
			// The hit is compared with local coordinates, so RaycastForTile reports it in the tile
			// parent's space, to three decimals.
			Assert.Equal(local.x, hit.x, 3);
			Assert.Equal(local.z, hit.z, 3);
		}
		// Ten units along the parent's x lies off the board; a miss gives null and a zero hit
		// point.
		Ray beside = new Ray(parent.TransformPoint(new Vector3(10f, 0f, 0f)) + parent.up * 5f, -parent.up);
		Assert.Null(placement.RaycastForTile(beside, out hit));
		Assert.Equal(Vector3.zero, hit);
	}

	// Values are text read as the kind asked for; an absent key or text of another kind gives null.
	[Theory]
	[InlineData("3", "3", 3, 3f, null)]
	[InlineData("0.25", "0.25", null, 0.25f, null)]
	[InlineData("TRUE", "TRUE", null, null, true)]
	[InlineData(null, null, null, null, null)]
	public void ConfigurationValuesReadAsStringIntegerFloatOrBool(string value, string text, int? integer, float? number, bool? flag)
	{
		Player.Reset();
		// With the invariant culture, the 0.25 row parses with a dot.
		System.Globalization.CultureInfo.CurrentCulture = System.Globalization.CultureInfo.InvariantCulture;
		AppConfiguration configuration = new GameObject("Configuration").AddComponent<AppConfiguration>();
		// OTHER is present in every case, so an absent KEY is tested against a non-empty
		// configuration.
		var values = new Dictionary<string, EligibilityConclusionString> { { "OTHER", new EligibilityConclusionString("1") } };
		if (value != null)
		{
			values["KEY"] = new EligibilityConclusionString(value);
		}
		configuration.LoadAppConfiguration(values);
		// "3" reads as both integer and float, "0.25" only as float and "TRUE" only as bool. An
		// absent key gives null from every reader and false from ContainsConfigurationValue.
		Assert.Equal(text != null, configuration.ContainsConfigurationValue("KEY"));
		Assert.Equal(text, configuration.GetConfigurationString("KEY"));
		Assert.Equal(integer, configuration.GetConfigurationInteger("KEY"));
		Assert.Equal(number, configuration.GetConfigurationFloat("KEY"));
		Assert.Equal(flag, configuration.GetConfigurationBool("KEY"));
	}

	// The config's dot decimal reads the same under a comma-decimal device culture.
	[Fact]
	public void ConfigurationFloatReadsADotDecimalUnderACommaDecimalCulture()
	{
		Player.Reset();
		System.Globalization.CultureInfo previous = System.Globalization.CultureInfo.CurrentCulture;
		// de-DE uses a comma as the decimal separator, and the finally block restores the previous
		// culture for later tests.
		System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
		try
		{
			AppConfiguration configuration = new GameObject("Configuration").AddComponent<AppConfiguration>();
			configuration.LoadAppConfiguration(new Dictionary<string, EligibilityConclusionString> { { "KEY", new EligibilityConclusionString("0.25") } });
			Assert.Equal(0.25f, configuration.GetConfigurationFloat("KEY"));
		}
		finally
		{
			System.Globalization.CultureInfo.CurrentCulture = previous;
		}
	}
}
