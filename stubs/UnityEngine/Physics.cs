// Stand-in for the engine's physics (the engine cannot run here): bodies that move by their forces
// and wheels, wheels that find the ground by a ray, and ray casts against axis-aligned boxes.
// Flat ground only: no gravity, no collisions between bodies, turning only about the vertical axis.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class PhysicMaterial : Object
	{
		public float dynamicFriction = 0.6f;
		public float staticFriction = 0.6f;
		public PhysicMaterial(string name) { this.name = name; }
	}

	public class Collider : Component
	{
		public PhysicMaterial material;
	}

	// A box along the world axes: the transform's position plus center, sized by size and scale.
	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;
	}

	public struct RaycastHit
	{
		public Vector3 point;
		public Vector3 normal;
		public float distance;
		public Collider collider;
		public Transform transform { get { return collider ? collider.transform : null; } }
	}

	public struct WheelHit
	{
		public Vector3 point;
		public Vector3 normal;
		public Collider collider;
		public float force;
	}

	public struct WheelFrictionCurve
	{
		public float stiffness;
	}

	public struct JointSpring
	{
		public float spring;
	}

	public class Rigidbody : Component
	{
		public Vector3 velocity;
		public Vector3 angularVelocity;
		public float mass = 1;
		public float drag;
		public bool isKinematic;
		public bool freezeRotation;
		// The forces added since the last fixed step.
		public Vector3 force { get; internal set; }

		public void AddForce(Vector3 f) { force += f; }
		// The force moves the body; the turn it would give is not modelled.
		public void AddForceAtPosition(Vector3 f, Vector3 position) { force += f; }
		public Vector3 GetPointVelocity(Vector3 point) { return velocity + Vector3.Cross(angularVelocity, point - transform.position); }
	}

	public class WheelCollider : Collider
	{
		public float radius = 0.5f;
		public float suspensionDistance = 0.1f;
		public Vector3 center;
		public float steerAngle;
		public float motorTorque;
		public float brakeTorque;
		public float rpm;
		public WheelFrictionCurve forwardFriction = new WheelFrictionCurve { stiffness = 1 };
		public WheelFrictionCurve sidewaysFriction = new WheelFrictionCurve { stiffness = 1 };
		public JointSpring suspensionSpring = new JointSpring { spring = 5500 };

		// On the ground when a ray down from the wheel's centre meets a box within
		// suspensionDistance + radius; force is the body's weight shared among its wheels.
		public bool GetGroundHit(out WheelHit hit)
		{
			hit = new WheelHit();
			RaycastHit ray;
			if (!Physics.Raycast(transform.TransformPoint(center), -transform.up, out ray, suspensionDistance + radius))
				return false;
			hit.point = ray.point;
			hit.normal = ray.normal;
			hit.collider = ray.collider;
			Component body = FindBody(transform);
			if (body)
				hit.force = ((Rigidbody)body).mass * 9.81f / body.GetComponentsInChildren(typeof(WheelCollider)).Length;
			return true;
		}

		static Component FindBody(Transform t)
		{
			for (; t != null; t = t.parent)
				if (t.rigidbody)
					return t.rigidbody;
			return null;
		}
	}

	public static class Physics
	{
		// How fast sideways friction takes away sideways speed, per unit of stiffness and second.
		const float SidewaysGrip = 5f;

		public static bool Raycast(Ray ray, out RaycastHit hit) { return Raycast(ray.origin, ray.direction, out hit, Mathf.Infinity); }

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float distance)
		{
			hit = new RaycastHit();
			hit.distance = distance;
			direction = direction.normalized;
			bool found = false;
			foreach (BoxCollider box in (BoxCollider[])Object.FindObjectsOfType(typeof(BoxCollider))) {
				Vector3 half = Vector3.Scale(box.size, box.transform.lossyScale) * 0.5f, centre = box.transform.position + box.center;
				float near = float.NegativeInfinity, far = float.PositiveInfinity;
				int axis = 0;
				bool miss = false;
				for (int i = 0; i < 3; i++) {
					float o = i == 0 ? origin.x - centre.x : i == 1 ? origin.y - centre.y : origin.z - centre.z;
					float d = i == 0 ? direction.x : i == 1 ? direction.y : direction.z;
					float h = i == 0 ? half.x : i == 1 ? half.y : half.z;
					if (Math.Abs(d) < 1e-8f) {
						miss |= Math.Abs(o) > h;
						continue;
					}
					float t1 = (-h - o) / d, t2 = (h - o) / d;
					if (Math.Min(t1, t2) > near) {
						near = Math.Min(t1, t2);
						axis = i;
					}
					far = Math.Min(far, Math.Max(t1, t2));
				}
				if (miss || near > far || near < 0 || near > hit.distance)
					continue;
				found = true;
				hit.distance = near;
				hit.point = origin + direction * near;
				float sign = (axis == 0 ? direction.x : axis == 1 ? direction.y : direction.z) > 0 ? -1 : 1;
				hit.normal = new Vector3(axis == 0 ? sign : 0, axis == 1 ? sign : 0, axis == 2 ? sign : 0);
				hit.collider = box;
			}
			return found;
		}

		// One fixed step for every body in the scene.
		internal static void Step(float dt)
		{
			foreach (Rigidbody body in (Rigidbody[])Object.FindObjectsOfType(typeof(Rigidbody))) {
				Vector3 force = body.force;
				body.force = Vector3.zero;
				if (body.isKinematic)
					continue;
				Transform t = body.transform;
				Vector3 forward = t.forward, right = t.right;
				float speed = Vector3.Dot(body.velocity, forward), brake = 0, grip = 0, turn = 0, front = float.MinValue, back = float.MaxValue;
				List<WheelCollider> grounded = new List<WheelCollider>();
				foreach (WheelCollider wheel in (WheelCollider[])body.GetComponentsInChildren(typeof(WheelCollider))) {
					float z = t.InverseTransformPoint(wheel.transform.position).z;
					front = Math.Max(front, z);
					back = Math.Min(back, z);
					wheel.rpm = speed / (2 * Mathf.PI * wheel.radius) * 60;
					WheelHit hit;
					if (wheel.GetGroundHit(out hit))
						grounded.Add(wheel);
				}
				float wheelbase = front - back > 0.1f ? front - back : 1;
				foreach (WheelCollider wheel in grounded) {
					Vector3 along = Quaternion.AngleAxis(wheel.steerAngle, t.up) * wheel.transform.forward;
					force += along * (wheel.motorTorque / wheel.radius * wheel.forwardFriction.stiffness);
					brake += wheel.brakeTorque / wheel.radius;
					grip += wheel.sidewaysFriction.stiffness / grounded.Count;
					turn = Math.Abs(wheel.steerAngle) > Math.Abs(turn) ? wheel.steerAngle : turn;
				}
				Vector3 v = body.velocity + force / body.mass * dt;
				float forwardSpeed = Vector3.Dot(v, forward), slowed = Math.Max(0, Math.Abs(forwardSpeed) - brake / body.mass * dt) * Math.Sign(forwardSpeed);
				v += forward * (slowed - forwardSpeed);
				v -= right * (Vector3.Dot(v, right) * Mathf.Clamp01(grip * SidewaysGrip * dt));
				v *= 1 - Mathf.Clamp01(body.drag * dt);
				if (grounded.Count > 0) {
					v.y = 0;
					body.angularVelocity = new Vector3(0, speed * Mathf.Tan(turn * Mathf.Deg2Rad) / wheelbase, 0);
				}
				body.velocity = v;
				t.position += v * dt;
				if (!body.freezeRotation)
					t.rotation = Quaternion.AngleAxis(body.angularVelocity.y * Mathf.Rad2Deg * dt, Vector3.up) * t.rotation;
			}
		}
	}
}
