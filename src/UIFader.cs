using UnityEngine;
using pumpkin.display;
using pumpkin.swf;

/// <summary>
/// On "Interface": fades the screen through a full-screen black clip on top of the stage. FadeOut
/// takes its alpha from 0 to 1 (to black), FadeIn from 1 to 0 (from black), over the message's time
/// (0 = at once); then the message's notify object, if any, gets onFadeOutCompleted or
/// onFadeInCompleted. After a fade in the clip leaves the stage; after a fade out it stays, black.
/// </summary>
public class UIFader : MonoBehaviour
{
	public enum FadeType
	{
		FadeIn,
		FadeOut
	}

	public class FadeMessage
	{
		public FadeType type;
		public float time;
		public GameObject notify;

		public FadeMessage(FadeType _type, float _time, GameObject _notify = null)
		{
			type = _type;
			time = _time;
			notify = _notify;
		}
	}

	protected MovieClip fadeClip;
	protected FadeMessage currentFade;
	protected float fadeTimer;

	public void StartFade(FadeMessage msg)
	{
		if (fadeClip == null)
		{
			fadeClip = new MovieClip();
			fadeClip.name = "mcUIFader";
			fadeClip.colorTransform = new Color(0.0f, 0.0f, 0.0f, 1.0f);
			fadeClip.mouseEnabled = false;
			fadeClip.mouseChildrenEnabled = false;
		}

		// Added again on every fade, so it is on top of whatever the interface added since.
		MovieClipOverlayCameraBehaviour.instance.stage.addChild(fadeClip);

		currentFade = msg;
		fadeTimer = 0.0f;
		UpdateFade(0.0f);
	}

	void Update()
	{
		if (currentFade != null)
		{
			UpdateFade(Time.deltaTime);
		}
	}

	protected void UpdateFade(float deltaTime)
	{
		fadeTimer += deltaTime;

		float t = 1.0f;
		if (currentFade.time > 0)
		{
			t = Mathf.Clamp01(fadeTimer / currentFade.time);
		}

		fadeClip.alpha = (currentFade.type == FadeType.FadeOut) ? t : 1.0f - t;

		if (t < 1.0f)
		{
			return;
		}

		FadeMessage finished = currentFade;
		currentFade = null;

		if (finished.type == FadeType.FadeIn && fadeClip.parent != null)
		{
			fadeClip.parent.removeChild(fadeClip);
		}

		if (finished.notify != null)
		{
			finished.notify.SendMessage(finished.type == FadeType.FadeOut ? "onFadeOutCompleted" : "onFadeInCompleted");
		}
	}
}
