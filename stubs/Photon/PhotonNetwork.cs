// Stand-in for Photon PUN's client. Photon's cloud is a game's server and is not rebuilt: this client
// talks to the small relay in stubs/PhotonServer (address: environment variable PHOTON_SERVER, default
// 127.0.0.1:5055). Messages are handled on the main thread once a frame and reach the scripts through the
// callbacks PUN sends. Written from the scripts' calls, not from PUN's code.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Reflection;
using System.Text.Json.Nodes;
using System.Threading;
using Photon;
using UnityEngine;
using Hashtable = ExitGames.Client.Photon.Hashtable;

namespace ExitGames.Client.Photon
{
    /// <summary>A missing key reads null; Add throws on a repeated key.</summary>
    public class Hashtable : Dictionary<object, object>
    {
        public new object this[object key]
        {
            get => TryGetValue(key, out var v) ? v : null;
            set => base[key] = value;
        }
    }
}

public enum ClientState { PeerCreated, ConnectingToMasterserver, ConnectedToMaster, JoinedLobby, Joining, Joined, Leaving, Disconnected }
/// <summary>
/// Only three targets here, whereas PUN also offers buffered and via-server targets such as
/// AllBuffered and AllViaServer.
/// </summary>
public enum PhotonTargets { All, Others, MasterClient }
public enum ViewSynchronization { Off, ReliableDeltaCompressed, Unreliable, UnreliableOnChange }

[AttributeUsage(AttributeTargets.Method)]
public class PunRPC : Attribute { }

public class TypedLobby
{
    public static readonly TypedLobby Default = new TypedLobby();
}

public class RoomOptions
{
    public byte MaxPlayers;
    public bool IsVisible = true;
    public bool IsOpen = true;
    public Hashtable CustomRoomProperties;
    public string[] CustomRoomPropertiesForLobby;
}

public class PhotonMessageInfo
{
    public PhotonPlayer sender;
    public PhotonView photonView;
    public double timestamp;
}

public class PhotonStream
{
    readonly List<object> data;
    int next;
    public PhotonStream(bool write, List<object> data) { isWriting = write; this.data = data; }
    public bool isWriting { get; }
    public void SendNext(object value) => data.Add(value);
    public object ReceiveNext() => data[next++];
}

public class PhotonPlayer
{
    public int ID { get; internal set; }
    public bool IsLocal { get; internal set; }
    string nick = "";
    public string NickName
    {
        get => nick;
        set { nick = value; if (IsLocal && PhotonNetwork.inRoom) PhotonNetwork.Send(new JsonObject { ["op"] = "nick", ["nick"] = value }); }
    }
    public Hashtable CustomProperties { get; internal set; } = new Hashtable();

    /// <summary>
    /// Without expected values the change applies here at once and goes to the others; with them the
    /// server applies it only while they still hold.
    /// </summary>
    public void SetCustomProperties(Hashtable props, Hashtable expectedValues = null, bool webForward = false)
    {
        if (props == null) return;
        if (!PhotonNetwork.inRoom) { Apply(props); return; }
        if (expectedValues == null) Apply(props);
        PhotonNetwork.Send(new JsonObject { ["op"] = "pprops", ["actor"] = ID, ["props"] = Wire.EncodeMap(props), ["expected"] = expectedValues == null ? null : Wire.EncodeMap(expectedValues) });
    }
    internal void Apply(Hashtable props)
    {
        foreach (var p in props)
            if (p.Value == null) CustomProperties.Remove(p.Key); else CustomProperties[p.Key] = p.Value;
    }
    public static PhotonPlayer Find(int id) => PhotonNetwork.players.TryGetValue(id, out var p) ? p : (PhotonNetwork.player.ID == id ? PhotonNetwork.player : null);
    public override string ToString() => "#" + ID + " '" + NickName + "'";
}

public class Room
{
    public string Name { get; internal set; }
    public int MaxPlayers { get; internal set; }
    bool open = true, visible = true;
    public Hashtable CustomProperties { get; } = new Hashtable();
    public int PlayerCount => PhotonNetwork.players.Count;
    public int playerCount => PlayerCount;
    public bool IsOpen { get => open; set { open = value; SendFlags(); } }
    public bool IsVisible { get => visible; set { visible = value; SendFlags(); } }
    internal void SetFlags(bool isOpen, bool isVisible) { open = isOpen; visible = isVisible; }
    void SendFlags() => PhotonNetwork.Send(new JsonObject { ["op"] = "flags", ["open"] = open, ["visible"] = visible });

