// A small working replacement of XNA's System Link networking (Microsoft.Xna.Framework.Net, which
// MonoGame lacks) over loopback TCP, between game processes on this machine. Only the members the
// game calls, plus a few that belong with them.
// - Address 127.0.0.1 only. Ports: the setting DUODECAD_NET_PORT (default 47812) and the next three;
//   a host listens on the first free one, Find probes all four.
// - Wire: each frame is [int32 length][byte kind][payload] (BinaryWriter, little-endian). A new
//   connection's first frame is a probe 'P' (answered 'A' with the session's description while it is
//   in the lobby and not full, then closed) or a join 'H' (answered 'W' with the gamers, or 'X' with
//   the refusal). Then 'D' data, 'R' ready, 'Z' reset ready, 'S' state, 'J'/'L' gamer joined/left,
//   'B' goodbye.
// - One reader thread per connection feeds a queue that Update drains on the game thread, raising the
//   events there. Everything goes over TCP, so every SendDataOptions arrives, and in order.
using System;
using System.Buffers.Binary;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Microsoft.Xna.Framework.GamerServices;

namespace Microsoft.Xna.Framework.Net
{
    public enum NetworkSessionType { Local, SystemLink, PlayerMatch, Ranked }

    public enum NetworkSessionState { Lobby, Playing, Ended }

    public enum NetworkSessionEndReason { ClientSignedOut, HostEndedSession, RemovedByHost, Disconnected }

    public enum NetworkSessionJoinError { SessionNotFound, SessionNotJoinable, SessionFull }

    [Flags]
    public enum SendDataOptions { None = 0, Reliable = 1, InOrder = 2, ReliableInOrder = 3, Chat = 4 }

    public class NetworkException : Exception
    {
        public NetworkException(string message) : base(message) { }
        public NetworkException(string message, Exception inner) : base(message, inner) { }
    }

    public class NetworkSessionJoinException : NetworkException
    {
        public NetworkSessionJoinException(NetworkSessionJoinError error, Exception inner = null)
            : base("Could not join the session: " + error, inner) { JoinError = error; }
        public NetworkSessionJoinError JoinError { get; private set; }
    }

    public sealed class NetworkSessionProperties
    {
        readonly int?[] values = new int?[8];
        public int Count { get { return values.Length; } }
        public int? this[int index] { get { return values[index]; } set { values[index] = value; } }
    }

    public sealed class GamerJoinedEventArgs : EventArgs
    {
        public GamerJoinedEventArgs(NetworkGamer gamer) { Gamer = gamer; }
        public NetworkGamer Gamer { get; private set; }
    }

    public sealed class GamerLeftEventArgs : EventArgs
    {
        public GamerLeftEventArgs(NetworkGamer gamer) { Gamer = gamer; }
        public NetworkGamer Gamer { get; private set; }
    }

    public sealed class GameEndedEventArgs : EventArgs { }

    public sealed class NetworkSessionEndedEventArgs : EventArgs
    {
        public NetworkSessionEndedEventArgs(NetworkSessionEndReason reason) { EndReason = reason; }
        public NetworkSessionEndReason EndReason { get; private set; }
    }

    public sealed class GamerCollection<T> : ReadOnlyCollection<T> where T : Gamer
    {
        internal GamerCollection() : base(new List<T>()) { }
        internal void Add(T gamer) { Items.Add(gamer); }
        internal void Remove(T gamer) { Items.Remove(gamer); }
    }

    public class NetworkGamer : Gamer
    {
        internal readonly NetworkSession session;
        internal volatile bool ready;

        internal NetworkGamer(NetworkSession session, byte id, string gamertag, bool isHost, bool isLocal)
        {
            this.session = session;
            Id = id;
            Gamertag = gamertag;
            IsHost = isHost;
            IsLocal = isLocal;
        }

        public byte Id { get; private set; }
        public bool IsHost { get; private set; }
        public bool IsLocal { get; private set; }
        public NetworkSession Session { get { return session; } }

        /// <summary>Set on a local gamer only; it reaches every other gamer of the session.</summary>
        public bool IsReady
        {
            get { return ready; }
            set
            {
                if (!IsLocal)
                    throw new InvalidOperationException("Only a local gamer's IsReady can be set.");
                session.SetReady(this, value);
            }
        }
    }

    public sealed class LocalNetworkGamer : NetworkGamer
    {
        readonly Queue<KeyValuePair<NetworkGamer, byte[]>> inbox = new Queue<KeyValuePair<NetworkGamer, byte[]>>();

        internal LocalNetworkGamer(NetworkSession session, byte id, SignedInGamer signedIn, bool isHost)
            : base(session, id, signedIn.Gamertag, isHost, true)
        {
            SignedInGamer = signedIn;
        }

