// Stand-in for the Tapjoy ad SDK (an ad service, not rebuilt): placements whose content becomes ready the
// frame after it is asked for; showing it prints the placement's name.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace TapjoyUnity
{
    public static class Tapjoy
    {
        public static bool IsConnected { get; private set; }
        /// <summary>
        /// Connecting succeeds at once here, with no network call and no connect event, unlike the
        /// Tapjoy SDK, which connects in the background and reports by callback.
        /// </summary>
        public static void Connect() => IsConnected = true;
    }

    public class TJPlacement
    {
        public static event Action<TJPlacement, string> OnRequestFailure;
        public static event Action<TJPlacement> OnContentReady;
        static readonly List<TJPlacement> requested = new List<TJPlacement>();
        static TJPlacement() => Engine.AddAfterLateUpdate(Deliver);

        readonly string name;
        bool ready;
        TJPlacement(string name) { this.name = name; }
        public static TJPlacement CreatePlacement(string name) => new TJPlacement(name);
        public string GetName() => name;
        public void RequestContent()
        {
            if (!Tapjoy.IsConnected) { OnRequestFailure?.Invoke(this, "not connected"); return; }
            requested.Add(this);
        }
        public bool IsContentReady() => ready;
        /// <summary>
        /// Here this is the same as IsContentReady, while in the SDK content can be available
        /// before it is ready to show.
        /// </summary>
        public bool IsContentAvailable() => ready;
        public void ShowContent()
        {
            if (!ready) return;
            ready = false;
            // Only prints here, while the SDK shows the ad and raises its show and dismiss events.
            Console.WriteLine("[Tapjoy] ShowContent " + name);
        }
        static void Deliver()
        {
            var list = requested.ToArray();
            requested.Clear();
            foreach (var p in list) { p.ready = true; OnContentReady?.Invoke(p); }
        }
    }

    public abstract class TapjoyRuntimeCallbacks
    {
        public virtual string GetFyberUserId() => string.Empty;
    }
}

namespace TapjoyUnity.Internal
{
    public static class ApiBindingAndroid
    {
        public static bool Installed { get; private set; }
        public static void Install() => Installed = true;
    }

    /// <summary>What the SDK learns of the engine: scene events and queries handed in as delegates.</summary>
    public static class UnityDependency
    {
        public static Func<int> sceneCount;
        public static Func<UnityCompat.SceneCompat> GetActiveScene;
        public static Func<int, UnityCompat.SceneCompat> GetSceneAt;
        public static Func<object, string> ToJson;
        public static readonly List<string> SceneEvents = new List<string>();
        public static void OnActiveSceneChanged(UnityCompat.SceneCompat oldScene, UnityCompat.SceneCompat newScene) => SceneEvents.Add("activeSceneChanged " + newScene.name);
        public static void OnSceneLoaded(UnityCompat.SceneCompat scene, int mode) => SceneEvents.Add("sceneLoaded " + scene.name + " " + mode);
        public static void OnSceneUnloaded(UnityCompat.SceneCompat scene) => SceneEvents.Add("sceneUnloaded " + scene.name);
    }
}

namespace TapjoyUnity.Internal.UnityCompat
{
    public class SceneCompat
    {
        public readonly object scene;
        public readonly bool isValid;
        public readonly int buildIndex;
        public readonly string name, path;
        public SceneCompat(object scene, bool isValid, int buildIndex, string name, string path)
        {
            this.scene = scene; this.isValid = isValid; this.buildIndex = buildIndex; this.name = name; this.path = path;
        }
    }
}