    public void SetCustomProperties(Hashtable props, Hashtable expectedValues = null, bool webForward = false)
    {
        if (props == null) return;
        if (expectedValues == null) Apply(props);
        PhotonNetwork.Send(new JsonObject { ["op"] = "rprops", ["props"] = Wire.EncodeMap(props), ["expected"] = expectedValues == null ? null : Wire.EncodeMap(expectedValues) });
    }
    internal void Apply(Hashtable props)
    {
        foreach (var p in props)
            if (p.Value == null) CustomProperties.Remove(p.Key); else CustomProperties[p.Key] = p.Value;
    }
}

public class PunTeams
{
    public enum Team : byte { none, red, blue }
}

/// <summary>The player's team, kept in the player property "team".</summary>
public static class TeamExtensions
{
    public static PunTeams.Team GetTeam(this PhotonPlayer player) =>
        player.CustomProperties["team"] is byte b ? (PunTeams.Team)b : PunTeams.Team.none;
    public static void SetTeam(this PhotonPlayer player, PunTeams.Team team) =>
        player.SetCustomProperties(new Hashtable { { "team", (byte)team } });
}

/// <summary>The player's score, kept in the player property "score".</summary>
public static class ScoreExtensions
{
    public static void SetScore(this PhotonPlayer player, int score) => player.SetCustomProperties(new Hashtable { { "score", score } });
    public static int GetScore(this PhotonPlayer player) => player.CustomProperties["score"] is int s ? s : 0;
}

public class PhotonView : MonoBehaviour
{
    int id;
    public int ownerId;
    public ViewSynchronization synchronization = ViewSynchronization.UnreliableOnChange;
    /// <summary>Where it holds the Transform, the owner also sends position, rotation and scale.</summary>
    public List<Component> ObservedComponents = new List<Component>();
    internal string lastSent;
    internal bool ObservesTransform => ObservedComponents.Contains(transform);

    /// <summary>Setting the ID registers the view, so messages for that ID reach it.</summary>
    public int viewID
    {
        get => id;
        set { id = value; if (value != 0) PhotonNetwork.views[value] = this; }
    }
    /// <summary>Scene views (owner 0) belong to the master client.</summary>
    public bool isMine => ownerId == 0 ? (!PhotonNetwork.inRoom || PhotonNetwork.isMasterClient) : ownerId == PhotonNetwork.player.ID;

    public void RPC(string methodName, PhotonTargets target, params object[] parameters)
    {
        bool local = target == PhotonTargets.All || (target == PhotonTargets.MasterClient && (PhotonNetwork.isMasterClient || !PhotonNetwork.inRoom));
        if (PhotonNetwork.inRoom && !(target == PhotonTargets.MasterClient && local))
            PhotonNetwork.SendRpc(this, methodName, target == PhotonTargets.MasterClient ? "master" : "others", parameters);
        if (local) PhotonNetwork.ExecuteRpc(this, methodName, parameters, PhotonNetwork.player);
    }
    public void RPC(string methodName, PhotonPlayer targetPlayer, params object[] parameters)
    {
        if (targetPlayer == PhotonNetwork.player) PhotonNetwork.ExecuteRpc(this, methodName, parameters, PhotonNetwork.player);
        else if (PhotonNetwork.inRoom) PhotonNetwork.SendRpc(this, methodName, targetPlayer.ID.ToString(), parameters);
    }

    internal override void CopyFrom(Component source, Func<object, object> map)
    {
        var s = (PhotonView)source;
        ownerId = s.ownerId; synchronization = s.synchronization; enabled = s.enabled;
        ObservedComponents = s.ObservedComponents.Select(c => (Component)map(c)).ToList();
    }
}

public static class PhotonNetwork
{
    static TcpClient tcp;
    static StreamWriter writer;
    static readonly ConcurrentQueue<JsonObject> inbox = new ConcurrentQueue<JsonObject>();
    static readonly Stopwatch clock = Stopwatch.StartNew();
    static double timeOffset;
    static int viewCounter;
    static float lastSerialize;
    static ClientState state = ClientState.PeerCreated;
    static ClientState stateBeforeJoin;
    internal static readonly Dictionary<int, PhotonView> views = new Dictionary<int, PhotonView>();
    internal static readonly Dictionary<int, PhotonPlayer> players = new Dictionary<int, PhotonPlayer>();
    static readonly Dictionary<GameObject, int> instantiated = new Dictionary<GameObject, int>();
    static int masterId;

