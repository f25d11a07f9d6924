// Stand-in for the Unity engine's runtime services: time, input set by the host, screen and an
// orthographic camera, 2D colliders and ray casts, sprites and renderers, an animator that records
// its parameters, audio that prints what it plays, PlayerPrefs kept in a file, Resources loaded
// from the Resources folder beside the build output, WWW over HttpClient, Debug, Application and
// the attributes and enums the scripts use.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        /// <summary>
        /// This is read-only and tied to the host frame time here, while Unity's fixedDeltaTime is
        /// settable and separate from the frame rate.
        /// </summary>
        public static float fixedDeltaTime { get { return EngineHost.FrameTime; } }
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public TouchPhase phase;
        public Vector2 position;
    }

    public enum KeyCode { None, Escape }

    /// <summary>Input as the host sets it for one frame: one touch (mirrored as mouse button 0, as
    /// the engine simulates the mouse from touches) and keys pressed.</summary>
    public static class Input
    {
        private static Touch? touch;
        private static KeyCode keyDown;

        public static Vector3 mousePosition { get; private set; }

        public static int touchCount { get { return touch.HasValue ? 1 : 0; } }

        public static Touch GetTouch(int index)
        {
            // The index is ignored, so any index gives the one touch, whereas Unity rejects an
            // index that is not below touchCount.
            return touch.Value;
        }

        /// <summary>
        /// The button number is ignored, so every mouse button reads the one touch.
        /// </summary>
        public static bool GetMouseButtonDown(int button) { return touch.HasValue && touch.Value.phase == TouchPhase.Began; }
        public static bool GetMouseButton(int button) { return touch.HasValue && touch.Value.phase != TouchPhase.Ended; }
        public static bool GetMouseButtonUp(int button) { return touch.HasValue && touch.Value.phase == TouchPhase.Ended; }
        public static bool GetKeyDown(KeyCode key) { return keyDown == key; }

        /// <summary>Host: the finger's phase and screen position for the next frame.</summary>
        public static void SetTouch(TouchPhase phase, float x, float y)
        {
            touch = new Touch { phase = phase, position = new Vector2(x, y) };
            mousePosition = new Vector3(x, y, 0);
        }

        /// <summary>Host: a key pressed in the next frame.</summary>
        public static void PressKey(KeyCode key)
        {
            keyDown = key;
        }

        internal static void EndFrame()
        {
            touch = null;
            keyDown = KeyCode.None;
        }
    }

    public static class Screen
    {
        public static int width { get; set; } = 720;
        public static int height { get; set; } = 1280;
    }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5;

        /// <summary>
        /// This returns the first Camera found, tagged or not, whereas Unity's main is the enabled
        /// camera tagged MainCamera.
        /// </summary>
        public static Camera main { get { return FindObjectOfType<Camera>(); } }

        private float HalfWidth { get { return orthographicSize * Screen.width / Screen.height; } }

        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            Vector3 c = transform.position;
            return new Vector3(c.x + (p.x / Screen.width * 2 - 1) * HalfWidth, c.y + (p.y / Screen.height * 2 - 1) * orthographicSize, c.z + p.z);
        }

        public Vector3 WorldToViewportPoint(Vector3 p)
        {
            Vector3 c = transform.position;
            return new Vector3((p.x - c.x) / (2 * HalfWidth) + 0.5f, (p.y - c.y) / (2 * orthographicSize) + 0.5f, p.z - c.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 v = WorldToViewportPoint(p);
            return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z);
        }
    }

    public class Collider2D : Behaviour
    {
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1, 1);

        public Bounds bounds
        {
            get { return new Bounds(transform.position, Vector3.Scale(size, transform.lossyScale)); }
        }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;

        public Transform transform { get { return collider.transform; } }
    }

    public static class Physics2D
    {
        /// <summary>With no direction this finds every enabled collider under the point.</summary>
        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction)
        {
            // The direction is never read, so a non-zero direction still finds only colliders
            // under origin, where Unity casts along it; only BoxCollider2D is tested, and hits
            // come in object-list order, not sorted by distance.
            List<RaycastHit2D> hits = new List<RaycastHit2D>();
            foreach (GameObject go in EngineHost.objects.ToArray())
            {
                BoxCollider2D box = go.GetComponent<BoxCollider2D>();
                if (go.activeInHierarchy && box != null && box.enabled && box.bounds.Contains2D(origin))
                {
                    hits.Add(new RaycastHit2D { collider = box });
                }
            }
            return hits.ToArray();
        }
    }

    public class Texture : Object
    {
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        public int width { get; private set; }
        public int height { get; private set; }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            // The rect, pivot and pixelsPerUnit are ignored, and the sprite takes the texture's
            // name.
            return new Sprite { texture = texture, name = texture.name };
        }
    }

    public class TextAsset : Object
    {
        public TextAsset(string text)
        {
            this.text = text;
        }

        public string text { get; private set; }
    }

    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        public string sortingLayerName { get; set; }
        public int sortingOrder { get; set; }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
    }

    /// <summary>Records the parameters and triggers it is given; no animation is played.</summary>
    public class Animator : Behaviour
    {
        private Dictionary<string, object> parameters = new Dictionary<string, object>();

        public string LastTrigger { get; private set; }

        public void SetBool(string name, bool value) { parameters[name] = value; }
        public bool GetBool(string name) { object v; return parameters.TryGetValue(name, out v) && (bool)v; }
        public void SetTrigger(string name) { LastTrigger = name; }
        public void CrossFade(string stateName, float duration) { LastTrigger = null; }

        internal override void Cloned()
        {
            parameters = new Dictionary<string, object>(parameters);
        }
    }

    public class AudioClip : Object
    {
    }

    /// <summary>Prints each clip it plays unless muted.</summary>
    public class AudioSource : Behaviour
    {
        public bool mute { get; set; }
        public float pitch { get; set; } = 1;
        /// <summary>The track the source plays while active (the music).</summary>
        public AudioClip clip { get; set; }

        public void PlayOneShot(AudioClip clip)
        {
            if (!mute)
            {
                Console.WriteLine("Sound: " + clip.name);
            }
        }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine("Log: " + message); }
        public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
        public static void LogError(object message) { Console.WriteLine("Error: " + message); }
    }

    public enum RuntimePlatform { OSXPlayer, IPhonePlayer, Android, LinuxPlayer }

    public enum SystemLanguage { English, German, French, Hungarian, Spanish }

    public static class Application
    {
        /// <summary>
        /// Fixed at Android, whatever the host runs on.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }

        /// <summary>Host: the device's language.</summary>
        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;

        /// <summary>Whether the scene is in the host's build list.</summary>
        public static bool CanStreamedLevelBeLoaded(string levelName)
        {
            return EngineHost.SceneIndex(levelName) >= 0;
        }

        public static void OpenURL(string url)
        {
            Console.WriteLine("Open URL: " + url);
        }

        public static void Quit()
        {
            // This only prints and sets QuitRequested for the host to act on, whereas Unity closes
            // the player.
            Console.WriteLine("Application quit");
            EngineHost.QuitRequested = true;
        }
    }

    /// <summary>Kept in memory and written to a file in the working folder on Save, so a second
    /// start sees them.</summary>
    public static class PlayerPrefs
    {
        public static string FilePath = "PlayerPrefs.json";
        private static Dictionary<string, JsonElement> values;

        private static Dictionary<string, JsonElement> Values
        {
            get
            {
                if (values == null)
                {
                    values = File.Exists(FilePath) ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(FilePath)) : new Dictionary<string, JsonElement>();
                }
                return values;
            }
        }

        private static bool TryGet(string key, JsonValueKind kind, out JsonElement value)
        {
            return Values.TryGetValue(key, out value) && value.ValueKind == kind;
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            JsonElement v;
            return TryGet(key, JsonValueKind.Number, out v) && v.TryGetInt32(out int i) ? i : defaultValue;
        }

        public static float GetFloat(string key, float defaultValue = 0)
        {
            JsonElement v;
            return TryGet(key, JsonValueKind.Number, out v) ? v.GetSingle() : defaultValue;
        }

        public static string GetString(string key, string defaultValue = "")
        {
            JsonElement v;
            return TryGet(key, JsonValueKind.String, out v) ? v.GetString() : defaultValue;
        }

        public static void SetInt(string key, int value) { Values[key] = JsonSerializer.SerializeToElement(value); }
        // Stored with a fraction so a float never reads back as an int.
        public static void SetFloat(string key, float value) { Values[key] = JsonDocument.Parse(((double)value).ToString("0.0###############E0", System.Globalization.CultureInfo.InvariantCulture)).RootElement; }
        public static void SetString(string key, string value) { Values[key] = JsonSerializer.SerializeToElement(value ?? string.Empty); }

        public static void DeleteAll()
        {
            Values.Clear();
        }

        public static void Save()
        {
            // Only this call writes the file, whereas Unity also saves the prefs when the
            // application quits.
            File.WriteAllText(FilePath, JsonSerializer.Serialize(Values));
        }

        internal static void Reload()
        {
            values = null;
        }
    }

    /// <summary>Assets under the Resources folder beside the build output: text files are
    /// TextAssets and images are Sprites, each named by its file name without extension.</summary>
    public static class Resources
    {
        public static string Root = Path.Combine(AppContext.BaseDirectory, "Resources");
        private static Dictionary<string, Object> loaded = new Dictionary<string, Object>();

        public static T Load<T>(string path) where T : Object
        {
            // A folder path gives its first asset in ordinal file-name order here, whereas Unity's
            // Load gives null unless an asset bears that path.
            return LoadAll<T>(path).FirstOrDefault();
        }

        public static Object Load(string path, Type type)
        {
            return LoadAll<Object>(path).FirstOrDefault(a => type.IsInstanceOfType(a));
        }

        /// <summary>A folder gives every asset under it; a file path gives that asset.</summary>
        public static T[] LoadAll<T>(string path) where T : Object
        {
            string full = Path.Combine(Root, path.TrimEnd('/'));
            List<string> files = new List<string>();
            if (Directory.Exists(full))
            {
                files.AddRange(Directory.GetFiles(full, "*", SearchOption.AllDirectories));
            }
            else if (Directory.Exists(Path.GetDirectoryName(full)))
            {
                files.AddRange(Directory.GetFiles(Path.GetDirectoryName(full), Path.GetFileName(full) + ".*"));
            }
            files.Sort(StringComparer.Ordinal);
            return files.Select(Asset).OfType<T>().ToArray();
        }

        private static Object Asset(string file)
        {
            Object asset;
            if (!loaded.TryGetValue(file, out asset))
            {
                string ext = Path.GetExtension(file).ToLowerInvariant();
                // Images are never read: each loads as a Sprite over a 1×1 texture, so
                // Load<Texture2D> finds nothing for them, and extensions not listed give no asset.
                if (ext == ".txt" || ext == ".xml" || ext == ".bytes" || ext == ".json")
                {
                    asset = new TextAsset(File.ReadAllText(file));
                }
                else if (ext == ".png" || ext == ".jpg")
                {
                    Texture2D texture = new Texture2D(1, 1) { name = Path.GetFileNameWithoutExtension(file) };
                    asset = Sprite.Create(texture, new Rect(0, 0, 1, 1), Vector2.zero, 100);
                }
                if (asset != null)
                {
                    asset.name = Path.GetFileNameWithoutExtension(file);
                }
                loaded[file] = asset;
            }
            return asset;
        }
    }

    /// <summary>A real HTTP GET (or POST with form data) in the background. HttpClient honours the
    /// standard http_proxy setting; a failed request leaves text empty and sets error.</summary>
    public class WWW
    {
        private Task task;

        public WWW(string url) : this(url, null)
        {
        }

        public WWW(string url, byte[] postData)
        {
            this.url = url;
            text = string.Empty;
            task = Task.Run(async () =>
            {
                try
                {
                    using (HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) })
                    {
                        HttpResponseMessage response;
                        if (postData == null)
                        {
                            response = await client.GetAsync(url);
                        }
                        else
                        {
                            ByteArrayContent content = new ByteArrayContent(postData);
                            content.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/x-www-form-urlencoded");
                            response = await client.PostAsync(url, content);
                        }
                        byte[] body = await response.Content.ReadAsByteArrayAsync();
                        if (response.IsSuccessStatusCode)
                        {
                            bytes = body;
                            text = System.Text.Encoding.UTF8.GetString(body);
                        }
                        else
                        {
                            error = (int)response.StatusCode + " " + response.ReasonPhrase;
                        }
                    }
                }
                catch (Exception e)
                {
                    error = e.Message;
                }
            });
        }

        public string url { get; private set; }
        public bool isDone { get { return task.IsCompleted; } }
        public string text { get; private set; }
        public string error { get; private set; }
        public byte[] bytes { get; private set; }

        public Texture2D texture
        {
            // This is always a new 1×1 texture named after the URL; the downloaded bytes are not
            // decoded as Unity does.
            get { return new Texture2D(1, 1) { name = url }; }
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HideInInspector : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SpaceAttribute : Attribute
    {
        public SpaceAttribute(float height)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        /// <summary>
        /// This is only a marker: nothing adds the named component, whereas Unity's AddComponent
        /// adds it.
        /// </summary>
        public RequireComponent(Type type)
        {
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public int buildIndex { get; internal set; }
        public string path { get; internal set; }
        public string name { get { return path == null ? null : path.Substring(path.LastIndexOf('/') + 1); } }

        public bool IsValid()
        {
            return path != null;
        }
    }

    public class AsyncOperation
    {
    }

    /// <summary>Loads from the host's build list take effect at the start of the next frame.</summary>
    public static class SceneManager
    {
        public static Scene GetActiveScene()
        {
            return new Scene { buildIndex = EngineHost.activeScene, path = EngineHost.ScenePath(EngineHost.activeScene) };
        }

        public static void LoadScene(string sceneName) { EngineHost.LoadScene(sceneName); }
        public static void LoadScene(int sceneBuildIndex) { EngineHost.LoadScene(sceneBuildIndex); }

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            // This acts like LoadScene, and the returned operation carries no progress or
            // completion state to wait on.
            EngineHost.LoadScene(sceneName);
            return new AsyncOperation();
        }
    }
}
