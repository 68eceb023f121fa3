/*
 * Wraps a button MovieClip made of a left cap, a stretchable fill, a right cap, an optional arrow
 * and a label, and resizes the fill to fit the localized label. The constructor caches the parts
 * and their starting x positions. It hooks mouse down, enter and leave to its own handlers and
 * mouse up to the caller's callback. Each handler does nothing while ZG_Interface reports input
 * disabled; otherwise it sets the state and notifies the interface. SetButtonState moves every
 * part to that state's frame and lays the button out again, and OnLanguageChanged repeats this for
 * the current state.
 */
using UnityEngine;
using pumpkin.display;
using pumpkin.text;
using pumpkin.events;

public class LocalizedButton {
	
	public MovieClip mc;
	
	protected TextField textfield;
	protected string text;
	
	protected MovieClip centerMc;
	protected MovieClip leftMc;
	protected MovieClip rightMc;
	protected MovieClip arrowMc;
	
	protected Alignment alignment;
	protected ButtonState buttonState;
	
	protected bool arrow;
	/// <summary>
	/// Original positions are kept so each layout starts from the constructor's placement instead
	/// of drifting.
	/// </summary>
	protected float centerX;
	protected float leftX;
	protected float rightX;
	
	protected ZG_Interface interfaces;
	
	//-----------------------------------------
	
	
	public LocalizedButton(MovieClip _mc, string _text, EventDispatcher.EventCallback BtnClickCallback, Alignment _alignment, bool _arrow = false) {
		
		mc = _mc;
		text = _text;
		alignment = _alignment;
		arrow = _arrow;

		rightMc = mc.getChildByName<MovieClip>("mcButtonRight");
		leftMc = mc.getChildByName<MovieClip>("mcButtonLeft");
		centerMc = mc.getChildByName<MovieClip>("mcButtonFill");
		
		centerX = centerMc.x;
		leftX = leftMc.x;
		rightX = rightMc.x;
		
		arrowMc = mc.getChildByName<MovieClip>("mcPlayArrow");

		if (!arrow && arrowMc != null)
			arrowMc.visible = false;
		

		
		interfaces = GameObject.FindGameObjectWithTag("Interface").GetComponent<ZG_Interface>();
		
		SetButtonState(ButtonState.up);
		
		// An event that already has a listener is skipped, so on a reused clip BtnClickCallback is
		// not attached when a mouse-up listener exists.
		if(!mc.hasEventListener(MouseEvent.MOUSE_DOWN))
			mc.addEventListener(MouseEvent.MOUSE_DOWN, OnBtnsPressed);
		if(!mc.hasEventListener(MouseEvent.MOUSE_ENTER))
			mc.addEventListener(MouseEvent.MOUSE_ENTER, OnBtnsEnter);
		if(!mc.hasEventListener(MouseEvent.MOUSE_LEAVE))
			mc.addEventListener(MouseEvent.MOUSE_LEAVE, OnBtnsLeave);
		if(!mc.hasEventListener(MouseEvent.MOUSE_UP))
			mc.addEventListener(MouseEvent.MOUSE_UP, BtnClickCallback);
	}
	
	public void OnBtnsPressed(CEvent evt) {
		if(!interfaces.InputEnabled)
			return;
		
		SetButtonState(ButtonState.down);
		interfaces.OnTranslationBtnsPressed(this);
	}

	public void OnBtnsRelease(CEvent evt) {
		if(!interfaces.InputEnabled)
			return;
		
		SetButtonState(ButtonState.over);
		interfaces.OnTranslationBtnsRelease(this);
	}
	
	public void OnBtnsEnter(CEvent evt) {
		
		if(!interfaces.InputEnabled)
			return;
		
		SetButtonState(ButtonState.over);
		interfaces.OnTranslationBtnsEnter(this);
	}

	public void OnBtnsLeave(CEvent evt) {
		
		if(!interfaces.InputEnabled)
			return;
		
		SetButtonState(ButtonState.up);
		interfaces.OnTranslationBtnsLeave(this);
	}
	
