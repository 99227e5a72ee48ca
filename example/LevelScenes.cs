// The start program's level scenes, built in code: "MainLevel" (the house, the vacuum, cameras, traps, the game system)
// and "Patrols" (the rooms the thieves rob, loaded additively by GameSystem).
using System.Linq;
using Moments;
using Selnevex;
using Stubs;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Rendering.PostProcessing;
using static Example.LevelKit;
using static Example.SceneKit;

namespace Example
{
    /// <summary>Where the rooms of GameAssets.RoomNames lie: four around the house centre (two more to the north if six are
    /// named), each with a window on its outer wall; the devices stand in the first four.</summary>
    public static class LevelLayout
    {
        /// <summary>
        /// This is the same array as GameAssets.RoomNames, with four names. Index r is Kitchen,
        /// Lounge, Bedroom, Bathroom for r = 0 to 3. Each index reads Centers and Outwards, so
        /// Names can hold at most six entries.
        /// </summary>
        public static readonly string[] Names = GameAssets.RoomNames;
        /// <summary>
        /// Each room is a 10 m square around its centre. The first four tile the area from −10 to
        /// 10 on x and z.
        /// </summary>
        static readonly Vector3[] Centers = { new(-5, 0, 5), new(5, 0, 5), new(-5, 0, -5), new(5, 0, -5), new(-5, 0, 15), new(5, 0, 15) };
        /// <summary>
        /// Room 0 faces west, room 1 east, rooms 2 and 3 south, and rooms 4 and 5 north.
        /// </summary>
        static readonly Vector3[] Outwards = { Vector3.left, Vector3.right, -Vector3.forward, -Vector3.forward, Vector3.forward, Vector3.forward };

        public static Vector3 Center(int room) => Centers[room];
        /// <summary>
        /// 5 m out along Outwards reaches the room's outer edge, then 1 m up. For room 1: (5,0,5) +
        /// (5,0,0) + (0,1,0) = (10,1,5).
        /// </summary>
        public static Vector3 Window(int room) => Centers[room] + Outwards[room] * 5f + Vector3.up;
        /// <summary>
        /// One metre past the window. For room 1 this is (11,0,5).
        /// </summary>
        public static Vector3 Spawn(int room) => Centers[room] + Outwards[room] * 6f;
        /// <summary>
        /// For room 1: (8.5,0,5), inside the room between the window and the centre.
        /// </summary>
        public static Vector3 Entrance(int room) => Centers[room] + Outwards[room] * 3.5f;
        /// <summary>
        /// Faces against Outwards, into the room, as the window frames and spawners need.
        /// </summary>
        public static Quaternion Inward(int room) => Quaternion.LookRotation(-Outwards[room]);

        /// <summary>Nodes 0 and 1 lie either side of the window half of the room, node 2 (the loot) deep inside.</summary>
        public static Vector3 Node(int room, int i) => i == 2
            ? Centers[room] - Outwards[room] * 1.5f
            : Centers[room] + Outwards[room] * 1.5f + Vector3.Cross(Vector3.up, Outwards[room]) * (i == 0 ? 1.5f : -1.5f);
    }

