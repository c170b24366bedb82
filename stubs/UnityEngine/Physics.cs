// Stand-in for the Unity engine's physics (UnityEngine), not rebuilt: plain bodies under gravity and
// forces, over a ground that is the plane y = 0. Every other contact is delivered by the player.
using System;
using System.Linq;

namespace UnityEngine
{
    public enum RigidbodyConstraints { None = 0, FreezeAll = 126 }

    public enum RigidbodyInterpolation { None, Interpolate, Extrapolate }

    public class Rigidbody : Component
    {
        public float mass = 1f;
        public float drag;
        public Vector3 velocity, angularVelocity;
        public bool useGravity = true, isKinematic, detectCollisions = true;
        public RigidbodyConstraints constraints;
        public RigidbodyInterpolation interpolation;
        public int solverIterations = 6, solverVelocityIterations = 1;
        Vector3 force, torque;
        internal bool grounded;

        public void AddForce(Vector3 f) => force += f;

        public void AddRelativeForce(Vector3 f) => force += transform.rotation * f;

        public void AddRelativeTorque(float x, float y, float z) => torque += transform.rotation * new Vector3(x, y, z);

        /// <summary>Pushes away from the point, which sits upwardsModifier below where it is given.</summary>
        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier)
        {
            var away = transform.position - (explosionPosition + Vector3.down * upwardsModifier);
            // This stub applies the full force anywhere inside the radius and none at radius zero
            // unless the body sits on the point. Unity weakens the force linearly with distance
            // and applies it undiminished when the radius is zero.
            if (away.magnitude <= explosionRadius) force += away.normalized * explosionForce;
        }

        public void Sleep()
        {
            velocity = angularVelocity = Vector3.zero;
        }

        /// <summary>
        /// This stub does nothing here because it keeps no sleep state, whereas Unity wakes a
        /// sleeping body.
        /// </summary>
        public void WakeUp()
        {
        }

        internal void Step(float dt, GameObject ground)
        {
            if (isKinematic || constraints == RigidbodyConstraints.FreezeAll)
            {
                force = torque = Vector3.zero;
                return;
            }
            float slow = Math.Max(0f, 1f - drag * dt);
            velocity = (velocity + (force / mass + (useGravity ? Vector3.down * 9.81f : Vector3.zero)) * dt) * slow;
            angularVelocity = (angularVelocity + torque / mass * dt) * slow;
            force = torque = Vector3.zero;
            var p = transform.position + velocity * dt;
            if (p.y <= 0f)
            {
                p.y = 0f;
                velocity.y = Math.Max(0f, velocity.y);
            }
            transform.position = p;
            float turn = angularVelocity.magnitude;
            if (turn > 0f) transform.rotation = Quaternion.AngleAxis(turn * dt * Mathf.Rad2Deg, angularVelocity) * transform.rotation;
            bool onGround = p.y <= 1e-4f;
            if (onGround != grounded && ground != null && detectCollisions)
                Engine.SendAll(gameObject, onGround ? "OnCollisionEnter" : "OnCollisionExit", new Collision(ground));
            grounded = onGround;
        }
    }

    public class Collider : Component
    {
        public bool enabled = true;
    }

    public class Collision
    {
        public Collider collider;
        public Transform transform;
        public GameObject gameObject;

        public Collision(GameObject other)
        {
            gameObject = other;
            transform = other.transform;
            collider = other.GetComponent<Collider>();
        }
    }

    public struct Ray
    {
        public Vector3 origin, direction;

        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            this.direction = direction.normalized;
        }
    }

    public struct RaycastHit
    {
        public float distance;
    }

    public static class Physics
    {
        /// <summary>Only the ground plane y = 0 can be hit.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo)
        {
            hitInfo = new RaycastHit();
            if (ray.origin.y < 0f || ray.direction.y >= 0f) return false;
            hitInfo.distance = ray.origin.y / -ray.direction.y;
            return true;
        }

        internal static void Step(float dt)
        {
            var ground = Engine.objects.FirstOrDefault(g => g.tag == "Ground" && g.activeInHierarchy);
            foreach (var go in Engine.objects.Where(g => g.activeInHierarchy).ToList())
                foreach (var body in go.components.OfType<Rigidbody>().ToList())
                    body.Step(dt, ground);
        }
    }
}
