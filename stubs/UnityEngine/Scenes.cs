// Stand-in of Unity's UnityEngine.SceneManagement (SceneManager, Scene) for running the game's scripts outside Unity; a scene is a builder registered by name.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single = 0,
        Additive = 1,
    }

    internal sealed class SceneData
    {
        private static int _lastHandle;

        internal readonly string Name;
        internal readonly int Handle = ++_lastHandle;
        internal readonly List<GameObject> Roots = new List<GameObject>();
        internal bool Loaded;

        internal SceneData(string name)
        {
            Name = name;
        }
    }

    public struct Scene : IEquatable<Scene>
    {
        private readonly SceneData _data;

        internal Scene(SceneData data)
        {
            _data = data;
        }

        public string name => _data?.Name;

        public bool isLoaded => _data != null && _data.Loaded;

        /// <summary>
        /// A default scene gives an empty array here, whereas Unity throws an ArgumentException
        /// when asked for the roots of a scene that is not loaded.
        /// </summary>
        public GameObject[] GetRootGameObjects() => _data != null ? _data.Roots.ToArray() : new GameObject[0];

        public bool Equals(Scene other) => _data == other._data;

        public override bool Equals(object other) => other is Scene s && Equals(s);

        public override int GetHashCode() => _data?.Handle ?? 0;
    }

    public static class SceneManager
    {
        private sealed class Request
        {
            internal string Name;
            internal LoadSceneMode Mode;
            internal AsyncOperation Operation;
        }

        internal static readonly List<SceneData> Loaded = new List<SceneData>();
        internal static readonly SceneData DontDestroyScene = new SceneData("DontDestroyOnLoad") { Loaded = true };
        private static readonly List<Request> _requests = new List<Request>();
        private static SceneData _active;
        private static SceneData _building;

        public static int sceneCount => Loaded.Count;

        public static Scene GetSceneAt(int index) => new Scene(Loaded[index]);

        public static Scene GetSceneByName(string name)
        {
            foreach (SceneData scene in Loaded)
            {
                if (scene.Name == name)
                {
                    return new Scene(scene);
                }
            }
            return default;
        }

        // Loads on the next frame, as Unity does.
        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            Enqueue(new Request { Name = sceneName, Mode = mode });
        }

        // Done on a later frame; with allowSceneActivation false it holds at progress 0.9.
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            Request request = new Request { Name = sceneName, Mode = mode, Operation = new AsyncOperation() };
            return Enqueue(request) ? request.Operation : null;
        }

        public static bool UnloadScene(string sceneName)
        {
            SceneData scene = Find(sceneName);
            if (scene == null)
            {
                return false;
            }
            // The scene's roots are destroyed and it leaves the list at once, even when it is the
            // only loaded scene, unlike Unity, which will not unload the last loaded scene.
            Unload(scene);
            return true;
        }

        private static bool Enqueue(Request request)
        {
            if (StandIn.Scenes.Builder(request.Name) == null)
            {
                Debug.LogError("Scene '" + request.Name + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
                return false;
            }
            _requests.Add(request);
            return true;
        }

        private static SceneData Find(string name) => Loaded.Find(s => s.Name == name);

        // Where a new root GameObject goes: the scene being built, else the active scene.
        internal static SceneData SceneForNewObject()
        {
            if (_building != null)
            {
                return _building;
            }
            if (_active == null || !_active.Loaded)
            {
                _active = Loaded.Count > 0 ? Loaded[0] : null;
                if (_active == null)
                {
                    _active = new SceneData("Untitled") { Loaded = true };
                    Loaded.Add(_active);
                }
            }
            return _active;
        }

        // Start of each frame: runs the loads and unloads asked for before it.
        internal static void ProcessRequests()
        {
            Request[] requests = _requests.ToArray();
            _requests.Clear();
            foreach (Request request in requests)
            {
                if (request.Operation != null && !request.Operation.allowSceneActivation)
                {
                    request.Operation.progress = 0.9f;
                    _requests.Add(request);
                    continue;
                }
                Load(request.Name, request.Mode);
                request.Operation?.Complete();
            }
        }

        private static void Load(string name, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
            {
                foreach (SceneData old in Loaded.ToArray())
                {
                    Unload(old);
                }
            }
            SceneData scene = new SceneData(name);
            Loaded.Add(scene);
            if (mode == LoadSceneMode.Single)
            {
                _active = scene;
            }
            SceneData outer = _building;
            _building = scene;
            GameObject.BeginDefer();
            try
            {
                StandIn.Scenes.Builder(name)();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            finally
            {
                _building = outer;
                scene.Loaded = true;
                GameObject.EndDefer();
            }
        }

        private static void Unload(SceneData scene)
        {
            foreach (GameObject root in scene.Roots.ToArray())
            {
                Object.DestroyNow(root);
            }
            scene.Loaded = false;
            Loaded.Remove(scene);
            if (_active == scene)
            {
                _active = Loaded.Count > 0 ? Loaded[0] : null;
            }
        }
    }
}

namespace StandIn
{
    public static class Scenes
    {
        private static readonly Dictionary<string, Action> _builders = new Dictionary<string, Action>();

        // SceneManager.LoadScene(name) runs build; the objects it makes go into that scene.
        public static void Register(string name, Action build)
        {
            _builders[name] = build;
        }

        internal static Action Builder(string name) => name != null && _builders.TryGetValue(name, out Action build) ? build : null;
    }
}
