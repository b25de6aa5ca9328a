// Stand-in for Unity's camera, input, rendering and canvas parts, written for this project's build.
// Nothing is drawn: renderers, materials and particles keep the values the scripts set on them.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;
        /// <summary>
        /// Fixed writable fields in this stub; in Unity, pixelWidth and pixelHeight are read-only
        /// and follow the screen or render target.
        /// </summary>
        public int pixelWidth = 1920;
        public int pixelHeight = 1080;

        /// <summary>The first active camera tagged MainCamera.</summary>
        public static Camera main => Engine.components.OfType<Camera>().FirstOrDefault(c => c.isActiveAndEnabled && !c.destroyed && c.gameObject.Live && c.tag == "MainCamera");

        private float UnitsPerPixel => 2f * orthographicSize / pixelHeight;

        /// <summary>Orthographic: screen pixels to the world, z being the depth from the camera.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            // This stub always maps orthographically and ignores the camera's rotation, unlike
            // Unity, which uses the camera's real projection and orientation.
            Vector3 c = transform.position;
            return new Vector3(c.x + (position.x - pixelWidth / 2f) * UnitsPerPixel, c.y + (position.y - pixelHeight / 2f) * UnitsPerPixel, c.z + position.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 c = transform.position;
            return new Vector3((position.x - c.x) / UnitsPerPixel + pixelWidth / 2f, (position.y - c.y) / UnitsPerPixel + pixelHeight / 2f, position.z - c.z);
        }
    }

    public static class Input
    {
        /// <summary>Screen pixels; the start program moves the mouse by setting it.</summary>
        public static Vector3 mousePosition { get; set; }
    }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;
    }

    public static class Shader
    {
        private static readonly Dictionary<string, int> ids = new Dictionary<string, int>();

        public static int PropertyToID(string name)
        {
            if (!ids.TryGetValue(name, out int id)) ids[name] = id = ids.Count + 1;
            return id;
        }
    }

    public class Material : Object
    {
        private readonly Dictionary<int, float> floats = new Dictionary<int, float>();
        private readonly Dictionary<int, Color> colors = new Dictionary<int, Color>();

        public Material() { name = "Material"; }

        public Material(Material source)
        {
            name = source.name + " (Instance)";
            foreach (var p in source.floats) floats[p.Key] = p.Value;
            foreach (var p in source.colors) colors[p.Key] = p.Value;
        }

        public void SetFloat(int nameID, float value) => floats[nameID] = value;
        public void SetFloat(string name, float value) => SetFloat(Shader.PropertyToID(name), value);
        public float GetFloat(int nameID) => floats.TryGetValue(nameID, out float v) ? v : 0f;
        public float GetFloat(string name) => GetFloat(Shader.PropertyToID(name));
        public void SetColor(int nameID, Color value) => colors[nameID] = value;
        public void SetColor(string name, Color value) => SetColor(Shader.PropertyToID(name), value);
        public Color GetColor(int nameID) => colors.TryGetValue(nameID, out Color c) ? c : Color.clear;
        public Color GetColor(string name) => GetColor(Shader.PropertyToID(name));
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material sharedMaterial = new Material();
        [System.NonSerialized] private Material instance;

        /// <summary>The first read gives this renderer its own copy of the shared material.</summary>
        public Material material
        {
            get => instance ??= new Material(sharedMaterial);
            set => instance = value;
        }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class TrailRenderer : Renderer
    {
        public bool emitting = true;
    }

    /// <summary>Blank placeholder art.</summary>
    public class Sprite : Object { }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        /// <summary>
        /// Nothing in this stub stops the system, so isPlaying stays true once Play is called; in
        /// Unity it turns false when a non-looping system finishes or Stop is called.
        /// </summary>
        public void Play() => isPlaying = true;
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
        public bool interactable = true;
        public bool blocksRaycasts = true;
    }

    /// <summary>Editor drawing: draws nothing here.</summary>
    public static class Gizmos
    {
        public static Color color { get; set; }
        public static Matrix4x4 matrix { get; set; }
        public static void DrawWireSphere(Vector3 center, float radius) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
    }
}