        public SignedInGamer SignedInGamer { get; private set; }

        public bool IsDataAvailable { get { return inbox.Count > 0; } }

        /// <summary>To every remote gamer (never back to this machine). Copies and clears the writer.</summary>
        public void SendData(PacketWriter data, SendDataOptions options)
        {
            session.Send(this, data, null);
        }

        /// <summary>To one gamer. Copies and clears the writer.</summary>
        public void SendData(PacketWriter data, SendDataOptions options, NetworkGamer recipient)
        {
            if (recipient == null)
                throw new ArgumentNullException("recipient");
            session.Send(this, data, recipient);
        }

        /// <summary>Loads the oldest packet into the reader (from its start); returns its length.</summary>
        public int ReceiveData(PacketReader data, out NetworkGamer sender)
        {
            if (data == null)
                throw new ArgumentNullException("data");
            if (inbox.Count == 0)
            {
                sender = null;
                data.Load(new byte[0]);
                return 0;
            }
            KeyValuePair<NetworkGamer, byte[]> packet = inbox.Dequeue();
            sender = packet.Key;
            data.Load(packet.Value);
            return packet.Value.Length;
        }

        internal void Deliver(NetworkGamer sender, byte[] data) { inbox.Enqueue(new KeyValuePair<NetworkGamer, byte[]>(sender, data)); }
    }

    public class PacketWriter : BinaryWriter
    {
        public PacketWriter() : this(0) { }
        public PacketWriter(int capacity) : base(new MemoryStream(capacity)) { }

        public int Length { get { return (int)BaseStream.Length; } }
        public int Position { get { return (int)BaseStream.Position; } set { BaseStream.Position = value; } }

        /// <summary>What was written, and the writer emptied (XNA resets it after SendData).</summary>
        internal byte[] Take()
        {
            Flush();
            MemoryStream stream = (MemoryStream)BaseStream;
            byte[] bytes = stream.ToArray();
            stream.SetLength(0);
            return bytes;
        }
    }

    public class PacketReader : BinaryReader
    {
        public PacketReader() : this(0) { }
        public PacketReader(int capacity) : base(new MemoryStream(capacity)) { }

        public int Length { get { return (int)BaseStream.Length; } }
        public int Position { get { return (int)BaseStream.Position; } set { BaseStream.Position = value; } }

        internal void Load(byte[] bytes)
        {
            MemoryStream stream = (MemoryStream)BaseStream;
            stream.SetLength(0);
            stream.Write(bytes, 0, bytes.Length);
            stream.Position = 0;
        }
    }

    public sealed class AvailableNetworkSession
    {
        internal int Port;
        internal int MaxLocalGamers;
        public string HostGamertag { get; internal set; }
        public int OpenPublicGamerSlots { get; internal set; }
        public int OpenPrivateGamerSlots { get; internal set; }
        public int CurrentGamerCount { get; internal set; }
        public NetworkSessionProperties SessionProperties { get; internal set; }
    }

    public sealed class AvailableNetworkSessionCollection : ReadOnlyCollection<AvailableNetworkSession>, IDisposable
    {
        internal AvailableNetworkSessionCollection(IList<AvailableNetworkSession> sessions) : base(sessions) { }
        public void Dispose() { }
    }

    public sealed class NetworkSession : IDisposable
    {
        public const string PortVariable = "DUODECAD_NET_PORT";
        public const int DefaultPort = 47812;
        public const int PortCount = 4;

        // Frame kinds.
        const byte Probe = (byte)'P', Advert = (byte)'A', Hello = (byte)'H', Welcome = (byte)'W', Refuse = (byte)'X';
        const byte Data = (byte)'D', Ready = (byte)'R', ResetAll = (byte)'Z', State = (byte)'S';
        const byte Joined = (byte)'J', Left = (byte)'L', Bye = (byte)'B';
        // Queue-only kinds, never on the wire.
        const byte Accepted = 1, Closed = 2, ClosedByBye = 3;
        const byte ToAll = 255;

        readonly object sync = new object();                        // guards state, roster, connections
        readonly ConcurrentQueue<Incoming> incoming = new ConcurrentQueue<Incoming>();
        readonly Queue<Action> pendingEvents = new Queue<Action>();  // raised by the next Update
        readonly List<Connection> connections = new List<Connection>();
        readonly List<NetworkGamer> roster = new List<NetworkGamer>(); // host: every gamer, joins not yet seen by Update too
        readonly NetworkSessionType sessionType;
        readonly int maxGamers, privateGamerSlots;
        readonly bool isHost;
        TcpListener listener;
        NetworkSessionState state = NetworkSessionState.Lobby;
        volatile bool disposed;
        bool ended;
        int nextId;