	public void SetButtonState(ButtonState _buttonState) {
		buttonState = _buttonState;
		string label = "up";
		switch(buttonState) {
			case ButtonState.up:
				label = "up";
				break;
			case ButtonState.down:
				label = "dn";
				break;
			case ButtonState.over:
				label = "ov";
				break;
			case ButtonState.ghost:
				label = "gh";
				break;
		}
		
		mc.gotoAndStop(label);
		centerMc.gotoAndStop(label);
		leftMc.gotoAndStop(label);
		rightMc.gotoAndStop(label);
		
		TextField textfield = mc.getChildByName<TextField>("tfLabel");
		textfield.multiline = false;		
		
		// LocalizedText writes the translated string into the field, and BaseText reads it back,
		// so the width is measured on the translated text.
		LocalizedText locText = new LocalizedText(textfield, text);

		string str = locText.BaseText;
		
		float widthFactor = 0.5f;
		int textXOffset = 6;
		
		////////////// TEXT AUTO WIDTH /////////////////
		float spacing = textfield.textFormat.letterSpacing;
		float totalTextWidth = 0;
		
		for(int i = 0; i < str.Length; i++)
		{
			totalTextWidth += textfield.getGlyph(str[i]).charWidth + spacing;
		}
		
		// With glyphs plus spacing summing to 80, textWidth = 80 + 6 + 10 = 96, and an arrow 20
		// wide gives a total of 116.
		int textWidth = (int)(totalTextWidth + textXOffset + 10);
		float totalWidthSize;
		if(arrow)
			totalWidthSize = textWidth + arrowMc.width;
		else
			totalWidthSize = textWidth;
		
		totalWidthSize = Mathf.RoundToInt(totalWidthSize);
		
		centerMc.scaleX = 1;
		float middleScale = (totalWidthSize - (leftMc.width*widthFactor*2))/16;
		// Rounds to the nearest even scale; Mathf.RoundToInt sends .5 to the even integer. Total
		// 100 with leftMc.width 20 gives 80/16 = 5, then round(2.5) = 2, so the scale is 4.
		middleScale = Mathf.RoundToInt(middleScale*0.5f)*2;
		
		centerMc.scaleX = middleScale;
		
		// Center keeps the fill at its original x with the caps either side, right anchors the
		// left cap, and left anchors the right cap.
		if(alignment == Alignment.center) {
			centerMc.x = centerX;
			rightMc.x = centerMc.x + centerMc.width*0.5f;
			leftMc.x = centerMc.x - (centerMc.width*0.5f + leftMc.width);
		}
		else if(alignment == Alignment.right) {
			leftMc.x = leftX;
			centerMc.x = leftMc.x + leftMc.width + centerMc.width*0.5f;
			rightMc.x = centerMc.x + centerMc.width*0.5f;
		}
		else if(alignment == Alignment.left) {
			rightMc.x = rightX;
			centerMc.x = rightMc.x - centerMc.width*0.5f;
			leftMc.x = centerMc.x - (centerMc.width*0.5f + leftMc.width);
		}
		
		// The label starts half a cap width in from the left cap's x.
		textfield.x = leftMc.x + (leftMc.width*widthFactor);
		textfield.width = textWidth;
		
		if(arrowMc != null) {
			// The arrow sits 5 units past the label's end, snapped to a whole x.
			arrowMc.x = textfield.x + textfield.width + 5;
			arrowMc.x = Mathf.RoundToInt(arrowMc.x);
		}
		
		if(arrowMc != null)
			arrowMc.visible = arrow;
	}

	public void Destroy() {
		

	}
	
	public enum Alignment
	{
		center,
		left,
		right
	}
	
	public enum ButtonState
	{
		up,
		down,
		over,
		ghost
	}
	
	public void OnLanguageChanged(string lang) {
		SetButtonState(buttonState);
	}
}
