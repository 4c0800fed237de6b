// Stand-in for Photon's cloud (a game's server, not rebuilt): a small relay on loopback TCP so that two
// copies of the game on one machine play together. Rooms with their properties and lobby listing,
// matchmaking, players, relayed RPCs, instantiations kept for later joiners, serialization, the master
// client (the lowest actor) and the server's time. One JSON object a line; values arrive encoded by the
// client (stubs/Photon/Wire.cs) and are compared and relayed as they are.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.Json.Nodes;
using System.Threading;

class Client
{
    public StreamWriter Writer;
    public string Nick = "";
    public int Actor;
    public JsonObject Props = new JsonObject();
    public Room Room;
    public void Send(JsonObject m) { lock (Writer) { try { Writer.Write(m.ToJsonString() + "\n"); Writer.Flush(); } catch (IOException) { } catch (ObjectDisposedException) { } } }
}

class Room
{
    public string Name;
    public int Max;
    public bool Open = true, Visible = true;
    public JsonObject Props = new JsonObject();
    public HashSet<string> Lobby = new HashSet<string>();
    public List<Client> Players = new List<Client>();
    public List<(int owner, JsonObject message)> Instantiations = new List<(int, JsonObject)>();
    public int NextActor = 1;
    public int Master => Players.Count == 0 ? 0 : Players.Min(p => p.Actor);
}

static class Program
{
    static readonly object gate = new object();
    static readonly Dictionary<string, Room> rooms = new Dictionary<string, Room>();
    static readonly List<Client> clients = new List<Client>();
    static readonly Stopwatch clock = Stopwatch.StartNew();
    static int roomCounter;

    static void Main(string[] args)
    {
        int port = 5055;
        for (int i = 0; i < args.Length - 1; i++) if (args[i] == "--port") port = int.Parse(args[i + 1]);
        var listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        Console.WriteLine("Photon server stand-in listening on 127.0.0.1:" + port);
        while (true)
        {
            var tcp = listener.AcceptTcpClient();
            tcp.NoDelay = true;
            new Thread(() => Serve(tcp)) { IsBackground = true }.Start();
        }
    }

    static void Serve(TcpClient tcp)
    {
        var stream = tcp.GetStream();
        var c = new Client { Writer = new StreamWriter(stream) };
        var reader = new StreamReader(stream);
        lock (gate) clients.Add(c);
        try
        {
            string line;
            while ((line = reader.ReadLine()) != null)
            {
                var m = JsonNode.Parse(line).AsObject();
                lock (gate) Handle(c, m);
            }
        }
        catch (IOException) { }
        lock (gate) { Leave(c, false); clients.Remove(c); }
        tcp.Close();
    }

    static JsonObject Ev(string name, params (string, JsonNode)[] fields)
    {
        var o = new JsonObject { ["ev"] = name };
        foreach (var (k, v) in fields) o[k] = v;
        return o;
    }

    /// <summary>
    /// The lobby hears only the number of rooms here, while Photon's app statistics also carry
    /// counts of players.
    /// </summary>
    static void Stats() { foreach (var c in clients.Where(c => c.Room == null)) c.Send(Ev("stats", ("rooms", rooms.Count))); }

    static JsonObject PlayerNode(Client p) => new JsonObject { ["actor"] = p.Actor, ["nick"] = p.Nick, ["props"] = p.Props.DeepClone() };

