// Stand-in for UnityEngine's Material, Renderer family, LineRenderer, Sprite, ParticleSystem, Light, Terrain, QualitySettings and Gizmos (data holders).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    // Stand-in: `new Material()` makes a plain white one for the host.
    public class Material : Object
    {
        Dictionary<string, Color> colors = new Dictionary<string, Color> { ["_Color"] = Color.white };
        public Texture mainTexture;

        public Material() { }

        public Material(Material source)
        {
            name = source.name;
            colors = new Dictionary<string, Color>(source.colors);
            mainTexture = source.mainTexture;
        }

        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public void SetColor(string name, Color value) => colors[name] = value;
        public Color GetColor(string name) => colors.TryGetValue(name, out Color c) ? c : default;
    }

    // The host gives materials through sharedMaterials (null entries are fine) and the size through localBounds.
    public class Renderer : Component
    {
        public bool enabled = true;
        public Material[] sharedMaterials = new Material[0];
        public Bounds localBounds = new Bounds(Vector3.zero, Vector3.one);
        Material[] own; // the copies this renderer made; Instantiate copies both arrays apart, so a clone owns none, as in Unity

        // First use of material/materials replaces the shared materials by this renderer's own copies (at least one).
        Material[] Own()
        {
            if (own != sharedMaterials)
            {
                own = new Material[Math.Max(1, sharedMaterials.Length)];
                for (int i = 0; i < own.Length; i++)
                    own[i] = i < sharedMaterials.Length && sharedMaterials[i] ? new Material(sharedMaterials[i]) : new Material();
                sharedMaterials = own;
            }
            return own;
        }

        public Material[] materials => (Material[])Own().Clone();

        public Material material
        {
            get => Own()[0];
            set
            {
                var m = new Material[Math.Max(1, sharedMaterials.Length)];
                Array.Copy(sharedMaterials, m, sharedMaterials.Length);
                m[0] = value;
                sharedMaterials = m;
            }
        }

        public Bounds bounds => transform.WorldBox(localBounds.center, localBounds.size);
    }

    public class MeshRenderer : Renderer { }

    public class LineRenderer : Renderer
    {
        internal Vector3[] positions = new Vector3[0];
        public float startWidth = 1f, endWidth = 1f;
        public bool useWorldSpace = true;

        public int positionCount
        {
            get => positions.Length;
            set
            {
                var p = new Vector3[value];
                Array.Copy(positions, p, Math.Min(value, positions.Length));
                positions = p;
            }
        }

        public void SetPosition(int index, Vector3 position) => positions[index] = position;
    }

    public class Sprite : Object
    {
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite();
    }

    // Nothing is simulated: only the emission flag is kept.
    public class ParticleSystem : Component
    {
        bool emitting = true;
        public EmissionModule emission => new EmissionModule { system = this };

        public struct EmissionModule
        {
            internal ParticleSystem system;
            public bool enabled { get => system.emitting; set => system.emitting = value; }
        }
    }

    public class Light : Behaviour
    {
        public float intensity = 1f;
    }

    public class Terrain : Behaviour
    {
        public float detailObjectDensity = 1f, detailObjectDistance = 80f, treeDistance = 5000f, treeBillboardDistance = 50f, heightmapPixelError = 5f;
    }

    public static class QualitySettings
    {
        static int level = 3;
        public static float lodBias = 1f, shadowDistance = 150f;
        public static int vSyncCount = 1;
        public static int GetQualityLevel() => level;

        // A level change puts shadowDistance back to the levels' value (150), as Unity applies a level's settings.
        public static void SetQualityLevel(int index, bool applyExpensiveChanges = true)
        {
            level = index;
            shadowDistance = 150f;
        }
    }

    public static class Gizmos
    {
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawCube(Vector3 center, Vector3 size) { }
        public static void DrawSphere(Vector3 center, float radius) { }
        public static void DrawIcon(Vector3 center, string name, bool allowScaling = true) { }
    }
}