    public static partial class Scenes
    {
        public static void MainLevel()
        {
            // Every pair of HideLayer with another layer is ignored except PlayerLayer, including
            // HideLayer with itself. The hide zones therefore interact with the vacuum and nothing
            // else.
            for (int layer = 0; layer < 32; layer++)
                if (layer != PlayerLayer) PhysicsHost.IgnoreLayerCollision(HideLayer, layer);
            // Debris (blood drops, gibs, shards) does not collide with debris. The inner walls have no doorways, so the vacuum,
            // which drives from room to room, passes them (they still stop everything else and block sight and aim).
            PhysicsHost.IgnoreLayerCollision(DebrisLayer, DebrisLayer);
            PhysicsHost.IgnoreLayerCollision(PlayerLayer, WallLayer);

            // GameSystem is added to this object only at the end, after the rest of the scene has
            // been built.
            var systemObject = Obj("GameSystem");
            var core = Mat("Core");
            // The core material, shared by the floor and every wall, gets a 4×4 _BloodTex.
            core.SetTexture("_BloodTex", new Texture2D(4, 4, TextureFormat.ARGB32, false));

            var house = Obj("House").transform;
            // The slab is 0.5 thick and centred at −0.27, so its top lies at −0.02, just below y =
            // 0. It is 50 m square, the same FloorSize LevelHost uses to map stains into
            // canvas-row bands.
            var floor = Part("Floor", house, new Vector3(0, -0.27f, 0), 0, core);
            Box(floor, new Vector3(50, 0.5f, 50));
            void Wall(float x, float z, float sizeX, float sizeZ) =>
                Box(Part("Wall", house, new Vector3(x, 1.25f, z), WallLayer, core), new Vector3(sizeX, 2.5f, sizeZ));
            // An inner wall at x = 0 from z 6 to 10.
            Wall(0, 8, 0.2f, 4);
            // An inner wall at x = 0 from z −10 to 4. The 2 m gap from z 4 to 6 is where the Door
            // device stands.
            Wall(0, -3, 0.2f, 14);
            // An east–west wall along z = 0, from x −10 to 10.
            Wall(0, 0, 20, 0.2f);
            // The outer walls run along the rooms' outer sides, 0.6 m out (the vacuum reaches the mud a thief leaves climbing
            // in), on the default layer, so every body stops at them, the vacuum included. Each window leaves a gap 1.4 m
            // wide above a sill that the vacuum can't drive over.
            void OuterWall(Vector3 a, Vector3 b, float height) => Box(Part("OuterWall", house, (a + b) / 2 + Vector3.up * height / 2, 0, core),
                new Vector3(Mathf.Abs(b.x - a.x) + 0.2f, height, Mathf.Abs(b.z - a.z) + 0.2f));
            // One centre per named room, so six names would push the outer walls north.
            var centers = Enumerable.Range(0, LevelLayout.Names.Length).Select(LevelLayout.Center).ToArray();
            // With four rooms, each bound is 0.6 m outside the rooms' ±10 edges: ±10.6 on both
            // axes.
            float west = centers.Min(c => c.x) - 5.6f, east = centers.Max(c => c.x) + 5.6f, south = centers.Min(c => c.z) - 5.6f, north = centers.Max(c => c.z) + 5.6f;
            // SW, NW, NE, SE in order. The sides run west (northward), north, east, then south.
            var corners = new[] { new Vector3(west, 0, south), new Vector3(west, 0, north), new Vector3(east, 0, north), new Vector3(east, 0, south) };
            for (int side = 0; side < 4; side++)
            {
                // The length of each side is 21.2 m in the four-room layout.
                Vector3 from = corners[side], to = corners[(side + 1) % 4], along = (to - from).normalized;
                float length = (to - from).magnitude, start = 0;
                // Each window is dropped to the floor. The cross product with the unit direction
                // gives its distance from this side's line. Windows closer than 1 m are kept, as
                // their distance along the side. For example, room 0's window (−10,0,5) lies 0.6 m
                // off the west side, at 15.6 along it.
                var windows = Enumerable.Range(0, LevelLayout.Names.Length).Select(r => LevelLayout.Window(r) - Vector3.up)
                    .Where(w => Vector3.Cross(w - from, along).magnitude < 1f).Select(w => Vector3.Dot(w - from, along));
                // The sentinel at length + 0.8 closes the last stretch: its wall ends exactly at
                // the corner, and no sill is built for it.
                foreach (float window in windows.OrderBy(d => d).Append(length + 0.8f))
                {
                    // A full-height stretch from the end of the previous gap to 0.8 m before this
                    // window. On the west side, this gives 0 to 14.8, a sill from 14.8 to 16.4,
                    // then 16.4 to 21.2.
                    OuterWall(from + along * start, from + along * (window - 0.8f), 2.5f);
                    if (window < length) OuterWall(from + along * (window - 0.8f), from + along * (window + 0.8f), 0.35f);
                    start = window + 0.8f;
                }
            }

            MainLevelVacuum();

            var hackables = Add<HackableManager>(Obj("HackableManager"));
            hackables.InactiveMaterial = Mat("HackInactive");
            hackables.ActiveMaterial = Mat("HackActive");

            // 20 m above the house centre, pitched 90°, so the camera looks straight down over the
            // floor.
            var bloodCam = Obj("BloodCam", null, new Vector3(0, 20, 0));
            bloodCam.transform.rotation = Quaternion.Euler(90, 0, 0);
            var blood = Add<BloodMaster>(bloodCam);
            blood.RCam = Add<Camera>(bloodCam);
            blood.GCam = Add<Camera>(Obj("DirtCam", bloodCam.transform));
            blood.WorldMeshes = new Renderer[] { floor.GetComponent<MeshRenderer>() };
            blood.CoreShader = core.shader;
            // Both canvases and the blood texture are 512 pixels square.
            blood.bloodCanvas = new RenderTexture(512, 512, 0) { name = "BloodCanvas" };
            blood.dirtCanvas = new RenderTexture(512, 512, 0) { name = "DirtCanvas" };
            blood.bloodTex = new Texture2D(512, 512, TextureFormat.ARGB32, false);
            // The compute shader whose GroupSumBuffer binding LevelHost.Gpu fills after each frame
            // that dispatched it.
            blood.shader = RenderHost.ComputeShader("BloodSum", "SumMain");
            // LevelHost unhooks itself once this BloodMaster is destroyed, so its frame work lasts
            // exactly as long as this scene's blood camera.
            LevelHost.Hook(blood);

            MainLevelDevices();

            // One disabled room camera per room. Window minus centre is 5 outward plus 1 up, so
            // the camera sits 4 m inward from the centre, against the window side, at 1.6 m. For
            // room 1 that is (1,1.6,5), looking at the centre.
            for (int r = 0; r < LevelLayout.Names.Length; r++)
            {
                var cam = Obj("RoomCam_" + LevelLayout.Names[r], house, LevelLayout.Center(r) + Vector3.up * 2.4f - (LevelLayout.Window(r) - LevelLayout.Center(r)) * 0.8f);
                cam.transform.rotation = Quaternion.LookRotation(LevelLayout.Center(r) - cam.transform.position);
                Add<Camera>(cam).enabled = false;
                Add<RoomCam>(cam);
            }
            // Both points lie at x ±12, outside the ±10.6 outer walls.
            Add<EscapePoint>(Obj("EscapePoint_West", house, new Vector3(-12, 0, 0)));
            Add<EscapePoint>(Obj("EscapePoint_East", house, new Vector3(12, 0, 0)));

            // The furniture's solid box spans heights 0.3 to 0.8, leaving a 0.3 m space
            // underneath. The trigger fills that space from 0 to 0.3 on HideLayer. The vacuum's
            // shell spans 0.02 to 0.18, so it fits under and touches the zone.
            void Hideout(string name, Vector3 position)
            {
                var furniture = Part(name, house, position, 0, Mat(name));
                Box(furniture, new Vector3(1.6f, 0.5f, 0.8f), center: new Vector3(0, 0.55f, 0));
                var zone = Part("HideZone", furniture.transform, position, HideLayer);
                Box(zone, new Vector3(1.4f, 0.3f, 0.6f), trigger: true, center: new Vector3(0, 0.15f, 0));
                Add<HideTrigger>(zone);
            }
            // Both are given world positions. The sofa lands in room 1's corner near the inner
            // walls, and the bed in room 2's.
            Hideout("Sofa", new Vector3(1.5f, 0, 0.9f));
            Hideout("Bed", new Vector3(-2.5f, 0, -2.5f));

            var station = Part("ChargingStation", house, new Vector3(3.3f, 0, 1.2f), 0, Mat("ChargingStation"));
            // Turned 90° about the vertical axis.
            station.transform.rotation = Quaternion.Euler(0, 90, 0);
            Add<ChargingStation>(station).rend = station.GetComponent<MeshRenderer>();

            // The house's looks: wall and frame colours, the colour palette, pictures with their UV offsets, a bobbing lamp.
            var frames = Mat("PictureFrame");
            var looks = Add<ColorManager>(Obj("Looks", house));
            // Two materials and two colours. The frames material is shared with the pictures
            // below.
            looks.materialList = new[] { core, frames };
            looks.colorList = new[] { new Color(0.8f, 0.75f, 0.7f, 1f), new Color(0.4f, 0.2f, 0.1f, 1f) };
            Add<UVColorPalette>(looks.gameObject).ColorPalette = new[] { Color.white, Color.red, Color.green, Color.blue, Color.yellow };
            // Three pictures at x 0.15 on the east face of the inner wall at x = 0 (its face lies
            // at 0.1), spaced 1.5 m apart at z −2, −3.5 and −5.
            var pictures = Many(3, i => Part("Picture" + i, house, new Vector3(0.15f, 1.5f, -2f - i * 1.5f), 0, frames));
            // Range slicing splits the three pictures into two groups: the first two, with x 0.25,
            // and the third, with x 0.5 and y 0.5.
            Add<PictureManager>(looks.gameObject).groups = new[]
            {
                new PictureManager.PictureGroup { x = 0.25f, Pictures = pictures[..2] },
                new PictureManager.PictureGroup { x = 0.5f, y = 0.5f, Pictures = pictures[2..] },
            };
            // The lamp sits over room 2's centre at 2.4 m. LightMovement is given (0, 2.2, 0) as
            // its end position.
            var lamp = Obj("Lamp", house, new Vector3(-5f, 2.4f, -5f));
            Add<Light>(lamp);
            Add<LightMovement>(lamp).endPos = new Vector3(0, 2.2f, 0);
            // A bookcase 3.2 m tall against the lounge's south wall (2.5 m): the vacuum-cam's check for a wall behind, at 3 m, meets it.
            Box(Part("Bookcase", house, new Vector3(6f, 0, 0.3f), 0, Mat("Bookcase")), new Vector3(1f, 3.2f, 0.3f), center: new Vector3(0, 1.6f, 0));

            // This knife and this vase lie in room 1, near the vacuum's start at (2,0,2).
            LevelPrefabs.Knife(house, new Vector3(1.5f, 0.05f, 2.7f));
            LevelPrefabs.Vase(house, new Vector3(4.5f, 0.05f, 2f));
            // A low bench in the lounge (too low to hide the vacuum from a thief); like the vase, an ImpactObject: a prop
            // thrown into it passes its impulse on.
            var bench = Part("Bench", house, new Vector3(5.3f, 0, 3.5f), DebrisLayer, Mat("Bench"));
            // A 5 kg dynamic body.
            Body(bench, 5f);
            Box(bench, new Vector3(0.3f, 0.4f, 2f), center: new Vector3(0, 0.2f, 0));
            Add<ImpactObject>(bench);
            // Three mud prints at 0.044 m height, near the soap bar and the knife in room 1.
            LevelPrefabs.SoapBar(house, new Vector3(2.5f, 0.05f, 2.7f));
            foreach (var spot in new[] { new Vector3(2.6f, 0.044f, 1.6f), new Vector3(1.2f, 0.044f, 2f), new Vector3(3f, 0.044f, 2.4f) })
                LevelPrefabs.Mud(house, spot);

            // A holder with no parent, made with the false flag used for the prefab holder. Its
            // three knives are handed to GameSystem below.
            var knives = Obj("BonusKnives", null, false);
            for (int i = 0; i < 3; i++) LevelPrefabs.Knife(knives.transform, new Vector3(-1.5f - i * 0.5f, 0.05f, 2.5f));

            var system = Add<GameSystem>(systemObject);
            system.LevelConfig = GameAssets.Levels;
            // The thief prefab comes from the name cache, so every level load reuses one prefab
            // until the engine resets.
            system.ThiefPrefab = LevelPrefabs.Prefab("Thief", LevelPrefabs.Thief);
            system.BreakingInSound = Sfx("BreakingIn");
            // The mask is 1 << 12, which is 4096: only thieves receive the sounds GameSystem sends
            // out.
            system.SoundMask = 1 << ThiefLayer;
            // The cached SoundWave prefab's own ParticleSystem.
            system.soundVis = LevelPrefabs.Prefab("SoundWave", prefabs => Fx("SoundWave", prefabs).gameObject).GetComponent<ParticleSystem>();
            system.BonusKnivesContainer = knives;
            // This knife prefab is built under the holder at the origin, separate from the knives
            // placed in the scene.
            Set(system, "_knifePrefab", LevelPrefabs.Prefab("Knife", prefabs => LevelPrefabs.Knife(prefabs, Vector3.zero)));
        }

