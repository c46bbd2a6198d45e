/*
 * Static helpers shared by other scripts: a lookup of car and skin pairs that count as police, a
 * chat check for listed word roots, and minute:second formatting. The instance method shows the
 * stored money balance.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class Menu : MonoBehaviour
{
	public class Level
	{
		public enum Type
		{
			point,
			countDown,
			drift,
			coins
		}
	}

	// Police liveries as { car, skin } pairs; car indexes follow CarSpawner.carPrefabs.
	static readonly int[,] policeSkins = { { 0, 5 }, { 1, 5 }, { 2, 4 }, { 4, 5 }, { 5, 4 }, { 6, 4 }, { 7, 5 }, { 8, 4 }, { 13, 4 } };

	// Word roots the chat warns about, matched in lower case anywhere in a message.
	static readonly string[] swearWords = { "fuck", "shit", "bitch", "cunt", "хуй", "хуе", "хуя", "пизд", "ебат", "ебан", "ебал", "блят", "бляд", "сука", "мудак", "пидор" };

	public UILabel moneyLabel;

	/// <summary>
	/// Linear scan for an exact pair: IsCop(2, 4) is true, IsCop(2, 5) is false.
	/// </summary>
	public static bool IsCop(int car, int skin)
	{
		for (int i = 0; i < policeSkins.GetLength(0); i++)
		{
			if (policeSkins[i, 0] == car && policeSkins[i, 1] == skin)
			{
				return true;
			}
		}
		return false;
	}

	public static bool IsSwear(string text)
	{
		// Matching is by substring, so longer words containing a root also count. A null text
		// throws here.
		string lower = text.ToLowerInvariant();
		foreach (string word in swearWords)
		{
			if (lower.Contains(word))
			{
				return true;
			}
		}
		return false;
	}

	public static string NiceTime(float t)
	{
		// Negative times show as 0:00.
		if (t < 0)
			t = 0;
		int minutes = Mathf.FloorToInt(t / 60F);
		int seconds = Mathf.FloorToInt(t - minutes * 60);
		string niceTime = string.Format("{0:0}:{1:00}", minutes, seconds);
		return niceTime;
	}

	public void moneyUpdate()
	{
		// Reads the balance that KingView stores after a currency grant.
		moneyLabel.text = ObscuredPrefs.GetInt("rcount").ToString();
	}
}
