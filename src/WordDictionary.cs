/*
 * Loads a per-language word graph and a common-word list, then answers word and prefix queries and
 * picks random words. The graph is a flat array of four-byte entries: byte 0 is the letter, byte 1
 * carries an end-of-sibling-list flag and an end-of-word flag, and the low 20 bits of the
 * big-endian value give the entry index of the child list. Lookups start at entry 1, scan the
 * siblings for each letter and jump to that letter's child list. Random picks draw from the length
 * buckets or the biased common list and retry until the graph accepts the word.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

public class WordDictionary
{
	/// <summary>
	/// Stays null if loading fails; graph queries then throw NullReferenceException.
	/// </summary>
	private byte[] dawg;
	private List<string> commonWords = new List<string>();
	/// <summary>
	/// Bucket i holds words of length i+2, lengths 2 to 6.
	/// </summary>
	private List<string>[] splitCommonWords = new List<string>[5];
	
	private static System.Text.Encoding iso_8859_1 = System.Text.Encoding.GetEncoding("iso-8859-1");
	
	/// <summary>
	/// Parallel to commonWordFiles: both are indexed by the same language number, though some
	/// resource names differ between the two.
	/// </summary>
	private static readonly string[] dictionaries = new string[] {"en", "no", "nl-2", "da-2", "se-2", "de", "es", "fr", "br", "it", "ru", "tr", "el"};
	private static readonly string[] commonWordFiles = new string[] {"en", "no", "nl", "da", "se", "de", "es", "fr", "br", "it", "ru", "tr", "el"};

	public WordDictionary(int language)
	{
		BinaryReader input = null;
		try
		{
			TextAsset dawgData = Resources.Load("Dictionaries/" + dictionaries[language]) as TextAsset;
			Stream stream = new MemoryStream(dawgData.bytes);
			
			input = new BinaryReader(stream);
			// Skips a four-byte header, then reads a big-endian length and that many bytes of
			// graph data.
			input.ReadBytes(4);
			long size = ReadLong(input.ReadBytes(4));
			dawg = input.ReadBytes((int)size);
			Debug.Log("dawg is read");
		}
		catch (System.Exception e)
		{
			// Failures, including an out-of-range language, are only logged, and the object is
			// still built.
			Debug.Log("Error reading dictionary " + e.Message);
		}
		finally
		{
			if (input != null) {
				input.Close();
			}
		}

		for (int i = 0; i < splitCommonWords.Length; i++) {
			splitCommonWords[i] = new List<string>();
		}

		try {
			TextAsset commonWordsFile = Resources.Load("CommonWords/botwords_" + commonWordFiles[language]) as TextAsset;
			StringReader wordReader = new StringReader (commonWordsFile.text);
			
			string word = wordReader.ReadLine ();
			while (word != null) {
				commonWords.Add (word);
				// Words of length 2 to 6 also go into their length bucket; shorter or longer ones
				// stay only in the full list.
				if (word.Length > 1 && word.Length - 2 < splitCommonWords.Length) {
					splitCommonWords [word.Length - 2].Add (word);
				}
				word = wordReader.ReadLine ();
			}
		} catch(System.Exception e) {
			Debug.Log("Error reading common words " + e.Message);
		}
	}
	
	static long ReadLong(byte[] buffer)
	{
		int index = 0;
		int b = buffer[index];
		int c = buffer[index+1];
		int d = buffer[index+2];
		int e = buffer[index+3];
		if (b < 0) b = b + 256;
		if (c < 0) c = c + 256;
		if (d < 0) d = d + 256;
		if (e < 0) e = e + 256;
		// Combines the four bytes big-endian: 00 00 01 00 gives 256.
		int bits = (b << 24) | (c << 16) | (d << 8) | (e);
		return bits;
	}
	
	public bool LookUpWordDawg(string word) {
		var bytes = iso_8859_1.GetBytes (word);
		if (LookUp(bytes)) {
			return true;
		}
		return false;
	}
	
	public bool ContainsPrefixDawg(string prefix) {
		var bytes = iso_8859_1.GetBytes(prefix);
		if (ContainsPrefix(bytes)>0) {
			return true;
		}
		return false;
	}

	public string RandomCommonWord(int length) {
		string word = null;
		// Only lengths 2 to 6 are served; any other length returns null.
		if (length < 2 || length > splitCommonWords.Length + 2 - 1) {
			return null;
		}
		int listIndex = length - 2;
		int index = 0;

		try {
			int wordCount = splitCommonWords [listIndex].Count;
			do {
				// Redraws until the graph contains the word. An empty bucket makes the index
				// throw, which is logged, and the method returns null.
				index = Random.Range (0, wordCount);
				word = splitCommonWords [listIndex] [index];
			} while(LookUpWordDawg (word) == false);
		} 
		catch (System.Exception e) {
			Debug.LogException(e);
			Debug.LogError("Index out of bounds! listIndex=" + listIndex + " splitCommonWords.Length="+splitCommonWords.Length);
			Debug.LogError("Index out of bounds! index=" + index + " commonWords[i].Count="+splitCommonWords [listIndex].Count);
		}
		
		return word;
	}

	public string RandomCommonWord() {
		string word = null;
		//Bias to shorter words
		float maxRange = Mathf.Sqrt(Mathf.Sqrt(commonWords.Count));
		do {
			float range = Random.Range(0f, maxRange);
			int index = (int)(range*range*range*range);

			word = commonWords [index];
		} while(LookUpWordDawg (word) == false);
		return word;
	}

	public string RandomWord() {
		byte[] word = new byte[10];
		byte[] letters = new byte[30];
		byte[] endLetters = new byte[30];
		int[] offsets = new int[30];
		int letterCount = 0;
		int k = 0;
		int endLetterCount = 0;
		int rootNodeOffset = 1;
		// Builds at most ten letters. Each round gathers one sibling list of up to 30 entries,
		// split into letters that end a word and all letters with their child offsets.
		for(; letterCount < 10; letterCount++) {
			endLetterCount=0;
			k=0;
			for(;k<30;k++) {
				if(isEndWord(rootNodeOffset)) {
					endLetters[endLetterCount]=readChar(rootNodeOffset);
					endLetterCount++;
				}
				if(isEndList(rootNodeOffset)) {
					letters[k]=readChar(rootNodeOffset);
					offsets[k]=getOffset(rootNodeOffset);
					rootNodeOffset++;
					break;
				}
				letters[k]=readChar(rootNodeOffset);
				offsets[k]=getOffset(rootNodeOffset);
				rootNodeOffset++;
			}
			// Negative results pick a letter that ends a word and stop; non-negative ones follow a
			// child edge. A letter without children leads to the letterless terminator, where the
			// word ends.
			int index = Random.Range(-endLetterCount,k+1);
			if(index<0) {
				word[letterCount]=endLetters[-index-1];
				letterCount++;
				break;
			}
			if(letters[index]==0) {
				break;
			}
			rootNodeOffset=offsets[index];
			word[letterCount]=letters[index];
		}
		return iso_8859_1.GetString(word,0,letterCount);
	}
	
	private bool LookUp(byte[] word)
	{
		int rootNodeOffset = 1;
		bool isWord = false;
		for(int j=0; j<word.Length;j++) {
			byte b = word[j];
			// Scans the sibling list for the letter; reaching the end-of-list entry without a
			// match means no word follows this path.
			while(b!=readChar(rootNodeOffset)) {
				if(isEndList(rootNodeOffset)) {
					return false;
				}
				rootNodeOffset++;
			}
			// The result is the end-of-word flag of the last matched letter, so "at" is a word
			// only if 't' under 'a' carries that flag. An empty word returns false.
			isWord = isEndWord(rootNodeOffset);
			rootNodeOffset = getOffset(rootNodeOffset);
		}
		return isWord;
	}
	private byte readChar(int offset) {
		return dawg[offset<<2];
	}
	private bool isEndList(int offset) {
		return ((dawg[(offset<<2)+1] & 0x20) == 0x20);
	}
	private bool isEndWord(int offset) {
		return ((dawg[(offset<<2)+1] & 0x10) == 0x10);
	}
	private int getOffset(int offset) {
		// Keeps the low 20 bits of the big-endian entry as the entry index of the child list.
		return ((int)(readLong(offset) & 0xFFFFF));
	}
	
	private long readLong(int offset)
	{
		int bOffset = offset<<2;
		byte b = dawg[bOffset];
		byte c = dawg[bOffset + 1];
		byte d = dawg[bOffset + 2];
		byte e = dawg[bOffset + 3];
		long bits = (((uint)b & 0xFF) << 24) | (((uint)c & 0xFF) << 16) | (((uint)d & 0xFF) << 8) | ((uint)e & 0xFF);
		return bits;
	}
	
	private int ContainsPrefix(byte[] word)
	{
		int rootNodeOffset = 1;
		int res = 0;
		for(int j=0; j<word.Length;j++) {
			byte b = word[j];
			while(b!=readChar(rootNodeOffset)) {
				if(isEndList(rootNodeOffset)) {
					return 0;
				}
				
				rootNodeOffset++;
			}
			// Returns 1 once every letter is matched, even if no word ends there; an empty prefix
			// returns 0.
			res = 1;
			rootNodeOffset = getOffset(rootNodeOffset);
		}
		return res;
	}
}
