using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// The interface's texts in each language, read by initialize from Resources/strings.txt next to
/// the game's assembly. That file has a "[xx]" line opening each language's section, then one
/// "key=text" line per text ("\n" in a text is a line break; lines starting with '#' are comments).
/// replaceText swaps every {key} of a string for the current language's text. mcLanguage is the
/// page's language: the "lang" parameter of the page address, "en" without one.
/// </summary>
public class Localizations
{
	protected static Localizations instance = null;
	public static Localizations Instance
	{
		get
		{
			if (instance == null)
			{
				instance = new Localizations();
			}
			return instance;
		}
	}

	public const string StringsFile = "Resources/strings.txt";

	public string currentLanguage = "en";
	public string mcLanguage = "en";
	public List<GameObject> listeners = new List<GameObject>();

	protected Dictionary<string, Dictionary<string, string>> texts = new Dictionary<string, Dictionary<string, string>>();

	public void initialize()
	{
		LoadStrings();
		mcLanguage = PageLanguage(Application.absoluteURL);
		currentLanguage = CheckValidLanguage(mcLanguage);
	}

	// The language itself when there are texts for it, else "en".
	public string CheckValidLanguage(string lang)
	{
		if (lang != null && texts.ContainsKey(lang))
		{
			return lang;
		}
		return "en";
	}

	public void changeLanguage(string lang)
	{
		currentLanguage = lang;
		foreach (GameObject listener in listeners)
		{
			listener.SendMessage("OnLanguageChanged", lang, SendMessageOptions.DontRequireReceiver);
		}
	}

	// A key missing from the current language stays as it was, braces included.
	public string replaceText(string text)
	{
		Dictionary<string, string> language;
		if (text == null || !texts.TryGetValue(currentLanguage, out language))
		{
			return text;
		}

		foreach (KeyValuePair<string, string> entry in language)
		{
			text = text.Replace("{" + entry.Key + "}", entry.Value);
		}
		return text;
	}

	protected void LoadStrings()
	{
		texts.Clear();

		string path = Path.Combine(Path.GetDirectoryName(typeof(Localizations).Assembly.Location), StringsFile);
		Dictionary<string, string> language = null;

		foreach (string rawLine in File.ReadAllLines(path))
		{
			string line = rawLine.Trim();
			if (line.Length == 0 || line.StartsWith("#"))
			{
				continue;
			}

			if (line.StartsWith("[") && line.EndsWith("]"))
			{
				language = new Dictionary<string, string>();
				texts[line.Substring(1, line.Length - 2).ToLower()] = language;
				continue;
			}

			int separator = line.IndexOf('=');
			if (language != null && separator > 0)
			{
				language[line.Substring(0, separator).Trim()] = line.Substring(separator + 1).Trim().Replace("\\n", "\n");
			}
		}
	}

	// "http://host/page?lang=it&x=1" gives "it".
	protected string PageLanguage(string url)
	{
		if (url != null)
		{
			int query = url.IndexOf('?');
			if (query >= 0)
			{
				foreach (string parameter in url.Substring(query + 1).Split('&', '#'))
				{
					if (parameter.ToLower().StartsWith("lang=") && parameter.Length > 5)
					{
						return parameter.Substring(5).ToLower();
					}
				}
			}
		}
		return "en";
	}
}