        NetworkSession(NetworkSessionType type, bool host, int maxGamers, int privateSlots, NetworkSessionProperties properties)
        {
            sessionType = type;
            isHost = host;
            this.maxGamers = maxGamers;
            privateGamerSlots = privateSlots;
            SessionProperties = properties ?? new NetworkSessionProperties();
            LocalGamers = new GamerCollection<LocalNetworkGamer>();
            RemoteGamers = new GamerCollection<NetworkGamer>();
            AllGamers = new GamerCollection<NetworkGamer>();
        }

        public event EventHandler<GamerJoinedEventArgs> GamerJoined;
        public event EventHandler<GamerLeftEventArgs> GamerLeft;
        public event EventHandler<GameEndedEventArgs> GameEnded;
        public event EventHandler<NetworkSessionEndedEventArgs> SessionEnded;

        public GamerCollection<LocalNetworkGamer> LocalGamers { get; private set; }
        public GamerCollection<NetworkGamer> RemoteGamers { get; private set; }
        public GamerCollection<NetworkGamer> AllGamers { get; private set; }
        public NetworkSessionProperties SessionProperties { get; private set; }
        public NetworkSessionType SessionType { get { return sessionType; } }
        public NetworkSessionState SessionState { get { return state; } }
        public bool IsHost { get { return isHost; } }
        public bool IsDisposed { get { return disposed; } }
        public int MaxGamers { get { return maxGamers; } }
        public int PrivateGamerSlots { get { return privateGamerSlots; } }
        public bool AllowJoinInProgress { get; set; }

        public NetworkGamer Host
        {
            get
            {
                foreach (NetworkGamer gamer in AllGamers)
                    if (gamer.IsHost) return gamer;
                return null;
            }
        }

        public bool IsEveryoneReady
        {
            get
            {
                if (AllGamers.Count == 0) return false;
                foreach (NetworkGamer gamer in AllGamers)
                    if (!gamer.ready) return false;
                return true;
            }
        }

        //======================================== Create, Find, Join

        public static NetworkSession Create(NetworkSessionType sessionType, int maxLocalGamers, int maxGamers,
            int privateGamerSlots, NetworkSessionProperties sessionProperties)
        {
            if (maxLocalGamers < 1 || maxLocalGamers > 4) throw new ArgumentOutOfRangeException("maxLocalGamers");
            if (maxGamers < 2 || maxGamers > 31) throw new ArgumentOutOfRangeException("maxGamers");
            if (privateGamerSlots < 0 || privateGamerSlots > maxGamers) throw new ArgumentOutOfRangeException("privateGamerSlots");
            List<SignedInGamer> signedIn = SignedInLocalGamers(maxLocalGamers);

            NetworkSession session = new NetworkSession(sessionType, true, maxGamers, privateGamerSlots, sessionProperties);
            foreach (SignedInGamer gamer in signedIn)
            {
                bool first = session.nextId == 0;
                session.AddInitial(new LocalNetworkGamer(session, (byte)session.nextId++, gamer, first));
            }

            // Every session type, Local included, gets a loopback listener here and can be probed
            // by Find, whereas an XNA Local session uses no network at all.
            int firstPort = FirstPort();
            for (int port = firstPort; port < firstPort + PortCount && session.listener == null; port++)
            {
                TcpListener listener = new TcpListener(IPAddress.Loopback, port);
                try { listener.Start(); session.listener = listener; }
                catch (SocketException) { }
            }
            if (session.listener == null)
                throw new NetworkException("No free port on 127.0.0.1 from " + firstPort + " to " + (firstPort + PortCount - 1) + " (" + PortVariable + ").");
            StartThread(session.AcceptLoop);
            return session;
        }

        /// <summary>The open sessions on this machine's ports, or an empty list.</summary>
        public static AvailableNetworkSessionCollection Find(NetworkSessionType sessionType, int maxLocalGamers,
            NetworkSessionProperties searchProperties)
        {
            List<AvailableNetworkSession> found = new List<AvailableNetworkSession>();
            int firstPort = FirstPort();
            for (int port = firstPort; port < firstPort + PortCount; port++)
            {
                AvailableNetworkSession session = ProbePort(port, sessionType);
                if (session == null || session.OpenPublicGamerSlots < maxLocalGamers)
                    continue;
                bool matches = true;
                for (int i = 0; searchProperties != null && i < searchProperties.Count; i++)
                    if (searchProperties[i].HasValue && searchProperties[i] != session.SessionProperties[i])
                        matches = false;
                if (!matches)
                    continue;
                session.Port = port;
                session.MaxLocalGamers = maxLocalGamers;
                found.Add(session);
            }
            return new AvailableNetworkSessionCollection(found);
        }

