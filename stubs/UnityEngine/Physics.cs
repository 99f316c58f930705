// Stand-in for Unity's physics: rigidbodies integrate their velocity in the fixed step, colliders are axis-aligned
// boxes, raycasts test those boxes by layer mask, and trigger overlaps send OnTriggerEnter/OnTriggerExit. The only collision response: falling solid bodies land on static solid colliders.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	[Flags]
	public enum RigidbodyConstraints
	{
		None = 0,
		FreezePositionX = 2,
		FreezePositionY = 4,
		FreezePositionZ = 8,
		FreezeAll = 126
	}

	public enum ForceMode
	{
		Force = 0,
		Impulse = 1
	}

	public class Rigidbody : Component
	{
		public Vector3 velocity;
		public bool isKinematic;
		public bool useGravity = true;
		public float mass = 1f;
		public RigidbodyConstraints constraints;

		// Forces added since the last step; applied and cleared by Physics.Simulate.
		internal Vector3 accumulatedForce;

		public Vector3 position
		{
			get { return transform.position; }
			set { transform.position = value; }
		}

		/// <summary>
		/// Sets the transform at once, unlike Unity, which moves the body during the next physics
		/// step.
		/// </summary>
		public void MovePosition(Vector3 position)
		{
			transform.position = position;
		}

		public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
		{
			if(mode == ForceMode.Impulse)
				velocity += force / mass;
			else
				accumulatedForce += force;
		}

		// Pushes away from the explosion centre (lowered by upwardsModifier), fading linearly to nothing at the radius.
		public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier, ForceMode mode)
		{
			Vector3 centre = explosionPosition - new Vector3(0f, upwardsModifier, 0f);
			Vector3 away = position - centre;
			float distance = away.magnitude;
			if(explosionRadius > 0f && distance > explosionRadius)
				return;
			float falloff = explosionRadius > 0f ? 1f - distance / explosionRadius : 1f;
			Vector3 direction = distance > 0f ? away / distance : Vector3.up;
			AddForce(direction * (explosionForce * falloff), mode);
		}
	}

	public class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;

		public Rigidbody attachedRigidbody
		{
			get { return GetComponentInParent<Rigidbody>(); }
		}

		protected virtual Vector3 LocalCenter { get { return Vector3.zero; } }
		protected virtual Vector3 LocalSize { get { return Vector3.one; } }

		// World-space box: the local centre and size scaled by the lossy scale, placed at the transform position.
		public Bounds bounds
		{
			get
			{
				// Rotation is ignored, so a rotated collider keeps its unrotated box, unlike
				// Unity, whose bounds enclose the rotated shape.
				Vector3 scale = transform.lossyScale;
				Vector3 size = Vector3.Scale(LocalSize, scale);
				size = new Vector3(Math.Abs(size.x), Math.Abs(size.y), Math.Abs(size.z));
				return new Bounds(transform.position + Vector3.Scale(LocalCenter, scale), size);
			}
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 size = Vector3.one;
		public Vector3 center;

		protected override Vector3 LocalCenter { get { return center; } }
		protected override Vector3 LocalSize { get { return size; } }
	}

	// Upright capsule (along Y).
	public class CapsuleCollider : Collider
	{
		public float radius = 0.5f;
		public float height = 2f;
		public Vector3 center;

		protected override Vector3 LocalCenter { get { return center; } }
		protected override Vector3 LocalSize
		{
			get { return new Vector3(2f * radius, Math.Max(height, 2f * radius), 2f * radius); }
		}
	}

	public struct RaycastHit
	{
		public Vector3 point;
		public Vector3 normal;
		public float distance;
		public Collider collider;

		public Transform transform { get { return collider != null ? collider.transform : null; } }
	}

	public struct LayerMask
	{
		static readonly string[] names = new string[32];

		static LayerMask()
		{
			names[0] = "Default";
			names[1] = "TransparentFX";
			names[2] = "Ignore Raycast";
			names[4] = "Water";
			names[5] = "UI";
			names[8] = "ground";
			names[9] = "player";
			names[10] = "brokenobstacle";
			names[11] = "transition";
		}

		public int value;

		public static implicit operator int(LayerMask mask) { return mask.value; }
		public static implicit operator LayerMask(int value) { return new LayerMask { value = value }; }

		/// <summary>
		/// Names come from this fixed table rather than the project's layer settings; an unlisted
		/// name gives -1, as in Unity.
		/// </summary>
		public static int NameToLayer(string layerName)
		{
			return Array.IndexOf(names, layerName);
		}
	}

	public static class Physics
	{
		public const int DefaultRaycastLayers = ~(1 << 2);

		public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);

		static readonly bool[,] ignoredLayers = new bool[32, 32];
		static HashSet<ColliderPair> overlapping = new HashSet<ColliderPair>();

		public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
		{
			if(layer1 < 0 || layer1 > 31 || layer2 < 0 || layer2 > 31)
			{
				Debug.LogError("IgnoreLayerCollision: layer numbers must be between 0 and 31");
				return;
			}
			ignoredLayers[layer1, layer2] = ignore;
			ignoredLayers[layer2, layer1] = ignore;
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			RaycastHit hit;
			return Raycast(origin, direction, out hit, maxDistance, layerMask);
		}

		// Nearest collider box on the mask that the ray enters within maxDistance; a box holding the origin is not hit.
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			hitInfo = new RaycastHit();
			bool found = false;
			Ray ray = new Ray(origin, direction);
			foreach(Collider collider in LiveColliders())
			{
				if((layerMask & (1 << collider.gameObject.layer)) == 0)
					continue;
				Bounds box = collider.bounds;
				float distance;
				if(box.Contains(origin) || !box.IntersectRay(ray, out distance) || distance > maxDistance)
					continue;
				if(found && distance >= hitInfo.distance)
					continue;
				found = true;
				hitInfo.collider = collider;
				hitInfo.distance = distance;
				hitInfo.point = ray.origin + ray.direction * distance;
				hitInfo.normal = FaceNormal(box, hitInfo.point);
			}
			return found;
		}

		static Vector3 FaceNormal(Bounds box, Vector3 point)
		{
			Vector3 lo = box.min, hi = box.max;
			float[] gaps = { point.x - lo.x, hi.x - point.x, point.y - lo.y, hi.y - point.y, point.z - lo.z, hi.z - point.z };
			Vector3[] normals = { Vector3.left, Vector3.right, Vector3.down, Vector3.up, Vector3.back, Vector3.forward };
			int nearest = 0;
			for(int i = 1; i < gaps.Length; i++)
				if(Math.Abs(gaps[i]) < Math.Abs(gaps[nearest]))
					nearest = i;
			return normals[nearest];
		}

		// Enabled colliders on active objects.
		static List<Collider> LiveColliders()
		{
			List<Collider> colliders = new List<Collider>();
			foreach(GameObject go in Engine.LiveGameObjects())
			{
				if(!go.activeInHierarchy)
					continue;
				foreach(Collider collider in go.GetComponents<Collider>())
					if(collider && collider.enabled)
						colliders.Add(collider);
			}
			return colliders;
		}

		// One fixed step: integrate the rigidbodies, then send trigger enter/exit messages for overlaps that began or ended.
		public static void Simulate(float dt)
		{
			List<Rigidbody> bodies = new List<Rigidbody>();
			foreach(GameObject go in Engine.LiveGameObjects())
				if(go.activeInHierarchy)
					bodies.AddRange(go.GetComponents<Rigidbody>());
			foreach(Rigidbody body in bodies)
				Integrate(body, dt);
			DetectTriggers();
		}

		static void Integrate(Rigidbody body, float dt)
		{
			Vector3 force = body.accumulatedForce;
			body.accumulatedForce = Vector3.zero;
			if(!body || body.isKinematic)
				return;
			Vector3 velocity = body.velocity + force / body.mass * dt;
			if(body.useGravity)
				velocity += gravity * dt;
			RigidbodyConstraints frozen = body.constraints;
			if((frozen & RigidbodyConstraints.FreezePositionX) != 0)
				velocity.x = 0f;
			if((frozen & RigidbodyConstraints.FreezePositionY) != 0)
				velocity.y = 0f;
			if((frozen & RigidbodyConstraints.FreezePositionZ) != 0)
				velocity.z = 0f;
			body.velocity = velocity;
			body.transform.position += velocity * dt;
			if(velocity.y < 0f)
				Land(body, -velocity.y * dt);
		}

		// The one collision response: a body's solid colliders that fell onto the top of a static solid collider this step rest on it.
		static void Land(Rigidbody body, float fall)
		{
			foreach(Collider own in body.GetComponentsInChildren<Collider>())
			{
				if(own.isTrigger || !Live(own) || own.attachedRigidbody != body)
					continue;
				foreach(Collider other in LiveColliders())
				{
					Bounds a = own.bounds, b = other.bounds;
					float lift = b.max.y - a.min.y;
					if(other.isTrigger || other.attachedRigidbody != null || ignoredLayers[own.gameObject.layer & 31, other.gameObject.layer & 31]
						|| lift <= 0f || lift > fall + 1e-4f || a.max.x <= b.min.x || a.min.x >= b.max.x || a.max.z <= b.min.z || a.min.z >= b.max.z)
						continue;
					body.transform.position += new Vector3(0f, lift, 0f);
					body.velocity = new Vector3(body.velocity.x, 0f, body.velocity.z);
					return;
				}
			}
		}

		/// <summary>
		/// Only enter and exit messages are sent, unlike Unity, which also sends OnTriggerStay each
		/// step while a pair overlaps.
		/// </summary>
		static void DetectTriggers()
		{
			List<Collider> colliders = LiveColliders();
			Bounds[] boxes = new Bounds[colliders.Count];
			Rigidbody[] bodies = new Rigidbody[colliders.Count];
			for(int i = 0; i < colliders.Count; i++)
			{
				boxes[i] = colliders[i].bounds;
				bodies[i] = colliders[i].attachedRigidbody;
			}

			HashSet<ColliderPair> now = new HashSet<ColliderPair>();
			List<ColliderPair> entered = new List<ColliderPair>();
			for(int i = 0; i < colliders.Count; i++)
			{
				for(int j = i + 1; j < colliders.Count; j++)
				{
					Collider a = colliders[i], b = colliders[j];
					if(!a.isTrigger && !b.isTrigger)
						continue;
					if(bodies[i] == null && bodies[j] == null)
						continue;
					if(bodies[i] != null && bodies[i] == bodies[j])
						continue;
					if(ignoredLayers[a.gameObject.layer & 31, b.gameObject.layer & 31])
						continue;
					if(!boxes[i].Intersects(boxes[j]))
						continue;
					ColliderPair pair = new ColliderPair(a, b);
					now.Add(pair);
					if(!overlapping.Contains(pair))
						entered.Add(pair);
				}
			}

			List<ColliderPair> exited = new List<ColliderPair>();
			foreach(ColliderPair pair in overlapping)
				if(!now.Contains(pair) && Live(pair.a) && Live(pair.b))
					exited.Add(pair);
			overlapping = now;

			foreach(ColliderPair pair in entered)
				SendPair("OnTriggerEnter", pair);
			foreach(ColliderPair pair in exited)
				SendPair("OnTriggerExit", pair);
		}

		static bool Live(Collider collider)
		{
			return collider && collider.enabled && collider.gameObject.activeInHierarchy;
		}

		// As Unity: each collider's object hears about the other, and so does its rigidbody's object when that is another one.
		static void SendPair(string message, ColliderPair pair)
		{
			Send(message, pair.a, pair.b);
			Send(message, pair.b, pair.a);
		}

		static void Send(string message, Collider receiver, Collider other)
		{
			if(!receiver)
				return;
			GameObject target = receiver.gameObject;
			target.SendMessage(message, other, SendMessageOptions.DontRequireReceiver);
			Rigidbody body = receiver.attachedRigidbody;
			if(body != null && body.gameObject != target)
				body.gameObject.SendMessage(message, other, SendMessageOptions.DontRequireReceiver);
		}

		struct ColliderPair : IEquatable<ColliderPair>
		{
			public readonly Collider a;
			public readonly Collider b;

			public ColliderPair(Collider first, Collider second)
			{
				bool ordered = first.GetInstanceID() < second.GetInstanceID();
				a = ordered ? first : second;
				b = ordered ? second : first;
			}

			public bool Equals(ColliderPair other)
			{
				return ReferenceEquals(a, other.a) && ReferenceEquals(b, other.b);
			}

			public override bool Equals(object obj)
			{
				return obj is ColliderPair && Equals((ColliderPair)obj);
			}

			public override int GetHashCode()
			{
				return a.GetInstanceID() * 397 ^ b.GetInstanceID();
			}
		}
	}
}
