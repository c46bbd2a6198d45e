/*
 * Sets up unlit masked materials for a car's body, windows and rims, and fetches, stores and
 * applies bought custom skins. DownloadSkin saves a skin's JPEG bytes in ObscuredPrefs under its
 * trade id and, when asked, selects it for the car CarSelect shows. CheckDownload runs that
 * coroutine or, for a skin already saved, does only the selection step. The shared boughtSkins
 * list fixes each skin's negative selection index.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PaintCanvas : MonoBehaviour {
    public static PaintCanvas instance;

    [Serializable]
    public class QuadColor {
        public MeshRenderer mesh;
        public Color color;
    }

    public Camera canvasCamera;
    public MeshRenderer meshBody;
    public MeshRenderer meshWindows;
    public MeshRenderer meshRims;
    public Material bodyMaterial;
    public Material winMaterial;
    public Material rimMaterial;
    public bool isPainting;

    /// <summary>
    /// Order matters: a skin's selection index comes from its position among same-car entries in
    /// this list.
    /// </summary>
    public static List<BoughtSkin> boughtSkins = new List<BoughtSkin>();

    public static IEnumerator DownloadSkin(BoughtSkin bs, bool set) {
        // Scratch texture that only carries the decoded image to EncodeToJPG; it is destroyed at
        // the end whatever the outcome.
        Texture2D tex = new Texture2D(1024, 1024, TextureFormat.RGB24, false);
        WWW www = new WWW("http://skins.example/cache/" + bs.url + ".jpg");
        while (!www.isDone) {
            yield return null;
        }
        if (!string.IsNullOrEmpty(www.error)) {
            Debug.Log("Download failed: " + www.error); 
        }
        else {
            if (CustomSkin.getResponseCode(www) == 200) {
                www.LoadImageIntoTexture(tex);
                ObscuredPrefs.SetByteArray("customSkin" + bs.tradeId, tex.EncodeToJPG());
                if (set) {
                    // Records the saved key as this car's custom skin, so the prefs lookup runs
                    // from car id to trade key to image bytes.
                    ObscuredPrefs.SetString("customSkinCar" + bs.carId, "customSkin" + bs.tradeId);
                    // Selection only changes when the selector's current car is this skin's car
                    // and its selected skin is zero or negative.
                    if (int.Parse(CarSelect.instance.carSkin.obscuredSelectedSkin) == (int)bs.carId && CarSelect.instance.carSkin.selectedSkin <= 0) {
                        int count = 0;
                        foreach (BoughtSkin boughtSkin in boughtSkins) {
                            if ((int)boughtSkin.carId == (int)bs.carId) {
                                count++;
                                if ((int)bs.tradeId == (int)boughtSkin.tradeId) {
                                    // Example: with car 3's skins listed as trades 10, 14 and 22,
                                    // trade 14 matches at count 2 and is selected as -2 in
                                    // CarSelect, prefs and the skin component.
                                    CarSelect.instance.selectedSkin = -count;
                                    ObscuredPrefs.SetInt("selectedSkin" + bs.carId, -count);
                                    CarSelect.instance.carSkin.RemoveSkin();
                                    CarSelect.instance.carSkin.selectedSkin = -count;
                                    CarSelect.instance.carSkin.SetSkin();
                                }
                            }
                        }
                        CarSelect.instance.clone.GetComponent<CustomSkin>().Init();
                    }
                }
                // Only set after a successful save, so a failed download is tried again on the
                // next CheckDownload.
                bs.downloaded = true;
            } else {
                Debug.Log("Server response code: " + CustomSkin.getResponseCode(www));
            }
        }
        www.Dispose();
        Destroy(tex);
    }

    public void CheckDownload(BoughtSkin bs, bool set = false) {
        if (!bs.downloaded) {
            StartCoroutine(DownloadSkin(bs, set));
        }
        else if (set && int.Parse(CarSelect.instance.carSkin.obscuredSelectedSkin) == (int)bs.carId && CarSelect.instance.carSkin.selectedSkin <= 0) {
            int count = 0;
            foreach (BoughtSkin boughtSkin in boughtSkins) {
                if ((int)boughtSkin.carId == (int)bs.carId) {
                    count++;
                    if ((int)bs.tradeId == (int)boughtSkin.tradeId) {
                        CarSelect.instance.selectedSkin = -count;
                        ObscuredPrefs.SetInt("selectedSkin" + bs.carId, -count);
                        CarSelect.instance.carSkin.RemoveSkin();
                        CarSelect.instance.carSkin.selectedSkin = -count;
                        CarSelect.instance.carSkin.SetSkin();
                    }
                }
            }
            CarSelect.instance.clone.GetComponent<CustomSkin>().Init();
        }
    }

    void Awake() {
        // The newest canvas wins: an older instance's object is destroyed before this one
        // registers.
        if (instance != null) {
            Destroy(instance.gameObject);
        }
        instance = this;
        DontDestroyOnLoad(this);
    }

    void Start() {
        bodyMaterial = new Material(Shader.Find("Unlit/Masked Colored"));
        Material[] bodyMat = meshBody.materials;
        bodyMat[0] = bodyMaterial;
        meshBody.materials = bodyMat;

        winMaterial = new Material(Shader.Find("Unlit/Masked Colored"));
        // Window and rim materials sample side-by-side strips: the rim offset plus scale add up to
        // 1, starting where the window scale ends.
        winMaterial.mainTextureScale = new Vector2(0.82421875f, 0.3027344f);
        winMaterial.mainTexture = (Texture)Resources.Load("Blank32");
        winMaterial.color = Color.black;
        Material[] winMat = meshWindows.materials;
        winMat[0] = winMaterial;
        meshWindows.materials = winMat;

        rimMaterial = new Material(Shader.Find("Unlit/Masked Colored"));
        rimMaterial.mainTextureScale = new Vector2(0.1757813f, 0.3027344f);
        rimMaterial.mainTextureOffset = new Vector2(0.8242187f, 0);
        Material[] rimMat = meshRims.materials;
        rimMat[0] = rimMaterial;
        meshRims.materials = rimMat;
    }

    void LateUpdate() {
        // The canvas camera stays on only in frames where other code sets isPainting before this
        // runs; the flag is cleared each frame, and this method never turns the camera back on.
        if (!isPainting) {
            canvasCamera.enabled = false;
        }
        isPainting = false;
    }

}
