// Stand-in for Unity's 3D physics queries and camera: casts against sphere and box colliders of active objects;
// colliders that already overlap the cast at its origin are left out, as in Unity. The camera maps screen to world one to one.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public struct Ray
	{
		public Vector3 origin, direction;
		public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
	}

	public struct RaycastHit
	{
		public float distance;
		public Vector3 point;
		public Collider collider;
	}

	public abstract class Collider : Component
	{
		[SerializeField] bool m_Enabled = true;
		public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }

		// Distance along the cast where a sphere of radius r first touches this collider; -1 when it misses or starts inside.
		internal abstract float Sweep(Vector3 origin, float r, Vector3 dir);
	}

	public class SphereCollider : Collider
	{
		public Vector3 center;
		public float radius = 0.5f;

		internal override float Sweep(Vector3 origin, float r, Vector3 dir)
		{
			Vector3 s = transform.lossyScale, oc = origin - transform.TransformPoint(center);
			float R = radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z))) + r;
			float b = Vector3.Dot(oc, dir), c = oc.sqrMagnitude - R * R, disc = b * b - c;
			if (oc.magnitude <= R + 1e-4f || disc < 0) return -1;
			float t = -b - Mathf.Sqrt(disc);
			return t >= 0 ? t : -1;
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;

		internal override float Sweep(Vector3 origin, float r, Vector3 dir)
		{
			Vector3 c = transform.TransformPoint(center), h = Vector3.Scale(size, transform.lossyScale) / 2;
			float[] o = { origin.x - c.x, origin.y - c.y, origin.z - c.z }, d = { dir.x, dir.y, dir.z };
			float[] e = { Math.Abs(h.x) + r, Math.Abs(h.y) + r, Math.Abs(h.z) + r };
			if (Math.Abs(o[0]) <= e[0] + 1e-4f && Math.Abs(o[1]) <= e[1] + 1e-4f && Math.Abs(o[2]) <= e[2] + 1e-4f) return -1;
			float near = float.NegativeInfinity, far = float.PositiveInfinity;
			for (int i = 0; i < 3; i++)
			{
				if (Math.Abs(d[i]) < 1e-8f)
				{
					if (Math.Abs(o[i]) > e[i]) return -1;
					continue;
				}
				float t1 = (-e[i] - o[i]) / d[i], t2 = (e[i] - o[i]) / d[i];
				near = Math.Max(near, Math.Min(t1, t2));
				far = Math.Min(far, Math.Max(t1, t2));
			}
			return near <= far && near >= 0 ? near : -1;
		}
	}

	public static class Physics
	{
		public static RaycastHit[] SphereCastAll(Vector3 origin, float radius, Vector3 direction, float distance)
		{
			List<RaycastHit> hits = new List<RaycastHit>();
			direction = direction.normalized;
			foreach (Object o in Player.FindAll(typeof(Collider), true))
			{
				Collider c = (Collider)o;
				float t = c.enabled ? c.Sweep(origin, radius, direction) : -1;
				if (t < 0 || t > distance) continue;
				RaycastHit hit = new RaycastHit();
				hit.distance = t;
				hit.point = origin + direction * t;
				hit.collider = c;
				hits.Add(hit);
			}
			return hits.ToArray();
		}

		public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float distance)
		{
			hitInfo = new RaycastHit();
			bool found = false;
			foreach (RaycastHit hit in SphereCastAll(origin, radius, direction, distance))
				if (!found || hit.distance < hitInfo.distance) { hitInfo = hit; found = true; }
			return found;
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo)
		{
			return SphereCast(ray.origin, 0, ray.direction, out hitInfo, float.PositiveInfinity);
		}
	}

	public class Camera : Behaviour
	{
		/// <summary>
		/// Any camera found is returned, with no tag check, whereas Unity gives the first enabled
		/// camera tagged MainCamera.
		/// </summary>
		public static Camera main { get { return FindObjectOfType<Camera>(); } }
		public Vector3 ScreenToWorldPoint(Vector3 position) { return position; }
		/// <summary>
		/// The ray always runs along world +z from the camera's depth, whatever the camera's
		/// rotation, whereas Unity builds it from the camera's projection and orientation.
		/// </summary>
		public Ray ScreenPointToRay(Vector3 position) { return new Ray(new Vector3(position.x, position.y, transform.position.z), new Vector3(0, 0, 1)); }
	}
}
