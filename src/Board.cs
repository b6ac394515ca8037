using UnityEngine;

/// <summary>
/// The English word list and the random words and letters boards and tiles are filled with.
/// </summary>
public class Board : Fenlera.Singleton<Board> {
	// English letter frequencies as counts, so vowels and common consonants come up more often.
	private const string letterBag = "EEEEEEEEEEEEAAAAAAAAAIIIIIIIIIOOOOOOOONNNNNNRRRRRRTTTTTTLLLLSSSSUUUUDDDDGGGBBCCMMPPFFHHVVWWYYKJXQZ";

	public WordDictionary dictionary;

	private void Awake() {
		dictionary = new WordDictionary(0);
	}

	public string GetRandomWord(int length) {
		return dictionary.RandomCommonWord(length);
	}

	public char GetRandomLetter() {
		return GetRandomLetter(1f);
	}

	/// <summary>
	/// A drawn vowel is kept with probability rateModifier, else drawn again; NaN keeps every
	/// vowel.
	/// </summary>
	public char GetRandomLetter(float rateModifier) {
		char letter;
		do {
			letter = letterBag[Random.Range(0, letterBag.Length)];
		} while(IsVowel(letter) && Random.value >= rateModifier);
		return letter;
	}

	public static bool IsVowel(char letter) {
		return "AEIOU".IndexOf(letter) >= 0;
	}
}
