/*
 * Shows or hides the front and rear plate pairs. For each pair, Show turns on the number and
 * region objects and writes the given text into their TextMesh components.
 */
using UnityEngine;

public class Plates : MonoBehaviour
{
	public GameObject plateF;
	public GameObject plateFReg;
	public GameObject plateR;
	public GameObject plateRReg;

	public void ShowPlates(string plate, string region)
	{
		Show(plateF, plateFReg, plate, region);
		Show(plateR, plateRReg, plate, region);
	}

	public void HidePlates()
	{
		if (plateF != null)
		{
			plateF.SetActive(false);
			plateFReg.SetActive(false);
		}
		if (plateR != null)
		{
			plateR.SetActive(false);
			plateRReg.SetActive(false);
		}
	}

	void Show(GameObject number, GameObject reg, string plate, string region)
	{
		// Only the number object is null-checked: a pair with no number is skipped silently. Its
		// region object must then exist and carry a TextMesh, and the number object too.
		if (number != null)
		{
			number.SetActive(true);
			reg.SetActive(true);
			number.GetComponent<TextMesh>().text = plate;
			reg.GetComponent<TextMesh>().text = region;
		}
	}
}
