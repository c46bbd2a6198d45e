/*
 * Runs the in-game chat through a Photon ChatClient and shows messages as NGUI labels in
 * UIObject's chat grid. Start connects. Update must service the client every frame, since
 * callbacks such as OnConnected and OnGetMessages arrive from there, and it reconnects whenever
 * chatting is impossible and no attempt is pending. GuiSendsMsg cleans the input, handles
 * backslash commands locally and otherwise publishes to the selected channel or sends privately.
 * OnGetMessages renders only that channel, and the send button is enabled only between OnConnected
 * and OnDisconnected.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using ExitGames.Client.Photon.Chat;
using System;
using System.Text.RegularExpressions;
using ExitGames.Client.Photon;
using System.Collections.Generic;
using UnityEngine;


public class PhotonChat : MonoBehaviour, IChatClientListener
{
    public string ChatAppId;
    public string[] ChannelsToJoinOnConnect;
    public int HistoryLengthToFetch;
    /// <summary>
    /// Channel whose messages are displayed and where public text goes; OnConnected replaces it
    /// with the room name when no channels are configured.
    /// </summary>
    string selectedChannelName = "main"; // mostly for UI
    private static PhotonChat instance = null;
    public string UserName { get; set; }

    ChatChannel selectedChannel;
    private bool doingPrivateChat;
    private string userIdInput = string.Empty;
    private bool demoPublishDone;
    private string inputLine = string.Empty;
    public ChatClient chatClient;
    public bool DemoPublishOnSubscribe;

    public GameObject ChatMsg;
    public int newMsgsCount;

    private bool swearNotification;
    /// <summary>
    /// Set in Connect and cleared only in OnDisconnected, so Update starts a new attempt only after
    /// the previous one has ended.
    /// </summary>
    private bool connecting = false;
    public bool banned;

    /// <summary>
    /// Seconds left after the last drag during which incoming messages do not snap the chat box
    /// back.
    /// </summary>
    private float scrollTimeout;
    /// <summary>
    /// Static so label names stay unique across the session, even if this component is recreated.
    /// </summary>
    private static int messageCount;

    public static PhotonChat Instance
    {
        get
        {

            if (instance == null)
            {
                instance = FindObjectOfType<PhotonChat>();
            }
            return instance;
        }
    }

    void Awake() {
        // Needs UIObject.instance to exist already; the button stays off until OnConnected.
        UIObject.instance.sendButton.isEnabled = false;
        if (instance == null)
        {
            instance = this;
        }
        else if (instance != this)
        {
            Debug.LogWarning("Destroying duplicate instance of " + this.gameObject + ". ChatGui applies DontDestroyOnLoad() to this GameObject.");
            Destroy(this.gameObject);
        }
    }

    void Start() {
        // Moderators fetch 100 history messages instead of the configured count.
        if (ObscuredPrefs.GetBool("isModerator")) {
            HistoryLengthToFetch = 100;
        }
        this.Connect();
        UIObject.instance.chatBox.onDragStarted += OnDrag;
        UIObject.instance.chatBox.onDragFinished += OnDrag;
    }

    /// <summary>To connect, designate a username and call this method.</summary>
    public void Connect()
    {
        if (banned)
        {
            return;
        }

        connecting = true;
        this.UserName = ObscuredPrefs.GetString("playerName");
        if (string.IsNullOrEmpty(this.UserName)) {
            // Example: a TickCount of 123456 leaves remainder 3, giving user3.
            this.UserName = "user" + Environment.TickCount % 99; // By default, use any username.
        }

        if (chatClient == null) {
            chatClient = new ChatClient(this, ConnectionProtocol.Udp);
        }
        chatClient.Connect(this.ChatAppId, "1.25", new AuthenticationValues(this.UserName));
    }

    /// <summary>To disconnect from chat, simply call this method.</summary>
    public void Disconnect()
    {
        if (chatClient != null) {
            chatClient.Disconnect();
        }
    }

    // exit app event
    public void OnApplicationQuit() {
        if (this.chatClient != null) {
            this.chatClient.Disconnect();
        }
    }

    public void OnDestroy()
    {
        if (PhotonChat.Instance != null && PhotonChat.Instance == this && chatClient != null) // if that's me, destroy also others
        {
            this.chatClient.Disconnect();
        }
    }

    /// <summary>Services the chat client and reconnects when it can no longer chat.</summary>
    public void Update()
    {
        if(scrollTimeout > 0) {
            scrollTimeout -= Time.deltaTime;
        }
        
        if (this.chatClient != null)
        {
            this.chatClient.Service(); // make sure to call this regularly! it limits effort internally, so calling often is ok!
            // For a banned player Connect returns at once, so this check repeats each frame
            // without connecting.
            if (!chatClient.CanChat && !connecting)
            {
                Connect();
            }
        }
    }

    void OnDrag()
    {
        // Both drag start and drag finish restart the four-second hold on auto-scrolling.
        scrollTimeout = 4;
    }

    public void SendFriendAdd(string friendName)
    {
        // Sent as ordinary channel text: a localized prefix followed by the name.
        this.chatClient.PublishMessage(selectedChannelName, Localization.Get("ChatAddFriend") + friendName); // this could be a private channel, too
    }

    public void SendBan(string friendName)
    {
        this.chatClient.PublishMessage(selectedChannelName, Localization.Get("ChatBan") + friendName); // this could be a private channel, too
    }

    public void GuiSendsMsg()
    {
        this.inputLine = UIObject.instance.chatInput.value;
        // Removes bracket tags with two or more word characters, so [ff0000]hi[/url] becomes hi,
        // while [b] stays.
        this.inputLine = Regex.Replace(this.inputLine, @"(\[\w{2,}\])|(\[\/\w{2,}\])", String.Empty);
        for (int i = 0; i < this.inputLine.Length; i++) {
            int UTF32 = this.inputLine[i];
            // Characters with codes 501 to 899 or above 1150 become spaces; one char replaces one
            // char, so the length and the loop index stay valid.
            if ((UTF32 > 500 && UTF32 < 900) || (UTF32 > 1150)) {
                this.inputLine = this.inputLine.Remove(i, 1).Insert(i, " ");
            }
        }
        if (string.IsNullOrEmpty(this.inputLine)) {
            return;
        }

        // The swear check reads the raw field, not the cleaned text, and the notice shows once per
        // component; the message is still sent.
        if (!swearNotification && Menu.IsSwear(UIObject.instance.chatInput.value)) {
            AddMsgObj("msg" + messageCount++, Localization.Get("ChatSwear"));
            UIObject.instance.chatGrid.GetComponent<UIGrid>().Reposition();
            UIObject.instance.chatBox.ResetPosition();
            swearNotification = true;
        }

        // Backslash commands are handled here and never published; an unknown command is dropped.
        if (this.inputLine[0].Equals('\\')) {
            string[] tokens = this.inputLine.Split(new char[] { ' ' }, 2);
            if (tokens[0].Equals("\\help")) {
                AddMsgObj("msg" + messageCount++, Localization.Get("ChatHelp"));
                UIObject.instance.chatGrid.GetComponent<UIGrid>().Reposition();
                UIObject.instance.chatBox.ResetPosition();
            }
            if (tokens[0].Equals("\\fly"))
            {
                AddMsgObj("msg" + messageCount++, Localization.Get("ChatFly"));
                UIObject.instance.chatGrid.GetComponent<UIGrid>().Reposition();
                UIObject.instance.chatBox.ResetPosition();
            }
            if (tokens[0].Equals("\\drift"))
            {
                AddMsgObj("msg" + messageCount++, Localization.Get("ChatDrift"));
                UIObject.instance.chatGrid.GetComponent<UIGrid>().Reposition();
                UIObject.instance.chatBox.ResetPosition();
            }
            // This if starts its own chain, so help, fly and drift are also tested against speed,
            // clear and msg, which they never match.
            if (tokens[0].Equals("\\speed"))
            {
                AddMsgObj("msg" + messageCount++, Localization.Get("ChatSpeed"));
                UIObject.instance.chatGrid.GetComponent<UIGrid>().Reposition();
                UIObject.instance.chatBox.ResetPosition();
            }
            else if (tokens[0].Equals("\\clear")) {
                // In private mode clearing drops the whole private channel; otherwise only the
                // selected channel's messages are cleared.
                if (this.doingPrivateChat) {
                    this.chatClient.PrivateChannels.Remove(this.selectedChannelName);
                }
                else {
                    ChatChannel channel;
                    if (this.chatClient.TryGetChannel(this.selectedChannelName, this.doingPrivateChat, out channel)) {
                        channel.ClearMessages();
                    }
                }
            }
            else if (tokens[0].Equals("\\msg") && tokens.Length > 1 && !string.IsNullOrEmpty(tokens[1])) {
                // Example: \msg bob hi there splits into bob and hi there; \msg bob alone sends
                // nothing.
                string[] subtokens = tokens[1].Split(new char[] { ' ', ',' }, 2);
                if (subtokens.Length > 1) {
                    string targetUser = subtokens[0];
                    string message = subtokens[1]; // yes, the \msg command needs 2 parameters
                    this.chatClient.SendPrivateMessage(targetUser, message);
                }
            }
        }
        else if (this.doingPrivateChat) {
            this.chatClient.SendPrivateMessage(this.userIdInput, this.inputLine);
        }
        else {
            this.chatClient.PublishMessage(this.selectedChannelName, this.inputLine);
        }
        this.inputLine = String.Empty;
        // Clears the field on every path past the empty check, commands included.
        UIObject.instance.chatInput.value = inputLine;
    }

    public void OnConnected()
    {
        UIObject.instance.sendButton.isEnabled = true;
        if (this.ChannelsToJoinOnConnect != null && this.ChannelsToJoinOnConnect.Length > 0) {
            this.chatClient.Subscribe(this.ChannelsToJoinOnConnect, this.HistoryLengthToFetch);
        }
        else {
            // This branch reads PhotonNetwork.room, so it expects a joined room, and it makes the
            // room the displayed channel.
            this.ChannelsToJoinOnConnect = new[] { PhotonNetwork.room.name };
            this.selectedChannelName = PhotonNetwork.room.name;
            this.chatClient.Subscribe(this.ChannelsToJoinOnConnect, this.HistoryLengthToFetch);
        }
    }

    public void DebugReturn(ExitGames.Client.Photon.DebugLevel level, string message)
    {
    }

    public void OnDisconnected()
    {
        if (UIObject.instance.sendButton != null) {
            UIObject.instance.sendButton.isEnabled = false;
        }
        connecting = false;
    }

    public void OnChatStateChange(ChatState state)
    {
        // use OnConnected() and OnDisconnected()
    }

    public void OnSubscribed(string[] channels, bool[] results)
    {
        // publish a welcome message into the selected channel - but only once
        if (this.DemoPublishOnSubscribe && !demoPublishDone)
        {
            // OnGetMessages renders this marker as the localized welcome line rather than as text.
            demoPublishDone = true;
            this.chatClient.PublishMessage(selectedChannelName, "//welcome//");    // you don't HAVE to send a msg on join but you could.
        }
    }

    public void OnUserSubscribed(string channel, string user)
    {
    }

    public void OnUserUnsubscribed(string channel, string user)
    {
    }

    public void OnUnsubscribed(string[] channels)
    {
    }

    public void OnStatusUpdate(string user, int status, bool gotMessage, object message)
    {
    }

    public void OnGetMessages(string channelName, string[] senders, object[] messages)
    {
        // Messages for other channels are ignored; senders and messages are parallel arrays
        // sharing each index.
        if (channelName.Equals(this.selectedChannelName)) {
            for (int i = 0; i < messages.Length; i++) {
                string sender = senders[i];
                string message = messages[i].ToString();

                sender = sender.Replace("[u]", string.Empty).Replace("[/u]", string.Empty);

                // Strips bracket groups of six or more word characters, such as colour codes, so
                // [FF0000]hi becomes hi; shorter tags like [b] remain.
                message = Regex.Replace(message, @"(\[\w{6,}\])", string.Empty);

                string line;
                if (((object)message).ToString().Equals("//welcome//")) {
                    line = string.Format(Localization.Get("ChatWelcomeMsg"), sender); // user joined the game and this is his message
                }
                else {
                    // The white code resets colour after the sender so the message text shows
                    // white.
                    line = string.Format("{0}: {1}", sender, "[FFFFFF]" + message);
                }
                AddMsgObj("msg" + messageCount++, line);
                newMsgsCount++;
            }


            UIObject.instance.chatGrid.GetComponent<UIGrid>().Reposition();
            // Auto-scroll only when the user has not dragged in the last four seconds.
            if (scrollTimeout <= 0) {
                UIObject.instance.chatBox.ResetPosition();
            }
        }
    }

    private void AddMsgObj(string nm, string msg)
    {
        // Instantiates the ChatMsg prefab under the grid and links its drag to the chat box so
        // dragging a label scrolls; callers reposition the grid afterward.
        GameObject MsgCont = NGUITools.AddChild(UIObject.instance.chatGrid, ChatMsg);
        MsgCont.GetComponent<UIDragScrollView>().scrollView = UIObject.instance.chatBox;
        MsgCont.name = nm;
        MsgCont.GetComponent<UILabel>().text = msg;
    }

    public void OnPrivateMessage(string sender, object message, string channelName)
    {
        // as the ChatClient is buffering the messages for you, this GUI doesn't need to do anything here
        // you also get messages that you sent yourself. in that case, the channelName is determinded by the target of your msg
    }

}
