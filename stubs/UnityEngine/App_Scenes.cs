// Stand-in for the UnityEngine engine: UnityEngine.SceneManagement. A scene is a name; its objects are the
// root objects that EngineHost files under that name. Loads and unloads take effect at the start of the next frame.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        readonly string sceneName;
        internal Scene(string name) { sceneName = name; }

        public string name => sceneName;
        public int buildIndex => SceneManager.BuildList().IndexOf(sceneName);
        public bool isLoaded => sceneName != null && (SceneManager.loaded.Contains(sceneName) || sceneName == EngineHost.KeptScene);
        public bool IsValid() => sceneName != null;
        public GameObject[] GetRootGameObjects() => sceneName == null ? new GameObject[0] : EngineHost.SceneRoots(sceneName);
    }

    public static class SceneManager
    {
        internal static readonly List<string> loaded = new List<string>();

        // A path such as "Assets/Tiles/1_2_x.unity" names the scene "1_2_x".
        static string Short(string nameOrPath) => Path.GetFileNameWithoutExtension(nameOrPath ?? "");

        // The build settings: the scenes the host registered, in order.
        internal static List<string> BuildList() => EngineHost.RegisteredScenes.ToList();

        public static int sceneCount => loaded.Count;
        public static int sceneCountInBuildSettings => BuildList().Count;

        public static Scene GetActiveScene() => new Scene(EngineHost.ActiveScene);
        public static Scene GetSceneAt(int index) => new Scene(loaded[index]);
        public static Scene GetSceneByName(string name)
        {
            string n = Short(name);
            return loaded.Contains(n) || n == EngineHost.KeptScene ? new Scene(n) : default;
        }

        public static void LoadScene(string sceneName) => LoadSceneAsync(sceneName, LoadSceneMode.Single);
        public static void LoadScene(string sceneName, LoadSceneMode mode) => LoadSceneAsync(sceneName, mode);
        public static AsyncOperation LoadSceneAsync(string sceneName) => LoadSceneAsync(sceneName, LoadSceneMode.Single);
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            string n = Short(sceneName);
            return new AsyncOperation(() =>
            {
                if (mode == LoadSceneMode.Single) loaded.Clear();
                loaded.Add(n);
                EngineHost.LoadSceneObjects(n, mode == LoadSceneMode.Additive);
            });
        }

        public static AsyncOperation UnloadSceneAsync(Scene scene) => UnloadSceneAsync(scene.name);
        public static AsyncOperation UnloadSceneAsync(string sceneName)
        {
            string n = Short(sceneName);
            return new AsyncOperation(() =>
            {
                if (!loaded.Remove(n)) return;
                EngineHost.UnloadSceneObjects(n);
                if (EngineHost.ActiveScene == n && loaded.Count > 0) EngineHost.ActiveScene = loaded[0];
            });
        }

        public static void MoveGameObjectToScene(GameObject go, Scene scene)
        {
            if (go && scene.IsValid()) go.transform.root.gameObject.sceneName = scene.name;
        }

        // Called from EngineHost.Reset.
        internal static void Reset() => loaded.Clear();
    }

    public static class SceneUtility
    {
        public static string GetScenePathByBuildIndex(int buildIndex)
        {
            var list = SceneManager.BuildList();
            return buildIndex >= 0 && buildIndex < list.Count ? "Assets/Scenes/" + list[buildIndex] + ".unity" : "";
        }
    }
}
