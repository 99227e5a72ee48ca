// Stand-in for UnityEngine.Rigidbody (Unity physics): a body moved each fixed step by its velocity and spin; forces and gravity change those; the simulation step keeps it out of static colliders.
using System;

namespace UnityEngine
{
    public class Rigidbody : Component
    {
        /// <summary>Unity's default spin damping (angularDrag); linear drag defaults to 0, so there is none.</summary>
        private const float AngularDrag = 0.05f;

        private Vector3 _velocity;
        private Vector3 _angularVelocity;
        private bool _isKinematic;
        private bool _useGravity = true;
        private float _mass = 1f;
        private float _maxAngularVelocity = 7f;
        private RigidbodyConstraints _constraints = RigidbodyConstraints.None;

        // Forces added since the last step, applied by the next one (as Unity applies them during simulation).
        private Vector3 _pendingVelocityChange;
        private Vector3 _pendingAcceleration;
        private Vector3 _pendingAngularVelocityChange;
        private Vector3 _pendingAngularAcceleration;

        /// <summary>World-space velocity, units per second.</summary>
        public Vector3 velocity
        {
            get => _velocity;
            set => _velocity = value;
        }

        /// <summary>World-space spin, radians per second (limited to maxAngularVelocity when simulated).</summary>
        public Vector3 angularVelocity
        {
            get => _angularVelocity;
            set => _angularVelocity = value;
        }

        /// <summary>A kinematic body is not moved by the simulation nor by forces.</summary>
        public bool isKinematic
        {
            get => _isKinematic;
            set => _isKinematic = value;
        }

        public bool useGravity
        {
            get => _useGravity;
            set => _useGravity = value;
        }

        public float mass
        {
            get => _mass;
            set => _mass = Math.Max(value, 1e-7f);
        }

        public float maxAngularVelocity
        {
            get => _maxAngularVelocity;
            set => _maxAngularVelocity = value;
        }

        public RigidbodyConstraints constraints
        {
            get => _constraints;
            set => _constraints = value;
        }

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            switch (mode)
            {
                case ForceMode.Force: _pendingAcceleration += force / _mass; break;
                case ForceMode.Acceleration: _pendingAcceleration += force; break;
                case ForceMode.Impulse: _pendingVelocityChange += force / _mass; break;
                case ForceMode.VelocityChange: _pendingVelocityChange += force; break;
            }
        }

        /// <summary>AddForce with the force given in the body's local axes.</summary>
        public void AddRelativeForce(Vector3 force, ForceMode mode = ForceMode.Force) =>
            AddForce(transform.rotation * force, mode);

        /// <summary>Torque; the body is treated as having a moment of inertia equal to its mass on every axis.</summary>
        public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force)
        {
            switch (mode)
            {
                case ForceMode.Force: _pendingAngularAcceleration += torque / _mass; break;
                case ForceMode.Acceleration: _pendingAngularAcceleration += torque; break;
                case ForceMode.Impulse: _pendingAngularVelocityChange += torque / _mass; break;
                case ForceMode.VelocityChange: _pendingAngularVelocityChange += torque; break;
            }
        }

        /// <summary>
        /// One fixed step's change of speed: pending forces, gravity (when useGravity) and spin damping.
        /// Returns false for a kinematic body, which the simulation does not move.
        /// </summary>
        internal bool Accelerate(float dt, Vector3 gravity)
        {
            Vector3 dv = _pendingVelocityChange + _pendingAcceleration * dt;
            Vector3 dw = _pendingAngularVelocityChange + _pendingAngularAcceleration * dt;
            _pendingVelocityChange = _pendingAcceleration = Vector3.zero;
            _pendingAngularVelocityChange = _pendingAngularAcceleration = Vector3.zero;
            if (_isKinematic) return false;

            _velocity += dv;
            _angularVelocity += dw;
            if (_useGravity) _velocity += gravity * dt;
            _angularVelocity *= 1f / (1f + AngularDrag * dt);
            if (_angularVelocity.magnitude > _maxAngularVelocity)
                _angularVelocity = _angularVelocity.normalized * _maxAngularVelocity;
            if (_angularVelocity.sqrMagnitude < 1e-6f) _angularVelocity = Vector3.zero;

            ApplyConstraints();
            stepVelocity = _velocity;
            return true;
        }

        /// <summary>The velocity the body moved with in the last step, before the solver dropped any of it (what contacts report).</summary>
        internal Vector3 stepVelocity;

        /// <summary>How far the solver moves the body in this step after its velocity did (joints, static colliders).</summary>
        internal Vector3 solverShift;

        /// <summary>Where the spin turns the body in dt, from its world rotation now.</summary>
        internal Quaternion NextRotation(float dt)
        {
            float spin = _angularVelocity.magnitude;
            return spin > 0f ? Quaternion.AngleAxis(spin * dt * Mathf.Rad2Deg, _angularVelocity) * transform.rotation : transform.rotation;
        }

        internal bool IsMoving => _velocity.sqrMagnitude > 0f || _angularVelocity.sqrMagnitude > 0f;

        /// <summary>Whether the constraints hold the position on an axis (0 = x, 1 = y, 2 = z).</summary>
        internal bool Frozen(int axis) =>
            (_constraints & (axis == 0 ? RigidbodyConstraints.FreezePositionX : axis == 1 ? RigidbodyConstraints.FreezePositionY : RigidbodyConstraints.FreezePositionZ)) != 0;

        private void ApplyConstraints()
        {
            RigidbodyConstraints c = _constraints;
            if ((c & RigidbodyConstraints.FreezePositionX) != 0) _velocity.x = 0f;
            if ((c & RigidbodyConstraints.FreezePositionY) != 0) _velocity.y = 0f;
            if ((c & RigidbodyConstraints.FreezePositionZ) != 0) _velocity.z = 0f;
            if ((c & RigidbodyConstraints.FreezeRotationX) != 0) _angularVelocity.x = 0f;
            if ((c & RigidbodyConstraints.FreezeRotationY) != 0) _angularVelocity.y = 0f;
            if ((c & RigidbodyConstraints.FreezeRotationZ) != 0) _angularVelocity.z = 0f;
        }

        internal override void OnStubAwake()
        {
            base.OnStubAwake();
            Physics.EnsureRunning();
        }
    }
}
