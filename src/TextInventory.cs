using UnityEngine;
using System.Collections.Generic;
using System.Text.RegularExpressions;

/// <summary>
/// TextInventory to have multiple languange supports
/// </summary>
[CreateAssetMenu(menuName = "Text Inventory")]
public class TextInventory : ScriptableObject {
	[System.Serializable]
	public class LanguageText {
		// We use this to store foldout state in inspector
		public bool foldout = true;
		public List<string> textList = new List<string>();
	}

	// Default text list for all languages
	public List<string> textList = new List<string>();

	// Text list per language
	public List<LanguageText> languageList = new List<LanguageText>();

	// Currently selected language
	public static int selectedLanguage = 0;

	/// <summary>
	/// Main method to get a string from inventory. This is used to switch up language during
	/// game playing. If forceLanguage is given, then the language switch will be overridden.
	/// </summary>
	public string GetText(int index, int forceLanguage = -1) {
		var language = forceLanguage >= 0 ? forceLanguage : selectedLanguage;

		// Out-of-range languages fall back to the nearest valid one, e.g. 5 with three languages
		// becomes 2; an empty languageList still throws.
		language = Mathf.Clamp(language, 0, languageList.Count - 1);

		var textList = languageList[language].textList;

		// Out-of-range indexes clamp to the first or last entry instead of throwing; an empty list
		// still throws.
		index = Mathf.Clamp(index, 0, textList.Count - 1);

		// Unescape turns sequences like \n typed in the inspector into real characters.
		return Regex.Unescape(textList[index]);
	}
}
