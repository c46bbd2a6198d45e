// Stand-in for Photon Chat (ExitGames.Client.Photon.Chat): every ChatClient of the process talks to one in-memory chat server; callbacks come on Service().
using System;
using System.Collections.Generic;

namespace ExitGames.Client.Photon.Chat
{
    public enum ChatState { Uninitialized, ConnectingToFrontEnd, ConnectedToFrontEnd, Disconnecting, Disconnected }

    public class AuthenticationValues
    {
        public string UserId;

        public AuthenticationValues(string userId)
        {
            UserId = userId;
        }
    }

    public interface IChatClientListener
    {
        void DebugReturn(DebugLevel level, string message);
        void OnDisconnected();
        void OnConnected();
        void OnChatStateChange(ChatState state);
        void OnGetMessages(string channelName, string[] senders, object[] messages);
        void OnPrivateMessage(string sender, object message, string channelName);
        void OnSubscribed(string[] channels, bool[] results);
        void OnUnsubscribed(string[] channels);
        void OnStatusUpdate(string user, int status, bool gotMessage, object message);
        void OnUserSubscribed(string channel, string user);
        void OnUserUnsubscribed(string channel, string user);
    }

    public class ChatChannel
    {
        public readonly string Name;
        public readonly List<string> Senders = new List<string>();
        public readonly List<object> Messages = new List<object>();

        public ChatChannel(string name)
        {
            Name = name;
        }

        public void Add(string sender, object message)
        {
            Senders.Add(sender);
            Messages.Add(message);
        }

        public void ClearMessages()
        {
            Senders.Clear();
            Messages.Clear();
        }
    }

    public class ChatClient
    {
        static readonly List<ChatClient> online = new List<ChatClient>();
        static readonly Dictionary<string, ChatChannel> history = new Dictionary<string, ChatChannel>();

        readonly IChatClientListener listener;
        readonly Queue<Action> pending = new Queue<Action>();
        public readonly Dictionary<string, ChatChannel> PublicChannels = new Dictionary<string, ChatChannel>();
        public readonly Dictionary<string, ChatChannel> PrivateChannels = new Dictionary<string, ChatChannel>();

        /// <summary>
        /// The protocol argument is ignored and nothing leaves the process, whereas Photon Chat
        /// uses it to choose the transport.
        /// </summary>
        public ChatClient(IChatClientListener listener, ConnectionProtocol protocol = ConnectionProtocol.Udp)
        {
            this.listener = listener;
        }

        public string UserId { get; private set; }

        public ChatState State { get; private set; }

        public bool CanChat { get { return State == ChatState.ConnectedToFrontEnd; } }

        internal static void ResetServer()
        {
            online.Clear();
            history.Clear();
        }

        void SetState(ChatState state)
        {
            State = state;
            listener.OnChatStateChange(state);
        }

        bool Fail(string message)
        {
            listener.DebugReturn(DebugLevel.ERROR, message);
            return false;
        }

        public bool Connect(string appId, string appVersion, AuthenticationValues authValues)
        {
            if (string.IsNullOrEmpty(appId))
                return Fail("Connect needs an AppId.");
            if (State == ChatState.ConnectingToFrontEnd || CanChat)
                return Fail("Connect: already connecting or connected.");
            UserId = authValues == null ? null : authValues.UserId;
            // Any non-empty AppId is accepted. The state jumps to ConnectedToFrontEnd on the next
            // Service, skipping Photon Chat's name-server and authentication states.
            SetState(ChatState.ConnectingToFrontEnd);
            pending.Enqueue(() =>
            {
                online.Add(this);
                SetState(ChatState.ConnectedToFrontEnd);
                listener.OnConnected();
            });
            return true;
        }

        public void Disconnect()
        {
            if (State != ChatState.ConnectingToFrontEnd && !CanChat)
                return;
            online.Remove(this);
            pending.Clear();
            SetState(ChatState.Disconnecting);
            pending.Enqueue(() =>
            {
                PublicChannels.Clear();
                SetState(ChatState.Disconnected);
                listener.OnDisconnected();
            });
        }

        // Delivers what arrived before this call; answers to requests made in the callbacks come on a later call.
        public void Service()
        {
            for (int n = pending.Count; n > 0 && pending.Count > 0; n--)
                pending.Dequeue()();
        }

        public bool Subscribe(string[] channels, int messagesFromHistory)
        {
            if (!CanChat)
                return Fail("Subscribe needs a connection.");
            if (channels == null || channels.Length == 0)
                return Fail("Subscribe needs channel names.");
            pending.Enqueue(() =>
            {
                var results = new bool[channels.Length];
                foreach (string name in channels)
                {
                    if (!PublicChannels.ContainsKey(name))
                        PublicChannels[name] = new ChatChannel(name);
                }
                // Every subscription succeeds here, while the Photon server can report false for a
                // channel.
                for (int i = 0; i < results.Length; i++)
                    results[i] = true;
                listener.OnSubscribed(channels, results);
                foreach (string name in channels)
                {
                    ChatChannel past;
                    // A count of zero or less fetches no history here, whereas Photon Chat takes
                    // -1 to mean all available messages.
                    if (messagesFromHistory <= 0 || !history.TryGetValue(name, out past) || past.Messages.Count == 0)
                        continue;
                    int skip = Math.Max(0, past.Messages.Count - messagesFromHistory);
                    Receive(name, past.Senders.GetRange(skip, past.Senders.Count - skip).ToArray(), past.Messages.GetRange(skip, past.Messages.Count - skip).ToArray());
                }
            });
            return true;
        }

        void Receive(string channelName, string[] senders, object[] messages)
        {
            ChatChannel channel;
            if (!PublicChannels.TryGetValue(channelName, out channel))
                return;
            for (int i = 0; i < messages.Length; i++)
                channel.Add(senders[i], messages[i]);
            listener.OnGetMessages(channelName, senders, messages);
        }

        public bool PublishMessage(string channelName, object message)
        {
            if (!CanChat || !PublicChannels.ContainsKey(channelName))
                return Fail("PublishMessage needs a connection and a subscription to " + channelName + ".");
            ChatChannel past;
            if (!history.TryGetValue(channelName, out past))
                history[channelName] = past = new ChatChannel(channelName);
            string sender = UserId;
            past.Add(sender, message);
            foreach (ChatClient client in online)
            {
                if (client.PublicChannels.ContainsKey(channelName))
                    client.pending.Enqueue(() => client.Receive(channelName, new[] { sender }, new[] { message }));
            }
            return true;
        }

        // A private channel is named after the other user: the target for the sender, the sender for the target.
        public bool SendPrivateMessage(string target, object message)
        {
            if (!CanChat || string.IsNullOrEmpty(target))
                return Fail("SendPrivateMessage needs a connection and a target.");
            string sender = UserId;
            foreach (ChatClient client in online)
            {
                if (client != this && client.UserId == target)
                    client.pending.Enqueue(() => client.ReceivePrivate(sender, sender, message));
            }
            pending.Enqueue(() => ReceivePrivate(sender, target, message));
            return true;
        }

        void ReceivePrivate(string sender, string channelName, object message)
        {
            ChatChannel channel;
            if (!PrivateChannels.TryGetValue(channelName, out channel))
                PrivateChannels[channelName] = channel = new ChatChannel(channelName);
            channel.Add(sender, message);
            listener.OnPrivateMessage(sender, message, channelName);
        }

        public bool TryGetChannel(string channelName, bool isPrivate, out ChatChannel channel)
        {
            return (isPrivate ? PrivateChannels : PublicChannels).TryGetValue(channelName, out channel);
        }
    }
}