    static PhotonNetwork()
    {
        Engine.AddBeforeUpdate(Dispatch);
        Engine.AddAfterLateUpdate(Serialize);
    }

    public static PhotonPlayer player { get; private set; } = new PhotonPlayer { ID = -1, IsLocal = true };
    public static Room room { get; private set; }
    public static bool inRoom => room != null && state == ClientState.Joined;
    public static bool connected => tcp != null && state >= ClientState.ConnectedToMaster && state != ClientState.Disconnected;
    public static ClientState connectionStateDetailed => state;
    public static int countOfRooms { get; private set; }
    public static double time => clock.Elapsed.TotalSeconds + timeOffset;
    public static bool isMasterClient => inRoom && masterId == player.ID;
    public static PhotonPlayer[] playerList => players.OrderBy(p => p.Key).Select(p => p.Value).ToArray();

    static string Address => Environment.GetEnvironmentVariable("PHOTON_SERVER") is string s && s != "" ? s : "127.0.0.1:5055";

    public static bool ConnectUsingSettings(string gameVersion)
    {
        if (tcp != null) return false;
        while (inbox.TryDequeue(out _)) { }
        state = ClientState.ConnectingToMasterserver;
        try
        {
            var parts = Address.Split(':');
            tcp = new TcpClient(parts[0], int.Parse(parts[1])) { NoDelay = true };
        }
        catch (SocketException e)
        {
            UnityEngine.Debug.Log("[Photon] can't connect to " + Address + ": " + e.Message);
            tcp = null;
            state = ClientState.Disconnected;
            return false;
        }
        var stream = tcp.GetStream();
        writer = new StreamWriter(stream) { AutoFlush = false };
        var reader = new StreamReader(stream);
        var mine = tcp;
        new Thread(() =>
        {
            try { string line; while ((line = reader.ReadLine()) != null) inbox.Enqueue(JsonNode.Parse(line).AsObject()); }
            catch (Exception) { }
            if (mine == tcp) inbox.Enqueue(new JsonObject { ["ev"] = "lost" });
        }) { IsBackground = true }.Start();
        Send(new JsonObject { ["op"] = "hello", ["version"] = gameVersion, ["nick"] = player.NickName });
        return true;
    }

    /// <summary>
    /// Ends the connection without any callback, whereas PUN calls OnDisconnectedFromPhoton once it
    /// has disconnected; tcp is cleared before the close, so the reader thread finds it is no
    /// longer current and queues no lost event.
    /// </summary>
    public static void Disconnect()
    {
        var t = tcp;
        tcp = null;
        t?.Close();
        LeftRoom();
        state = ClientState.Disconnected;
    }

    static bool Refuse(string op)
    {
        UnityEngine.Debug.Log("[Photon] " + op + " refused: the client is " + state);
        return false;
    }

    public static bool JoinLobby() => JoinLobby(TypedLobby.Default);
    public static bool JoinLobby(TypedLobby lobby)
    {
        if (state != ClientState.ConnectedToMaster && state != ClientState.JoinedLobby) return Refuse("JoinLobby");
        // The lobby argument is ignored, whereas PUN joins the lobby that the TypedLobby names.
        Send(new JsonObject { ["op"] = "lobby" });
        return true;
    }

    static bool StartJoin(string what)
    {
        if (state != ClientState.ConnectedToMaster && state != ClientState.JoinedLobby) return Refuse(what);
        stateBeforeJoin = state;
        state = ClientState.Joining;
        return true;
    }

    public static bool JoinRandomRoom() => JoinRandomRoom(null, 0);
    public static bool JoinRandomRoom(Hashtable expectedCustomRoomProperties, byte expectedMaxPlayers)
    {
        if (!StartJoin("JoinRandomRoom")) return false;
        Send(WithPlayer(new JsonObject { ["op"] = "random", ["filter"] = Wire.EncodeMap(expectedCustomRoomProperties), ["max"] = expectedMaxPlayers }));
        return true;
    }

    public static bool JoinRoom(string roomName)
    {
        if (!StartJoin("JoinRoom")) return false;
        Send(WithPlayer(new JsonObject { ["op"] = "join", ["name"] = roomName }));
        return true;
    }

