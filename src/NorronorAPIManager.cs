using UnityEngine;

/// <summary>
/// On "GameManagers": the game's side of the portal page's API. Requests go to the page through
/// Application.ExternalCall. On the portal the game manager waits (canProcede) until the page
/// answers OnApiReady.
/// </summary>
public class NorronorAPIManager : MonoBehaviour
{
	public class HighscoreData
	{
		public int score;
		public string text;

		public HighscoreData(int _score, string _text)
		{
			score = _score;
			text = _text;
		}
	}

	// True when the page's host is the portal's.
	public static bool IsOnNorronor()
	{
		string url = Application.absoluteURL;
		if (url == null)
		{
			return false;
		}

		string host = url.ToLower();
		int scheme = host.IndexOf("://");
		if (scheme >= 0)
		{
			host = host.Substring(scheme + 3);
		}

		int path = host.IndexOfAny(new char[] { '/', '?', '#' });
		if (path >= 0)
		{
			host = host.Substring(0, path);
		}

		return host.Contains("norronor");
	}

	void Start()
	{
		if (IsOnNorronor())
		{
			Application.ExternalCall("InitNorronorAPI", gameObject.name);
		}
	}

	// The page's answer to InitNorronorAPI: the game may start.
	public void OnApiReady()
	{
		gameObject.GetComponent<ZG_GameManager>().canProcede = true;
	}

	public void ShowHighscores(HighscoreData data)
	{
		Application.ExternalCall("ShowHighscores", data.score, data.text);
	}

	// Hands the score to the page's highscores; after that the interface shows its continue buttons.
	public void SaveHighscore(int score)
	{
		Application.ExternalCall("SaveHighscore", score);
		GameObject.FindGameObjectWithTag("Interface").SendMessage("ShowContinueButtons");
	}
}