        /// <summary>The vacuum (layer 9) with its eyes, bandana, aim line, hacking radius, effects and sounds, and the
        /// follow camera as its child (the camera detaches itself in Awake and follows its former parent).</summary>
        static void MainLevelVacuum()
        {
            // The vacuum starts at (2,0,2) inside room 1 (the lounge). It is placed in the scene,
            // not built as a prefab.
            var go = Part("Player", null, new Vector3(2, 0, 2), PlayerLayer, Mat("Roombo"));
            var rb = Body(go, 1f);
            // Freezing Y position and X and Z rotation keeps the vacuum on the floor plane,
            // turning only about the vertical axis.
            rb.constraints = RigidbodyConstraints.FreezePositionY | RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationZ;
            var shell = Add<MeshCollider>(go);
            // The bounds are 0.4 by 0.16 by 0.4, centred 0.1 up, so the shell spans heights 0.02
            // to 0.18. That fits under the 0.3 m space beneath the sofa and bed.
            PhysicsHost.SetMeshBounds(shell, new Bounds(new Vector3(0, 0.1f, 0), new Vector3(0.4f, 0.16f, 0.4f)));
            var player = Add<Player>(go);
            var t = go.transform;

            var aim = Add<DirectionIndicator>(go);
            aim.Line = LevelPrefabs.Prefab("AimLine", prefabs => LevelPrefabs.Line("AimLine", prefabs));
            aim.Arrow = Add<SpriteRenderer>(Obj("Arrow", Obj("ArrowPivot", t).transform));
            // The aim hits layer 0, walls, thieves and devices: 1 + 256 + 4096 + 16384 = 20737.
            aim.hitMask = (1 << 0) | (1 << WallLayer) | (1 << ThiefLayer) | (1 << DeviceLayer);
            Set(aim, "_roomboCollider", shell);

            var indicator = Obj("HackingIndicator", t);
            var checker = Add<HackableRadiusChecker>(indicator);
            // Radius 4 for the hacking checker, which FollowCamera also receives as its
            // HackableChecker.
            checker.Radius = 4f;
            checker.defaultCursor = new Texture2D(32, 32, TextureFormat.ARGB32, false) { name = "HackCursor" };
            checker.inactiveCursor = new Texture2D(32, 32, TextureFormat.ARGB32, false) { name = "HackCursorInactive" };

            // The eyes sit 0.17 m up and 0.15 m forward of the vacuum, on its own layer.
            var eyesObject = Part("Eyes", t, t.position + new Vector3(0, 0.17f, 0.15f), PlayerLayer, Mat("EyesBase"));
            var eyes = Add<RoombaEyes>(eyesObject);
            eyes.p = player;
            eyes.mat = Mat("RoombaEyes");
            eyes.eyeLight = Add<Light>(Obj("EyeLight", eyesObject.transform));
            // Eight colours in total.
            eyes.colorParings = new[] { Color.white, Color.yellow, Color.green, Color.blue, Color.red, new Color(1, 0.5f, 0, 1), new Color(0.3f, 0.3f, 0.3f, 1), new Color(1, 0, 1, 1) };

            var bandanaObject = Obj("Bandana", t);
            Add<SkinnedMeshRenderer>(bandanaObject).sharedMaterial = Mat("BandanaBase");
            var bandana = Add<Bandana>(bandanaObject);
            bandana._bandana = Mat("Bandana");
            bandana.p = player;
            bandana.spawnFX = Fx("BandanaFX", bandanaObject.transform);

            // Made with the false flag and placed 0.25 m up. DynamicCamera's origin below repeats
            // that height.
            var fps = Obj("VacuumCam", t, false);
            fps.transform.localPosition = new Vector3(0, 0.25f, 0);
            var dynamic = Add<DynamicCamera>(fps);
            dynamic.cam = Add<Camera>(fps);
            dynamic.body = rb;
            // The camera's hit test covers layer 0 and walls: 1 + 256 = 257. The 3.2 m bookcase is
            // on layer 0, so the test finds it too.
            dynamic.hitMask = (1 << 0) | (1 << WallLayer);
            dynamic.origin = new Vector3(0, 0.25f, 0);
            dynamic.loweredPos = new Vector3(0, 0.12f, 0.1f);
            dynamic.loweredRot = new Vector3(10, 0, 0);

            var gibs = Obj("VacuumGibs", t, false);
            for (int i = 0; i < 3; i++)
            {
                var piece = Part("Piece" + i, gibs.transform, t.position + new Vector3(i * 0.1f - 0.1f, 0.1f, 0), PlayerLayer, Mat("Roombo"));
                Body(piece, 0.2f);
                Box(piece, Vector3.one * 0.1f);
            }

            // The follow camera starts as a child at (7,7,−3). It is the camera registered as
            // RenderHost's main camera.
            var camObject = Obj("FollowCamera", t, new Vector3(7, 7, -3));
            var camera = Add<Camera>(camObject);
            RenderHost.MainCamera = camera;
            var follow = Add<FollowCamera>(camObject);
            var spirit = Add<SpiritWorldEffect>(camObject);
            spirit.Origin = t;
            spirit.EffectMaterial = Mat("SpiritWorld");
            Add<Recorder>(camObject);
            Add<Record>(camObject);
            // The profile asset gets a Vignette setting before FollowCamera receives it.
            var profile = Asset<PostProcessProfile>("MasterProfile");
            profile.AddSettings<Vignette>();
            follow.MasterProfile = profile;
            follow.MasterVol = Add<PostProcessVolume>(Obj("MasterVolume", camObject.transform));
            follow.CleaningVol = Add<PostProcessVolume>(Obj("CleaningVolume", camObject.transform));
            // The cleaning volume starts with weight 0.
            follow.CleaningVol.weight = 0f;
            follow.zoom = -5f;
            // ~0 sets every bit, so every layer is rendered.
            follow.RenderMask = ~0;
            follow.HackableChecker = checker;
            follow.HackFeedbackParticle = Fx("HackFeedback", camObject.transform);
            // The mask is 1 << 14 (16384), the layer every device and window pane sits on.
            follow.HackMask = 1 << DeviceLayer;
            follow.offset = new Vector3(0, 7, 0);
            follow.AngledConfig = new Vector3(5, 0, -5);
            // ZManager's configured group is used only when both the config and its
            // DefaultMixerGroup exist. Otherwise a "LevelMixer" is made, with its "Hiding" entry
            // set to 22000, and its "Master" group is used.
            follow._MasterGroup = ZManager.Config != null && ZManager.Config.DefaultMixerGroup != null
                ? ZManager.Config.DefaultMixerGroup
                : AudioHost.Group(AudioHost.Mixer("LevelMixer", ("Hiding", 22000f)), "Master");

            player.FPSCamera = dynamic.cam;
            player.EnergyIndicator = Picture("EnergyIndicator", t);
            player.HackingIndicator = indicator;
            player.CollisionParticle = Fx("CollisionFX", t);
            player.TrailRenderer = Add<TrailRenderer>(Obj("Trail", t));
            // The trail starts disabled.
            player.TrailRenderer.enabled = false;
            player.PowerParticle = Fx("PowerFX", t, loop: true);
            player.CleaningParticle = Fx("CleaningFX", t);
            player.SprintParticle = Fx("SprintFX", t, loop: true);
            player.VentParticle = Fx("VentFX", t, loop: true);
            player.HackingOverlayEffect = spirit;
            player.SecondaryLabel = Label("SecondaryLabel", t);
            player.SprintSound = Noise("VacuumSprint", 3f, loop: true);
            player.DashSound = Noise("VacuumDash", 4f, 0.5f, loop: true);
            player.IdleSound = Sfx("VacuumIdle", loop: true);
            player.SpitSound = Noise("VacuumSpit", 3f);
            player.SuckSound = Noise("VacuumSuck", 2f);
            player.HonkSound = Noise("VacuumHonk", 5f, 0.5f);
            player.DamageSound = Sfx("VacuumDamage");
            player.DeathSound = Sfx("VacuumDeath");
            player.CleanSound = Sfx("VacuumClean");
            player.movementSound = Sfx("VacuumMove", loop: true);
            // Both are pooled effect prefabs that play when handed out. The eat effect lasts 1.5
            // s.
            player.DamageParticles = FxPrefab("DamageFX");
            player.Gibs = gibs;
            player.ThiefGib = FxPrefab("EatThiefFX", 1.5f);
            player.CleanUpFX = Fx("CleanUpFX", t);
        }