    public static bool CreateRoom(string roomName, RoomOptions options, TypedLobby lobby)
    {
        if (!StartJoin("CreateRoom")) return false;
        options = options ?? new RoomOptions();
        Send(WithPlayer(new JsonObject
        {
            ["op"] = "create", ["name"] = roomName ?? "", ["max"] = options.MaxPlayers, ["open"] = options.IsOpen, ["visible"] = options.IsVisible,
            ["props"] = Wire.EncodeMap(options.CustomRoomProperties),
            ["lobbyProps"] = new JsonArray((options.CustomRoomPropertiesForLobby ?? new string[0]).Select(s => (JsonNode)s).ToArray())
        }));
        return true;
    }

    static JsonObject WithPlayer(JsonObject o)
    {
        o["nick"] = player.NickName;
        o["pprops"] = Wire.EncodeMap(player.CustomProperties);
        return o;
    }

    public static bool LeaveRoom()
    {
        if (!inRoom) return Refuse("LeaveRoom");
        state = ClientState.Leaving;
        Send(new JsonObject { ["op"] = "leave" });
        return true;
    }

    /// <summary>Clears the local player's custom properties.</summary>
    public static void RemovePlayerCustomProperties(string[] keys)
    {
        if (keys == null) player.CustomProperties.Clear();
        else foreach (var k in keys) player.CustomProperties.Remove(k);
    }

