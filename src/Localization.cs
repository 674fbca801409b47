using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Singleton that loads a tab-separated table. Column 0 is the key, column 1 is skipped, and each
/// column from 2 on is one language.
/// </summary>
public class Localization : MonoBehaviour
{
	public static Localization sInst;
	public string defaultLanguage = "English";
	public string localizationResourceFilename;
	public GameObject[] rootList;
	// Each array entry is a string with the given language as defined in the database.
	public string[] knownLanguages;
	public int currentLanguage;

	[HideInInspector] public int globalFontIndex; // Based on language - as defined in RAW_TEXT Tab rows

	////////////////////////////////////
	///////PRIVATE AREA/////////////////
	////////////////////////////////////
	Dictionary<string, string>[] textDatabase;
	bool verbose = false;
	int languageCount;

	private void Awake()
	{
		// Only one instance may exist, because GetText goes through sInst.
		Global.Assert(sInst == null, "Singleton fail. Instance already exists: " + sInst);
		sInst = this;

		Initialise();
	}

	// Use this for initialization
	void Start()
	{
		// This runs in Start, after every Awake, so the table is already loaded before a language
		// is picked.
		SetLanguage(string.Empty);
	}

	public void GetKnownLanguages()
	{
		knownLanguages = new string[languageCount];
		for (int i = 0; i < languageCount; i++)
		{
			// Every language column needs a LANGUAGENAME row, or this lookup throws.
			knownLanguages[i] = textDatabase[i]["LANGUAGENAME"];
		}
	}

	void Initialise()
	{
		LoadText(localizationResourceFilename);
	}

	void LoadText(string databaseFilename)
	{
		string[] lines; // This will store the results of the file read for parsing.	

		// Read the file as one string.
		TextAsset wholeFile = (TextAsset)Resources.Load(databaseFilename, typeof(TextAsset));

		if (!wholeFile)
		{
			Global.DebugLogError("Could not find language database.");
		}

		// Clear previous.
		languageCount = 0;

		bool bCreateLanguages = false;

		// Split into arrays seperated by carriage return.
		lines = wholeFile.text.Split(new string[] { "\n" }, System.StringSplitOptions.RemoveEmptyEntries);
		foreach (string line in lines)
		{
			if (verbose)
			{
				Global.DebugLog("TXT: " + line);
			}
			// Split into arrays seperated by tab.
			string[] columns = line.Split(new string[] { "\t" }, System.StringSplitOptions.None);

			// Check we can store languages
			if (!bCreateLanguages)
			{
				// The first line sets the size of the database: one dictionary per column after
				// the first two. For example, 5 columns give 3 languages.
				textDatabase = new Dictionary<string, string>[columns.Length - 2];
                bCreateLanguages = true;

				for (int i = 0; i < textDatabase.Length; i++)
				{
					textDatabase[i] = new Dictionary<string, string>();
				}
			}

			// Check there is a title string.
			if (columns[0].Length > 0)
			{
				// Add to database
				for (int i = 2; i < columns.Length; i++)
				{
					string s = columns[i];
					s = s.TrimStart('"');
					s = s.TrimEnd('"');
					s = s.TrimEnd('\r'); // Carriage return is needed seperately for parsing files on windows devices.
					s = s.Replace("\\n", "\n"); // newlines are defined as backslash n in the database file
					if (verbose)
					{
						Global.DebugLog("Entry: [" + (i - 2) + "][\"" + columns[0].ToUpper() + "\"]= \"" + s + "\"");
					}

					// For debugging
					if (textDatabase[i - 2].ContainsKey(columns[0].ToUpper()))
					{
						// For a duplicate key the first value is kept, and later ones only log a
						// warning.
						Global.DebugLogWarning("Text key already used in file: " + (columns[0].ToUpper()) + " in language " + i);
					}
					else
					{
						// Keys are stored upper-case, so every lookup must upper-case its key too.
						textDatabase[i - 2].Add(columns[0].ToUpper(), s);
					}
				}
			}

			// Rows with an empty key are not stored, but their columns still count towards
			// languageCount.
			if (languageCount < columns.Length - 2)
			{
				languageCount = columns.Length - 2;
			}
		}

		Global.DebugLog("Text database loaded. Found " + textDatabase[0].Count + " strings over " + languageCount + " languages.");
	}

	// Call this to get the language text:
	public static string GetText(string inputString)
	{
		return sInst.GetTextLocal(inputString);
	}

	/// <summary>
	/// Only strings starting with '#' are looked up, and the '#' is part of the key. A missing key
	/// returns the input unchanged, with a "[*] " prefix when debug logging is on.
	/// </summary>
	string GetTextLocal(string inputString)
	{
		// Missing # marks - just return inout
		if (inputString.Length == 0 || inputString[0] != '#')
			return inputString;

		if (!textDatabase[currentLanguage].ContainsKey(inputString.ToUpper()))
		{
			if (Global.debugLogging)
			{
				return "[*] " + inputString;
			}
			else
			{
				return inputString;
			}
		}

		return textDatabase[currentLanguage][inputString.ToUpper()];
	}

	void SetLanguage(string languageName)
	{
		// An empty name means the device's system language. It must match a known LANGUAGENAME
		// ignoring case, otherwise defaultLanguage is used.
		string systemLanguage = (languageName == string.Empty) ? Application.systemLanguage.ToString() : languageName;

		bool isKnownLanguage = false;
		GetKnownLanguages();

		// Find the language we are looking for in the fixed language map:
		for (int i = 0; i < knownLanguages.Length; i++)
		{
			if (string.Equals(systemLanguage, knownLanguages[i], System.StringComparison.CurrentCultureIgnoreCase))
			{
				isKnownLanguage = true;
			}
		}

		if (isKnownLanguage)
		{
			languageName = systemLanguage;
		}
		else
		{
			Global.DebugLogWarning("Failed to find language:" + systemLanguage + "  Defaulting to " + defaultLanguage);
			languageName = defaultLanguage;
		}

		// Loop through the read values and find the one matching the test string.
		for (int i = 0; i < textDatabase.Length; i++)
		{
			Global.DebugLog("Language line:" + languageName);

			if (textDatabase[i]["LANGUAGENAME"].ToUpper() == languageName.ToUpper())
			{
				Global.DebugLog("Selected [" + languageName + "] ");

				currentLanguage = i;
				break;
			}
		}

        if (TextureLocalisationManager.sInst)
        {
            // Texture variants use an underscore suffix, for example "_English".
            TextureLocalisationManager.sInst.LoadTextures("_" + languageName, rootList);
        }

        // Loop through all the text accessors and replace them with the new text.
        LocaliseText();

		Global.DebugLog("Failed to set language from Language.txt");
	}

	public void LocaliseText()
	{
		// Loop through all the text accessors and replace them with the new text.
		foreach(var root in rootList)
		{
			// Passing true includes inactive children, so hidden text is translated as well.
			var localizers = root.GetComponentsInChildren<TextLocalisor>(true);
		
			foreach(var localizer in localizers)
			{
				localizer.Set();
			}
		}
	}
}