        /// <summary>One of each hackable trap device, on layer 14 with a trigger as its hack helper, each
        /// with its hurt part where thieves walk (room nodes).</summary>
        static void MainLevelDevices()
        {
            // Every device and window pane sits on DeviceLayer, which the aim line and
            // FollowCamera's HackMask both include.
            var devices = Obj("Devices").transform;
            // One hack-effect prefab shared by every device and window.
            var hackFx = FxPrefab("HackFX");
            // The uses count defaults to 1. Door, WashingMachine and Sprinkler pass 2.
            T Device<T>(string name, Vector3 position, Vector3 size, int uses = 1) where T : Hackable
            {
                var go = Part(name, devices, position, DeviceLayer, Mat(name));
                var device = Add<T>(go);
                device.UseSound = Noise("Hack" + name, 4f, 0.5f);
                device.UsageNumber = uses;
                Set(device, "_hackParticlePrefab", hackFx);
                Set(device, "_excludeRenderers", new GameObject[0]);
                // The hack helper is a trigger whose base sits on the pivot. For example, the
                // Door's size (0.4,2,2) gives a center of (0,1,0).
                Set(device, "_hackHelper", Box(go, size, trigger: true, center: Vector3.up * size.y * 0.5f));
                return device;
            }
            // Pieces sit on layer 0. Passing visible: false gives a bare marker with no mesh or
            // renderer, used for positions and zones.
            GameObject Piece(string name, Component device, Vector3 position, bool visible = true) =>
                Part(name, device.transform, position, 0, visible ? Mat(name) : null);
            GameObject Zone(string name, Component device, Vector3 position, Vector3 size)
            {
                // An invisible trigger resting on the pivot, in the same way as the hack helper.
                var zone = Piece(name, device, position, false);
                Box(zone, size, trigger: true, center: Vector3.up * size.y * 0.5f);
                return zone;
            }
            // A device's hurt zone switches itself off a while after its first hurt: one activation hurts each thief once,
            // not once per limb that enters.
            HurtOnTrigger Completes(HurtOnTrigger hurt, float delay)
            {
                Set(hurt, "_onCompleteAction", "Disable");
                Set(hurt, "_onCompleteTarget", "GameObject");
                return Set(hurt, "_onCompleteDelay", delay);
            }
            // A hurt part on a hidden zone, with the completion fields from Completes. The type
            // and source are given per device.
            HurtOnTrigger HurtZone(string name, Component device, Vector3 position, Vector3 size, string type, float done, HurtOnCollision.HurtSource source = HurtOnCollision.HurtSource.Generic) =>
                Completes(Hurt<HurtOnTrigger>(Zone(name, device, position, size), type, source), done);
            // Worked through LevelLayout.Node: Node(1,0) is (6.5,0,3.5), Node(1,1) is (6.5,0,6.5)
            // and Node(1,2) is (3.5,0,5). Node(0,0) is (−6.5,0,6.5) and Node(2,0) is
            // (−6.5,0,−6.5).
            Vector3 Node(int room, int i) => LevelLayout.Node(room, i);

            for (int r = 0; r < LevelLayout.Names.Length; r++)
            {
                // The frame stands at the room's window, turned to face into the room.
                var frame = Obj("Window_" + LevelLayout.Names[r], devices, LevelLayout.Window(r));
                frame.transform.rotation = LevelLayout.Inward(r);
                var pane = Part("Pane", frame.transform, LevelLayout.Window(r), DeviceLayer, Mat("Glass"));
                var window = Add<HackableWindow>(pane);
                window.UseSound = Noise("HackWindow", 4f, 0.5f);
                Set(window, "_hackParticlePrefab", hackFx);
                Set(window, "_excludeRenderers", new GameObject[0]);
                // A kinematic 5 kg body without gravity.
                window.Rb = Body(pane, 5f, kinematic: true, gravity: false);
                Box(pane, new Vector3(1.2f, 1.2f, 0.05f));
                // The hurt part defaults to a trap, with source Window.
                var hurt = Hurt<HurtOnCollision>(pane, "KnockDown", HurtOnCollision.HurtSource.Window);
                // The same index r that Patrols gives the matching Room as its EscapeWindowId.
                // This links the pane to its room.
                hurt.EscapeWindowId = r;
                window.Original = Part("Original", frame.transform, LevelLayout.Window(r), 0, Mat("WindowFrame"));
                window.remainder = Part("Remainder", frame.transform, LevelLayout.Window(r), 0, Mat("WindowBroken"));
                // The broken remainder stays hidden while the intact frame shows.
                window.remainder.SetActive(false);
                var gibs = Obj("Gibs", frame.transform, false);
                gibs.transform.position = LevelLayout.Window(r);
                // Three debris-layer shards at heights −0.3, 0 and +0.3 around the window.
                for (int i = 0; i < 3; i++) Box(Part("Shard" + i, gibs.transform, LevelLayout.Window(r) + Vector3.up * (i * 0.3f - 0.3f), DebrisLayer, Mat("Glass")), Vector3.one * 0.2f);
                Set(window, "Gibs", gibs);
                window.breakSound = Sfx("GlassBreak");
                window.LinkedLight = Add<Light>(Obj("WindowLight", frame.transform));
                window.lightCookie = new Texture2D(64, 64, TextureFormat.ARGB32, false) { name = "BrokenWindowCookie" };
                // The break test covers layer 0, walls, thief limbs and thieves: 1 + 256 + 2048 +
                // 4096 = 6401.
                window.BreakMask = (1 << 0) | (1 << WallLayer) | (1 << BodyLayer) | (1 << ThiefLayer);
            }

            // Two uses, the two its code handles: the first opens the door, the second closes it, and it reopens 5 s later.
            var door = Device<Door>("Door", new Vector3(0, 0, 5), new Vector3(0.4f, 2f, 2f), 2);
            // The leaf's box is offset 0.9 along z, so it runs from z 4 to 5.8, filling most of
            // the 2 m gap left between the inner walls.
            var leaf = Piece("Leaf", door, new Vector3(0, 0, 4));
            Box(leaf, new Vector3(0.1f, 2f, 1.8f), center: new Vector3(0, 1, 0.9f));
            Set(door, "_door", leaf);
            Set(door, "_doorRigid", Body(leaf, 20f, kinematic: true));
            var swing = Part("HurtZone", leaf.transform, new Vector3(0, 0, 4));
            // The trigger is offset 0.6 m in x, so it spans x 0 to 1.2, on the room 1 side of the
            // wall.
            var swingBox = Box(swing, new Vector3(1.2f, 2f, 1.8f), trigger: true, center: new Vector3(0.6f, 1, 0.9f));
            Hurt<HurtOnCollision>(swing, "KnockDown");
            Set(door, "_hurtCollider", swingBox);
            // A marker piece, with a material so it has a renderer, assigned to the door's
            // _highlightCollider field.
            Set(door, "_highlightCollider", Piece("Highlight", door, new Vector3(0, 0, 4)));

            // The fan hangs 2.6 m above Node(1,0) in room 1, where thieves walk.
            var fan = Device<CeilingFan>("CeilingFan", Node(1, 0) + Vector3.up * 2.6f, new Vector3(1.2f, 0.4f, 1.2f));
            var mount = Piece("Mount", fan, Node(1, 0) + Vector3.up * 2.9f);
            // The mount's box is the fan's only root collider.
            fan.rootCols = new Collider[] { Box(mount, Vector3.one * 0.2f) };
            var blades = Piece("Blades", fan, Node(1, 0) + Vector3.up * 2.5f);
            Box(blades, new Vector3(1.4f, 0.1f, 1.4f));
            // The blades carry a kinematic 5 kg body.
            fan.Fan = Body(blades, 5f, kinematic: true);
            // The fallen blades blink out once they have hurt a thief (its Disappear part).
            Set(Hurt<HurtOnCollision>(blades, "KnockDown", HurtOnCollision.HurtSource.CeilingFan), "_disappear", true);
            // Piece takes the blades' Rigidbody as its parent component, so the motor becomes a
            // child of the blades and its own kinematic body is the nested one.
            fan.nestedBody = Body(Piece("Motor", blades.GetComponent<Rigidbody>(), Node(1, 0) + Vector3.up * 2.7f), 1f, kinematic: true);

            // Mounted 2.2 m up and 1.3 m toward the south wall from Node(2,0).
            var aircon = Device<AirConditioner>("AirConditioner", Node(2, 0) + new Vector3(0, 2.2f, -1.3f), new Vector3(1f, 0.5f, 0.5f));
            Set(aircon, "_frostParticle", FxPrefab("FrostFX", 5f));
            Set(aircon, "_particlePos", Piece("ParticlePos", aircon, Node(2, 0) + new Vector3(0, 2f, -1f), false).transform);
            Set(aircon, "_flap", Piece("Flap", aircon, Node(2, 0) + new Vector3(0, 2.1f, -1.1f)));
            // A 2 m invisible cube resting on Node(2,0) carries Frost, and becomes the device's
            // hurt child.
            var frostZone = Zone("FrostZone", aircon, Node(2, 0), new Vector3(2f, 2f, 2f));
            Add<Frost>(frostZone);
            Set(aircon, "_hurtChild", frostZone);

            var fridge = Device<Fridge>("Fridge", Node(0, 0) + new Vector3(0, 0, 1.3f), new Vector3(1f, 2f, 0.8f));
            fridge.LeftDoor = Piece("LeftDoor", fridge, Node(0, 0) + new Vector3(-0.4f, 0, 0.9f));
            fridge.RightDoor = Piece("RightDoor", fridge, Node(0, 0) + new Vector3(0.4f, 0, 0.9f));
            // The frost field is cached by name. It is a 3 by 2 by 3 trigger centred 1 m up, with
            // no mesh.
            fridge.Frost = LevelPrefabs.Prefab("FrostField", prefabs =>
            {
                var frostField = Obj("FrostField", prefabs);
                Box(frostField, new Vector3(3f, 2f, 3f), trigger: true, center: Vector3.up);
                Add<Frost>(frostField);
                return frostField;
            });

            var coffee = Device<CoffeeMachine>("CoffeeMachine", Node(0, 1) + new Vector3(0, 0.9f, -1.1f), new Vector3(0.4f, 0.4f, 0.4f));
            // Steam stuns, and its zone switches off 1.5 s after its first hurt.
            Set(coffee, "_hurtChild", HurtZone("Steam", coffee, Node(0, 1), new Vector3(1.5f, 2f, 1.5f), "Stun", 1.5f, HurtOnCollision.HurtSource.CoffeeMachine).gameObject);

            var fireplace = Device<Fireplace>("Fireplace", Node(1, 1) + new Vector3(0, 0, 1.5f), new Vector3(1.5f, 1.2f, 0.6f));
            Set(fireplace, "_fireFlareParticle", FxPrefab("FlareFX", 2f));
            Set(fireplace, "_particlePos", Piece("ParticlePos", fireplace, Node(1, 1) + new Vector3(0, 0.5f, 1.1f), false).transform);
            Set(fireplace, "_particleDuration", 2f);
            // The flare knocks a thief down, and its zone switches off 1 s after its first hurt.
            Set(fireplace, "_hurtChild", HurtZone("Flare", fireplace, Node(1, 1), new Vector3(2f, 2f, 2f), "KnockDown", 1f, HurtOnCollision.HurtSource.Fireplace).gameObject);
            // The standing fire loops and plays on awake, unlike the flare effect.
            Set(fireplace, "_standardFire", Fx("Fire", fireplace.transform, loop: true, playOnAwake: true).gameObject);
            Set(fireplace, "_cooldownDuration", 5f);

            var washer = Device<WashingMachine>("WashingMachine", Node(3, 0) + new Vector3(-1.2f, 0, 0), new Vector3(0.8f, 1f, 0.8f), 2);
            Set(washer, "_waterParticle", FxPrefab("WaterFX", 3f));
            Set(washer, "_particlePos", Piece("ParticlePos", washer, Node(3, 0) + new Vector3(-0.8f, 0.4f, 0), false).transform);
            Set(washer, "_particleDuration", 3f);
            Set(washer, "_door", Piece("WasherDoor", washer, Node(3, 0) + new Vector3(-0.8f, 0.5f, 0)));
            // The flood zone is only 0.3 m tall, low enough to catch feet. It uses SlipOver, with
            // 1.5 s before it switches off.
            Set(washer, "_hurtChild", HurtZone("Flood", washer, Node(3, 0), new Vector3(2f, 0.3f, 2f), "SlipOver", 1.5f).gameObject);

            var shower = Device<Shower>("Shower", Node(3, 1) + new Vector3(0, 0, -1.4f), new Vector3(1.2f, 2.2f, 1.2f));
            Set(shower, "_showerParticle", FxPrefab("SteamFX", 3f));
            Set(shower, "_particlePos", Piece("ParticlePos", shower, Node(3, 1) + new Vector3(0, 2.2f, -1.4f), false).transform);
            Set(shower, "_leftDoor", Piece("LeftDoor", shower, Node(3, 1) + new Vector3(-0.5f, 0, -0.8f)));
            Set(shower, "_rightDoor", Piece("RightDoor", shower, Node(3, 1) + new Vector3(0.5f, 0, -0.8f)));
            Set(shower, "_thiefHoldPos", Piece("HoldPos", shower, Node(3, 1) + new Vector3(0, 0, -1.4f), false).transform);
            Set(shower, "_thiefSafePos", Piece("SafePos", shower, Node(3, 1) + new Vector3(-1f, 0, 0.5f), false).transform);
            // The trap zone is an invisible 1.5 by 2 by 1.5 trigger on Node(3,1).
            var trap = Zone("TrapZone", shower, Node(3, 1), new Vector3(1.5f, 2f, 1.5f));
            Set(shower, "_trapZone", Add<TrapZone>(trap));
            Set(shower, "_cooldownDuration", 3f);
            shower.SteamSound = Sfx("ShowerSteam", loop: true);

            var sprinkler = Device<Sprinkler>("Sprinkler", Node(3, 2) + Vector3.up * 2.6f, new Vector3(0.4f, 0.2f, 0.4f), 2);
            // The puddle is cached by name. Its SlipOver hurt keeps the defaults: source Generic,
            // counted as a trap.
            sprinkler.WaterPuddle = LevelPrefabs.Prefab("Puddle", prefabs =>
            {
                var puddle = Part("Puddle", prefabs, Vector3.zero, 0, Mat("Water"));
                Box(puddle, new Vector3(1.5f, 0.1f, 1.5f), trigger: true);
                Hurt<HurtOnTrigger>(puddle, "SlipOver");
                return puddle;
            });

            // The radio stands near room 1's loot node. Its focal point is 0.8 m toward the south
            // from Node(1,2).
            var radio = Device<Distraction>("Distraction", Node(1, 2) + new Vector3(0, 0.8f, -1.4f), new Vector3(0.4f, 0.3f, 0.3f));
            Set(radio, "_focalPoint", Piece("FocalPoint", radio, Node(1, 2) + new Vector3(0, 0, -0.8f), false).transform);

            var barrel = Device<Explosive>("Explosive", Node(1, 2) + new Vector3(0, 0, 1.5f), new Vector3(0.6f, 1f, 0.6f));
            var blast = Piece("Blast", barrel, Node(1, 2) + new Vector3(0, 0.5f, 1.5f));
            // A sphere trigger whose radius is left at its default.
            Add<SphereCollider>(blast).isTrigger = true;
            // BlowAway. The blast switches off 0.1 s after its first hurt, so one explosion hurts
            // each thief once.
            Completes(Hurt<HurtOnTrigger>(blast, "BlowAway"), 0.1f);
            barrel.ExplodeVisual = blast;
            barrel.RemovedOnDestroy = Piece("Cap", barrel, Node(1, 2) + new Vector3(0, 1f, 1.5f));
            // The filter is the barrel's own MeshFilter, which exists because Device gave it a
            // material.
            barrel.Filter = barrel.GetComponent<MeshFilter>();
            barrel.ExplodedReplacementMesh = new Mesh { name = "ExplodedBarrel" };

            // Each room's devices share a hue shift.
            ColorPaletteInstancing.RoomGroup Hue(float shift, params Component[] room) => new() { hueShift = shift, Rooms = System.Array.ConvertAll(room, c => c.gameObject) };
            // Groups by room: room 0 at 0.1 (fridge, coffee), room 1 at 0.3 (fan, fireplace,
            // radio, barrel), room 2 at 0.6 (air conditioner), and room 3 at 0.8 (washer, shower,
            // sprinkler). The door and the window panes are in no group.
            Add<ColorPaletteInstancing>(devices.gameObject).groups = new[] { Hue(0.1f, fridge, coffee), Hue(0.3f, fan, fireplace, radio, barrel), Hue(0.6f, aircon), Hue(0.8f, washer, shower, sprinkler) };
        }

