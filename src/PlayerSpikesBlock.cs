using UnityEngine;

public class PlayerSpikesBlock : MonoBehaviour
{
	public GameObject button;
	public GameObject spikesIcon;
	public GameObject blockIcon;
	public UILabel countLabel;
	public Transform fill;

	public bool speedMore5;
	public int spikesCount;
	public int blocksCount;
	public int blocksMax;
	public float spikesCooldown;
	public float blockCooldown;
	public float timeWaitSpikes;
	public float timeWaitBlock;

	public void Init()
	{
		spikesCount = 1;
		blocksCount = blocksMax;
		timeWaitSpikes = 0;
		timeWaitBlock = 0;
		Show();
	}

	public void Show()
	{
		// Above speed 5 the button throws spikes, otherwise it places blocks.
		spikesIcon.SetActive(speedMore5);
		blockIcon.SetActive(!speedMore5);
		countLabel.text = (speedMore5 ? spikesCount : blocksCount).ToString();
		UpdateFill();
	}

	public void UpdateFill()
	{
		// Fraction of the wait left until the next spike or block comes back.
		float left = 0;
		if (speedMore5 && spikesCooldown > 0)
		{
			left = timeWaitSpikes / spikesCooldown;
		}
		else if (!speedMore5 && blockCooldown > 0)
		{
			left = timeWaitBlock / blockCooldown - (blocksMax - blocksCount - 1);
		}
		fill.localScale = new Vector3(1, Mathf.Clamp01(left), 1);
	}
}
