using UnityEngine;

public class DriftUI : MonoBehaviour
{
	public UILabel coefLabel;
	public UILabel scoreLabel;
	public GameObject comboReady;
	public Animation scoreAnimation;

	public void ShowCoef(int coef)
	{
		coefLabel.text = "x" + coef;
		comboReady.SetActive(false);
	}

	public void ShowScore(int score)
	{
		scoreLabel.text = score.ToString();
	}

	public void ReadyForCombo()
	{
		comboReady.SetActive(true);
	}

	public void AnimateScore()
	{
		// The banked drift flies off; the multiplier and combo hint reset with it.
		scoreAnimation.Play();
		coefLabel.text = string.Empty;
		comboReady.SetActive(false);
	}
}