        /// <summary>Connects to the session's host, or throws NetworkSessionJoinException.</summary>
        public static NetworkSession Join(AvailableNetworkSession availableSession)
        {
            if (availableSession == null)
                throw new ArgumentNullException("availableSession");
            List<SignedInGamer> signedIn = SignedInLocalGamers(Math.Max(1, availableSession.MaxLocalGamers));

            Connection connection;
            byte kind;
            byte[] reply;
            try
            {
                connection = Connection.Open(availableSession.Port, 5000);
                MemoryStream hello = new MemoryStream();
                BinaryWriter writer = new BinaryWriter(hello);
                writer.Write(signedIn.Count);
                foreach (SignedInGamer gamer in signedIn)
                    writer.Write(gamer.Gamertag ?? "");
                connection.Send(Hello, hello.ToArray());
                reply = connection.ReadFrame(out kind);
            }
            catch (Exception e)
            {
                throw new NetworkSessionJoinException(NetworkSessionJoinError.SessionNotFound, e);
            }
            if (reply == null || (kind != Welcome && kind != Refuse))
            {
                connection.Close();
                throw new NetworkSessionJoinException(NetworkSessionJoinError.SessionNotFound);
            }
            if (kind == Refuse)
            {
                connection.Close();
                throw new NetworkSessionJoinException(reply.Length > 0 ? (NetworkSessionJoinError)reply[0] : NetworkSessionJoinError.SessionNotJoinable);
            }

            BinaryReader read = new BinaryReader(new MemoryStream(reply));
            NetworkSessionType type = (NetworkSessionType)read.ReadByte();
            NetworkSessionState hostState = (NetworkSessionState)read.ReadByte();
            int maxGamers = read.ReadInt32();
            int privateSlots = read.ReadInt32();
            NetworkSessionProperties properties = ReadProperties(read);
            NetworkSession session = new NetworkSession(type, false, maxGamers, privateSlots, properties);
            session.state = hostState;
            int count = read.ReadInt32();
            int mine = 0;
            for (int i = 0; i < count; i++)
            {
                byte id = read.ReadByte();
                string tag = read.ReadString();
                bool host = read.ReadBoolean();
                bool ready = read.ReadBoolean();
                bool yours = read.ReadBoolean();
                NetworkGamer gamer = yours && mine < signedIn.Count
                    ? new LocalNetworkGamer(session, id, signedIn[mine++], false)
                    : new NetworkGamer(session, id, tag, host, false);
                gamer.ready = ready;
                session.AddInitial(gamer);
            }
            session.connections.Add(connection);
            connection.Gamers.AddRange(session.RemoteGamers);
            connection.StartReader(session.incoming);
            return session;
        }

        static int FirstPort()
        {
            int port;
            string text = Environment.GetEnvironmentVariable(PortVariable);
            if (!string.IsNullOrEmpty(text) && int.TryParse(text.Trim(), out port) && port > 0 && port <= 65536 - PortCount)
                return port;
            return DefaultPort;
        }

        static List<SignedInGamer> SignedInLocalGamers(int max)
        {
            List<SignedInGamer> gamers = new List<SignedInGamer>();
            for (PlayerIndex index = PlayerIndex.One; index <= PlayerIndex.Four && gamers.Count < max; index++)
            {
                SignedInGamer gamer = SignedInGamer.SignedInGamers[index];
                if (gamer != null)
                    gamers.Add(gamer);
            }
            if (gamers.Count == 0)
                throw new InvalidOperationException("A network session needs a signed-in gamer.");
            return gamers;
        }

        static AvailableNetworkSession ProbePort(int port, NetworkSessionType sessionType)
        {
            Connection connection = null;
            try
            {
                connection = Connection.Open(port, 1000);
                connection.Send(Probe, new byte[0]);
                byte kind;
                byte[] reply = connection.ReadFrame(out kind);
                if (reply == null || kind != Advert)
                    return null;
                BinaryReader read = new BinaryReader(new MemoryStream(reply));
                if ((NetworkSessionType)read.ReadByte() != sessionType)
                    return null;
                AvailableNetworkSession session = new AvailableNetworkSession();
                session.HostGamertag = read.ReadString();
                session.OpenPublicGamerSlots = read.ReadInt32();
                session.OpenPrivateGamerSlots = read.ReadInt32();
                session.CurrentGamerCount = read.ReadInt32();
                session.SessionProperties = ReadProperties(read);
                return session;
            }
            catch (Exception)
            {
                return null;    // nobody there, or not one of ours
            }
            finally
            {
                if (connection != null) connection.Close();
            }
        }

        static void WriteProperties(BinaryWriter writer, NetworkSessionProperties properties)
        {
            for (int i = 0; i < properties.Count; i++)
            {
                writer.Write(properties[i].HasValue);
                writer.Write(properties[i].GetValueOrDefault());
            }
        }

