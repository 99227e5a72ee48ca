// The start program's engine part in every level, hooked to the frames by the MainLevel scene while its objects last:
// the GPU's blood coverage and the thieves' animation clip events.
using System;
using System.Collections.Generic;
using Stubs;
using UnityEngine;

namespace Example
{
    public sealed class LevelHost
    {
        /// <summary>The engine part of the level loaded last.</summary>
        public static LevelHost Current { get; private set; }

        /// <summary>Blood stains on the floor: each blood drop lands 0.3-1.5 m out from where it appears and paints one.</summary>
        public readonly List<Vector3> Stains = new List<Vector3>();

        const float StainPixels = 25f, Brush = 0.45f, FloorSize = 50f, StepTime = 0.45f, KickToDamage = 0.4f;
        readonly BloodMaster _blood;
        readonly System.Random _splash = new System.Random(6);
        HashSet<Dirt> _drops = new HashSet<Dirt>();
        int _dispatches;

        class Clips { public float step, kick = -1f; public int side = 1; }
        readonly Dictionary<Thief, Clips> _clips = new Dictionary<Thief, Clips>();

        LevelHost(BloodMaster blood) => _blood = blood;

        static readonly List<LevelHost> Hooked = new List<LevelHost>();
        static bool _attached;

        /// <summary>Puts the level's engine part on the frames, once and first (before the stand-ins that join on first use,
        /// so that a frame runs its parts in the same order whatever ran before).</summary>
        public static void Attach()
        {
            if (_attached) return;
            _attached = true;
            Engine.FrameTick += _ => { foreach (var host in Hooked.ToArray()) host.Frame(); };
            Engine.OnReset(Hooked.Clear);
        }

        /// <summary>Hooks the engine part of a level being built; it drops out once that level's blood camera is gone (the
        /// level unloaded) or the engine is reset.</summary>
        public static void Hook(BloodMaster blood)
        {
            Attach();
            Hooked.Add(Current = new LevelHost(blood));
        }

        // Runs after each frame's Update.
        void Frame()
        {
            if (_blood == null)
            {
                Hooked.Remove(this);
                return;
            }
            Gpu();
            AnimationEvents(Time.deltaTime);
        }

        /// <summary>
        /// The blood camera paints a stain for each blood drop that turns up and the vacuum's brush erases the stains it
        /// passes; when BloodMaster dispatched SumMain this frame, the kernel leaves the covered pixels of each band of 64
        /// canvas rows in the group-sum buffer.
        /// </summary>
        void Gpu()
        {
            if (_blood.shader == null || Player.Instance == null) return;
            var drops = new HashSet<Dirt>();
            foreach (var dirt in Engine.Live<Dirt>())
            {
                if (dirt._type != Dirt.DirtType.blood || !dirt.gameObject.activeInHierarchy) continue;
                drops.Add(dirt);
                if (_drops.Contains(dirt)) continue;
                double angle = _splash.NextDouble() * 2 * Math.PI, distance = 0.3 + _splash.NextDouble() * 1.2;
                Stains.Add(OnFloor(dirt.transform.position) + new Vector3((float)(Math.Cos(angle) * distance), 0, (float)(Math.Sin(angle) * distance)));
            }
            _drops = drops;
            var brush = OnFloor(Player.Instance.transform.position);
            Stains.RemoveAll(s => Vector3.Distance(s, brush) < Brush);
            if (RenderHost.DispatchCount(_blood.shader) == _dispatches) return;
            _dispatches = RenderHost.DispatchCount(_blood.shader);
            var buffer = (ComputeBuffer)RenderHost.Bound(_blood.shader, "GroupSumBuffer");
            var sums = new uint[buffer.count];
            foreach (var stain in Stains)
                sums[Mathf.Clamp((int)((stain.z / FloorSize + 0.5f) * sums.Length), 0, sums.Length - 1)] += (uint)StainPixels;
            buffer.SetData(sums);
        }

        /// <summary>A thief's clips, as its Animator would play them: while its agent walks, a FootStep event every 0.45 s,
        /// feet in turn; a kick's Damage event 0.4 s after the "kick" trigger. A disabled Animator (a ragdoll) plays none.</summary>
        void AnimationEvents(float dt)
        {
            foreach (var thief in Engine.Live<Thief>())
            {
                if (!thief.gameObject.activeInHierarchy) continue;
                if (!_clips.TryGetValue(thief, out var clips)) _clips[thief] = clips = new Clips();
                var model = thief.Anims.gameObject;
                if (!thief.Anims.isActiveAndEnabled)
                {
                    clips.kick = -1f;
                    continue;
                }
                if (thief.Agent.enabled && thief.Agent.velocity.magnitude > 0.1f && (clips.step += dt) >= StepTime)
                {
                    clips.step = 0f;
                    Engine.SendMessageToObject(model, "FootStep", clips.side = -clips.side);
                }
                if (AnimatorHost.IsTriggerPending(thief.Anims, "kick"))
                {
                    AnimatorHost.ConsumeTrigger(thief.Anims, "kick");
                    clips.kick = Time.time + KickToDamage;
                }
                if (clips.kick >= 0f && Time.time >= clips.kick)
                {
                    clips.kick = -1f;
                    Engine.SendMessageToObject(model, "Damage", null);
                }
            }
        }

        /// <summary>A point dropped onto the floor plane (y = 0).</summary>
        public static Vector3 OnFloor(Vector3 v) => new Vector3(v.x, 0, v.z);
    }
}
