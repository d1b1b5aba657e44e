/*
 * Stand-in for the Unity engine: colliders and the two physics queries that the project's scripts
 * make, Linecast and Raycast. Box and sphere colliders are tested in their object's space and are
 * not reported when the ray starts inside them; mesh colliders are tested triangle by triangle from
 * both sides, passing over hits closer than 1e-4 to the start.
 */
using System;

namespace UnityEngine
{
    public abstract class Collider : Component
    {
        internal override void OnAttach() { EngineLoop.colliders.Add(this); }

        /// <summary>The distance along the ray (world units, as dir is a unit vector) of the first hit.</summary>
        internal bool Hit(Vector3 origin, Vector3 dir, float maxDistance, out float distance)
        {
            Matrix4x4 toLocal = transform.localToWorldMatrix.inverse;
            return HitLocal(toLocal.MultiplyPoint3x4(origin), toLocal.MultiplyVector(dir), maxDistance, out distance);
        }

        internal abstract bool HitLocal(Vector3 o, Vector3 d, float maxDistance, out float distance);
    }

    public class BoxCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public Vector3 size = Vector3.one;

        /// <summary>On an object with a mesh, the box takes the mesh's bounds.</summary>
        internal override void OnAttach()
        {
            base.OnAttach();
            MeshFilter mf = GetComponent<MeshFilter>();
            if (mf != null && mf.sharedMesh != null)
            {
                center = mf.sharedMesh.bounds.center;
                size = mf.sharedMesh.bounds.size;
            }
        }

        internal override bool HitLocal(Vector3 o, Vector3 d, float maxDistance, out float distance)
        {
            distance = 0;
            float near = float.NegativeInfinity, far = float.PositiveInfinity;
            float[] oo = { o.x - center.x, o.y - center.y, o.z - center.z }, dd = { d.x, d.y, d.z };
            float[] half = { size.x / 2, size.y / 2, size.z / 2 };
            for (int i = 0; i < 3; i++)
            {
                if (dd[i] == 0)
                {
                    if (Math.Abs(oo[i]) > half[i]) return false;
                    continue;
                }
                float t1 = (-half[i] - oo[i]) / dd[i], t2 = (half[i] - oo[i]) / dd[i];
                near = Math.Max(near, Math.Min(t1, t2));
                far = Math.Min(far, Math.Max(t1, t2));
            }
            if (near > far || near < 0 || near > maxDistance) return false;
            distance = near;
            return true;
        }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public float radius = 0.5f;

        internal override bool HitLocal(Vector3 o, Vector3 d, float maxDistance, out float distance)
        {
            distance = 0;
            Vector3 oc = o - center;
            float a = Vector3.Dot(d, d), b = 2 * Vector3.Dot(oc, d), c = oc.sqrMagnitude - radius * radius;
            if (c < 0) return false;
            float disc = b * b - 4 * a * c;
            if (disc < 0) return false;
            float t = (-b - (float)Math.Sqrt(disc)) / (2 * a);
            if (t < 0 || t > maxDistance) return false;
            distance = t;
            return true;
        }
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        /// <summary>
        /// In this stub a capsule collider never reports a hit. In Unity, raycasts do hit capsule
        /// colliders.
        /// </summary>
        internal override bool HitLocal(Vector3 o, Vector3 d, float maxDistance, out float distance)
        {
            distance = 0;
            return false;
        }
    }

    public class MeshCollider : Collider
    {
        public Mesh sharedMesh;

        internal override void OnAttach()
        {
            base.OnAttach();
            sharedMesh = GetComponent<MeshFilter>()?.sharedMesh;
        }

        internal override bool HitLocal(Vector3 o, Vector3 d, float maxDistance, out float distance)
        {
            distance = float.PositiveInfinity;
            if (sharedMesh == null) return false;
            Vector3[] v = sharedMesh.verts;
            int[] t = sharedMesh.tris;
            for (int i = 0; i + 2 < t.Length; i += 3)
            {
                Vector3 e1 = v[t[i + 1]] - v[t[i]], e2 = v[t[i + 2]] - v[t[i]];
                Vector3 p = Vector3.Cross(d, e2);
                float det = Vector3.Dot(e1, p);
                // A determinant of either sign is accepted here, so a triangle is hit from its
                // back as well as its front. Unity's raycasts skip the back faces of mesh
                // colliders by default.
                if (Math.Abs(det) < 1e-12f) continue;
                Vector3 s = o - v[t[i]];
                float u = Vector3.Dot(s, p) / det;
                if (u < 0 || u > 1) continue;
                Vector3 q = Vector3.Cross(s, e1);
                float w = Vector3.Dot(d, q) / det;
                if (w < 0 || u + w > 1) continue;
                float hit = Vector3.Dot(e2, q) / det;
                if (hit >= 1e-4f && hit <= maxDistance && hit < distance) distance = hit;
            }
            return distance <= maxDistance;
        }
    }

    public static class Physics
    {
        public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo)
        {
            Vector3 d = end - start;
            return Raycast(new Ray(start, d), out hitInfo, d.magnitude);
        }

        /// <summary>The nearest collider on the ray among those of live objects active in the hierarchy.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = new RaycastHit { distance = float.PositiveInfinity };
            foreach (Collider c in EngineLoop.colliders)
            {
                if (!c || !c.gameObject.activeInHierarchy) continue;
                if (c.Hit(ray.origin, ray.direction, maxDistance, out float distance) && distance < hitInfo.distance)
                    hitInfo = new RaycastHit { collider = c, distance = distance, point = ray.origin + ray.direction * distance };
            }
            return hitInfo.collider != null;
        }
    }
}
