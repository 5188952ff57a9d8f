// Stand-in for the Unity engine's physics (UnityEngine): rigidbodies that fall under Unity's
// default gravity, spheres that do not pass through boxes, and the collision messages.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Rigidbody : Component
	{
		public Vector3 velocity;
		public Vector3 angularVelocity;

		public Vector3 position
		{
			get { return transform.position; }
			set { transform.position = value; }
		}
	}

	public class Collider : Component
	{
		public bool enabled = true;
	}

	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;
	}

	public class SphereCollider : Collider
	{
		public float radius = 0.5f;
	}

	public class Collision
	{
		public GameObject gameObject { get; internal set; }
	}

	public static class Physics
	{
		public static Vector3 gravity = new Vector3(0, -9.81f, 0);
		/// <summary>The share of the speed into a surface that a body keeps when it bounces off.</summary>
		private const float bounce = 0.5f;
		internal static HashSet<KeyValuePair<Rigidbody, BoxCollider>> contacts = new HashSet<KeyValuePair<Rigidbody, BoxCollider>>();

		internal static void step(float dt)
		{
			List<Rigidbody> bodies = new List<Rigidbody>();
			List<BoxCollider> boxes = new List<BoxCollider>();
			foreach (GameObject go in Engine.objects.ToArray())
			{
				if (!go.activeInHierarchy)
				{
					continue;
				}
				foreach (Component c in go.components)
				{
					if (c is Rigidbody)
					{
						bodies.Add((Rigidbody)c);
					}
					if (c is BoxCollider && ((BoxCollider)c).enabled)
					{
						boxes.Add((BoxCollider)c);
					}
				}
			}
			// Every rigidbody here falls under gravity with no mass, drag, useGravity or
			// isKinematic setting, and only a sphere on a body is pushed out of boxes; Unity also
			// makes bodies hit each other and other shapes.
			foreach (Rigidbody body in bodies)
			{
				body.position = body.position + body.velocity * dt + gravity * (dt * dt / 2);
				body.velocity = body.velocity + gravity * dt;
				SphereCollider sphere = body.GetComponent<SphereCollider>();
				if (sphere == null)
				{
					continue;
				}
				foreach (BoxCollider box in boxes)
				{
					if (box.gameObject != body.gameObject)
					{
						collide(body, sphere.radius, box);
					}
				}
			}
		}

		private static void collide(Rigidbody body, float radius, BoxCollider box)
		{
			Vector3 c = body.position;
			Vector3 center = box.transform.TransformPoint(box.center);
			Vector3 half = Vector3.Scale(box.size, box.transform.localScale) / 2;
			Vector3 min = center - half, max = center + half;
			Vector3 closest = new Vector3(Mathf.Clamp(c.x, min.x, max.x), Mathf.Clamp(c.y, min.y, max.y), Mathf.Clamp(c.z, min.z, max.z));
			Vector3 off = c - closest;
			KeyValuePair<Rigidbody, BoxCollider> pair = new KeyValuePair<Rigidbody, BoxCollider>(body, box);
			if (off.magnitude > radius + 0.01f)
			{
				// Leaving a box sends no OnCollisionExit in this stub, unlike Unity.
				contacts.Remove(pair);
				return;
			}
			Vector3 normal = off.normalized;
			if (off.sqrMagnitude < 1e-10f)
			{
				// The centre is inside the box: out through the nearest face.
				float[] d = { c.x - min.x, max.x - c.x, c.y - min.y, max.y - c.y, c.z - min.z, max.z - c.z };
				int best = 0;
				for (int i = 1; i < 6; i++)
				{
					if (d[i] < d[best]) best = i;
				}
				Vector3[] normals = { new Vector3(-1, 0, 0), new Vector3(1, 0, 0), new Vector3(0, -1, 0), Vector3.up, new Vector3(0, 0, -1), Vector3.forward };
				normal = normals[best];
				closest = c + normal * d[best];
			}
			if (off.magnitude < radius)
			{
				body.position = closest + normal * radius;
			}
			float into = Vector3.Dot(body.velocity, normal);
			if (into < 0)
			{
				// A slow body comes to rest on the surface instead of bouncing.
				float keep = into < -0.5f ? -bounce * into : 0;
				body.velocity = body.velocity + normal * (keep - into);
			}
			Collision collision = new Collision { gameObject = box.gameObject };
			Engine.send(body.gameObject, contacts.Add(pair) ? "OnCollisionEnter" : "OnCollisionStay", collision);
		}
	}
}