        public static void Patrols()
        {
            // Cached by name, so every spawner in every room shares one break-in effect, which
            // carries a Repooler.
            var breakIn = LevelPrefabs.Prefab("BreakInFX", prefabs =>
            {
                var fx = Fx("BreakInFX", prefabs, playOnAwake: true).gameObject;
                Add<Repooler>(fx);
                return fx;
            });
            // Three loot meshes shared by every room's randomiser.
            var lootMeshes = Many(3, i => new Mesh { name = "Loot" + i });
            for (int r = 0; r < LevelLayout.Names.Length; r++)
            {
                var name = LevelLayout.Names[r];
                // One Room object per name, made at the room's centre.
                var go = Obj("Room_" + name, null, LevelLayout.Center(r));
                var room = Add<Room>(go);
                // Lower-casing matches the keys GameAssets.Levels builds, so "Kitchen" becomes
                // "kitchen" in both places.
                room.RoomKey = name.ToLower();
                // The same index MainLevelDevices gives the hurt part on this room's window pane.
                room.EscapeWindowId = r;
                room.entrance = Obj("Entrance", go.transform, LevelLayout.Entrance(r)).transform;
                // Three nodes per room. Node 2 is the loot spot deep inside.
                room.Nodes = Many(3, i => Obj("Node" + i, go.transform, LevelLayout.Node(r, i)).transform);
                foreach (var node in room.Nodes) Add<GizmosChildren>(node.gameObject);

                // The spawn stands 1 m outside the window and faces inward. For room 1 it is
                // (11,0,5).
                var spawn = Obj("Spawn", go.transform, LevelLayout.Spawn(r));
                spawn.transform.rotation = LevelLayout.Inward(r);
                var spawner = Add<Spawner>(spawn);
                // A marker at the window itself, 1 m up.
                spawner.window = Obj("Window", spawn.transform, LevelLayout.Window(r)).transform;
                spawner.SpawnParticle = breakIn;
                // Each room has its own break-in sound name, such as "BreakInKitchen".
                spawner.breakInSound = Sfx("BreakIn" + name);
                room.Spawn = spawn.transform;

                // The room's valuable sits 0.4 m above node 2 and starts hidden, with its collider
                // off and a kinematic 2 kg body, like the loot a thief carries.
                var valuable = Part("Valuable", go.transform, LevelLayout.Node(r, 2) + Vector3.up * 0.4f, DebrisLayer, Mat("Loot", Color.yellow));
                valuable.GetComponent<MeshRenderer>().enabled = false;
                Box(valuable, Vector3.one * 0.3f).enabled = false;
                Body(valuable, 2f, kinematic: true);
                room.LootObj = valuable.transform;

                // The facade is visible at node 2. Its randomiser draws from the three shared loot
                // meshes.
                var facade = Part("LootFacade", go.transform, LevelLayout.Node(r, 2), 0, Mat("LootFacade", Color.yellow));
                Add<LootRandomiser>(facade).options = lootMeshes;
            }
        }
    }
}
