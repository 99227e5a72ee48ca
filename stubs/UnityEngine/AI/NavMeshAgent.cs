// Stand-in for UnityEngine.AI.NavMeshAgent (Unity navigation): walks its object along the path's corners at its speed each frame, turning to face where it goes;
// switched on again, it is put down on the surface below it (the top of a static collider), as Unity places an agent on its NavMesh.
using System;
using System.Collections.Generic;
using Stubs;

namespace UnityEngine.AI
{
    public sealed class NavMeshAgent : Behaviour
    {
        /// <summary>Unity's default turning speed of an agent, degrees per second.</summary>
        private const float TurnSpeed = 120f;

        private float _speed = 3.5f;
        private int _avoidancePriority = 50;
        private Vector3 _velocity;

        // Corners still to reach, in order. Null when the agent has no path.
        private List<Vector3> _corners;

        // False while the agent is switched off; switched on again, it is put down on the surface below.
        private bool _placed;

        static NavMeshAgent()
        {
            Engine.FrameTick += Tick;
        }

        internal override void OnStubAwake()
        {
            base.OnStubAwake();
            // A new or cloned agent starts without a path of its own.
            _corners = null;
            _velocity = Vector3.zero;
            _placed = true;
        }

        /// <summary>Units per second along the path.</summary>
        public float speed
        {
            get => _speed;
            set => _speed = value;
        }

        /// <summary>Kept only: there is no avoidance between agents.</summary>
        public int avoidancePriority
        {
            get => _avoidancePriority;
            set => _avoidancePriority = value;
        }

        /// <summary>The agent's current motion (zero when it is not walking).</summary>
        public Vector3 velocity
        {
            get => _velocity;
            set => _velocity = value;
        }

        public bool hasPath => _corners != null && _corners.Count > 0;

        /// <summary>There are no off-mesh links.</summary>
        public bool isOnOffMeshLink => false;

        /// <summary>
        /// Get: the current position followed by the corners still ahead (empty without a path).
        /// Set: follow a copy of the given path; ignored unless the agent is active and enabled (as Unity).
        /// </summary>
        public NavMeshPath path
        {
            get
            {
                var result = new NavMeshPath();
                if (hasPath)
                {
                    var points = new List<Vector3> { transform.position };
                    points.AddRange(_corners);
                    result.SetCorners(points.ToArray());
                }
                return result;
            }
            set
            {
                if (value == null || !isActiveAndEnabled) return;
                Vector3[] points = value.CornersNoCopy;
                // The first corner is where the path starts, i.e. (about) where the agent stands.
                _corners = points.Length > 1 ? new List<Vector3>(points[1..]) : null;
            }
        }

        private static void Tick(float deltaTime)
        {
            foreach (NavMeshAgent agent in Engine.Live<NavMeshAgent>())
                agent.Walk(deltaTime);
        }

        /// <summary>Moves the agent down onto the highest top of a static collider (not a trigger, no rigidbody) under it.</summary>
        private void PutDownOnSurface()
        {
            Vector3 position = transform.position;
            float? top = null;
            foreach (Collider collider in Engine.Live<Collider>())
            {
                if (!collider.IsLive || collider.isTrigger || collider.attachedRigidbody != null) continue;
                Bounds box = collider.WorldBounds();
                if (position.x < box.min.x || position.x > box.max.x || position.z < box.min.z || position.z > box.max.z) continue;
                if (box.max.y <= position.y && (top == null || box.max.y > top)) top = box.max.y;
            }
            if (top != null) transform.position = new Vector3(position.x, top.Value, position.z);
        }

        /// <summary>One frame of walking: straight towards the next corner, on to the following ones, stop at the last.</summary>
        private void Walk(float deltaTime)
        {
            if (!isActiveAndEnabled)
            {
                // Switching an agent off drops its path.
                _corners = null;
                _velocity = Vector3.zero;
                _placed = false;
                return;
            }
            if (!_placed)
            {
                _placed = true;
                PutDownOnSurface();
            }
            if (!hasPath || deltaTime <= 0f)
            {
                if (!hasPath) _velocity = Vector3.zero;
                return;
            }

            Vector3 start = transform.position;
            Vector3 position = start;
            float budget = _speed * deltaTime;
            while (_corners.Count > 0 && budget > 0f)
            {
                Vector3 target = _corners[0];
                float distance = Vector3.Distance(position, target);
                if (distance <= budget)
                {
                    position = target;
                    budget -= distance;
                    _corners.RemoveAt(0);
                }
                else
                {
                    position += (target - position) / distance * budget;
                    budget = 0f;
                }
            }

            Vector3 moved = position - start;
            _velocity = moved / deltaTime;
            if (_corners.Count == 0)
            {
                // Arrived: the path is done.
                _corners = null;
                _velocity = Vector3.zero;
            }
            transform.position = position;

            // Turns towards the direction of travel (only while actually moving, as a stopped agent does not steer).
            Vector3 heading = moved;
            heading.y = 0f;
            if (heading.sqrMagnitude > 1e-8f)
                transform.rotation = Quaternion.RotateTowards(transform.rotation, Quaternion.LookRotation(heading), TurnSpeed * deltaTime);
        }
    }
}
