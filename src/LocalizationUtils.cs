using System.Collections.Generic;
using UnityEngine;
using pumpkin.display;
using pumpkin.events;
using pumpkin.text;

/// <summary>
/// On "GameManagers": makes the localized texts and buttons of the interface and keeps them, one per
/// text field or clip (a later key for the same field replaces the earlier one), so that
/// OnLanguageChanged translates them all again.
/// </summary>
public class LocalizationUtils : MonoBehaviour
{
	protected Dictionary<TextField, LocalizedText> texts = new Dictionary<TextField, LocalizedText>();
	protected Dictionary<MovieClip, LocalizedButton> buttons = new Dictionary<MovieClip, LocalizedButton>();

	public void AddTranslationText(TextField field, string key)
	{
		texts[field] = new LocalizedText(field, key);
	}

	public void AddTranslationButton(MovieClip clip, string key, EventDispatcher.EventCallback callback, LocalizedButton.Alignment alignment, bool arrow)
	{
		buttons[clip] = new LocalizedButton(clip, key, callback, alignment, arrow);
	}

	public void OnLanguageChanged(string lang)
	{
		foreach (LocalizedText text in texts.Values)
		{
			text.OnLanguageChanged(lang);
		}

		foreach (LocalizedButton button in buttons.Values)
		{
			button.OnLanguageChanged(lang);
		}
	}
}
