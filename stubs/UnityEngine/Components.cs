// Stand-in for Unity's built-in components the scripts use: Camera, Collider2D/BoxCollider2D with Physics2D.Raycast,
// Animator, StateMachineBehaviour with AnimatorStateInfo, ParticleSystem, AudioSource.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
        public static Camera main
        {
            get
            {
                foreach (GameObject go in EngineLoop.AllObjects())
                    if (go.tag == "MainCamera" && go.activeInHierarchy)
                    {
                        Camera c = go.GetComponent<Camera>();
                        if (c != null && c.enabled) return c;
                    }
                return null;
            }
        }

        // Screen pixels to canvas units around the screen centre.
        public Vector3 ScreenToWorldPoint(Vector3 p) { return ToWorld(p); }
        /// <summary>
        /// Unlike Unity, which projects through this camera's position, projection and the point's
        /// z, the camera is ignored here entirely and z always comes out 0.
        /// </summary>
        internal static Vector3 ToWorld(Vector2 p) { return new Vector3(p.x - Screen.width / 2f, p.y - Screen.height / 2f, 0f); }
    }

    public class Collider2D : Behaviour
    {
        public Vector2 offset;
    }

    public sealed class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;

        internal bool Contains(Vector2 p, out Rect box)
        {
            Vector3 c = transform.TransformPoint(new Vector3(offset.x, offset.y, 0));
            Vector3 s = transform.lossyScale;
            float w = Math.Abs(size.x * s.x), h = Math.Abs(size.y * s.y);
            // The box stays axis-aligned whatever the transform's rotation, unlike Unity's box
            // collider, which turns with its transform.
            box = new Rect(c.x - w / 2, c.y - h / 2, w, h);
            return p.x >= box.xMin && p.x <= box.xMax && p.y >= box.yMin && p.y <= box.yMax;
        }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
        public Transform transform { get { return collider != null ? collider.transform : null; } }
    }

    public static class Physics2D
    {
        // The box hit first along the ray from origin; among boxes at the same distance (a zero direction tests the
        // origin point only), the one last in scene order, drawn on top.
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction)
        {
            RaycastHit2D best = default(RaycastHit2D);
            float bestT = float.PositiveInfinity;
            foreach (GameObject go in EngineLoop.AllObjects())
            {
                if (!go.activeInHierarchy) continue;
                // Only BoxCollider2D shapes are tested and no layer mask applies, whereas Unity's
                // default query also covers other 2D collider shapes and skips the Ignore Raycast
                // layer.
                foreach (BoxCollider2D b in go.GetComponents<BoxCollider2D>())
                {
                    if (!b.enabled) continue;
                    float t = b.Contains(origin, out Rect box) ? 0f : Enter(origin, direction, box);
                    if (!float.IsPositiveInfinity(t) && t <= bestT) { bestT = t; best = new RaycastHit2D { collider = b }; }
                }
            }
            return best;
        }

        // Distance along the ray where it enters the box, or +infinity.
        static float Enter(Vector2 o, Vector2 d, Rect box)
        {
            float lo = 0f, hi = float.PositiveInfinity;
            if (!Slab(o.x, d.x, box.xMin, box.xMax, ref lo, ref hi) || !Slab(o.y, d.y, box.yMin, box.yMax, ref lo, ref hi)) return float.PositiveInfinity;
            return lo <= hi ? lo : float.PositiveInfinity;
        }

        static bool Slab(float o, float d, float min, float max, ref float lo, ref float hi)
        {
            if (Math.Abs(d) < 1e-9f) return o >= min && o <= max;
            float a = (min - o) / d, b = (max - o) / d;
            lo = Math.Max(lo, Math.Min(a, b));
            hi = Math.Min(hi, Math.Max(a, b));
            return true;
        }
    }

    public sealed class Animator : Behaviour
    {
        readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        /// <summary>
        /// The value is only stored in this stub; unlike Unity, no animator controller reads it to
        /// change state.
        /// </summary>
        public void SetBool(string name, bool value) { bools[name] = value; }
    }

    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }

    public struct AnimatorStateInfo { }

    public sealed class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        /// <summary>
        /// isPlaying stays true until Stop is called, while Unity's turns false by itself once a
        /// non-looping system finishes.
        /// </summary>
        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
    }

    public sealed class AudioSource : Behaviour { }
}