        static NetworkSessionProperties ReadProperties(BinaryReader reader)
        {
            NetworkSessionProperties properties = new NetworkSessionProperties();
            for (int i = 0; i < properties.Count; i++)
            {
                bool has = reader.ReadBoolean();
                int value = reader.ReadInt32();
                properties[i] = has ? value : (int?)null;
            }
            return properties;
        }

        static void StartThread(ThreadStart body)
        {
            Thread thread = new Thread(body);
            thread.IsBackground = true;
            thread.Start();
        }

        void AddInitial(NetworkGamer gamer)
        {
            AllGamers.Add(gamer);
            if (gamer.IsLocal) LocalGamers.Add((LocalNetworkGamer)gamer);
            else RemoteGamers.Add(gamer);
            roster.Add(gamer);
            pendingEvents.Enqueue(() => Raise(GamerJoined, new GamerJoinedEventArgs(gamer)));
        }

        //======================================== Host: accepting probes and joins (background threads)

        int OpenPublicSlots { get { return Math.Max(0, maxGamers - privateGamerSlots - roster.Count); } }

        bool Joinable(int gamers)    // under sync
        {
            return !disposed && !ended && OpenPublicSlots >= gamers
                && (state == NetworkSessionState.Lobby || (state == NetworkSessionState.Playing && AllowJoinInProgress));
        }

        void AcceptLoop()
        {
            while (true)
            {
                TcpClient client;
                try { client = listener.AcceptTcpClient(); }
                catch (Exception) { return; }   // stopped by Dispose
                StartThread(() => Serve(new Connection(client)));
            }
        }

        void Serve(Connection connection)
        {
            try
            {
                byte kind;
                byte[] request = connection.ReadFrame(out kind);
                if (request == null)
                {
                    connection.Close();
                    return;
                }
                if (kind == Probe)
                {
                    byte[] description = null;
                    lock (sync)
                        if (Joinable(1))
                            description = Describe();
                    if (description != null)
                        connection.Send(Advert, description);
                    connection.Close();
                    return;
                }
                if (kind != Hello)
                {
                    connection.Close();
                    return;
                }
                BinaryReader read = new BinaryReader(new MemoryStream(request));
                int count = read.ReadInt32();
                if (count < 1 || count > 4)
                {
                    connection.Close();
                    return;
                }
                string[] tags = new string[count];
                for (int i = 0; i < count; i++)
                    tags[i] = read.ReadString();

                lock (sync)
                {
                    if (!Joinable(count))
                    {
                        NetworkSessionJoinError error = OpenPublicSlots < count ? NetworkSessionJoinError.SessionFull : NetworkSessionJoinError.SessionNotJoinable;
                        connection.Send(Refuse, new byte[] { (byte)error });
                        connection.Close();
                        return;
                    }
                    List<NetworkGamer> added = new List<NetworkGamer>();
                    foreach (string tag in tags)
                        added.Add(new NetworkGamer(this, (byte)nextId++, tag, false, false));
                    foreach (Connection other in connections)
                        foreach (NetworkGamer gamer in added)
                            other.Send(Joined, GamerRecord(gamer));
                    roster.AddRange(added);
                    connection.Gamers.AddRange(added);
                    connection.Send(Welcome, WelcomeFor(connection));
                    connections.Add(connection);
                    incoming.Enqueue(new Incoming(connection, Accepted, null));
                }
                connection.ReadLoop(incoming);
            }
            catch (Exception)
            {
                connection.Close();
            }
        }

        byte[] Describe()    // under sync
        {
            MemoryStream stream = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(stream);
            writer.Write((byte)sessionType);
            writer.Write(LocalGamers.Count > 0 ? LocalGamers[0].Gamertag ?? "" : "");
            writer.Write(OpenPublicSlots);
            writer.Write(Math.Max(0, privateGamerSlots));
            writer.Write(roster.Count);
            WriteProperties(writer, SessionProperties);
            return stream.ToArray();
        }

        byte[] WelcomeFor(Connection connection)    // under sync
        {
            MemoryStream stream = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(stream);
            writer.Write((byte)sessionType);
            writer.Write((byte)state);
            writer.Write(maxGamers);
            writer.Write(privateGamerSlots);
            WriteProperties(writer, SessionProperties);
            writer.Write(roster.Count);
            foreach (NetworkGamer gamer in roster)
            {
                writer.Write(gamer.Id);
                writer.Write(gamer.Gamertag ?? "");
                writer.Write(gamer.IsHost);
                writer.Write(gamer.ready);
                writer.Write(connection.Gamers.Contains(gamer));
            }
            return stream.ToArray();
        }