    static void Handle(Client c, JsonObject m)
    {
        switch ((string)m["op"])
        {
            case "hello":
                c.Nick = (string)m["nick"] ?? "";
                c.Send(Ev("connected", ("t", clock.Elapsed.TotalSeconds), ("rooms", rooms.Count)));
                break;
            case "lobby":
                c.Send(Ev("lobby", ("rooms", rooms.Count)));
                break;
            case "create":
            {
                string name = (string)m["name"];
                // An empty name becomes a counted name such as "room-1" or "room-2" here, where
                // Photon's server gives such a room a generated GUID.
                if (string.IsNullOrEmpty(name)) name = "room-" + (++roomCounter);
                if (rooms.ContainsKey(name)) { c.Send(Ev("createFailed", ("msg", "A game with the name '" + name + "' already exists."))); break; }
                var room = new Room { Name = name, Max = (int)m["max"], Open = (bool)m["open"], Visible = (bool)m["visible"], Props = m["props"].AsObject().DeepClone().AsObject() };
                foreach (var k in m["lobbyProps"].AsArray()) room.Lobby.Add((string)k);
                rooms[name] = room;
                Enter(c, room, m);
                Stats();
                break;
            }
            case "join":
            {
                string name = (string)m["name"];
                if (!rooms.TryGetValue(name ?? "", out var room)) { c.Send(Ev("joinFailed", ("msg", "Game does not exist"))); break; }
                if (!room.Open) { c.Send(Ev("joinFailed", ("msg", "Game closed"))); break; }
                if (room.Max > 0 && room.Players.Count >= room.Max) { c.Send(Ev("joinFailed", ("msg", "Game full"))); break; }
                Enter(c, room, m);
                break;
            }
            case "random":
            {
                var filter = m["filter"].AsObject();
                int max = (int)m["max"];
                var room = rooms.Values.FirstOrDefault(r => r.Open && r.Visible && (r.Max == 0 || r.Players.Count < r.Max)
                    && (max == 0 || r.Max == max)
                    && filter.All(f => r.Lobby.Contains(f.Key) && Same(r.Props[f.Key], f.Value)));
                if (room == null) { c.Send(Ev("randomFailed", ("msg", "No match found"))); break; }
                Enter(c, room, m);
                break;
            }
            case "leave":
                Leave(c, true);
                break;
            case "rprops":
            {
                var room = c.Room;
                if (room == null) break;
                if (!Holds(room.Props, m["expected"] as JsonObject, out var keys)) { c.Send(Ev("casFailed", ("keys", keys))); break; }
                Apply(room.Props, m["props"].AsObject());
                foreach (var p in room.Players) p.Send(Ev("rprops", ("props", m["props"].DeepClone())));
                break;
            }
            case "pprops":
            {
                var room = c.Room;
                var target = room?.Players.FirstOrDefault(p => p.Actor == (int)m["actor"]);
                if (target == null) break;
                if (!Holds(target.Props, m["expected"] as JsonObject, out var keys)) { c.Send(Ev("casFailed", ("keys", keys))); break; }
                Apply(target.Props, m["props"].AsObject());
                foreach (var p in room.Players) p.Send(Ev("pprops", ("actor", target.Actor), ("props", m["props"].DeepClone())));
                break;
            }
            case "nick":
                c.Nick = (string)m["nick"];
                if (c.Room != null) foreach (var p in c.Room.Players) p.Send(Ev("nick", ("actor", c.Actor), ("nick", c.Nick)));
                break;
            case "flags":
                if (c.Room == null) break;
                c.Room.Open = (bool)m["open"];
                c.Room.Visible = (bool)m["visible"];
                foreach (var p in c.Room.Players.Where(p => p != c)) p.Send(Ev("flags", ("open", c.Room.Open), ("visible", c.Room.Visible)));
                break;
            case "rpc":
            {
                if (c.Room == null) break;
                string to = (string)m["to"];
                var targets = to == "others" ? c.Room.Players.Where(p => p != c)
                            : to == "master" ? c.Room.Players.Where(p => p.Actor == c.Room.Master)
                            : c.Room.Players.Where(p => p.Actor.ToString() == to);
                var ev = Ev("rpc", ("sender", c.Actor), ("view", m["view"].DeepClone()), ("method", m["method"].DeepClone()), ("args", m["args"].DeepClone()));
                foreach (var p in targets.ToList()) p.Send(ev);
                break;
            }
            case "inst":
            {
                if (c.Room == null) break;
                var ev = Ev("inst", ("owner", c.Actor), ("prefab", m["prefab"].DeepClone()), ("pos", m["pos"].DeepClone()), ("rot", m["rot"].DeepClone()), ("ids", m["ids"].DeepClone()));
                c.Room.Instantiations.Add((c.Actor, ev));
                foreach (var p in c.Room.Players.Where(p => p != c)) p.Send(ev);
                break;
            }
            case "ser":
                if (c.Room == null) break;
                foreach (var p in c.Room.Players.Where(p => p != c)) p.Send(Ev("ser", ("sender", c.Actor), ("view", m["view"].DeepClone()), ("data", m["data"].DeepClone())));
                break;
        }
    }

    static bool Same(JsonNode a, JsonNode b) => (a?.ToJsonString() ?? "null") == (b?.ToJsonString() ?? "null");

    /// <summary>True when every expected value still holds; otherwise the keys that do not.</summary>
    static bool Holds(JsonObject current, JsonObject expected, out string keys)
    {
        keys = expected == null ? "" : string.Join(",", expected.Where(e => !Same(current[e.Key], e.Value)).Select(e => e.Key));
        return keys == "";
    }

    static void Apply(JsonObject target, JsonObject changes)
    {
        foreach (var p in changes.ToList())
            if (p.Value == null) target.Remove(p.Key); else target[p.Key] = p.Value.DeepClone();
    }

    static void Enter(Client c, Room room, JsonObject m)
    {
        c.Nick = (string)m["nick"] ?? c.Nick;
        c.Props = m["pprops"]?.AsObject().DeepClone().AsObject() ?? new JsonObject();
        c.Actor = room.NextActor++;
        c.Room = room;
        room.Players.Add(c);
        c.Send(Ev("joined", ("actor", c.Actor), ("master", room.Master),
            ("room", new JsonObject { ["name"] = room.Name, ["max"] = room.Max, ["open"] = room.Open, ["visible"] = room.Visible, ["props"] = room.Props.DeepClone() }),
            ("players", new JsonArray(room.Players.Select(p => (JsonNode)PlayerNode(p)).ToArray()))));
        foreach (var inst in room.Instantiations) c.Send(inst.message);
        foreach (var p in room.Players.Where(p => p != c)) p.Send(Ev("playerJoined", ("player", PlayerNode(c))));
    }

    static void Leave(Client c, bool reply)
    {
        var room = c.Room;
        if (room != null)
        {
            room.Players.Remove(c);
            room.Instantiations.RemoveAll(i => i.owner == c.Actor);
            c.Room = null;
            foreach (var p in room.Players) p.Send(Ev("playerLeft", ("actor", c.Actor), ("master", room.Master)));
            if (room.Players.Count == 0) rooms.Remove(room.Name);
        }
        if (reply) c.Send(Ev("left", ("rooms", rooms.Count)));
        if (room != null) Stats();
    }
}
