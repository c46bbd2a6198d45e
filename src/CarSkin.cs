/*
 * Applies a saved car skin at startup. Start runs only for a scene-owned or locally owned
 * PhotonView outside build index 1: it reads the skin index from ObscuredPrefs, then calls
 * SetSkin, SetPlates and ViewClearance in that order. SetSkin fixes realSelected, which every
 * later method uses to pick the Skin entry, so it has to run first. A skin either enables existing
 * objects or spawns Resources prefabs under them, and the spawned instances are tracked in tempGO
 * for RemoveSkin. Ride height is stored as a fraction, where 0 is minClearance and 1 is
 * maxClearance, and is turned into the body's local y.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using CodeStage.AntiCheat.ObscuredTypes;

public class CarSkin : MonoBehaviour
{
	/// <summary>
	/// Per-skin data whose arrays line up by index: objectsToEnable holds the anchor objects,
	/// objectSpawnName the Resources prefab for each anchor, and objectMaterialName an optional
	/// Resources material, which may be shorter or hold empty entries to skip.
	/// </summary>
	[Serializable]
	public class Skin
	{
		public GameObject[] objectsToEnable;

		public string[] objectSpawnName;

		public string[] objectMaterialName;

		public Plates plates;

		public float minClearance;

		public float maxClearance;

		public float clearance;

		public Transform customFlame;

		public Transform customFlame2;

		public Transform customFlame3;

		public Transform customFlame4;
	}

	public GameObject body;

	public float[] carInfo;

	public Skin[] skins;

	public string obscuredSkinPrefix;

	public string obscuredSelectedSkin;

	[HideInInspector]
	public int selectedSkin = 0;

	[HideInInspector]
	public float selectedClearance;

	[HideInInspector]
	public float selectedFrontClearance;

	[HideInInspector]
	public float selectedRearClearance;

	public bool spawnObjects;

	/// <summary>
	/// The same value as selectedSkin, clamped to at least zero, and the index every method uses
	/// into skins.
	/// </summary>
	public int realSelected;

	/// <summary>
	/// Instances spawned by SetSkin, destroyed by RemoveSkin when spawnObjects is set.
	/// </summary>
	[HideInInspector]
	public List<GameObject> tempGO = new List<GameObject>();

	private void Start()
	{
		// Remote copies of the car return here with no skin applied.
		if (!GetComponent<PhotonView>().isSceneView && !GetComponent<PhotonView>().isMine)
		{
			return;
		}
		// Build index 1 skips loading the saved look entirely.
		if (SceneManager.GetActiveScene().buildIndex != 1)
		{
			selectedSkin = ObscuredPrefs.GetInt("selectedSkin" + obscuredSelectedSkin);
			realSelected = selectedSkin >= 0 ? selectedSkin : 0;
			SetSkin();
			SetPlates();
			ViewClearance();
		}
	}

	public void SetSkin()
	{
		// An index past the end wraps to 0. A negative index stays in selectedSkin but is clamped
		// in realSelected, so -1 gives realSelected 0.
		if (selectedSkin >= skins.Length)
		{
			selectedSkin = 0;
		}
		realSelected = selectedSkin >= 0 ? selectedSkin : 0;
		if (spawnObjects)
		{
			// The loop runs over objectSpawnName, so objectsToEnable must be at least as long. An
			// empty name still enables the anchor but spawns nothing.
			for (int i = 0; i < skins[realSelected].objectSpawnName.Length; i++)
			{
				skins[realSelected].objectsToEnable[i].SetActive(true);
				if (!string.IsNullOrEmpty(skins[realSelected].objectSpawnName[i]))
				{
					GameObject spawned = UnityEngine.Object.Instantiate(Resources.Load<GameObject>(skins[realSelected].objectSpawnName[i]), skins[realSelected].objectsToEnable[i].transform.position, Quaternion.identity, skins[realSelected].objectsToEnable[i].transform);
					// These are zeroed after parenting so the prefab sits exactly on its anchor,
					// whatever world position was passed to Instantiate.
					spawned.transform.localPosition = Vector3.zero;
					spawned.transform.localRotation = Quaternion.identity;
					tempGO.Add(spawned);
					if (skins[realSelected].objectMaterialName.Length > i && !string.IsNullOrEmpty(skins[realSelected].objectMaterialName[i]))
					{
						spawned.GetComponent<Renderer>().sharedMaterial = Resources.Load(skins[realSelected].objectMaterialName[i]) as Material;
					}
				}
			}
		}
		else
		{
			for (int j = 0; j < skins[realSelected].objectsToEnable.Length; j++)
			{
				skins[realSelected].objectsToEnable[j].SetActive(true);
				if (skins[realSelected].objectMaterialName.Length > j && !string.IsNullOrEmpty(skins[realSelected].objectMaterialName[j]))
				{
					skins[realSelected].objectsToEnable[j].GetComponent<Renderer>().sharedMaterial = Resources.Load(skins[realSelected].objectMaterialName[j]) as Material;
				}
			}
		}
		// The CustomSkin setup below runs only when selectedSkin is 0 or negative and
		// obscuredSelectedSkin is not "19".
		if (selectedSkin > 0 || !(obscuredSelectedSkin != "19"))
		{
			return;
		}
		// CustomSkin takes anchors 0 and 1 as body and window and anchors 2 to 5 as the four rims,
		// so this skin needs at least six objectsToEnable. Spawned skins search children because
		// the renderer sits on the spawned prefab.
		if (!GetComponent<CustomSkin>())
		{
			gameObject.AddComponent<CustomSkin>();
			if (spawnObjects)
			{
				GetComponent<CustomSkin>().bodyRenderer = skins[realSelected].objectsToEnable[0].GetComponentInChildren<MeshRenderer>();
				GetComponent<CustomSkin>().windowRenderer = skins[realSelected].objectsToEnable[1].GetComponentInChildren<MeshRenderer>();
				GetComponent<CustomSkin>().rimRenderer = new MeshRenderer[4];
				for (int k = 0; k < 4; k++)
				{
					GetComponent<CustomSkin>().rimRenderer[k] = skins[realSelected].objectsToEnable[k + 2].GetComponentInChildren<MeshRenderer>();
				}
			}
			else
			{
				GetComponent<CustomSkin>().bodyRenderer = skins[realSelected].objectsToEnable[0].GetComponent<MeshRenderer>();
				GetComponent<CustomSkin>().windowRenderer = skins[realSelected].objectsToEnable[1].GetComponent<MeshRenderer>();
				GetComponent<CustomSkin>().rimRenderer = new MeshRenderer[4];
				for (int l = 0; l < 4; l++)
				{
					GetComponent<CustomSkin>().rimRenderer[l] = skins[realSelected].objectsToEnable[l + 2].GetComponent<MeshRenderer>();
				}
			}
		}
		else
		{
			if (spawnObjects)
			{
				GetComponent<CustomSkin>().bodyRenderer = skins[realSelected].objectsToEnable[0].GetComponentInChildren<MeshRenderer>();
				GetComponent<CustomSkin>().windowRenderer = skins[realSelected].objectsToEnable[1].GetComponentInChildren<MeshRenderer>();
				GetComponent<CustomSkin>().rimRenderer = new MeshRenderer[4];
				for (int m = 0; m < 4; m++)
				{
					GetComponent<CustomSkin>().rimRenderer[m] = skins[realSelected].objectsToEnable[m + 2].GetComponentInChildren<MeshRenderer>();
				}
			}
			else
			{
				GetComponent<CustomSkin>().bodyRenderer = skins[realSelected].objectsToEnable[0].GetComponent<MeshRenderer>();
				GetComponent<CustomSkin>().windowRenderer = skins[realSelected].objectsToEnable[1].GetComponent<MeshRenderer>();
				GetComponent<CustomSkin>().rimRenderer = new MeshRenderer[4];
				for (int n = 0; n < 4; n++)
				{
					GetComponent<CustomSkin>().rimRenderer[n] = skins[realSelected].objectsToEnable[n + 2].GetComponent<MeshRenderer>();
				}
			}
			// Init is called only here, on a CustomSkin that already existed. A freshly added one
			// gets its renderers but no Init call from this method.
			GetComponent<CustomSkin>().Init();
		}
	}

	public void SetPlates()
	{
		if (skins[realSelected].plates != null)
		{
			// The saved plate and region are keyed by the prefix plus the skin index and default
			// to empty strings. Skins without a Plates component skip this.
			skins[realSelected].plates.ShowPlates(ObscuredPrefs.GetString(obscuredSkinPrefix + realSelected + "plate", string.Empty), ObscuredPrefs.GetString(obscuredSkinPrefix + realSelected + "region", string.Empty));
		}
	}

	/// <summary>
	/// Shows the given plate text in place of the saved one, on the current realSelected skin.
	/// </summary>
	public void SetPlates(string otherplate, string otherregion)
	{
		if (skins[realSelected].plates != null)
		{
			skins[realSelected].plates.ShowPlates(otherplate, otherregion);
		}
	}

	/// <summary>
	/// Acts on the current realSelected, so it must be called while realSelected still names the
	/// skin to hide, before the selection changes.
	/// </summary>
	public void RemoveSkin()
	{
		if (spawnObjects)
		{
			foreach (GameObject to in tempGO)
			{
				UnityEngine.Object.DestroyImmediate(to);
			}
		}
		for (int i = 0; i < skins[realSelected].objectsToEnable.Length; i++)
		{
			skins[realSelected].objectsToEnable[i].SetActive(false);
		}
		if (skins[realSelected].plates != null)
		{
			skins[realSelected].plates.HidePlates();
		}
	}

	public void ViewClearance()
	{
		// Passing 1 for both axles makes the wheel offset (1 - f) * 0.15 zero, so the wheels sit
		// at their defaultClearance.
		float f = 1f;
		float r = 1f;
		if (ObscuredPrefs.HasKey(obscuredSkinPrefix + realSelected + "clearance"))
		{
			ViewClearance(ObscuredPrefs.GetFloat(obscuredSkinPrefix + realSelected + "clearance"), f, r);
		}
		else
		{
			ViewDefaultClearance();
		}
	}

	public void ViewDefaultClearance()
	{
		// Stores the default as a fraction: min 0.1, max 0.3 and clearance 0.2 give (0.2 - 0.1) /
		// 0.2 = 0.5. Equal min and max divide by zero.
		selectedClearance = (skins[realSelected].clearance - skins[realSelected].minClearance) / (skins[realSelected].maxClearance - skins[realSelected].minClearance);
		Vector3 localPosition = body.transform.localPosition;
		localPosition.y = skins[realSelected].clearance;
		body.transform.localPosition = localPosition;
	}

	public void ViewClearance(float cl, float f, float r)
	{
		selectedClearance = cl;
		Vector3 localPosition = body.transform.localPosition;
		// This is the inverse of the default fraction: cl 0.5 with min 0.1 and max 0.3 gives 0.2 *
		// 0.5 + 0.1 = 0.2.
		localPosition.y = (skins[realSelected].maxClearance - skins[realSelected].minClearance) * cl + skins[realSelected].minClearance;
		body.transform.localPosition = localPosition;
		Vector3 wheelPosition = GetComponent<Axles>().frontAxle.leftWheel.transform.localPosition;
		// Each wheel's local y is raised from its defaultClearance by 0.15 per unit that f (front)
		// or r (rear) falls below 1, so f 0.5 adds 0.075.
		wheelPosition.y = (float)GetComponent<Axles>().frontAxle.leftWheel.defaultClearance + (1f - f) * 0.15f;
		GetComponent<Axles>().frontAxle.leftWheel.transform.localPosition = wheelPosition;
		wheelPosition = GetComponent<Axles>().frontAxle.rightWheel.transform.localPosition;
		wheelPosition.y = (float)GetComponent<Axles>().frontAxle.rightWheel.defaultClearance + (1f - f) * 0.15f;
		GetComponent<Axles>().frontAxle.rightWheel.transform.localPosition = wheelPosition;
		wheelPosition = GetComponent<Axles>().rearAxle.leftWheel.transform.localPosition;
		wheelPosition.y = (float)GetComponent<Axles>().rearAxle.leftWheel.defaultClearance + (1f - r) * 0.15f;
		GetComponent<Axles>().rearAxle.leftWheel.transform.localPosition = wheelPosition;
		wheelPosition = GetComponent<Axles>().rearAxle.rightWheel.transform.localPosition;
		wheelPosition.y = (float)GetComponent<Axles>().rearAxle.rightWheel.defaultClearance + (1f - r) * 0.15f;
		GetComponent<Axles>().rearAxle.rightWheel.transform.localPosition = wheelPosition;
	}
}
