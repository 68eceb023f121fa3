/*
 * Shows in a text field the Localizations translation of a stored source string. Setting Text or
 * calling OnLanguageChanged rewrites the field, while BaseText returns the field's translated
 * contents rather than the source.
 */
using UnityEngine;
using pumpkin.text;

public class LocalizedText {
	protected TextField textfield;
	protected string text;
	
	public LocalizedText(TextField _textfield, string _text) {
		textfield = _textfield;
		Text = _text;
		
		textfield.text = Localizations.Instance.replaceText(text);
	}
	
	public string Text { 
		get{
			return text;
		}
		set {
			text = value;
			
			textfield.text = Localizations.Instance.replaceText(text);
		}
	}
	
	public string BaseText { 
		get{
			return textfield.text;
		}
	}
	
	public void Destroy() {
	}
	
	public void OnLanguageChanged(string lang) {
		textfield.text = Localizations.Instance.replaceText(text);
	}
}
