/*
 * Activates one random entry of carBoxes on start; the int upper bound of Random.Range is
 * exclusive, so every index can be picked.
 */
using UnityEngine;

public class CarBox : MonoBehaviour
{
	public GameObject[] carBoxes;

	private void Start()
	{
		carBoxes[Random.Range(0, carBoxes.Length)].SetActive(true);
	}
}
