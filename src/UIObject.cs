/*
 * Central in-game UI registry reached as UIObject.instance, which Awake sets. Other scripts read
 * its fields, such as CarnageView toggling waitingLabel. OpenChat hands off to FreeplayView when
 * one exists, and otherwise swaps the friend dialog for the chat panel. CloseShotMenu hides the
 * screenshot panel.
 */
using UnityEngine;

public class UIObject : MonoBehaviour
{
	public static UIObject instance;

	public GameObject controller;
	public GameObject[] btns;
	public GameObject waitingLabel;
	public GameObject disconnected;
	public GameObject finishMenu;
	public GameObject exitMenu;
	public GameObject noMoneyLabel;
	public GameObject rulesMenu;
	public GameObject pingIcon;
	public GameObject x2;
	public GameObject[] uiComp;
	public UILocalize[] uiLabels;

	public UIWidget points;
	public UILabel speedLabel;
	public PointsMenu pointsMenu = new PointsMenu();
	public FreeplayLable freeplayLable = new FreeplayLable();
	public PlayerList playerList;
	public PlayerSpikesBlock playerSpikesBlock;
	public PlayerFuel playerFuel;
	public DriftUI driftUI;

	public GUITexture setTouchThrottle;
	public GUITexture setTouchBrake;
	public GUITexture setTouchHandbrake;
	public GUITexture setTouchLeft;
	public GUITexture setTouchRight;
	public GUITexture setAxThrottle;
	public GUITexture setAxBrake;
	public GUITexture setAxHandbrake;
	public GUITexture setWheelThrottle;
	public GUITexture setWheelBrake;
	public GUITexture setWheelHandbrake;
	public SpriteRenderer setWheelWheel;
	public Camera uiCam;

	public GameObject chatPanel;
	public GameObject chatGrid;
	public UIScrollView chatBox;
	public UIInput chatInput;
	public UIButton sendButton;
	public GameObject gridFrags;

	public GameObject friendAdd;
	public UILabel friendAddName;
	public UIButton friendAddButton;
	public UIButton openClaimButton;
	public UIButton banUserButton;
	public UIButton closeRoomButton;
	public GameObject claimAdd;
	public UIButton claimAddButton;

	public GameObject newScreenshot;
	public UITexture screenshotTexture;

	void Awake()
	{
		instance = this;
	}

	public void OpenChat()
	{
		// Back from the friend/claim dialog to the chat, as FreeplayView.OpenChat does.
		if (FreeplayView.instance != null)
		{
			FreeplayView.instance.OpenChat();
			return;
		}
		friendAdd.SetActive(false);
		chatPanel.SetActive(true);
		// The controller object is hidden while the chat is open.
		controller.SetActive(false);
		// The grid lays out its children first, so the scroll view resets against the new content
		// size.
		chatGrid.GetComponent<UIGrid>().Reposition();
		chatBox.ResetPosition();
	}

	public void CloseShotMenu()
	{
		newScreenshot.SetActive(false);
	}
}
