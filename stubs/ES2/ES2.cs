// Stand-in for Easy Save 2: values by key in one save file (environment variable ES2_PATH, default
// "save.es2" in the working folder), each kept with its type. Loading a missing key throws, as ES2 does.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Text.Json.Nodes;

public static class ES2
{
    static string loadedPath;
    static Dictionary<string, JsonNode> data = new Dictionary<string, JsonNode>();

    static string SavePath => Environment.GetEnvironmentVariable("ES2_PATH") is string p && p != "" ? p : "save.es2";

    static Dictionary<string, JsonNode> Data()
    {
        string path = Path.GetFullPath(SavePath);
        if (path != loadedPath)
        {
            loadedPath = path;
            data = File.Exists(path)
                ? JsonSerializer.Deserialize<Dictionary<string, JsonNode>>(File.ReadAllText(path)) ?? new Dictionary<string, JsonNode>()
                : new Dictionary<string, JsonNode>();
        }
        return data;
    }

    public static void Save<T>(T value, string key)
    {
        Data()[key] = new JsonObject { ["type"] = typeof(T).Name, ["value"] = JsonSerializer.SerializeToNode(value) };
        File.WriteAllText(loadedPath, JsonSerializer.Serialize(data));
    }

    public static T Load<T>(string key)
    {
        if (!Data().TryGetValue(key, out var node)) throw new InvalidOperationException("Key \"" + key + "\" was not found in file \"" + SavePath + "\".");
        return node["value"].Deserialize<T>();
    }

    public static bool Exists(string key) => Data().ContainsKey(key);
}
