// Stand-in for the Unity engine's built-in components: Renderer (a visibility flag; nothing is drawn),
// Rigidbody and BoxCollider (moved and overlapped by the stand-in's physics step), Camera (an orthographic
// camera of a set size on a set screen) and ParticleSystem (keeps what it was asked to emit).
using System;

namespace UnityEngine
{
    public class Renderer : Component
    {
        public bool enabled = true;
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity, angularVelocity;
        public bool useGravity = true;
    }

    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
        public Vector3 center;
        public Vector3 size = new Vector3(1f, 1f, 1f);

        /// <summary>Axis-aligned box around the object's position; rotation is ignored.</summary>
        internal bool Overlaps(Collider other)
        {
            Vector3 a = transform.position + center, b = other.transform.position + other.center;
            return Math.Abs(a.x - b.x) * 2f < size.x + other.size.x
                && Math.Abs(a.y - b.y) * 2f < size.y + other.size.y
                && Math.Abs(a.z - b.z) * 2f < size.z + other.size.z;
        }
    }

    public class BoxCollider : Collider { }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;
        public int pixelWidth = 480, pixelHeight = 320;
        public int cullingMask = -1;
        public float nearClipPlane = 0.3f;

        /// <summary>The first enabled camera on an active object tagged "MainCamera".</summary>
        public static Camera main
        {
            get
            {
                foreach (Component c in Engine.Components(typeof(Camera), false))
                    if (((Camera)c).enabled && c.gameObject.tag == "MainCamera") return (Camera)c;
                return null;
            }
        }

        float HalfWidth { get { return orthographicSize * pixelWidth / pixelHeight; } }

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 c = transform.position;
            return new Vector3((p.x - c.x) / HalfWidth * pixelWidth / 2f + pixelWidth / 2f,
                               (p.y - c.y) / orthographicSize * pixelHeight / 2f + pixelHeight / 2f, p.z - c.z);
        }
        public Vector3 ViewportToWorldPoint(Vector3 v)
        {
            Vector3 c = transform.position;
            return new Vector3(c.x + (v.x - 0.5f) * 2f * HalfWidth, c.y + (v.y - 0.5f) * 2f * orthographicSize, c.z + v.z);
        }
    }

    public class ParticleSystem : Component
    {
        public int emitCount;
        public float emittedSeconds;
        public Vector3 lastPosition;

        public void EmitParticles(Vector3 position, Quaternion rotation, float duration)
        {
            emitCount++;
            emittedSeconds += duration;
            lastPosition = position;
        }
    }
}
