/*
 * Covers the garage: CarSkin skins, plates and clearance, CarTuning parts, CustomSkin painting,
 * decals, import, export and upload, PaintCanvas bought skins, and the update notice. Tests that
 * need HTTP start SkinServer on port 0 and put its address in GAME_WEB_HOST. Until and Wait sleep
 * 10 ms per frame so real requests can finish between frames. Each instance uses a random pid as
 * PlayFabId so its saved image files get unique names. Dispose stops the server, resets static
 * state and deletes every file the test created.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using CodeStage.AntiCheat.ObscuredTypes;
using ExitGames.Client.Photon;
using UnityEngine;
using Xunit;

public class GarageTests : GameTest
{
	SkinServer server;
	/// <summary>
	/// Eight hex characters of a new GUID give each test its own file prefix.
	/// </summary>
	readonly string pid = "p" + Guid.NewGuid().ToString("N").Substring(0, 8);
	readonly List<string> files = new List<string>();

	/// <summary>
	/// boughtSkins and the decal settings are static, so they would carry into the next test unless
	/// reset here.
	/// </summary>
	public override void Dispose()
	{
		if (server != null)
		{
			server.Stop();
			Environment.SetEnvironmentVariable("GAME_WEB_HOST", null);
		}
		PaintCanvas.boughtSkins.Clear();
		CarSelect.decalSize = 0.5f;
		CarSelect.decalRotation = 0;
		// These two paths are written by the code under test, not by Png, so they are added at the
		// end. Null entries are skipped.
		files.Add(Saved);
		files.Add(NativeGallery.LastSavedPath);
		foreach (var f in files)
			if (f != null)
				File.Delete(f);
		base.Dispose();
	}

	// The skin and update servers on a loopback port, where the WWW stand-in sends the scripts' requests.
	void Serve()
	{
		server = new SkinServer();
		// Port 0 lets the system pick a free port. The returned host goes into the variable the
		// requests are built from.
		Environment.SetEnvironmentVariable("GAME_WEB_HOST", server.Start(0));
	}

	// Plays frames while real HTTP goes on, until the condition holds (at most ~5 s).
	static void Until(Func<bool> done)
	{
		for (int i = 0; i < 500 && !done(); i++)
		{
			Thread.Sleep(10);
			EngineHost.Frame();
		}
		// A condition still false after the last try fails here, so a timeout fails the test
		// instead of passing quietly.
		Assert.True(done());
	}

	static void Wait(int frames)
	{
		for (int i = 0; i < frames; i++)
		{
			Thread.Sleep(10);
			EngineHost.Frame();
		}
	}

	/// <summary>
	/// The same name, pid plus "-0", is the key the upload is stored under on the server.
	/// </summary>
	string Saved => Path.Combine(Application.persistentDataPath, pid + "-0.png");

	string Png(string name, int size)
	{
		var path = Path.Combine(Application.persistentDataPath, pid + name + ".png");
		File.WriteAllBytes(path, GameScene.Fill(size, Color.green).EncodeToPNG());
		files.Add(path);
		return path;
	}

	static byte[] Jpg(int size, Color c) { return GameScene.Fill(size, c).EncodeToJPG(); }

	static string PopUp => AnimationManager.instance.popUpText.text;

	// The garage with the car on a skin as CarSelect shows it; the first frame starts its scripts.
	GameScene Garage(int skin = 0)
	{
		// Setting PlayFabId first makes the custom skin's file and upload names use this test's
		// pid.
		ObscuredPrefs.SetString("PlayFabId", pid);
		var g = GameScene.BuildGarage();
		g.carSelect.carSkin.selectedSkin = skin;
		g.carSelect.carSkin.SetSkin();
		EngineHost.Frame();
		return g;
	}

	static CustomSkin Custom(GameScene g) { return g.carSelect.clone.GetComponent<CustomSkin>(); }

	static Texture BodyTex(CustomSkin c) { return c.bodyRenderer.material.mainTexture; }

	static GameScene Room()
	{
		var scene = GameScene.Build(4);
		GameScene.DressCar(Resources.Load<GameObject>(GameScene.CarPrefab));
		return scene;
	}

	[Fact]
	public void J35_CarSkinStartShowsSavedSkinPlatesAndClearance()
	{
		var scene = Room();
		// Plate, region and clearance prefs are keyed by the prefab name plus the skin index, here
		// 1.
		ObscuredPrefs.SetInt("selectedSkin0", 1);
		ObscuredPrefs.SetString(GameScene.CarPrefab + "1plate", "A123BC");
		ObscuredPrefs.SetString(GameScene.CarPrefab + "1region", "77");
		ObscuredPrefs.SetFloat(GameScene.CarPrefab + "1clearance", 0.25f);
		scene.Join();
		EngineHost.Frame();
		EngineHost.Frame();
		var cs = scene.Car.GetComponent<CarSkin>();
		var skin = cs.skins[1];
		Assert.Equal(1, cs.selectedSkin);
		Assert.All(skin.objectsToEnable, o => Assert.True(o.activeSelf));
		Assert.False(cs.skins[0].objectsToEnable[0].activeSelf);
		var wing = Assert.Single(cs.tempGO);
		Assert.Same(skin.objectsToEnable[0].transform, wing.transform.parent);
		Assert.Equal("Red", wing.GetComponent<Renderer>().sharedMaterial.name);
		Assert.Null(cs.GetComponent<CustomSkin>());
		Assert.Equal("A123BC", skin.plates.plateR.GetComponent<TextMesh>().text);
		Assert.Equal("77", skin.plates.plateFReg.GetComponent<TextMesh>().text);
		// Clearance 0.25 puts the body at 0.1, and the default 0.5 in the next test puts it at
		// 0.2. Both fit a body height of 0.4 × clearance.
		Assert.Equal(0.1f, cs.body.transform.localPosition.y, 4);

		cs.RemoveSkin();
		// A destroyed Unity object compares equal to null, so this checks that RemoveSkin
		// destroyed the wing.
		Assert.True(wing == null);
		Assert.All(skin.objectsToEnable, o => Assert.False(o.activeSelf));
		Assert.False(skin.plates.plateF.activeSelf);
	}

	[Fact]
	public void CarSkinSetsUpCustomSkinForSkinZeroOrBelowButNotCar19AndDefaultClearance()
	{
		var cs = Garage().carSelect.carSkin;
		var custom = cs.GetComponent<CustomSkin>();
		// Skin 0 gets a CustomSkin wired to its own renderers: object 0 for the body, 1 for the
		// windows and 5 for rim renderer 3.
		Assert.Same(cs.skins[0].objectsToEnable[0].GetComponent<MeshRenderer>(), custom.bodyRenderer);
		Assert.Same(cs.skins[0].objectsToEnable[1].GetComponent<MeshRenderer>(), custom.windowRenderer);
		Assert.Same(cs.skins[0].objectsToEnable[5].GetComponent<MeshRenderer>(), custom.rimRenderer[3]);
		cs.ViewClearance();
		Assert.Equal(0.2f, cs.body.transform.localPosition.y, 4);
		Assert.Equal(0.5f, cs.selectedClearance, 4);

		UnityEngine.Object.DestroyImmediate(custom);
		// The custom skin component is removed first, so only a newly added one could make this
		// assertion fail.
		cs.obscuredSelectedSkin = "19";
		cs.SetSkin();
		Assert.Null(cs.GetComponent<CustomSkin>());
	}

	[Fact]
	public void J36_CarTuningLoadShowsSelectsAndBuysParts()
	{
		ObscuredPrefs.SetInt("0rims", 2);
		ObscuredPrefs.SetInt("0spoiler", 1);
		ObscuredPrefs.SetBool("0rim2bought", true);
		ObscuredPrefs.SetFloat("0camberF", 0.75f);
		var t = GameScene.BuildGarage().tuning;
		EngineHost.Frame();
		for (int i = 0; i < 28; i++)
			Assert.Equal(i >= 8 && i < 12, t.rims[i].activeSelf);
		Assert.Equal(new[] { false, true, false }, Array.ConvertAll(t.spoilers, o => o.activeSelf));
		Assert.True(t.vozduh[0].activeSelf && t.glushak[0].activeSelf && !t.glushak[1].activeSelf);
		Assert.Equal(new[] { false, false, true, false, false, false, false }, t.buyingRims);
		Assert.Equal(0.28f, t.body.transform.localPosition.y, 4);
		Assert.Equal(5f, t.GetComponent<Axles>().frontAxle.camber, 4);
		Assert.Equal(0f, t.GetComponent<Axles>().rearAxle.camber, 4);

		// Choosing or buying a part saves it under the car-0 key: intake, exhaust or spoiler, with
		// a bought flag for the spoiler.
		t.selectedVozduh = 1;
		t.SelectVozduh();
		Assert.Equal(1, ObscuredPrefs.GetInt("0intake"));
		t.selectedGlushak = 1;
		t.BuyGlushak();
		Assert.Equal(1, ObscuredPrefs.GetInt("0exhaust"));
		t.selectedSpoiler = 2;
		t.BuySpoiler();
		Assert.Equal(2, ObscuredPrefs.GetInt("0spoiler"));
		Assert.True(ObscuredPrefs.GetBool("0spoiler2bought"));
		Assert.True(t.buyingGlushak[1]);
		Assert.True(t.buyingSpoiler[2]);
	}

	[Fact]
	public void J37_CustomSkinPaintSaveUploadsAndPays()
	{
		Serve();
		// With the server stopped, the first save fails. The save button comes back, an
		// UploadError popup shows and no money is taken.
		server.Stop();
		ObscuredPrefs.SetInt("rcount", 25000);
		var g = Garage();
		var c = Custom(g);
		g.carSelect.savePaint.SetActive(false);
		c.Save();
		Until(() => g.carSelect.savePaint.activeSelf);
		Assert.StartsWith(Localization.Get("UploadError"), PopUp);
		Assert.Equal(25000, ObscuredPrefs.GetInt("rcount"));

		// The restarted server may be on another port, so the variable is set again.
		Environment.SetEnvironmentVariable("GAME_WEB_HOST", server.Start(0));
		var pc = PaintCanvas.instance;
		c.PreviewColor(Color.green);
		Assert.Equal(Color.green, pc.bodyMaterial.color);
		// The canvas camera renders into the texture the body shows, so a colour preview appears
		// on the car.
		Assert.Same(pc.canvasCamera.targetTexture, BodyTex(c));
		c.SwitchWhatToDraw();
		c.PreviewColor(Color.red);
		Assert.Equal(Color.red, pc.rimMaterial.color);
		// After switching to rims, the rims show the same texture as the body.
		Assert.Same(BodyTex(c), c.rimRenderer[2].material.mainTexture);
		c.Save();
		Until(() => g.carSelect.sellPaint.activeSelf);
		// A successful save costs 10000, from 25000 to 15000, and stores a 1024-wide JPG on the
		// server and a 1024-wide PNG locally.
		Assert.Equal(15000, ObscuredPrefs.GetInt("rcount"));
		Assert.Equal("15000", g.carSelect.mn.moneyLabel.text);
		Assert.Equal(Localization.Get("UploadSuccessfully"), PopUp);
		var jpg = new Texture2D(2, 2);
		Assert.True(jpg.LoadImage(server.Get(pid + "-0")));
		Assert.Equal(1024, jpg.width);
		var png = new Texture2D(2, 2);
		Assert.True(png.LoadImage(File.ReadAllBytes(Saved)));
		Assert.Equal(1024, png.width);
	}

	[Fact]
	public void CustomSkinInitAppliesBoughtSkinOrSaved1024PngWithItsColour()
	{
		ObscuredPrefs.SetByteArray("customSkin9", Jpg(16, Color.blue));
		PaintCanvas.boughtSkins.Add(new BoughtSkin(7, 0, "a", "u7"));
		PaintCanvas.boughtSkins.Add(new BoughtSkin(8, 3, "b", "u8"));
		PaintCanvas.boughtSkins.Add(new BoughtSkin(9, 0, "c", "u9"));
		// Skin -2 with bought skin 9 cached under customSkin9 shows its 16-pixel image on the body
		// and the windows.
		var c = Custom(Garage(-2));
		Assert.Equal(16, BodyTex(c).width);
		Assert.Same(BodyTex(c), c.windowRenderer.material.mainTexture);

		File.WriteAllBytes(Saved, GameScene.Fill(1024, Color.green).EncodeToPNG());
		ObscuredPrefs.SetColor(pid + "-0color", Color.red);
		c.GetComponent<CarSkin>().selectedSkin = 0;
		// With skin 0, Init loads the saved 1024 PNG together with its saved colour and counts one
		// decal.
		c.Init();
		Assert.Equal(1024, BodyTex(c).width);
		Assert.Equal(Color.red, c.paintColor);
		Assert.Equal(1, c.decalNumber);

		File.WriteAllBytes(Saved, GameScene.Fill(512, Color.green).EncodeToPNG());
		c.Init();
		// A 512 image is refused with a popup, and the 1024 texture stays.
		Assert.Equal(Localization.Get("Texture1024"), PopUp);
		Assert.Equal(1024, BodyTex(c).width);
	}

	[Fact]
	public void CustomSkinDownloadsAnotherPlayersSkinOnlyWhenServed()
	{
		Serve();
		server.Put("bob-0", Jpg(16, Color.blue));
		var scene = Room();
		scene.Join();
		EngineHost.Frame();
		var ann = PhotonServer.AddPlayer("ann", Remote("ann-0"));
		var bob = PhotonServer.AddPlayer("bob", Remote("bob-0"));
		var annCar = PhotonServer.InstantiateFor(ann, GameScene.CarPrefab, new Vector3(10, 0.5f, 0), Quaternion.identity);
		var bobCar = PhotonServer.InstantiateFor(bob, GameScene.CarPrefab, new Vector3(20, 0.5f, 0), Quaternion.identity);
		EngineHost.Frame();
		// Only bob-0 is served, so bob's car gets the 16-pixel image while ann's keeps a 64-wide
		// texture after 20 more frames.
		Until(() => BodyTex(bobCar.GetComponent<CustomSkin>()).width == 16);
		Wait(20);
		Assert.Equal(64, BodyTex(annCar.GetComponent<CustomSkin>()).width);
	}

	static Hashtable Remote(string url) { return new Hashtable { { "skin", 0 }, { "url", url }, { "turbo", false }, { "handle", 0 } }; }

	[Fact]
	public void CustomSkinDecalsUndoClearAndSwitches()
	{
		var c = Custom(Garage());
		var tex = (Texture2D)BodyTex(c);
		c.paintColor = Color.white;
		CarSelect.decalSize = 0.25f;
		CarSelect.decalRotation = 45;
		c.PreviewDecal(0, 0);
		Color painted = tex.GetPixel(32, 32);
		// Unpainted texels read 0.5 in blue. A value above 0.7 means the blue decal covered that
		// texel.
		Assert.True(painted.b > 0.7f && painted.r < 0.3f);
		// a 16-texel square around (32, 27) turned 45°: reaches 9 texels right, not 13, nor 7 up and right
		Assert.True(tex.GetPixel(41, 27).b > 0.7f);
		Assert.Equal(0.5f, tex.GetPixel(45, 27).b, 3);
		Assert.Equal(0.5f, tex.GetPixel(39, 34).b, 3);
		// Previewing the same decal again does not paint over it twice, and Undo brings back the
		// unpainted texel.
		c.PreviewDecal(0, 0);
		Assert.Equal(painted, tex.GetPixel(32, 32));
		c.Undo();
		Assert.Equal(0.5f, tex.GetPixel(32, 32).b, 3);
		c.PutDecal();
		Assert.True(tex.GetPixel(32, 32).b > 0.7f);
		Assert.Equal(1, c.decalNumber);
		// Clear removes the restore container one frame later and sets the decal count back to 0.
		c.Clear();
		EngineHost.Frame();
		Assert.Null(c.bodyRenderer.GetComponent<iRobi.RestoreContainer>());
		Assert.Equal(0, c.decalNumber);

		// Both switches toggle between 0 and 1.
		c.SwitchWhereToDraw();
		Assert.Equal(1, c.chosenPart);
		Assert.Same(BodyTex(c), c.windowRenderer.material.mainTexture);
		c.SwitchWhereToDraw();
		Assert.Equal(0, c.chosenPart);
		c.SwitchWhatToDraw();
		Assert.Equal(1, c.paintPart);
		c.SwitchWhatToDraw();
		Assert.Equal(0, c.paintPart);
	}

	[Fact]
	public void CustomSkinExportsToGalleryAndImportsOnly1024Images()
	{
		var g = Garage();
		var c = Custom(g);
		c.Export();
		Assert.Contains("RRO skins", NativeGallery.LastSavedPath);
		var exported = new Texture2D(2, 2);
		Assert.True(exported.LoadImage(File.ReadAllBytes(NativeGallery.LastSavedPath)));
		// With nothing painted, the export is the 64-wide default texture.
		Assert.Equal(64, exported.width);

		NativeGallery.NextPickedPath = Png("small", 512);
		c.Import();
		Assert.Equal(Localization.Get("Texture1024"), PopUp);
		// The refused import also logs an ImportNot1024 event and keeps the old texture.
		Assert.Equal("ImportNot1024", AppMetrica.Events[AppMetrica.Events.Count - 1].Parameters["Skin"]);
		Assert.Equal(64, BodyTex(c).width);

		g.carSelect.sellPaint.SetActive(true);
		NativeGallery.NextPickedPath = Png("big", 1024);
		c.Import();
		Assert.Equal(1024, BodyTex(c).width);
		Assert.Same(BodyTex(c), c.rimRenderer[0].material.mainTexture);
		// An accepted import shows the save button in place of the sell button, since the new
		// image is not saved yet.
		Assert.True(g.carSelect.savePaint.activeSelf);
		Assert.False(g.carSelect.sellPaint.activeSelf);
	}

	[Fact]
	public void ParseResponseCodeReadsStatusLine()
	{
		// A code is read only from a line with a reason phrase after the number. Without the
		// reason, or with a word in the code's place, the result is 0.
		Assert.Equal(200, CustomSkin.parseResponseCode("HTTP/1.1 200 OK"));
		Assert.Equal(0, CustomSkin.parseResponseCode("HTTP/1.1 200"));
		Assert.Equal(0, CustomSkin.parseResponseCode("HTTP/1.1 OK 200"));
	}

	[Fact]
	public void J38_PaintCanvasDownloadsBoughtSkinAndSelectsIt()
	{
		Serve();
		server.Put("u9", Jpg(16, Color.blue));
		var g = Garage();
		var bs = new BoughtSkin(9, 0, "c", "u9");
		PaintCanvas.boughtSkins.AddRange(new[] { new BoughtSkin(7, 0, "a", "u7"), new BoughtSkin(8, 3, "b", "u8"), bs });
		// Passing true selects the skin once its download finishes. The image is cached under
		// customSkin plus the id, and skin -2 is chosen in the prefs, in CarSelect and in CarSkin.
		PaintCanvas.instance.CheckDownload(bs, true);
		Until(() => bs.downloaded);
		Assert.Equal("customSkin9", ObscuredPrefs.GetString("customSkinCar0"));
		Assert.Equal(-2, ObscuredPrefs.GetInt("selectedSkin0"));
		Assert.Equal(-2, g.carSelect.selectedSkin);
		Assert.Equal(-2, g.carSelect.carSkin.selectedSkin);
		Assert.Equal(16, BodyTex(Custom(g)).width);

		ObscuredPrefs.SetByteArray("customSkin7", Jpg(24, Color.red));
		var cached = new BoughtSkin(7, 0, "a", "u7");
		// With its image already cached, the skin counts as downloaded as soon as it is built, so
		// CheckDownload selects it (-1) without any request.
		Assert.True(cached.downloaded);
		PaintCanvas.boughtSkins[0] = cached;
		PaintCanvas.instance.CheckDownload(cached, true);
		Assert.Equal(-1, ObscuredPrefs.GetInt("selectedSkin0"));
		Assert.Equal(24, BodyTex(Custom(g)).width);
	}

	[Fact]
	public void PaintCanvasMaterialsCameraOnlyWhilePaintingAndNewestInstanceWins()
	{
		var c = Custom(Garage());
		var pc = PaintCanvas.instance;
		Assert.Same(pc.bodyMaterial, pc.meshBody.sharedMaterial);
		Assert.Same(pc.winMaterial, pc.meshWindows.sharedMaterial);
		Assert.Same(pc.rimMaterial, pc.meshRims.sharedMaterial);
		// The window and rim materials show different parts of the canvas through their texture
		// scale and offset.
		Assert.Equal(new Vector2(0.82421875f, 0.3027344f), pc.winMaterial.mainTextureScale);
		Assert.Equal(Color.black, pc.winMaterial.color);
		Assert.Equal(new Vector2(0.1757813f, 0.3027344f), pc.rimMaterial.mainTextureScale);
		Assert.Equal(new Vector2(0.8242187f, 0), pc.rimMaterial.mainTextureOffset);

		c.PreviewColor(Color.green);
		EngineHost.Frame();
		// The canvas camera renders for one frame after a preview and is then switched off.
		Assert.True(pc.canvasCamera.enabled);
		EngineHost.Frame();
		Assert.False(pc.canvasCamera.enabled);

		var pv = Previewer.instance;
		Assert.False(pv.previewerCamera.enabled);
		var pc2 = GameScene.AddPaintCanvas();
		var pv2 = GameScene.AddPreviewer();
		// Adding another PaintCanvas or Previewer destroys the old one, and the static instance
		// points to the new one.
		Assert.True(pc == null && pv == null);
		Assert.Same(pc2, PaintCanvas.instance);
		Assert.Same(pv2, Previewer.instance);
	}

	/// <summary>
	/// Whole seconds since 1970, counted from local time.
	/// </summary>
	static int Epoch() { return (int)DateTime.Now.Subtract(new DateTime(1970, 1, 1)).TotalSeconds; }

	GameScene Updater(int lastNotice)
	{
		Serve();
		// The server reports version 2.5, and each check compares it with the version passed to
		// AddUpdateCheck.
		server.VersionJson = "{\"latestVersion\":\"2.5\",\"changelog\":\"New cars\"}";
		ObscuredPrefs.SetInt("latestVersionNotification", lastNotice);
		var g = GameScene.BuildGarage();
		g.AddUpdateCheck(2.4f);
		return g;
	}

	[Fact]
	public void J39_OnlineManagerShowsUpdaterForNewerVersion()
	{
		// The last notice was 43300 s ago, more than 12 hours (43200 s), so the updater shows and
		// the notice time moves to now.
		var om = Updater(Epoch() - 43300).online;
		Until(() => om.updater.activeSelf);
		Assert.False(om.menu.activeSelf);
		Assert.Equal(Localization.Get("UpdateHeader") + "2.5", om.updaterTitle.text);
		Assert.Equal(Localization.Get("UpdateHelp") + "\nNew cars", om.updaterText.text);
		Assert.InRange(ObscuredPrefs.GetInt("latestVersionNotification"), Epoch() - 10, Epoch());

		om.UpdateGP();
		Assert.Equal(om.updateURL, Application.LastOpenedURL);
		Assert.True(om.menu.activeSelf);
		Assert.False(om.updater.activeSelf);
	}

	[Fact]
	public void OnlineManagerKeepsQuietWithin12HoursAndCloseGoesBack()
	{
		// 43000 s is under 12 hours, so the first check stays quiet. The pref is then moved back
		// to 43300 s, and a check at 2.5, the same version, still keeps quiet.
		var g = Updater(Epoch() - 43000);
		var recent = g.online;
		Wait(30);
		ObscuredPrefs.SetInt("latestVersionNotification", Epoch() - 43300);
		var same = g.AddUpdateCheck(2.5f);
		var om = g.AddUpdateCheck(2.4f);
		// the newer check showing is the sign the version file came back to the others too
		Until(() => om.updater.activeSelf);
		Wait(5);
		Assert.False(recent.updater.activeSelf || same.updater.activeSelf);
		Assert.True(recent.menu.activeSelf && same.menu.activeSelf);
		om.CloseUpdateMenu();
		Assert.True(om.menu.activeSelf);
		Assert.False(om.updater.activeSelf);
		// Closing goes back to the menu and logs a Close event.
		Assert.Equal("Close", AppMetrica.Events[AppMetrica.Events.Count - 1].Parameters["Menu"]);
	}
}
