// Stand-in for Unity's physics simulation step (part of UnityEngine.Physics): moves rigidbodies under gravity, holds joints, keeps bodies out of static colliders, and sends trigger and collision messages between overlapping colliders.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public partial class Physics
    {
        /// <summary>A pair of colliders that overlapped at the last step, keyed by their instance ids (lower first).</summary>
        private sealed class Contact
        {
            public Collider A, B;
            public bool IsTrigger;
        }

        private struct Entry
        {
            public Collider Collider;
            public Bounds Box;
            public Rigidbody Body;
        }

        private static readonly Dictionary<(int, int), Contact> _contacts = new Dictionary<(int, int), Contact>();

        static Physics()
        {
            Stubs.Engine.FixedTick += Simulate;
            Stubs.Engine.OnReset(() =>
            {
                _contacts.Clear();
                Stubs.PhysicsHost.ResetSettings();
            });
        }

        /// <summary>Touching this makes sure the simulation is hooked to the fixed step (runs the static constructor).</summary>
        internal static void EnsureRunning() { }

        /// <summary>How fast sliding on a surface below slows a body (m/s², as a friction of 0.6 under gravity), and its spin (per second).</summary>
        private const float FloorFriction = 6f, FloorSpinDamping = 10f;
        private const int JointIterations = 4;

        /// <summary>How far a body is left inside a surface it rests on, so that the contact holds from step to step.</summary>
        private const float Skin = 0.001f;

        /// <summary>
        /// One fixed step: speed up every non-kinematic body (forces, gravity) and move it; pull each joint's anchor
        /// onto its connected body; push bodies out of static colliders; then report contacts that began, continue
        /// or ended. A plain solver: bodies meet only static colliders (no rigidbody, not triggers); one body passes
        /// through another and only hears of the contact.
        /// </summary>
        internal static void Simulate(float dt)
        {
            List<Joint> joints = Stubs.Engine.Live<Joint>();
            foreach (Joint joint in joints)
            {
                Rigidbody body = joint.GetComponent<Rigidbody>();
                if (!joint.connectedAnchorSet && body != null && joint.connectedBody != null)
                {
                    joint.connectedAnchor = joint.connectedBody.transform.InverseTransformPoint(body.transform.TransformPoint(joint.anchor));
                    joint.connectedAnchorSet = true;
                }
            }
            List<Rigidbody> simulated = Move(dt);
            for (int i = 0; i < JointIterations; i++)
                foreach (Joint joint in joints)
                    HoldJoint(joint, dt);
            PushOutOfStatics(dt, joints);
            Place(simulated, body => body.transform.position + body.solverShift, body => body.solverShift != Vector3.zero || body.IsMoving);
            UpdateContacts();
        }

        /// <summary>Every simulated body goes to where its velocity and spin take it; the simulated bodies are returned.</summary>
        private static List<Rigidbody> Move(float dt)
        {
            var simulated = new List<Rigidbody>();
            foreach (Rigidbody body in Stubs.Engine.Live<Rigidbody>())
            {
                if (!body.gameObject.activeInHierarchy || !body.Accelerate(dt, Stubs.PhysicsHost.Gravity)) continue;
                body.solverShift = Vector3.zero;
                simulated.Add(body);
            }
            var spins = new Dictionary<Rigidbody, Quaternion>();
            foreach (Rigidbody body in simulated)
                if (body.IsMoving) spins[body] = body.NextRotation(dt);
            Place(simulated, body => body.transform.position + body.velocity * dt, body => body.IsMoving, spins);
            return simulated;
        }

        /// <summary>
        /// Sets the chosen bodies' world poses, all taken before any is set, parents first, so that a body is not also
        /// moved by a parent body (as a ragdoll's bones); a body left out (at rest) keeps to its parent.
        /// </summary>
        private static void Place(List<Rigidbody> bodies, Func<Rigidbody, Vector3> position, Func<Rigidbody, bool> chosen, Dictionary<Rigidbody, Quaternion> rotations = null)
        {
            var poses = new List<(int depth, Rigidbody body, Vector3 position)>();
            foreach (Rigidbody body in bodies)
            {
                if (!chosen(body)) continue;
                int depth = 0;
                for (Transform t = body.transform.parent; t != null; t = t.parent) depth++;
                poses.Add((depth, body, position(body)));
            }
            poses.Sort((a, b) => a.depth.CompareTo(b.depth));
            foreach (var pose in poses)
            {
                if (rotations != null && rotations.TryGetValue(pose.body, out Quaternion rotation))
                    pose.body.transform.SetPositionAndRotation(pose.position, rotation);
                else
                    pose.body.transform.position = pose.position;
            }
        }

        private static bool IsSimulated(Rigidbody body) => IsDynamic(body) && body.gameObject.activeInHierarchy;

        /// <summary>
        /// Moves the body and the connected body (by their masses) so the anchor meets its place on the connected
        /// body; their velocities take the correction. Moves are kept as each body's solverShift until the step ends.
        /// </summary>
        private static void HoldJoint(Joint joint, float dt)
        {
            Rigidbody body = joint.GetComponent<Rigidbody>(), other = joint.connectedBody;
            if (!joint.connectedAnchorSet || !IsSimulated(body) || other == null) return;
            bool both = IsSimulated(other);
            Vector3 error = other.transform.TransformPoint(joint.connectedAnchor) + (both ? other.solverShift : Vector3.zero)
                - body.transform.TransformPoint(joint.anchor) - body.solverShift;
            if (error.sqrMagnitude < 1e-10f) return;
            float share = both ? other.mass / (body.mass + other.mass) : 1f;
            Shift(body, error * share, dt);
            if (both) Shift(other, -error * (1f - share), dt);
        }

        private static void Shift(Rigidbody body, Vector3 delta, float dt)
        {
            body.solverShift += delta;
            body.velocity += delta / dt;
        }

        /// <summary>
        /// Each collider of a simulated body that overlaps a static collider (of a layer it collides with) is pushed out along the axis of least
        /// penetration (not on an axis its constraints freeze), and the body's velocity into that surface is dropped.
        /// A body resting on a surface below, and the bodies jointed to it (whose weight it carries), slow their sliding
        /// and spin, so they come to rest.
        /// </summary>
        private static void PushOutOfStatics(float dt, List<Joint> joints)
        {
            var grounded = new HashSet<Rigidbody>();
            var statics = new List<(Bounds box, int layer)>();
            var solids = new List<(Bounds box, int layer, Rigidbody body)>();
            foreach (Collider collider in Stubs.Engine.Live<Collider>())
            {
                if (!collider.IsLive || collider.isTrigger) continue;
                Rigidbody body = collider.attachedRigidbody;
                if (body == null) statics.Add((collider.WorldBounds(), collider.gameObject.layer));
                else if (IsSimulated(body)) solids.Add((collider.WorldBounds(), collider.gameObject.layer, body));
            }
            foreach (var (solid, layer, body) in solids)
            {
                foreach (var (wall, wallLayer) in statics)
                {
                    if (Stubs.PhysicsHost.IgnoresLayers(layer, wallLayer)) continue;
                    Bounds box = new Bounds(solid.center + body.solverShift, solid.size);
                    if (!box.Intersects(wall)) continue;
                    int axis = -1;
                    float depth = float.PositiveInfinity;
                    for (int a = 0; a < 3; a++)
                    {
                        float d = Math.Min(Axis(box.max, a), Axis(wall.max, a)) - Math.Max(Axis(box.min, a), Axis(wall.min, a));
                        if (!body.Frozen(a) && d < depth)
                        {
                            depth = d;
                            axis = a;
                        }
                    }
                    if (axis < 0) continue;
                    float side = Axis(box.center, axis) >= Axis(wall.center, axis) ? 1f : -1f;
                    Vector3 normal = axis == 0 ? new Vector3(side, 0f, 0f) : axis == 1 ? new Vector3(0f, side, 0f) : new Vector3(0f, 0f, side);
                    body.solverShift += normal * Math.Max(0f, depth - Skin);
                    float into = Vector3.Dot(body.velocity, normal);
                    if (into < 0f) body.velocity -= normal * into;
                    if (axis == 1 && side > 0f) grounded.Add(body);
                }
            }
            for (int i = 0; i < JointIterations; i++)
                foreach (Joint joint in joints)
                {
                    Rigidbody body = joint.GetComponent<Rigidbody>(), other = joint.connectedBody;
                    if (!IsSimulated(body) || !IsSimulated(other) || grounded.Contains(body) == grounded.Contains(other)) continue;
                    grounded.Add(body);
                    grounded.Add(other);
                }
            foreach (Rigidbody body in grounded)
            {
                Vector3 v = body.velocity;
                float speed = new Vector3(v.x, 0f, v.z).magnitude, slowed = Math.Max(0f, speed - FloorFriction * dt);
                body.velocity = speed > 0f ? new Vector3(v.x * slowed / speed, v.y, v.z * slowed / speed) : v;
                body.angularVelocity *= Math.Max(0f, 1f - FloorSpinDamping * dt);
            }
        }

        private static void UpdateContacts()
        {
            var entries = new List<Entry>();
            foreach (Collider collider in Stubs.Engine.Live<Collider>())
            {
                if (collider.IsLive)
                    entries.Add(new Entry { Collider = collider, Box = collider.WorldBounds(), Body = collider.attachedRigidbody });
            }
            entries.Sort((a, b) => a.Box.min.x.CompareTo(b.Box.min.x));

            // Sweep along x: only boxes whose x ranges meet are tested further.
            var current = new Dictionary<(int, int), Contact>();
            for (int i = 0; i < entries.Count; i++)
            {
                Entry a = entries[i];
                float maxX = a.Box.max.x;
                for (int j = i + 1; j < entries.Count && entries[j].Box.min.x <= maxX; j++)
                {
                    Entry b = entries[j];
                    if (!a.Box.Intersects(b.Box)) continue;
                    if (!Interacts(a, b, out bool isTrigger)) continue;

                    int idA = a.Collider.GetInstanceID(), idB = b.Collider.GetInstanceID();
                    var key = idA < idB ? (idA, idB) : (idB, idA);
                    current[key] = idA < idB
                        ? new Contact { A = a.Collider, B = b.Collider, IsTrigger = isTrigger }
                        : new Contact { A = b.Collider, B = a.Collider, IsTrigger = isTrigger };
                }
            }

            var began = new List<Contact>();
            var stayed = new List<Contact>();
            var ended = new List<Contact>();
            foreach (var pair in current)
            {
                if (_contacts.TryGetValue(pair.Key, out Contact before) && before.IsTrigger == pair.Value.IsTrigger)
                    stayed.Add(pair.Value);
                else
                    began.Add(pair.Value);
            }
            foreach (var pair in _contacts)
            {
                if (!current.TryGetValue(pair.Key, out Contact now) || now.IsTrigger != pair.Value.IsTrigger)
                    ended.Add(pair.Value);
            }
            _contacts.Clear();
            foreach (var pair in current) _contacts[pair.Key] = pair.Value;

            // Messages go out after the whole step, as Unity reports contacts after simulating.
            foreach (Contact c in ended)
                if (c.IsTrigger) SendTrigger(c, "OnTriggerExit");
            foreach (Contact c in began)
            {
                if (c.IsTrigger) SendTrigger(c, "OnTriggerEnter");
                else SendCollisionEnter(c.A, c.B);
            }
            foreach (Contact c in stayed)
                if (c.IsTrigger) SendTrigger(c, "OnTriggerStay");
        }

        /// <summary>
        /// Unity's rules for which overlaps are reported: never two colliders of the same body, not
        /// when the layer pair is set to ignore; a trigger needs a rigidbody on either side; a
        /// collision needs a non-kinematic rigidbody on either side.
        /// </summary>
        private static bool Interacts(Entry a, Entry b, out bool isTrigger)
        {
            isTrigger = a.Collider.isTrigger || b.Collider.isTrigger;
            if (a.Body == null && b.Body == null) return false;
            if (a.Body != null && a.Body == b.Body) return false;
            if (Stubs.PhysicsHost.IgnoresLayers(a.Collider.gameObject.layer, b.Collider.gameObject.layer)) return false;
            if (isTrigger) return true;
            return IsDynamic(a.Body) || IsDynamic(b.Body);
        }

        private static bool IsDynamic(Rigidbody body) => body != null && !body.isKinematic;

        /// <summary>The velocity a body met the others with in this step (zero for static or kinematic ones).</summary>
        private static Vector3 MovingVelocity(Rigidbody body) => IsDynamic(body) ? body.stepVelocity : Vector3.zero;

        /// <summary>
        /// Both sides hear it. A collider switched off (or on a deactivated object) ends its contacts
        /// with an exit; a destroyed one ends them silently, as the other side could not use it.
        /// </summary>
        private static void SendTrigger(Contact c, string message)
        {
            if (c.A == null || c.B == null) return;
            SendToColliderAndBody(c.A, message, c.B);
            SendToColliderAndBody(c.B, message, c.A);
        }

        /// <summary>Unity sends contact messages to the collider's object and to its rigidbody's object when that is another one.</summary>
        internal static void SendToColliderAndBody(Collider receiver, string message, object argument, Rigidbody body = null)
        {
            GameObject own = receiver.gameObject;
            GameObject bodyObject = (body ?? receiver.attachedRigidbody)?.gameObject;
            if (own != null && own.activeInHierarchy)
                Stubs.Engine.SendMessageToObject(own, message, argument);
            if (bodyObject != null && bodyObject != own && bodyObject.activeInHierarchy)
                Stubs.Engine.SendMessageToObject(bodyObject, message, argument);
        }

        /// <summary>
        /// Builds the two mirrored Collision reports of a contact that just began and sends them.
        /// Seen from A: relativeVelocity = B's velocity - A's velocity; the contact normal points
        /// from B to A along the axis on which the boxes met; A's impulse is the reduced mass
        /// (a static or kinematic side counts as infinitely heavy) times the closing speed along
        /// that normal; the contact point is the centre of the boxes' overlap.
        /// </summary>
        private static void SendCollisionEnter(Collider a, Collider b)
        {
            Bounds boxA = a.WorldBounds(), boxB = b.WorldBounds();
            Rigidbody bodyA = a.attachedRigidbody, bodyB = b.attachedRigidbody;
            Vector3 relative = MovingVelocity(bodyB) - MovingVelocity(bodyA);

            int axis = MeetingAxis(boxA, boxB, relative);
            float side = Axis(boxA.center, axis) >= Axis(boxB.center, axis) ? 1f : -1f;
            Vector3 normal = axis == 0 ? new Vector3(side, 0f, 0f) : axis == 1 ? new Vector3(0f, side, 0f) : new Vector3(0f, 0f, side);

            float massA = IsDynamic(bodyA) ? bodyA.mass : float.PositiveInfinity;
            float massB = IsDynamic(bodyB) ? bodyB.mass : float.PositiveInfinity;
            float reducedMass = float.IsPositiveInfinity(massA) ? massB
                : float.IsPositiveInfinity(massB) ? massA
                : massA * massB / (massA + massB);
            Vector3 impulse = normal * (reducedMass * Math.Abs(Axis(relative, axis)));

            Vector3 point = OverlapCentre(boxA, boxB);
            var toA = new Collision(b, bodyB, relative, impulse, new[] { new ContactPoint(point) });
            var toB = new Collision(a, bodyA, -relative, -impulse, new[] { new ContactPoint(point) });
            SendToColliderAndBody(a, "OnCollisionEnter", toA, bodyA);
            if (b != null) SendToColliderAndBody(b, "OnCollisionEnter", toB, bodyB);
        }

        /// <summary>
        /// The axis on which the two boxes started to overlap: with relative motion, the one whose
        /// overlap began most recently (smallest overlap / closing speed); without, the one of least overlap.
        /// </summary>
        private static int MeetingAxis(Bounds a, Bounds b, Vector3 relative)
        {
            int best = 1;
            float bestTime = float.PositiveInfinity, bestDepth = float.PositiveInfinity;
            bool moving = relative.sqrMagnitude > 1e-8f;
            for (int axis = 0; axis < 3; axis++)
            {
                float depth = Math.Min(Axis(a.max, axis), Axis(b.max, axis)) - Math.Max(Axis(a.min, axis), Axis(b.min, axis));
                if (moving)
                {
                    float speed = Math.Abs(Axis(relative, axis));
                    if (speed < 1e-6f) continue;
                    float time = depth / speed;
                    if (time < bestTime)
                    {
                        bestTime = time;
                        best = axis;
                    }
                }
                else if (depth < bestDepth)
                {
                    bestDepth = depth;
                    best = axis;
                }
            }
            return best;
        }

        internal static Vector3 OverlapCentre(Bounds a, Bounds b)
        {
            Vector3 lo = new Vector3(Math.Max(a.min.x, b.min.x), Math.Max(a.min.y, b.min.y), Math.Max(a.min.z, b.min.z));
            Vector3 hi = new Vector3(Math.Min(a.max.x, b.max.x), Math.Min(a.max.y, b.max.y), Math.Min(a.max.z, b.max.z));
            return (lo + hi) * 0.5f;
        }
    }
}