        static byte[] GamerRecord(NetworkGamer gamer)
        {
            MemoryStream stream = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(stream);
            writer.Write(gamer.Id);
            writer.Write(gamer.Gamertag ?? "");
            writer.Write(gamer.IsHost);
            writer.Write(gamer.ready);
            return stream.ToArray();
        }

        //======================================== Update (game thread)

        /// <summary>Takes in what arrived and raises the events, on the calling (game) thread.</summary>
        public void Update()
        {
            while (!disposed && pendingEvents.Count > 0)
                pendingEvents.Dequeue()();
            Incoming item;
            while (!disposed && incoming.TryDequeue(out item))
            {
                if (isHost) HostReceive(item);
                else ClientReceive(item);
            }
        }

        void HostReceive(Incoming item)
        {
            Connection from = item.Connection;
            switch (item.Kind)
            {
                case Accepted:
                    foreach (NetworkGamer gamer in from.Gamers)
                    {
                        AllGamers.Add(gamer);
                        RemoteGamers.Add(gamer);
                        Raise(GamerJoined, new GamerJoinedEventArgs(gamer));
                    }
                    break;
                case Closed:
                case ClosedByBye:
                    List<Connection> others;
                    lock (sync)
                    {
                        if (!connections.Remove(from))
                            return;
                        foreach (NetworkGamer gamer in from.Gamers)
                            roster.Remove(gamer);
                        others = new List<Connection>(connections);
                    }
                    foreach (NetworkGamer gamer in from.Gamers)
                    {
                        foreach (Connection other in others)
                            other.Send(Left, new byte[] { gamer.Id });
                        AllGamers.Remove(gamer);
                        RemoteGamers.Remove(gamer);
                        Raise(GamerLeft, new GamerLeftEventArgs(gamer));
                    }
                    break;
                case Data:
                    {
                        if (item.Payload.Length < 3) return;
                        NetworkGamer sender = FindGamer(item.Payload[0]);
                        byte to = item.Payload[1];
                        if (sender == null || !from.Gamers.Contains(sender)) return;
                        if (to == ToAll)
                        {
                            DeliverLocally(sender, item.Payload, null);
                            foreach (Connection other in Snapshot())
                                if (other != from) other.Send(Data, item.Payload);
                        }
                        else
                        {
                            NetworkGamer recipient = FindGamer(to);
                            if (recipient == null) return;
                            if (recipient.IsLocal) DeliverLocally(sender, item.Payload, (LocalNetworkGamer)recipient);
                            else ConnectionOf(recipient).Send(Data, item.Payload);
                        }
                    }
                    break;
                case Ready:
                    {
                        if (item.Payload.Length < 2) return;
                        NetworkGamer gamer = FindGamer(item.Payload[0]);
                        if (gamer == null || !from.Gamers.Contains(gamer)) return;
                        lock (sync) gamer.ready = item.Payload[1] != 0;
                        foreach (Connection other in Snapshot())
                            if (other != from) other.Send(Ready, item.Payload);
                    }
                    break;
            }
        }

        void ClientReceive(Incoming item)
        {
            if (ended)
                return;
            byte[] p = item.Payload;
            switch (item.Kind)
            {
                case Closed:
                case ClosedByBye:
                    ended = true;
                    state = NetworkSessionState.Ended;
                    lock (sync) connections.Clear();
                    foreach (NetworkGamer gamer in new List<NetworkGamer>(RemoteGamers))
                    {
                        AllGamers.Remove(gamer);
                        RemoteGamers.Remove(gamer);
                        Raise(GamerLeft, new GamerLeftEventArgs(gamer));
                    }
                    if (!disposed)
                        Raise(SessionEnded, new NetworkSessionEndedEventArgs(item.Kind == ClosedByBye
                            ? NetworkSessionEndReason.HostEndedSession : NetworkSessionEndReason.Disconnected));
                    break;
                case Data:
                    if (p.Length < 3) return;
                    NetworkGamer sender = FindGamer(p[0]);
                    if (sender == null || sender.IsLocal) return;
                    if (p[1] == ToAll) DeliverLocally(sender, p, null);
                    else
                    {
                        LocalNetworkGamer recipient = FindGamer(p[1]) as LocalNetworkGamer;
                        if (recipient != null) DeliverLocally(sender, p, recipient);
                    }
                    break;
                case Ready:
                    if (p.Length < 2) return;
                    NetworkGamer readyGamer = FindGamer(p[0]);
                    if (readyGamer != null) readyGamer.ready = p[1] != 0;
                    break;
                case ResetAll:
                    foreach (NetworkGamer gamer in AllGamers)
                        gamer.ready = false;
                    break;
                case State:
                    if (p.Length < 1) return;
                    NetworkSessionState old = state;
                    state = (NetworkSessionState)p[0];
                    if (old == NetworkSessionState.Playing && state == NetworkSessionState.Lobby)
                    {
                        foreach (NetworkGamer gamer in AllGamers)
                            gamer.ready = false;
                        Raise(GameEnded, new GameEndedEventArgs());
                    }
                    break;
                case Joined:
                    {
                        BinaryReader read = new BinaryReader(new MemoryStream(p));
                        NetworkGamer gamer = new NetworkGamer(this, read.ReadByte(), read.ReadString(), read.ReadBoolean(), false);
                        gamer.ready = read.ReadBoolean();
                        AllGamers.Add(gamer);
                        RemoteGamers.Add(gamer);
                        Raise(GamerJoined, new GamerJoinedEventArgs(gamer));
                    }
                    break;
                case Left:
                    {
                        if (p.Length < 1) return;
                        NetworkGamer gamer = FindGamer(p[0]);
                        if (gamer == null || gamer.IsLocal) return;
                        AllGamers.Remove(gamer);
                        RemoteGamers.Remove(gamer);
                        Raise(GamerLeft, new GamerLeftEventArgs(gamer));
                    }
                    break;
            }
        }