    /// <summary>Copies a prefab whose views get their IDs and owner before it wakes; the others get the same copy.</summary>
    public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, int group)
    {
        // The group argument is ignored, whereas PUN sends the instantiation within that interest
        // group.
        if (!inRoom) { UnityEngine.Debug.Log("[Photon] Instantiate refused: not in a room"); return null; }
        var prefab = Resources.Load<GameObject>(prefabName);
        int count = prefab.GetComponentsInTree<PhotonView>().Count;
        // Each ID is the owner's actor number times 1000 plus a counter shared by all calls. For
        // actor 2 the IDs run 2001 to 2999, then 2000 and 2001 again, because the counter wraps
        // without checking for a view that still holds the ID, unlike PUN, which skips IDs in use.
        var ids = Enumerable.Range(0, count).Select(_ => player.ID * 1000 + (++viewCounter % 1000)).ToArray();
        Send(new JsonObject { ["op"] = "inst", ["prefab"] = prefabName, ["pos"] = Wire.Encode(position), ["rot"] = Wire.Encode(rotation), ["ids"] = new JsonArray(ids.Select(i => (JsonNode)i).ToArray()) });
        return Make(prefab, position, rotation, ids, player.ID);
    }

    /// <summary>
    /// No script on the copy receives OnPhotonInstantiate, which PUN calls on the scripts of each
    /// object it instantiates.
    /// </summary>
    static GameObject Make(GameObject prefab, Vector3 position, Quaternion rotation, int[] ids, int owner)
    {
        var go = (GameObject)Engine.Instantiate(prefab, copy =>
        {
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            var pvs = copy.GetComponentsInTree<PhotonView>();
            for (int i = 0; i < pvs.Count; i++) { pvs[i].ownerId = owner; pvs[i].viewID = ids[i]; }
        });
        instantiated[go] = owner;
        return go;
    }

    static List<T> GetComponentsInTree<T>(this GameObject root) => Engine.Tree(root).SelectMany(g => g.components).OfType<T>().ToList();

    internal static void Send(JsonObject message)
    {
        if (tcp == null) return;
        try { Wire.Write(writer, message); }
        catch (Exception) { inbox.Enqueue(new JsonObject { ["ev"] = "lost" }); }
    }

    internal static void SendRpc(PhotonView view, string method, string to, object[] args) =>
        Send(new JsonObject { ["op"] = "rpc", ["view"] = view.viewID, ["method"] = method, ["to"] = to, ["args"] = new JsonArray(args.Select(Wire.Encode).ToArray()) });

    /// <summary>Calls the [PunRPC] method on the view's scripts, with PhotonMessageInfo last where the method takes it.</summary>
    internal static void ExecuteRpc(PhotonView view, string method, object[] args, PhotonPlayer sender)
    {
        bool found = false;
        foreach (var c in view.gameObject.components.OfType<MonoBehaviour>().ToList())
        {
            var m = Engine.FindMethod(c.GetType(), method, args.Length) ?? Engine.FindMethod(c.GetType(), method, args.Length + 1);
            if (m == null || m.GetCustomAttribute<PunRPC>() == null) continue;
            found = true;
            var ps = m.GetParameters();
            object[] call = ps.Length == args.Length + 1 && ps[ps.Length - 1].ParameterType == typeof(PhotonMessageInfo)
                ? args.Concat(new object[] { new PhotonMessageInfo { sender = sender, photonView = view, timestamp = time } }).ToArray() : args;
            try { m.Invoke(c, call); }
            catch (TargetInvocationException e) { Engine.LogException(e.InnerException); }
            catch (ArgumentException e) { Engine.LogException(e); }
        }
        if (!found) UnityEngine.Debug.Log("[Photon] RPC method '" + method + "' not found on view " + view.viewID);
    }

    static PhotonPlayer AddPlayer(JsonNode p)
    {
        int actor = (int)p["actor"];
        var pl = actor == player.ID ? player : (players.TryGetValue(actor, out var known) ? known : new PhotonPlayer { ID = actor });
        pl.NickName = (string)p["nick"];
        pl.CustomProperties = Wire.DecodeMap(p["props"]?.AsObject());
        players[actor] = pl;
        return pl;
    }

    static void LeftRoom(bool forgetRoom = true)
    {
        foreach (var go in instantiated.Keys.ToList()) UnityEngine.Object.Destroy(go);
        instantiated.Clear();
        players.Clear();
        if (forgetRoom) room = null;
    }

    /// <summary>Handles the messages that came in since the last frame.</summary>
    static void Dispatch()
    {
        for (int n = inbox.Count; n > 0 && inbox.TryDequeue(out var m); n--)
        {
            try { Handle(m); }
            catch (Exception e) { Engine.LogException(e); }
        }
    }

    static void Handle(JsonObject m)
    {
        switch ((string)m["ev"])
        {
            case "connected":
                timeOffset = (double)m["t"] - clock.Elapsed.TotalSeconds;
                countOfRooms = (int)m["rooms"];
                state = ClientState.ConnectedToMaster;
                if (room != null) { room = null; Engine.Broadcast("OnLeftRoom"); }
                Engine.Broadcast("OnConnectedToMaster");
                break;
            case "lobby":
                countOfRooms = (int)m["rooms"];
                state = ClientState.JoinedLobby;
                Engine.Broadcast("OnJoinedLobby");
                break;
            case "stats":
                countOfRooms = (int)m["rooms"];
                break;
            case "joined":
                players.Clear();
                player.ID = (int)m["actor"];
                var r = m["room"];
                room = new Room { Name = (string)r["name"], MaxPlayers = (int)r["max"] };
                room.SetFlags((bool)r["open"], (bool)r["visible"]);
                room.Apply(Wire.DecodeMap(r["props"].AsObject()));
                foreach (var p in m["players"].AsArray()) AddPlayer(p);
                masterId = (int)m["master"];
                state = ClientState.Joined;
                Engine.Broadcast("OnJoinedRoom");
                break;
            case "createFailed":
            case "joinFailed":
            case "randomFailed":
                state = stateBeforeJoin;
                UnityEngine.Debug.Log("[Photon] " + m["ev"] + ": " + m["msg"]);
                // The error code passed is always 0, whereas PUN passes the server's return code.
                Engine.Broadcast(m["ev"].ToString() == "createFailed" ? "OnPhotonCreateRoomFailed" : m["ev"].ToString() == "joinFailed" ? "OnPhotonJoinRoomFailed" : "OnPhotonRandomJoinFailed",
                    new object[] { new object[] { (short)0, (string)m["msg"] } });
                break;
            case "left":
                // As PUN goes back from the game server to the master server: the room is gone once the
                // master server answers, so OnLeftRoom and OnConnectedToMaster come a frame later.
                LeftRoom(false);
                state = ClientState.ConnectingToMasterserver;
                Send(new JsonObject { ["op"] = "hello", ["nick"] = player.NickName });
                break;
            case "playerJoined":
                if (!inRoom) break;
                foreach (var v in views.Values) if (v != null) v.lastSent = null;
                Engine.Broadcast("OnPhotonPlayerConnected", AddPlayer(m["player"]));
                break;
            case "playerLeft":
                if (!inRoom) break;
                int actor = (int)m["actor"];
                players.TryGetValue(actor, out var gone);
                players.Remove(actor);
                foreach (var go in instantiated.Where(p => p.Value == actor).Select(p => p.Key).ToList()) { UnityEngine.Object.Destroy(go); instantiated.Remove(go); }
                if (gone != null) Engine.Broadcast("OnPhotonPlayerDisconnected", gone);
                int master = (int)m["master"];
                if (master != masterId) { masterId = master; Engine.Broadcast("OnMasterClientSwitched", PhotonPlayer.Find(master)); }
                break;
            case "rprops":
                if (!inRoom) break;
                var rp = Wire.DecodeMap(m["props"].AsObject());
                room.Apply(rp);
                Engine.Broadcast("OnPhotonCustomRoomPropertiesChanged", rp);
                break;
            case "pprops":
                if (!inRoom) break;
                var target = PhotonPlayer.Find((int)m["actor"]);
                if (target == null) break;
                var pp = Wire.DecodeMap(m["props"].AsObject());
                target.Apply(pp);
                Engine.Broadcast("OnPhotonPlayerPropertiesChanged", new object[] { new object[] { target, pp } });
                break;
            case "flags":
                room?.SetFlags((bool)m["open"], (bool)m["visible"]);
                break;
            case "casFailed":
                UnityEngine.Debug.Log("[Photon] SetCustomProperties refused: the expected values no longer hold (" + m["keys"] + ")");
                break;
            case "nick":
                var who = PhotonPlayer.Find((int)m["actor"]);
                if (who != null && !who.IsLocal) who.NickName = (string)m["nick"];
                break;
            case "rpc":
                if (!inRoom) break;
                if (!views.TryGetValue((int)m["view"], out var view) || view == null) { UnityEngine.Debug.Log("[Photon] RPC " + m["method"] + " for unknown view " + m["view"]); break; }
                ExecuteRpc(view, (string)m["method"], m["args"].AsArray().Select(Wire.Decode).ToArray(), PhotonPlayer.Find((int)m["sender"]));
                break;
            case "inst":
                if (!inRoom) break;
                Make(Resources.Load<GameObject>((string)m["prefab"]), (Vector3)Wire.Decode(m["pos"]), (Quaternion)Wire.Decode(m["rot"]),
                     m["ids"].AsArray().Select(i => (int)i).ToArray(), (int)m["owner"]);
                break;
            case "ser":
                if (!inRoom || !views.TryGetValue((int)m["view"], out var sv) || sv == null) break;
                var stream = new PhotonStream(false, m["data"].AsArray().Select(Wire.Decode).ToList());
                var info = new PhotonMessageInfo { sender = PhotonPlayer.Find((int)m["sender"]), photonView = sv, timestamp = time };
                if (sv.ObservesTransform)
                {
                    sv.transform.position = (Vector3)stream.ReceiveNext();
                    sv.transform.rotation = (Quaternion)stream.ReceiveNext();
                    sv.transform.localScale = (Vector3)stream.ReceiveNext();
                }
                foreach (var c in Observed(sv)) Engine.Call(c, "OnPhotonSerializeView", stream, info);
                break;
            case "lost":
                // A lost connection raises only OnDisconnectedFromPhoton, whereas PUN calls
                // OnConnectionFail with the cause before it.
                tcp = null;
                LeftRoom();
                state = ClientState.Disconnected;
                Engine.Broadcast("OnDisconnectedFromPhoton");
                break;
        }
    }

    static IEnumerable<MonoBehaviour> Observed(PhotonView v) =>
        v.gameObject.components.OfType<MonoBehaviour>().Where(c => Engine.FindMethod(c.GetType(), "OnPhotonSerializeView", 2) != null).ToList();

    /// <summary>About ten times a second, each view this client owns writes its observed scripts for the others.</summary>
    static void Serialize()
    {
        if (!inRoom || Time.time - lastSerialize < 0.1f) return;
        lastSerialize = Time.time;
        foreach (var v in views.Values.ToList())
        {
            if (v == null || v.synchronization == ViewSynchronization.Off || !v.isMine || !v.gameObject.activeInHierarchy) continue;
            var observed = Observed(v).ToList();
            if (observed.Count == 0 && !v.ObservesTransform) continue;
            var data = new List<object>();
            var stream = new PhotonStream(true, data);
            if (v.ObservesTransform) { data.Add(v.transform.position); data.Add(v.transform.rotation); data.Add(v.transform.localScale); }
            var info = new PhotonMessageInfo { sender = player, photonView = v, timestamp = time };
            foreach (var c in observed) Engine.Call(c, "OnPhotonSerializeView", stream, info);
            var encoded = new JsonArray(data.Select(Wire.Encode).ToArray());
            string text = encoded.ToJsonString();
            if (v.synchronization == ViewSynchronization.UnreliableOnChange && text == v.lastSent) continue;
            v.lastSent = text;
            Send(new JsonObject { ["op"] = "ser", ["view"] = v.viewID, ["data"] = encoded });
        }
    }
}
