// Part of the stand-in for Photon PUN: how the client and the server stand-in (stubs/PhotonServer) talk.
// One JSON object a line over loopback TCP. Values keep their type as [tag, value] pairs, so an int stays
// an int and a Vector3 a Vector3 on the other side; the server compares and relays them undecoded.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;

namespace Photon
{
    public static class Wire
    {
        public static JsonNode Encode(object v)
        {
            switch (v)
            {
                case null: return null;
                case bool b: return new JsonArray("b", b);
                case int i: return new JsonArray("i", i);
                case byte y: return new JsonArray("y", y);
                case long l: return new JsonArray("l", l);
                case float f: return new JsonArray("f", f);
                case double d: return new JsonArray("d", d);
                case string s: return new JsonArray("s", s);
                case Vector3 p: return new JsonArray("v3", new JsonArray(p.x, p.y, p.z));
                case Vector2 p: return new JsonArray("v2", new JsonArray(p.x, p.y));
                case Quaternion q: return new JsonArray("q", new JsonArray(q.x, q.y, q.z, q.w));
                case Enum e: return new JsonArray("e", e.GetType().FullName, Convert.ToInt32(e));
                case PhotonPlayer pl: return new JsonArray("p", pl.ID);
                case ExitGames.Client.Photon.Hashtable h: return new JsonArray("h", EncodeMap(h));
                case Array a: return new JsonArray("a", a.GetType().GetElementType().FullName, new JsonArray(a.Cast<object>().Select(Encode).ToArray()));
                // A short or a generic Dictionary also ends here and throws, though Photon's own
                // serializer sends both.
                default: throw new ArgumentException("Photon can't send a " + v.GetType().Name);
            }
        }

        public static JsonObject EncodeMap(IDictionary map)
        {
            var o = new JsonObject();
            if (map != null) foreach (DictionaryEntry e in map) o[e.Key.ToString()] = Encode(e.Value);
            return o;
        }

        public static object Decode(JsonNode n)
        {
            if (n == null) return null;
            var a = n.AsArray();
            string tag = (string)a[0];
            switch (tag)
            {
                case "b": return (bool)a[1];
                case "i": return (int)a[1];
                case "y": return (byte)a[1];
                case "l": return (long)a[1];
                case "f": return (float)a[1];
                case "d": return (double)a[1];
                case "s": return (string)a[1];
                case "v3": return new Vector3((float)a[1][0], (float)a[1][1], (float)a[1][2]);
                case "v2": return new Vector2((float)a[1][0], (float)a[1][1]);
                case "q": return new Quaternion((float)a[1][0], (float)a[1][1], (float)a[1][2], (float)a[1][3]);
                case "e": return Enum.ToObject(FindType((string)a[1]), (int)a[2]);
                case "p": return PhotonPlayer.Find((int)a[1]);
                case "h": return DecodeMap(a[1].AsObject());
                case "a":
                    var items = a[2].AsArray();
                    var arr = Array.CreateInstance(FindType((string)a[1]), items.Count);
                    for (int i = 0; i < items.Count; i++) arr.SetValue(Decode(items[i]), i);
                    return arr;
                default: throw new ArgumentException("Unknown value tag " + tag);
            }
        }

        public static ExitGames.Client.Photon.Hashtable DecodeMap(JsonObject o)
        {
            var h = new ExitGames.Client.Photon.Hashtable();
            if (o != null) foreach (var p in o) h[p.Key] = Decode(p.Value);
            return h;
        }

        static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();
        static Type FindType(string name)
        {
            if (types.TryGetValue(name, out var t)) return t;
            t = Type.GetType(name) ?? AppDomain.CurrentDomain.GetAssemblies().Select(x => x.GetType(name)).FirstOrDefault(x => x != null);
            return types[name] = t ?? throw new ArgumentException("Unknown type " + name);
        }

        public static void Write(TextWriter w, JsonObject message)
        {
            lock (w) { w.Write(message.ToJsonString() + "\n"); w.Flush(); }
        }
    }
}