        void DeliverLocally(NetworkGamer sender, byte[] payload, LocalNetworkGamer recipient)
        {
            byte[] data = new byte[payload.Length - 3];
            Buffer.BlockCopy(payload, 3, data, 0, data.Length);
            if (recipient != null)
                recipient.Deliver(sender, data);
            else
                foreach (LocalNetworkGamer gamer in LocalGamers)
                    gamer.Deliver(sender, data);
        }

        NetworkGamer FindGamer(byte id)
        {
            foreach (NetworkGamer gamer in AllGamers)
                if (gamer.Id == id) return gamer;
            return null;
        }

        Connection ConnectionOf(NetworkGamer gamer)
        {
            foreach (Connection connection in Snapshot())
                if (connection.Gamers.Contains(gamer)) return connection;
            return Connection.None;
        }

        List<Connection> Snapshot()
        {
            lock (sync) return new List<Connection>(connections);
        }

        void Raise<T>(EventHandler<T> handler, T args) where T : EventArgs
        {
            if (handler != null && !disposed)
                handler(this, args);
        }

        //======================================== Sending, ready flags, state (game thread)

        internal void Send(LocalNetworkGamer from, PacketWriter data, NetworkGamer recipient)
        {
            if (data == null)
                throw new ArgumentNullException("data");
            byte[] bytes = data.Take();
            if (disposed || ended)
                return;
            if (recipient != null && recipient.IsLocal)
            {
                ((LocalNetworkGamer)recipient).Deliver(from, bytes);
                return;
            }
            if (recipient != null && !AllGamers.Contains(recipient))
                return;     // gone

            byte[] payload = new byte[bytes.Length + 3];
            payload[0] = from.Id;
            payload[1] = recipient == null ? ToAll : recipient.Id;
            payload[2] = 0;
            Buffer.BlockCopy(bytes, 0, payload, 3, bytes.Length);
            if (!isHost)
                foreach (Connection connection in Snapshot()) connection.Send(Data, payload);
            else if (recipient == null)
                foreach (Connection connection in Snapshot()) connection.Send(Data, payload);
            else
                ConnectionOf(recipient).Send(Data, payload);
        }

        internal void SetReady(NetworkGamer gamer, bool value)
        {
            if (disposed || gamer.ready == value)
                return;
            lock (sync) gamer.ready = value;
            if (!ended)
                foreach (Connection connection in Snapshot())
                    connection.Send(Ready, new byte[] { gamer.Id, (byte)(value ? 1 : 0) });
        }

        /// <summary>Host only: clears every gamer's IsReady, here and on every other machine.</summary>
        public void ResetReady()
        {
            CheckHost("ResetReady");
            lock (sync)
                foreach (NetworkGamer gamer in roster)
                    gamer.ready = false;
            foreach (Connection connection in Snapshot())
                connection.Send(ResetAll, new byte[0]);
        }

        /// <summary>Host only: lobby to playing, on every machine.</summary>
        public void StartGame()
        {
            CheckHost("StartGame");
            if (state != NetworkSessionState.Lobby)
                throw new InvalidOperationException("StartGame needs the lobby state.");
            SetState(NetworkSessionState.Playing);
        }

        /// <summary>Host only: playing back to the lobby on every machine; ready flags are cleared
        /// and GameEnded is raised by Update.</summary>
        public void EndGame()
        {
            CheckHost("EndGame");
            if (state != NetworkSessionState.Playing)
                throw new InvalidOperationException("EndGame needs the playing state.");
            lock (sync)
                foreach (NetworkGamer gamer in roster)
                    gamer.ready = false;
            SetState(NetworkSessionState.Lobby);
            pendingEvents.Enqueue(() => Raise(GameEnded, new GameEndedEventArgs()));
        }

