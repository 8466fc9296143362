// Stand-in for Unity's static services (Time, Input, PlayerPrefs, Application, RenderSettings,
// Debug) and its components (Camera, audio, renderers, colliders, Rigidbody), as the scripts call
// them. Nothing is drawn or heard: a played clip and an opened address are printed.
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    // A frame is 1/60 s.
    public static class Time
    {
        public static float timeScale = 1;
        public static float deltaTime { get { return timeScale / 60f; } }
        public static float unscaledDeltaTime { get { return 1 / 60f; } }
    }

    public enum KeyCode { A, D, E, Q, S, W }

    // The keys the host holds; GetKeyUp is true on the frame a key is let go.
    public static class Input
    {
        internal static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), released = new HashSet<KeyCode>();

        public static bool GetKey(KeyCode key) { return held.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return released.Contains(key); }
    }

    // Kept in a file in the working directory: read on first use, written by Save and on quit.
    public static class PlayerPrefs
    {
        const string path = "playerprefs.txt";
        static Dictionary<string, int> prefs;

        static Dictionary<string, int> Prefs
        {
            get
            {
                if (prefs == null)
                {
                    prefs = new Dictionary<string, int>();
                    if (File.Exists(path))
                        foreach (string line in File.ReadAllLines(path))
                            prefs[line.Substring(0, line.LastIndexOf('='))] = int.Parse(line.Substring(line.LastIndexOf('=') + 1));
                }
                return prefs;
            }
        }

        public static int GetInt(string key, int defaultValue = 0) { return Prefs.TryGetValue(key, out int v) ? v : defaultValue; }
        public static void SetInt(string key, int value) { Prefs[key] = value; }
        public static bool HasKey(string key) { return Prefs.ContainsKey(key); }
        public static void DeleteAll() { Prefs.Clear(); }
        public static void Save() { File.WriteAllLines(path, Prefs.Select(p => p.Key + "=" + p.Value)); }
    }

    public static class Application
    {
        // The scene goes, and the one the start registered under that name comes, at the end of the frame.
        public static void LoadLevel(string name) { Host.pendingScene = name; }
        public static void OpenURL(string url) { System.Console.WriteLine("open " + url); }
        public static void Quit() { Host.quit = true; }
    }

    public static class RenderSettings
    {
        public static float fogEndDistance = 300;
    }

    public static class Debug
    {
        public static void Log(object message) { System.Console.WriteLine(message); }
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60;

        public static Camera main
        {
            get { return Host.Active().Where(g => g.tag == "MainCamera").Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null); }
        }
    }

    public class AudioListener : Behaviour { }

    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public void PlayOneShot(AudioClip clip) { System.Console.WriteLine("sound " + clip.name); }
    }

    public class Material : Object { }

    public class Sprite : Object { }

    public class Renderer : Component
    {
        public Material material;
    }

    public class MeshRenderer : Renderer { }

    public class SkinnedMeshRenderer : Renderer { }

    // Triggers are spheres of this radius around the object's world position.
    public class Collider : Component
    {
        public bool enabled = true;
        public float radius = 0.5f;
    }

    public class SphereCollider : Collider { }

    public class MeshCollider : Collider { }

    public enum ForceMode { Force }

    // Mass 1; a force acts for one frame. A body that is not kinematic falls and moves each frame.
    public class Rigidbody : Component
    {
        public bool isKinematic;
        public Vector3 velocity;

        public void AddForce(Vector3 force, ForceMode mode)
        {
            if (!isKinematic) velocity += force / 60f;
        }
    }
}
