/*
 * Shows a car's custom paint skin and lets its owner repaint it. For the local or scene-owned car,
 * Init loads a bought skin from ObscuredPrefs or a PNG saved on the device; for other players'
 * cars, DownloadTex fetches a JPG from the skin server. Editing goes through shared state:
 * PreviewColor draws the PaintCanvas camera into a RenderTexture, and PreviewDecal, PutDecal and
 * Undo use UVPaint on the part chosen by chosenPart, with the preview flag recording an
 * uncommitted decal. Save writes the result locally with SaveToDevice and posts it with Upload.
 * TextureToTexture2D bakes any texture into readable pixels for encoding.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Random = UnityEngine.Random;
using System.IO;
using CodeStage.AntiCheat.ObscuredTypes;
using UVPaint = iRobi.UVPaint;
using UVPaint_Options = iRobi.UVPaint_Options;
using UnityEngine;

public class CustomSkin : MonoBehaviour
{
    /// <summary>
    /// Both components come from the same GameObject in Awake, so Init assumes they are there
    /// before Start runs.
    /// </summary>
    private CarSkin carSkin;
    private LerpCar lerpCar;

    public MeshRenderer bodyRenderer;
    public MeshRenderer windowRenderer;
    public MeshRenderer[] rimRenderer;

    /// <summary>
    /// True while a decal preview drawn by PreviewDecal is on the mesh and not yet put, undone or
    /// restored.
    /// </summary>
    public bool preview;
    public bool colorSet;
    /// <summary>
    /// Set to 1 when a saved or imported texture is loaded, raised by one per PutDecal, and reset
    /// to 0 by Clear.
    /// </summary>
    public int decalNumber;
    public Color paintColor;
    public bool paintColorSet;
    /// <summary>
    /// Created lazily by PreviewColor and then reused, so every colour preview renders into the
    /// same 1024x1024 target.
    /// </summary>
    private RenderTexture maintex;
    /// <summary>
    /// Indexes carSkin.skins[0].objectsToEnable for decals; 0 pairs with the body renderer and 1
    /// with the window renderer, and SwitchWhereToDraw toggles between them.
    /// </summary>
    public int chosenPart;
    /// <summary>
    /// 0 makes PreviewColor tint the body material, any other value tints the rim material.
    /// </summary>
    public int paintPart;
    public Texture2D savedBeforeSave;
    void Awake()
    {
        carSkin = GetComponent<CarSkin>();
        lerpCar = GetComponent<LerpCar>();
    }

    // Use this for initialization
    void Start()
    {
        // Init is public as well, so it can be called again to reload the skin after the selection
        // changes.
        Init();
    }

    public void Init()
    {
        // Only the owning client or a scene object reads local storage; every other car's skin is
        // downloaded.
        if (lerpCar.photonView.isMine || lerpCar.photonView.isSceneView)
        {
            // A negative selectedSkin picks a bought skin by order among the bought skins for this
            // car: -1 is the first match, -2 the second.
            if (carSkin.selectedSkin < 0)
            {
                int n = 0;
                foreach (BoughtSkin b in PaintCanvas.boughtSkins)
                {
                    if ((int)b.carId == int.Parse(carSkin.obscuredSelectedSkin))
                    {
                        // Example: selectedSkin -2 with matching entries A and B. A makes n 1,
                        // which does not match; B makes n 2, so the bytes under customSkin plus
                        // B's tradeId are loaded.
                        n++;
                        if (carSkin.selectedSkin == -n)
                        {
                            byte[] fileData = ObscuredPrefs.GetByteArray("customSkin" + b.tradeId);
                            // LoadImage resizes the texture to the image's own size, so the
                            // 1024x1024 given here is only a starting size.
                            Texture2D Tex2D = new Texture2D(1024, 1024, TextureFormat.RGB24, false);
                            Tex2D.LoadImage(fileData);
                            // White is set so the material tint does not recolour the skin
                            // texture.
                            bodyRenderer.material.color = Color.white;
                            bodyRenderer.material.mainTexture = Tex2D;
                            windowRenderer.material.color = Color.white;
                            windowRenderer.material.mainTexture = Tex2D;
                            for (int i = 0; i < rimRenderer.Length; i++)
                            {
                                rimRenderer[i].material.color = Color.white;
                                rimRenderer[i].material.mainTexture = Tex2D;
                            }
                            paintColor = Color.white;
                            // Returning here skips the device PNG, so a bought skin takes priority
                            // over a saved one.
                            return;
                        }
                    }
                }
            }
            // This is the same path SaveToDevice writes, keyed by the stored PlayFabId and the
            // selected skin.
            string path = Application.persistentDataPath + "/" + ObscuredPrefs.GetString("PlayFabId") + "-" + carSkin.obscuredSelectedSkin + ".png";
            if (File.Exists(path))
            {
                decalNumber = 1;
                byte[] fileData = File.ReadAllBytes(path);
                Texture2D Tex2D = new Texture2D(1024, 1024, TextureFormat.RGB24, false);
                Tex2D.LoadImage(fileData);
                // Because LoadImage resizes, this check sees the real image size; images not
                // exactly 1024x1024 only trigger a pop-up, and the car's current materials stay as
                // they are.
                if (Tex2D.width != 1024 || Tex2D.height != 1024)
                {
                    AnimationManager.instance.ShowPopUpMessage(Localization.Get("Texture1024"), 3f);
                }
                else
                {
                    bodyRenderer.material.color = Color.white;
                    bodyRenderer.material.mainTexture = Tex2D;
                    windowRenderer.material.color = Color.white;
                    windowRenderer.material.mainTexture = Tex2D;
                    for (int i = 0; i < rimRenderer.Length; i++)
                    {
                        rimRenderer[i].material.color = Color.white;
                        rimRenderer[i].material.mainTexture = Tex2D;
                    }
                    paintColor = Color.white;
                    // The stored colour is the one decals are drawn with; it stays white when no
                    // colour key exists.
                    if (ObscuredPrefs.HasKey(ObscuredPrefs.GetString("PlayFabId") + "-" + carSkin.obscuredSelectedSkin + "color"))
                    {
                        paintColor = ObscuredPrefs.GetColor(ObscuredPrefs.GetString("PlayFabId") + "-" + carSkin.obscuredSelectedSkin + "color");
                    }
                }
            }
            else if (bodyRenderer.material != null)
            {
                paintColor = bodyRenderer.material.color;
            }
            else if (bodyRenderer.sharedMaterial != null)
            {
                paintColor = bodyRenderer.sharedMaterial.color;
            }
        }
        else if (lerpCar.photonView.owner.customProperties.ContainsKey("url") && !string.IsNullOrEmpty(lerpCar.photonView.owner.customProperties["url"].ToString()))
        {
            StartCoroutine(DownloadTex(lerpCar.photonView.owner.customProperties["url"].ToString()));
        }
        else
        {
            StartCoroutine(DownloadTex(lerpCar.photonView.owner.UserId + "-" + carSkin.obscuredSelectedSkin));
        }
    }

    /// <summary>
    /// Waits frame by frame until the request finishes, then applies the image to the body, window
    /// and rims only on status 200. In every failure branch the texture is destroyed so nothing
    /// leaks.
    /// </summary>
    IEnumerator DownloadTex(string url)
    {
        Texture2D tex = new Texture2D(1024, 1024, TextureFormat.RGB24, false);
        WWW www = new WWW("http://skinserver.example/cache/" + url + ".jpg");
        while (!www.isDone)
        {
            yield return null;
        }
        if (!string.IsNullOrEmpty(www.error))
        {
            Debug.Log("Download failed: " + www.error);
            Destroy(tex);
        }
        else
        {
            if (getResponseCode(www) == 200)
            {
                Debug.Log("Download succes");
                www.LoadImageIntoTexture(tex);
                // The image is applied only when neither side is 8 pixels; otherwise the texture
                // is discarded.
                if (tex.width != 8 && tex.height != 8)
                {
                    bodyRenderer.material.color = Color.white;
                    bodyRenderer.material.mainTexture = tex;
                    windowRenderer.material.color = Color.white;
                    windowRenderer.material.mainTexture = tex;
                    for (int i = 0; i < rimRenderer.Length; i++)
                    {
                        rimRenderer[i].material.color = Color.white;
                        rimRenderer[i].material.mainTexture = tex;
                    }
                }
                else
                {
                    Destroy(tex);
                }
            }
            else
            {
                Debug.Log("Server response code: " + getResponseCode(www));
                Destroy(tex);
            }
        }
        // The request is disposed on every path, including failures.
        www.Dispose();
    }

    /// <summary>
    /// Routes the PaintCanvas camera into maintex and tints either the body or the rim canvas
    /// material with col. The other parts show CarSelect's temp texture when one exists, or a blank
    /// texture. Every car renderer then samples maintex, so the preview updates live while
    /// isPainting stays on.
    /// </summary>
    public void PreviewColor(Color col)
    {
        if (!maintex)
        {
            maintex = new RenderTexture(1024, 1024, 24, RenderTextureFormat.ARGB32);
        }
        PaintCanvas.instance.canvasCamera.targetTexture = maintex;
        PaintCanvas.instance.canvasCamera.enabled = true;
        PaintCanvas.instance.isPainting = true;
        if (paintPart == 0)
        {
            PaintCanvas.instance.bodyMaterial.color = col;
            PaintCanvas.instance.bodyMaterial.mainTexture = (Texture)Resources.Load("Blank32");
            if (CarSelect.instance.tempTexture)
            {
                PaintCanvas.instance.rimMaterial.mainTexture = CarSelect.instance.tempTexture;
                PaintCanvas.instance.rimMaterial.color = Color.white;
                PaintCanvas.instance.winMaterial.mainTexture = CarSelect.instance.tempTexture;
                PaintCanvas.instance.winMaterial.color = Color.white;
            }
            else
            {
                PaintCanvas.instance.rimMaterial.mainTexture = (Texture)Resources.Load("Blank32");
                PaintCanvas.instance.rimMaterial.color = rimRenderer[0].material.color;
                PaintCanvas.instance.winMaterial.mainTexture = (Texture)Resources.Load("Blank32");
                PaintCanvas.instance.winMaterial.color = Color.black;
            }
        }
        else
        {
            PaintCanvas.instance.rimMaterial.color = col;
            PaintCanvas.instance.rimMaterial.mainTexture = (Texture)Resources.Load("Blank32");
            if (CarSelect.instance.tempTexture)
            {
                PaintCanvas.instance.bodyMaterial.mainTexture = CarSelect.instance.tempTexture;
                PaintCanvas.instance.bodyMaterial.color = Color.white;
                PaintCanvas.instance.winMaterial.mainTexture = CarSelect.instance.tempTexture;
                PaintCanvas.instance.winMaterial.color = Color.white;
            }
            else
            {
                PaintCanvas.instance.bodyMaterial.mainTexture = (Texture)Resources.Load("Blank32");
            }
        }
        bodyRenderer.material.mainTexture = maintex;
        bodyRenderer.material.color = Color.white;
        windowRenderer.material.color = Color.white;
        windowRenderer.material.mainTexture = maintex;
        for (int i = 0; i < rimRenderer.Length; i++)
        {
            rimRenderer[i].material.color = Color.white;
            rimRenderer[i].material.mainTexture = maintex;
        }
        // Clearing preview means a later PreviewDecal saves fresh restore state instead of
        // restoring an old one.
        preview = false;
    }

    public void PreviewDecal(float x, float y)
    {
        // The first preview saves the mesh state; later ones restore that state before drawing, so
        // only one preview decal is visible at a time.
        if (preview)
        {
            UVPaint.FullRestore(carSkin.skins[0].objectsToEnable[chosenPart]);
        }
        else
        {
            UVPaint.SaveStateForRestore(carSkin.skins[0].objectsToEnable[chosenPart]);
        }
        UVPaint.DecalColor(paintColor);
        UVPaint.Normalized_DeepAlpha(0.5f);
        UVPaint.DecalSize(CarSelect.decalSize);
        Vector3 temp = Camera.main.transform.rotation.eulerAngles;
        temp += new Vector3(0, 0, CarSelect.decalRotation);
        // The decal centre is shifted from the pivot along the camera axes, scaled by zoom.
        // Example: x 700 and distance 10 give 700*10/1400 = 5 units to the right, before clamping.
        Vector3 pos = CarSelect.instance.rotateCamPos.position + Camera.main.transform.right * x * CarCameras.instance.distance / 1400 + Camera.main.transform.up * y * CarCameras.instance.distance / 1400;
        // The clamps keep the projected position within a fixed box around the car.
        pos.x = Mathf.Clamp(pos.x, 3f, 5.482f);
        pos.y = Mathf.Clamp(pos.y, 1.1f, 2.6f);
        pos.z = Mathf.Clamp(pos.z, -8.8f, -2.9f);

        UVPaint.Create(carSkin.skins[0].objectsToEnable[chosenPart], pos, Quaternion.Euler(temp), CarSelect.instance.chosenTexture);
        preview = true;
    }

    /// <summary>
    /// Commits a decal from the camera position with the same size, rotation and colour settings as
    /// the preview. Setting preview to false makes the next PreviewDecal save a state that already
    /// includes this decal.
    /// </summary>
    public void PutDecal()
    {
        decalNumber++;
        UVPaint.DecalColor(paintColor);
        UVPaint.Normalized_DeepAlpha(0.5f);
        UVPaint.DecalSize(CarSelect.decalSize);
        Vector3 temp = Camera.main.transform.rotation.eulerAngles;
        temp += new Vector3(0, 0, CarSelect.decalRotation);
        UVPaint.Create(carSkin.skins[0].objectsToEnable[chosenPart], Camera.main.transform.position, Quaternion.Euler(temp), CarSelect.instance.chosenTexture);
        preview = false;
    }

    /// <summary>
    /// Drops any pending preview, then bakes the current part's texture into a Texture2D. It
    /// removes both RestoreContainer components and puts the baked texture on body and window
    /// before cycling chosenPart 0 to 1 to 0.
    /// </summary>
    public void SwitchWhereToDraw()
    {
        if (preview)
        {
            Undo();
        }
        if (chosenPart == 0)
        {
            savedBeforeSave = TextureToTexture2D(bodyRenderer.material.mainTexture);
        }
        else
        {
            savedBeforeSave = TextureToTexture2D(windowRenderer.material.mainTexture);
        }
        UnityEngine.GameObject.Destroy(bodyRenderer.GetComponent<iRobi.RestoreContainer>());
        UnityEngine.GameObject.Destroy(windowRenderer.GetComponent<iRobi.RestoreContainer>());
        bodyRenderer.material.mainTexture = savedBeforeSave;
        windowRenderer.material.mainTexture = savedBeforeSave;
        // Only the field is cleared; the Texture2D itself stays alive as the materials' main
        // texture.
        savedBeforeSave = null;
        chosenPart++;
        if (chosenPart > 1)
        {
            chosenPart = 0;
        }
    }
    /// <summary>
    /// Cycles paintPart 0 to 1 to 0, which PreviewColor reads to pick body or rim.
    /// </summary>
    public void SwitchWhatToDraw()
    {
        paintPart++;
        if (paintPart > 1)
        {
            paintPart = 0;
        }
    }

    /// <summary>
    /// Restores the state saved by the first PreviewDecal on the current part and ends the preview.
    /// </summary>
    public void Undo()
    {
        preview = false;
        UVPaint.FullRestore(carSkin.skins[0].objectsToEnable[chosenPart]);
    }

    public void Export()
    {
        if (preview)
        {
            Undo();
        }
        // Only the body texture is exported, whatever part is chosen.
        Texture tex = bodyRenderer.material.mainTexture;
        // The baked copy exists only for encoding and is destroyed right after.
        Texture2D tempTex = TextureToTexture2D(tex);
        byte[] bytes = tempTex.EncodeToPNG();
        Destroy(tempTex);
        NativeGallery.SaveImageToGallery(bytes, "Pictures/RRO skins", "My skin " + carSkin.obscuredSelectedSkin + "-{0}.png", null);
    }

    public void Import()
    {
        // The callback does nothing when path is null; otherwise it loads the file, which must be
        // exactly 1024x1024.
        NativeGallery.GetImageFromGallery((string path) =>
        {
            if (path != null)
            {
                Texture2D Tex2D = new Texture2D(1024, 1024, TextureFormat.RGB24, false);
                Tex2D.LoadImage(File.ReadAllBytes(path));
                // The size is checked after LoadImage has resized the texture; a wrong size is
                // reported as an analytics event and a pop-up, and nothing is applied.
                if (Tex2D.width != 1024 || Tex2D.height != 1024)
                {
                    Dictionary<string, object> eventAttributes = new Dictionary<string, object>();
                    eventAttributes["Skin"] = "ImportNot1024";
                    AppMetrica.Instance.ReportEvent("SkinStore", eventAttributes);
                    AnimationManager.instance.ShowPopUpMessage(Localization.Get("Texture1024"), 3f);
                    return;
                }
                bodyRenderer.material.mainTexture = Tex2D;
                windowRenderer.material.mainTexture = Tex2D;
                for (int i = 0; i < rimRenderer.Length; i++)
                {
                    rimRenderer[i].material.mainTexture = Tex2D;
                }
                preview = false;
                decalNumber = 1;
                // After an import, only the save button is shown, since the new texture has not
                // been saved or uploaded yet.
                CarSelect.instance.savePaint.SetActive(true);
                CarSelect.instance.undoButton.SetActive(false);
                CarSelect.instance.sellPaint.SetActive(false);
            }
        }, string.Empty, "image/*");
    }
    /// <summary>
    /// Removes the UVPaint restore components and resets the decal count; the texture itself is not
    /// changed here.
    /// </summary>
    public void Clear()//очистка текстуры
    {
        UnityEngine.GameObject.Destroy(bodyRenderer.GetComponent<iRobi.RestoreContainer>());
        UnityEngine.GameObject.Destroy(windowRenderer.GetComponent<iRobi.RestoreContainer>());
        decalNumber = 0;
    }

    /// <summary>
    /// Removes a pending preview, flags the selected car under the player id, then stores the PNG
    /// locally before uploading it.
    /// </summary>
    public void Save()//сохранить текстуру
    {
        if (preview)
        {
            UVPaint.FullRestore(carSkin.skins[0].objectsToEnable[chosenPart]);
        }
        ObscuredPrefs.SetBool(ObscuredPrefs.GetString("PlayFabId") + "-" + ObscuredPrefs.GetInt("selectedCar"), true);
        SaveToDevice();
        Upload();
    }
    void SaveToDevice()
    {
        // The texture saved is the one of the part in chosenPart, which Init later reads back from
        // this path.
        var texture = chosenPart == 0 ? bodyRenderer.material.mainTexture : windowRenderer.material.mainTexture;
        Texture2D tempTex = TextureToTexture2D(texture);
        byte[] bytes = tempTex.EncodeToPNG();
        Destroy(tempTex);
        File.WriteAllBytes(Application.persistentDataPath + "/" + ObscuredPrefs.GetString("PlayFabId") + "-" + carSkin.obscuredSelectedSkin + ".png", bytes);
    }
    public void Upload()
    {
        Texture tex = bodyRenderer.material.mainTexture;
        Texture2D tempTex = TextureToTexture2D(tex);
        // The bytes are encoded before the coroutine starts, so destroying tempTex on the next
        // line does not affect the upload.
        StartCoroutine(Upload(tempTex.EncodeToJPG()));
        Destroy(tempTex);
    }
    /// <summary>
    /// Posts the player id, skin id and JPG to the server. Success requires status 200 and no
    /// error; it then subtracts 10000 from the stored rcount, refreshes the money display, shows
    /// the sell button and reports an event. Failure shows the error and brings the save button
    /// back.
    /// </summary>
    IEnumerator Upload(byte[] bytes)
    {
        // Create a form object for sending the skin to the server
        WWWForm postForm = new WWWForm();
        postForm.AddField("playerId", ObscuredPrefs.GetString("PlayFabId"));
        postForm.AddField("carId", carSkin.obscuredSelectedSkin);
        postForm.AddBinaryData("tex", bytes, "tex.jpg", "image/jpg");
        // Upload to the server script
        WWW upload = new WWW("http://skinserver.example/upload.php", postForm);
        yield return upload;
        if (getResponseCode(upload) == 200 && upload.error == null)
        {
            AnimationManager.instance.ShowPopUpMessage(Localization.Get("UploadSuccessfully"), 3f);
            ObscuredPrefs.SetInt("rcount", ObscuredPrefs.GetInt("rcount") - 10000);
            CarSelect.instance.mn.moneyUpdate();
            Debug.Log("upload done :" + upload.text);
            CarSelect.instance.sellPaint.SetActive(true);
            Dictionary<string, object> eventAttributes = new Dictionary<string, object>();
            eventAttributes["Skin"] = "Save";
            AppMetrica.Instance.ReportEvent("SkinStore", eventAttributes);
        }

        else
        {
            Dictionary<string, object> eventAttributes = new Dictionary<string, object>();
            eventAttributes["Skin"] = "NotSaved";
            AppMetrica.Instance.ReportEvent("SkinStore", eventAttributes);
            AnimationManager.instance.ShowPopUpMessage(Localization.Get("UploadError") + upload.error, 3f);
            Debug.Log("Error during upload: " + upload.error);
            CarSelect.instance.savePaint.SetActive(true);
        }
    }
    /// <summary>
    /// Posts the same ids with a delete flag and only logs the outcome.
    /// </summary>
    IEnumerator DeleteFromServer()
    {
        // Create a form to indicate file delete
        WWWForm postForm = new WWWForm();
        postForm.AddField("playerId", ObscuredPrefs.GetString("PlayFabId"));
        postForm.AddField("carId", carSkin.obscuredSelectedSkin);
        postForm.AddField("delete", "true");
        // Upload to the server script
        WWW upload = new WWW("http://skinserver.example/upload.php", postForm);
        yield return upload;
        if (upload.error == null)
        {
            Debug.Log("Delete done");
        }
        else
        {
            Debug.Log("Error during delete: " + upload.error);
        }
    }

    /// <summary>
    /// Blits the texture into a temporary RenderTexture and makes it active so ReadPixels copies
    /// from it. It then restores the previous active target and releases the temporary one. RGB24
    /// drops alpha, and the caller owns the returned Texture2D and must destroy it.
    /// </summary>
    public static Texture2D TextureToTexture2D(Texture texture)//конвертируем текстуру в текстуру 2d
    {
        Texture2D texture2D = new Texture2D(texture.width, texture.height, TextureFormat.RGB24, false);
        RenderTexture currentRT = RenderTexture.active;
        RenderTexture renderTexture = RenderTexture.GetTemporary(texture.width, texture.height, 32);
        Graphics.Blit(texture, renderTexture);
        RenderTexture.active = renderTexture;
        texture2D.ReadPixels(new Rect(0, 0, renderTexture.width, renderTexture.height), 0, 0);
        texture2D.Apply();
        RenderTexture.active = currentRT;
        RenderTexture.ReleaseTemporary(renderTexture);
        return texture2D;
    }
    /// <summary>
    /// Returns 0 when headers or the STATUS entry are missing, so callers comparing with 200 treat
    /// that as failure.
    /// </summary>
    public static int getResponseCode(WWW request)
    {
        int result = 0;
        if (request.responseHeaders == null)
        {
            UnityEngine.Debug.LogError("no response headers.");
        }
        else
        {
            if (!request.responseHeaders.ContainsKey("STATUS"))
            {
                UnityEngine.Debug.LogError("response headers has no STATUS.");
            }
            else
            {
                result = parseResponseCode(request.responseHeaders["STATUS"]);
            }
        }
        return result;
    }
    /// <summary>
    /// Takes the second space-separated field. Example: "HTTP/1.1 200 OK" splits into three parts,
    /// giving 200. "HTTP/1.1 200" has only two parts and yields 0, and a non-numeric code also
    /// yields 0, since TryParse leaves 0 on failure.
    /// </summary>
    public static int parseResponseCode(string statusLine)
    {
        int result = 0;
        string[] components = statusLine.Split(new char[] { ' ' });
        if (components.Length < 3)
        {
            UnityEngine.Debug.LogError("invalid response status: " + statusLine);
        }
        else
        {
            if (!int.TryParse(components[1], out result))
            {
                UnityEngine.Debug.LogError("invalid response code: " + components[1]);
            }
        }
        return result;
    }
}