        void SetState(NetworkSessionState newState)
        {
            lock (sync) state = newState;
            foreach (Connection connection in Snapshot())
                connection.Send(State, new byte[] { (byte)newState });
        }

        void CheckHost(string what)
        {
            if (disposed) throw new ObjectDisposedException("NetworkSession");
            if (!isHost) throw new InvalidOperationException(what + " is for the host only.");
        }

        /// <summary>Leaves the session (the host ends it); the others are told. Quiet when repeated.</summary>
        public void Dispose()
        {
            List<Connection> open;
            lock (sync)
            {
                if (disposed) return;
                disposed = true;
                state = NetworkSessionState.Ended;
                open = new List<Connection>(connections);
                connections.Clear();
            }
            if (listener != null)
                listener.Stop();
            foreach (Connection connection in open)
                connection.SayGoodbye();
        }

        //======================================== One TCP connection

        struct Incoming
        {
            public Incoming(Connection connection, byte kind, byte[] payload) { Connection = connection; Kind = kind; Payload = payload; }
            public Connection Connection;
            public byte Kind;
            public byte[] Payload;
        }

        sealed class Connection
        {
            public static readonly Connection None = new Connection(null);
            const int MaxFrame = 1 << 20;
            readonly TcpClient client;
            readonly NetworkStream stream;
            readonly object writeLock = new object();
            public readonly List<NetworkGamer> Gamers = new List<NetworkGamer>();

            public Connection(TcpClient client)
            {
                this.client = client;
                if (client == null) return;
                client.NoDelay = true;
                client.ReceiveTimeout = 5000;   // for the handshake; ReadLoop lifts it
                stream = client.GetStream();
            }

            public static Connection Open(int port, int replyTimeout)
            {
                TcpClient client = new TcpClient(AddressFamily.InterNetwork);
                try
                {
                    if (!client.ConnectAsync(IPAddress.Loopback, port).Wait(2000))
                        throw new TimeoutException();
                    Connection connection = new Connection(client);
                    client.ReceiveTimeout = replyTimeout;
                    return connection;
                }
                catch
                {
                    client.Close();
                    throw;
                }
            }

            public void Send(byte kind, byte[] payload)
            {
                if (stream == null) return;
                byte[] frame = new byte[payload.Length + 5];
                BinaryPrimitives.WriteInt32LittleEndian(frame, payload.Length + 1);
                frame[4] = kind;
                Buffer.BlockCopy(payload, 0, frame, 5, payload.Length);
                lock (writeLock)
                {
                    try { stream.Write(frame, 0, frame.Length); }
                    catch (Exception) { }   // the reader reports the loss
                }
            }

            /// <summary>The next frame's payload, or null at the end of the stream.</summary>
            public byte[] ReadFrame(out byte kind)
            {
                kind = 0;
                byte[] header = new byte[4];
                if (!ReadExactly(header)) return null;
                int length = BinaryPrimitives.ReadInt32LittleEndian(header);
                if (length < 1 || length > MaxFrame) return null;
                byte[] body = new byte[length];
                if (!ReadExactly(body)) return null;
                kind = body[0];
                byte[] payload = new byte[length - 1];
                Buffer.BlockCopy(body, 1, payload, 0, payload.Length);
                return payload;
            }

            bool ReadExactly(byte[] buffer)
            {
                int read = 0;
                while (read < buffer.Length)
                {
                    int n = stream.Read(buffer, read, buffer.Length - read);
                    if (n <= 0) return false;
                    read += n;
                }
                return true;
            }

            public void StartReader(ConcurrentQueue<Incoming> queue)
            {
                StartThread(() => ReadLoop(queue));
            }

            /// <summary>Queues every frame until goodbye, end or failure, then exactly one Closed.</summary>
            public void ReadLoop(ConcurrentQueue<Incoming> queue)
            {
                byte end = Closed;
                try
                {
                    client.ReceiveTimeout = 0;
                    while (true)
                    {
                        byte kind;
                        byte[] payload = ReadFrame(out kind);
                        if (payload == null) break;
                        if (kind == Bye) { end = ClosedByBye; break; }
                        queue.Enqueue(new Incoming(this, kind, payload));
                    }
                }
                catch (Exception) { }
                queue.Enqueue(new Incoming(this, end, null));
                Close();
            }

            /// <summary>Goodbye, then no more sending; the reader closes when the other side has.</summary>
            public void SayGoodbye()
            {
                Send(Bye, new byte[0]);
                try { client.Client.Shutdown(SocketShutdown.Send); }
                catch (Exception) { Close(); }
            }

            public void Close()
            {
                if (client == null) return;
                try { client.Close(); } catch (Exception) { }
            }
        }
    }
}
