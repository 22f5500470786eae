// Stand-in for UnityEngine's Camera: real perspective (or orthographic) projection of points from the transform, fieldOfView or
// orthographicSize and aspect. Only lines and textured quads are drawn: rendering fills targetTexture with flat grey (0.5, 0.5, 0.5, 1),
// then draws the enabled renderers on the cullingMask's layers: a mesh with a main texture as that texture over its local box's
// xy face, then each LineRenderer as thick segments in its material's colour.
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float fieldOfView = 60f, nearClipPlane = 0.3f, orthographicSize = 5f;
        public bool useOcclusionCulling = true, orthographic;
        public int cullingMask = -1;
        public float[] layerCullDistances = new float[32];
        public RenderTexture targetTexture;
        RenderTexture plain;

        // The first enabled camera on an active object tagged "MainCamera".
        public static Camera main
        {
            get
            {
                foreach (Camera c in FindObjectsOfType<Camera>())
                    if (c.isActiveAndEnabled && c.CompareTag("MainCamera")) return c;
                return null;
            }
        }

        public int pixelWidth => targetTexture ? targetTexture.width : Screen.width;
        public int pixelHeight => targetTexture ? targetTexture.height : Screen.height;
        public float aspect => (float)pixelWidth / pixelHeight;

        // An enabled camera with a target renders into it each frame (PlayerLoop), and on Render(). With nothing to draw into
        // a target it left a plain fill, the image would be the same, so the fill is skipped.
        public void Render()
        {
            if (!targetTexture) return;
            Renderer[] seen = System.Array.FindAll(FindObjectsOfType<Renderer>(), r => r.enabled && (cullingMask & (1 << r.gameObject.layer)) != 0);
            if (seen.Length == 0 && plain == targetTexture) return;
            plain = seen.Length == 0 ? targetTexture : null;
            System.Array.Fill(targetTexture.pixels, Graphics.Blank);
            foreach (Renderer r in seen)
            {
                Texture tex = r.sharedMaterials.Length > 0 && r.sharedMaterials[0] ? r.sharedMaterials[0].mainTexture : null;
                if (tex && !(r is LineRenderer)) Quad(r, tex);
            }
            foreach (Renderer r in seen)
                if (r is LineRenderer line) Line(line);
        }

        // The screen point of a world point (z 0), or null at or behind the camera.
        Vector3? Screen2D(Vector3 world)
        {
            Vector3 s = WorldToScreenPoint(world);
            return s.z > 0 ? new Vector3(s.x, s.y, 0) : (Vector3?)null;
        }

        // Each target texel whose centre falls on the face takes the nearest texel of tex; a face reaching behind the camera is left out.
        void Quad(Renderer r, Texture tex)
        {
            Vector3 c = r.localBounds.center, e = r.localBounds.extents;
            if (!(Screen2D(r.transform.TransformPoint(c - e)) is Vector3 o && Screen2D(r.transform.TransformPoint(c + new Vector3(e.x, -e.y, -e.z))) is Vector3 oa
                && Screen2D(r.transform.TransformPoint(c + new Vector3(-e.x, e.y, -e.z))) is Vector3 ob)) return;
            Vector3 a = oa - o, b = ob - o;
            float det = a.x * b.y - a.y * b.x;
            if (Mathf.Abs(det) < 1e-6f) return;
            Fill(Vector3.Min(Vector3.Min(o, oa), Vector3.Min(ob, oa + b)), Vector3.Max(Vector3.Max(o, oa), Vector3.Max(ob, oa + b)), q =>
            {
                Vector3 d = q - o;
                float u = (d.x * b.y - d.y * b.x) / det, v = (a.x * d.y - a.y * d.x) / det;
                if (u < 0 || u >= 1 || v < 0 || v >= 1) return null;
                return tex.pixels[(int)(v * tex.height) * tex.width + (int)(u * tex.width)];
            });
        }

        // Round-ended segments between the points (local ones through the transform), the width going from startWidth to
        // endWidth; a segment reaching behind the camera is left out.
        void Line(LineRenderer line)
        {
            Material m = line.sharedMaterials.Length > 0 ? line.sharedMaterials[0] : null;
            Color color = m ? m.color : Color.white;
            Vector3[] p = System.Array.ConvertAll(line.positions, q => line.useWorldSpace ? q : line.transform.TransformPoint(q));
            float scale = line.useWorldSpace ? 1f : line.transform.lossyScale.y;
            for (int i = 0; i + 1 < p.Length; i++)
            {
                float w = Mathf.Lerp(line.startWidth, line.endWidth, (float)i / (p.Length - 1)) * scale * 0.5f;
                if (!(Screen2D(p[i]) is Vector3 s && Screen2D(p[i + 1]) is Vector3 t && Screen2D(p[i] + transform.up * w) is Vector3 edge)) continue;
                float r = (edge - s).magnitude, len2 = (t - s).sqrMagnitude;
                Vector3 rim = new Vector3(r, r, 0), ab = t - s;
                Fill(Vector3.Min(s, t) - rim, Vector3.Max(s, t) + rim, q =>
                    (q - s - ab * (len2 > 0 ? Mathf.Clamp01(Vector3.Dot(q - s, ab) / len2) : 0)).sqrMagnitude <= r * r ? color : (Color?)null);
            }
        }

        // Sets the target texels between min and max (screen pixels) that paint gives a colour for, by their centres.
        void Fill(Vector3 min, Vector3 max, System.Func<Vector3, Color?> paint)
        {
            int w = targetTexture.width, h = targetTexture.height;
            for (int y = System.Math.Max(0, (int)System.Math.Floor(min.y)); y < System.Math.Min(h, (int)max.y + 1); y++)
                for (int x = System.Math.Max(0, (int)System.Math.Floor(min.x)); x < System.Math.Min(w, (int)max.x + 1); x++)
                    if (paint(new Vector3(x + 0.5f, y + 0.5f, 0)) is Color c) targetTexture.pixels[y * w + x] = c;
        }

        // Half extents of the view at distance z.
        Vector2 HalfView(float z)
        {
            float h = orthographic ? orthographicSize : Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * z;
            return new Vector2(h * aspect, h);
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 p = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            Vector2 half = HalfView(p.z);
            return new Vector3(0.5f + 0.5f * p.x / half.x, 0.5f + 0.5f * p.y / half.y, p.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 v = WorldToViewportPoint(position);
            return new Vector3(v.x * pixelWidth, v.y * pixelHeight, v.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            Vector2 half = HalfView(position.z);
            Vector3 p = new Vector3((position.x - 0.5f) * 2f * half.x, (position.y - 0.5f) * 2f * half.y, position.z);
            return transform.position + transform.rotation * p;
        }

        public Vector3 ScreenToWorldPoint(Vector3 position) =>
            ViewportToWorldPoint(new Vector3(position.x / pixelWidth, position.y / pixelHeight, position.z));

        public Ray ViewportPointToRay(Vector3 position)
        {
            Vector3 origin = ViewportToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
            return new Ray(origin, (origin - transform.position).normalized);
        }

        public Ray ScreenPointToRay(Vector3 position) =>
            ViewportPointToRay(new Vector3(position.x / pixelWidth, position.y / pixelHeight, 0f));
    }
}
