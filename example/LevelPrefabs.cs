// The start program's level prefabs, built in code: the thief, dirt, effects and pickups the level scenes instantiate or pool.
using System.Collections.Generic;
using Stubs;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;
using static Example.SceneKit;

namespace Example
{
    /// <summary>Small building blocks of the level scenes: layers, materials, parts, bodies, colliders, effects, sounds.</summary>
    public static class LevelKit
    {
        /// <summary>
        /// These numbers are shifted into bit masks throughout the level code. For example, 1
        /// &lt;&lt; PlayerLayer (9) gives 512, and 1 &lt;&lt; DeviceLayer (14) gives 16384.
        /// </summary>
        public const int WallLayer = 8, PlayerLayer = 9, DebrisLayer = 10, BodyLayer = 11, ThiefLayer = 12, DeviceLayer = 14, HideLayer = 15;

        /// <summary>
        /// The shader is looked up by name through RenderHost. A null color falls back to white, so
        /// _Color is set on every material made here.
        /// </summary>
        public static Material Mat(string shader, Color? color = null)
        {
            var material = new Material(RenderHost.Shader(shader));
            material.SetColor("_Color", color ?? Color.white);
            return material;
        }

        /// <summary>An object at a world position on a layer; with a material it also gets a mesh and a renderer.</summary>
        public static GameObject Part(string name, Transform parent, Vector3 position, int layer = 0, Material material = null)
        {
            // The layer is set after the object is made, so the caller's layer applies to the part
            // itself and not to children added later.
            var go = Obj(name, parent, position);
            go.layer = layer;
            // Only a part given a material gets a MeshFilter and a MeshRenderer. Code that later
            // calls GetComponent<MeshRenderer>() on a part depends on a material having been
            // passed, as the vision cone and the carried loot do. The mesh is a new one holding
            // only a name, so a part's size is set by its colliders.
            if (material != null)
            {
                Add<MeshFilter>(go).mesh = new Mesh { name = name };
                Add<MeshRenderer>(go).sharedMaterial = material;
            }
            return go;
        }

        /// <summary>
        /// The center defaults to zero, which centres the box on the pivot. Callers that want a box
        /// resting on the floor pass a center of half its height. For example, size 0.3 tall with
        /// center 0.15 spans heights 0 to 0.3.
        /// </summary>
        public static BoxCollider Box(GameObject go, Vector3 size, bool trigger = false, Vector3 center = default)
        {
            var box = Add<BoxCollider>(go);
            box.size = size;
            box.center = center;
            box.isTrigger = trigger;
            return box;
        }

        /// <summary>
        /// With the defaults, the result is a dynamic, gravity-driven body of mass 1.
        /// </summary>
        public static Rigidbody Body(GameObject go, float mass = 1f, bool kinematic = false, bool gravity = true)
        {
            var body = Add<Rigidbody>(go);
            body.mass = mass;
            body.isKinematic = kinematic;
            body.useGravity = gravity;
            return body;
        }

        /// <summary>An effect; the ones the game plays itself are not set to play on awake.</summary>
        public static ParticleSystem Fx(string name, Transform parent, bool loop = false, float duration = 1f, bool playOnAwake = false)
        {
            // ParticleSystem.main returns a module struct whose setters write through to the
            // system, so changing the local copy configures the effect.
            var fx = Add<ParticleSystem>(Obj(name, parent));
            var main = fx.main;
            main.loop = loop;
            main.duration = duration;
            main.playOnAwake = playOnAwake;
            return fx;
        }

        /// <summary>A pooled effect's prefab (built once): it plays whenever the pool hands it out.</summary>
        public static GameObject FxPrefab(string name, float duration = 1f) =>
            LevelPrefabs.Prefab(name, prefabs => Fx(name, prefabs, false, duration, true).gameObject);

        /// <summary>
        /// Looping sounds pass 2 as Sounds.Sound's second argument and one-shots pass 0.5.
        /// </summary>
        public static Selnevex.ZAudio Sfx(string name, bool loop = false) => Sounds.Sound(name, loop ? 2f : 0.5f, loop);

        /// <summary>A sound that thieves within radius hear.</summary>
        public static SoundAction Noise(string name, float radius = 2f, float volume = 0.25f, bool loop = false) =>
            new SoundAction { Sound = Sfx(name, loop), Radius = radius, Volume = volume };

        /// <summary>
        /// Adds T and writes three private fields by name. The source defaults to Generic and
        /// _isTrap to true. Props the vacuum carries pass trap: false: the knife, the vase and the
        /// soap patch.
        /// </summary>
        public static T Hurt<T>(GameObject go, string type, HurtOnCollision.HurtSource source = HurtOnCollision.HurtSource.Generic, bool trap = true)
            where T : MonoBehaviour
        {
            var hurt = Add<T>(go);
            Set(hurt, "_source", source);
            Set(hurt, "_hurtType", type);
            Set(hurt, "_isTrap", trap);
            return hurt;
        }
    }

    /// <summary>The level's prefabs, kept under an inactive holder so that their clones come out active.</summary>
    public static class LevelPrefabs
    {
        /// <summary>
        /// The root of every cached prefab. It is made lazily on the first Prefab call.
        /// </summary>
        static Transform _holder;
        /// <summary>
        /// Prefabs keyed by name. A second call with a name already cached returns the first prefab
        /// and never runs its build delegate, so each name must stand for one kind of object.
        /// </summary>
        static readonly Dictionary<string, GameObject> _built = new Dictionary<string, GameObject>();

        /// <summary>A prefab by name, built once as assets are: the holder outlasts level loads, so pools keyed by the
        /// prefab keep their parked objects for the next load; an engine reset destroys it, and it is built anew.</summary>
        public static GameObject Prefab(string name, System.Func<Transform, GameObject> build)
        {
            // Unity's overloaded == reports a destroyed holder as null. The cache is then cleared
            // along with it, because its entries point at prefabs that were destroyed with the old
            // holder.
            if (_holder == null)
            {
                _built.Clear();
                // Passing null as the parent puts the holder at the scene root, so
                // DontDestroyOnLoad on the next line can apply to it.
                _holder = Obj("LevelPrefabs", null, false).transform;
                Object.DontDestroyOnLoad(_holder.gameObject);
            }
            // The build delegate runs only on a cache miss, and it receives the holder as the
            // parent for whatever it creates.
            if (!_built.TryGetValue(name, out var prefab)) _built[name] = prefab = build(_holder);
            return prefab;
        }

        /// <summary>
        /// Two positions make a single straight segment.
        /// </summary>
        public static GameObject Line(string name, Transform prefabs)
        {
            var line = Add<LineRenderer>(Obj(name, prefabs));
            line.positionCount = 2;
            return line.gameObject;
        }

        /// <summary>
        /// A mud print placed directly in the scene, not kept as a prefab. Its Dirt type is mud,
        /// and LevelHost.Gpu skips every Dirt that is not blood, so mud never adds a floor stain.
        /// The thin box is a trigger, so it lies on the floor without stopping anything.
        /// </summary>
        public static GameObject Mud(Transform parent, Vector3 position)
        {
            var go = LevelKit.Part("MudPrint", parent, position, LevelKit.DebrisLayer, LevelKit.Mat("Mud", new Color(0.35f, 0.25f, 0.1f, 1f)));
            LevelKit.Box(go, new Vector3(0.15f, 0.02f, 0.25f), trigger: true);
            var dirt = Add<Dirt>(go);
            dirt._type = Dirt.DirtType.mud;
            dirt.cleanSound = LevelKit.Sfx("CleanMud");
            return go;
        }

        /// <summary>
        /// LevelHost.Gpu watches for Dirt typed blood: each active drop it has not seen before adds
        /// one stain near where it appeared. The drop is a 0.05 kg sphere of radius 0.05 on the
        /// debris layer. MainLevel makes debris ignore debris, so drops fall through gibs and
        /// shards.
        /// </summary>
        public static GameObject BloodDrop(Transform prefabs)
        {
            var go = LevelKit.Part("BloodDrop", prefabs, Vector3.zero, LevelKit.DebrisLayer, LevelKit.Mat("Blood", Color.red));
            LevelKit.Body(go, 0.05f);
            Add<SphereCollider>(go).radius = 0.05f;
            var dirt = Add<Dirt>(go);
            dirt._type = Dirt.DirtType.blood;
            dirt.cleanSound = LevelKit.Sfx("CleanBlood");
            return go;
        }

        /// <summary>
        /// The three variant meshes are named Gib0, Gib1 and Gib2. The filter is the gib's own
        /// MeshFilter, which exists only because Part was given a material.
        /// </summary>
        public static GameObject ThiefGib(Transform prefabs)
        {
            var go = LevelKit.Part("ThiefGib", prefabs, Vector3.zero, LevelKit.DebrisLayer, LevelKit.Mat("Gib", Color.red));
            LevelKit.Body(go, 0.5f);
            LevelKit.Box(go, Vector3.one * 0.2f);
            var dirt = Add<Dirt>(go);
            dirt._type = Dirt.DirtType.gib;
            dirt.cleanSound = LevelKit.Sfx("CleanGib");
            dirt.filter = go.GetComponent<MeshFilter>();
            dirt.variants = Many(3, i => new Mesh { name = "Gib" + i });
            return go;
        }

        /// <summary>A throwable knife: sticks in a thief and blows it away; its hurt part (lethal) switches on once held out.</summary>
        public static GameObject Knife(Transform parent, Vector3 position)
        {
            // The knife sits on layer 0, so the thief's KnockDownMask and the aim's hitMask both
            // include it.
            var go = LevelKit.Part("Knife", parent, position, 0, LevelKit.Mat("Knife", new Color(0.5f, 0.5f, 0.5f, 1f)));
            LevelKit.Body(go, 0.3f);
            LevelKit.Box(go, new Vector3(0.05f, 0.05f, 0.3f));
            Add<Knife>(go);
            // Source Knife with trap: false, and the _action field set to "Attach". Instakill is
            // also set on it.
            var hurt = LevelKit.Hurt<HurtOnCollision>(go, "KnockDown", HurtOnCollision.HurtSource.Knife, trap: false);
            Set(hurt, "_action", "Attach");
            hurt.Instakill = true;
            // The hurt part starts disabled, so a knife lying on the floor hurts no thief.
            hurt.enabled = false;
            var eatable = Add<CustomEatable>(go);
            eatable.Hurt = hurt;
            eatable.ActivateHurtAfterEaten = true;
            return go;
        }

        /// <summary>A vase the vacuum can throw: it knocks a thief down and breaks into shards that fade (its Breakable hurt
        /// part, switched on once held out), and passes its impulse on to a prop it flies into (an ImpactObject).</summary>
        public static GameObject Vase(Transform parent, Vector3 position)
        {
            // Mass 0.5. The box is 0.3 tall with its center 0.15 up, so it spans heights 0 to 0.3
            // above the pivot.
            var go = LevelKit.Part("Vase", parent, position, 0, LevelKit.Mat("Vase", new Color(0.2f, 0.4f, 0.8f, 1f)));
            LevelKit.Body(go, 0.5f);
            LevelKit.Box(go, new Vector3(0.2f, 0.3f, 0.2f), center: new Vector3(0, 0.15f, 0));
            var hurt = LevelKit.Hurt<HurtOnCollision>(go, "KnockDown", trap: false);
            hurt.Breakable = true;
            hurt.Original = go;
            // The Shards holder is made with the same false flag as the prefab holder. Each shard
            // is placed relative to the vase's position argument: for i = 0, 1, 2, the x offsets
            // are −0.06, 0 and 0.06, all 0.1 up.
            hurt.Gibs = Obj("Shards", go.transform, false);
            for (int i = 0; i < 3; i++)
                LevelKit.Box(LevelKit.Part("Shard" + i, hurt.Gibs.transform, position + new Vector3(i * 0.06f - 0.06f, 0.1f, 0), 0, LevelKit.Mat("Vase")), Vector3.one * 0.08f);
            hurt.enabled = false;
            var eatable = Add<CustomEatable>(go);
            eatable.Hurt = hurt;
            eatable.ActivateHurtAfterEaten = true;
            // The same component the lounge bench carries.
            Add<ImpactObject>(go);
            return go;
        }

        public static GameObject SoapBar(Transform parent, Vector3 position)
        {
            var go = LevelKit.Part("SoapBar", parent, position, 0, LevelKit.Mat("Soap", new Color(0f, 1f, 1f, 1f)));
            // It rests where it is placed, held by its constraints as the vacuum holds an item out, until the vacuum first
            // lets go of it; from then on it falls.
            LevelKit.Body(go, 0.3f).constraints = RigidbodyConstraints.FreezeAll;
            // The bar is 0.15 by 0.08 by 0.1, centred on its pivot.
            LevelKit.Box(go, new Vector3(0.15f, 0.08f, 0.1f));
            var eatable = Add<CustomEatable>(go);
            // The eatable's _idleAction field is set to "Spin".
            Set(eatable, "_idleAction", "Spin");
            var soap = Add<SoapBar>(go);
            soap.SpawnSound = LevelKit.Sfx("SoapSquirt");
            // Built once under the "SoapPatch" name, then shared as the surface prefab of every
            // soap bar made here. Each later call gets the cached prefab back.
            soap.SlipperySurfacePrefab = Prefab("SoapPatch", prefabs =>
            {
                // Debris, so that only its trigger acts on a thief; a mass of 1 keeps the soap's impulse to a scatter of a metre or so.
                var patch = LevelKit.Part("SoapPatch", prefabs, Vector3.zero, LevelKit.DebrisLayer, LevelKit.Mat("SoapPatch", new Color(0f, 1f, 1f, 1f)));
                LevelKit.Body(patch, 1f);
                // A solid slab 0.02 tall, on which the patch rests.
                LevelKit.Box(patch, new Vector3(0.6f, 0.02f, 0.6f));
                // A trigger 0.05 tall with the same 0.6 by 0.6 footprint. Its height reaches past
                // the slab, so a thief standing on the patch enters it.
                LevelKit.Box(patch, new Vector3(0.6f, 0.05f, 0.6f), trigger: true);
                // SlipOver from the Soap source, and not counted as a trap, unlike the sprinkler's
                // puddle.
                var slip = LevelKit.Hurt<HurtOnTrigger>(patch, "SlipOver", HurtOnCollision.HurtSource.Soap, trap: false);
                // The three fields set here and below name Destroy as the action, the Component as
                // its target, and a delay of 3 s.
                Set(slip, "_onCompleteAction", "Destroy");
                Set(slip, "_onCompleteTarget", "Component");
                Set(slip, "_onCompleteDelay", 3f);
                return patch;
            });
            return go;
        }

        /// <summary>
        /// The thief: root on layer 12 (kinematic body, capsule, NavMesh agent, Thief, RagdollHelper), an animator child
        /// whose second child is the ragdoll skeleton (limbs on layer 11 with KillBox, body and collider), vision cone,
        /// vision camera, world-space meters (NPCUI) and the carried loot.
        /// </summary>
        public static GameObject Thief(Transform prefabs)
        {
            // The root is placed on ThiefLayer under the prefab holder. Its pivot is at the feet.
            var root = LevelKit.Part("Thief", prefabs, Vector3.zero, LevelKit.ThiefLayer);
            // The body is 60 kg, kinematic and without gravity, so physics does not move the root.
            var body = LevelKit.Body(root, 60f, kinematic: true, gravity: false);
            var capsule = Add<CapsuleCollider>(root);
            // Center 0.9 with height 1.8 puts the capsule between heights 0 and 1.8 above the
            // pivot.
            capsule.center = new Vector3(0, 0.9f, 0);
            capsule.height = 1.8f;
            capsule.radius = 0.3f;
            // The agent moves at 1.2 and is switched off at build time. LevelHost only sends
            // footsteps while the agent is enabled and moving faster than 0.1.
            var agent = Add<NavMeshAgent>(root);
            agent.speed = 1.2f;
            agent.enabled = false;
            var helper = Add<RagdollHelper>(root);
            var thief = Add<Thief>(root);
            var path = Add<PathVisualisation>(root);
            path.PathVis = Line("PathLine", prefabs);
            path.agent = agent;

            // Limb compares each parent with this transform to find the one limb with no joint.
            var model = LevelKit.Part("Model", root.transform, Vector3.zero, LevelKit.ThiefLayer);
            var anims = Add<Animator>(model);
            var skin = Add<SkinnedMeshRenderer>(Obj("Body", model.transform));
            skin.sharedMaterial = LevelKit.Mat("Thief");

            // Limb fills these lists in creation order: Hips, Spine, Head, LeftForeArm,
            // RightForeArm, LeftLeg, RightLeg. The thief's arrays take them as they are.
            var cols = new List<Collider>();
            var rigids = new List<Rigidbody>();
            var joints = new List<Joint>();
            var boxes = new List<KillBox>();
            GameObject Limb(string name, Transform parent, Vector3 position, Vector3 size)
            {
                // Each limb gets a kinematic 5 kg body and a disabled box on BodyLayer, so the
                // ragdoll stays limp and inert until something switches it on. The thief's
                // KnockDownMask leaves BodyLayer out.
                var limb = LevelKit.Part(name, parent, position, LevelKit.BodyLayer);
                rigids.Add(LevelKit.Body(limb, 5f, kinematic: true));
                var col = LevelKit.Box(limb, size);
                col.enabled = false;
                cols.Add(col);
                // Only the hips hang from the model. Every other limb gets a joint to its parent
                // limb's body: the head and arms to the spine, and the legs to the hips. This
                // gives six joints for seven colliders and bodies.
                if (parent != model.transform)
                {
                    var joint = Add<Joint>(limb);
                    joint.connectedBody = parent.GetComponent<Rigidbody>();
                    joints.Add(joint);
                }
                var box = Add<KillBox>(limb);
                box.master = thief;
                // The mask is 1 << 9, which is 512: the vacuum's layer.
                Set(box, "killMask", 1 << LevelKit.PlayerLayer);
                boxes.Add(box);
                return limb;
            }
            // The root is built at the origin, so these world positions equal positions relative
            // to the root. The head sits at 1.65, near the top of the 1.8 capsule.
            var hips = Limb("Hips", model.transform, new Vector3(0, 1f, 0), new Vector3(0.35f, 0.25f, 0.2f));
            var spine = Limb("Spine", hips.transform, new Vector3(0, 1.3f, 0), new Vector3(0.35f, 0.4f, 0.2f));
            var head = Limb("Head", spine.transform, new Vector3(0, 1.65f, 0), Vector3.one * 0.25f);
            Limb("LeftForeArm", spine.transform, new Vector3(-0.35f, 1.2f, 0), new Vector3(0.1f, 0.35f, 0.1f));
            Limb("RightForeArm", spine.transform, new Vector3(0.35f, 1.2f, 0), new Vector3(0.1f, 0.35f, 0.1f));
            var leftLeg = Limb("LeftLeg", hips.transform, new Vector3(-0.12f, 0.5f, 0), new Vector3(0.15f, 0.8f, 0.15f));
            var rightLeg = Limb("RightLeg", hips.transform, new Vector3(0.12f, 0.5f, 0), new Vector3(0.15f, 0.8f, 0.15f));

            // LevelHost.AnimationEvents sends its FootStep and Damage messages to this model
            // object.
            var events = Add<ThiefEvents>(model);
            // The mud print is built under the prefab holder, not under the thief.
            events.mud = Mud(prefabs, Vector3.zero);
            events.leftFoot = Obj("LeftFoot", leftLeg.transform, new Vector3(-0.12f, 0.05f, 0.05f)).transform;
            events.rightFoot = Obj("RightFoot", rightLeg.transform, new Vector3(0.12f, 0.05f, 0.05f)).transform;
            events.footstepSound = LevelKit.Sfx("Footstep");
            // Both extras are on layer 0 and have materials, so each gets its own renderer.
            var generator = Add<ThiefGenerator>(model);
            generator.PonyTail = LevelKit.Part("PonyTail", head.transform, new Vector3(0, 1.7f, -0.15f), 0, LevelKit.Mat("Hair"));
            generator.BackPack = LevelKit.Part("BackPack", spine.transform, new Vector3(0, 1.3f, -0.2f), 0, LevelKit.Mat("BackPack"));

            // The loot starts hidden and has its collider switched off.
            var loot = LevelKit.Part("CarriedLoot", spine.transform, new Vector3(0, 1.3f, -0.3f), LevelKit.DebrisLayer, LevelKit.Mat("Loot", Color.yellow));
            loot.GetComponent<MeshRenderer>().enabled = false;
            var lootCol = LevelKit.Box(loot, Vector3.one * 0.3f);
            lootCol.enabled = false;

            // The cone sits 0.05 above the floor. Its color has an alpha of 0.4, as does
            // SeenConeColor.
            var cone = LevelKit.Part("VisionCone", root.transform, new Vector3(0, 0.05f, 0), 0, LevelKit.Mat("VisionCone", new Color(1f, 1f, 0.3f, 0.4f)));
            Add<VisionCone>(cone);
            // The eye camera's controller draws into the cone's renderer. That renderer exists
            // because the cone was given a material.
            var visionCam = Obj("VisionCam", head.transform, new Vector3(0, 1.7f, 0.1f));
            Add<Camera>(visionCam);
            var vision = Add<VisionController>(visionCam);
            vision._renderer = cone.GetComponent<MeshRenderer>();
            vision.ReplacementShader = RenderHost.Shader("VisionDepth");

            // The meters below are each a Picture placed under this NPCUI object.
            var ui = Add<NPCUI>(Obj("NPCUI", root.transform, new Vector3(0, 2f, 0)));
            ui.followTarget = root.transform;
            ui.master = thief;
            Image Meter(string name) => Picture(name, ui.transform);

            thief.Agent = agent;
            thief.cols = cols.ToArray();
            thief.joints = joints.ToArray();
            thief.rigids = rigids.ToArray();
            thief.HitBoxes = boxes.ToArray();
            // Leaves out layers 10, 11, 12 and 15, which sum to 1024 + 2048 + 4096 + 32768 =
            // 39936. Its complement keeps layer 0, walls (8), the vacuum (9) and devices (14)
            // among the layers that knock the thief down.
            thief.KnockDownMask = ~((1 << LevelKit.DebrisLayer) | (1 << LevelKit.BodyLayer) | (1 << LevelKit.ThiefLayer) | (1 << LevelKit.HideLayer));
            // The mask is 512, the same vacuum layer the limbs' KillBoxes use.
            thief.KillMask = 1 << LevelKit.PlayerLayer;
            // A gib prefab under the holder, shared by every thief made from this prefab.
            thief.Gibs = ThiefGib(prefabs);
            thief.parentBody = body;
            thief.parentCollider = capsule;
            thief.GibRoot = hips.transform;
            thief.Head = head.transform;
            thief.blood = BloodDrop(prefabs);
            thief.helper = helper;
            thief.Rend = skin;
            thief.SuspicionMeter = Meter("SuspicionMeter");
            thief.SpottingMeter = Meter("SpottingMeter");
            thief.HealthBarBG = Meter("HealthBarBG");
            thief.HealthBar = Meter("HealthBar");
            thief.ThreatIcon = Meter("ThreatIcon");
            thief.ThreatIcon.enabled = false;
            thief.VisionVis = cone.GetComponent<MeshRenderer>();
            thief.SeenConeColor = new Color(1f, 0.2f, 0.1f, 0.4f);
            thief.eyePos = Obj("Eyes", head.transform, new Vector3(0, 1.7f, 0.12f)).transform;
            // Sight is tested against layers 0, 8 and 9, which give 1 + 256 + 512 = 769. Only 0
            // and 8 (257) obscure, so the vacuum can be seen but never hides anything behind it.
            thief.lineOfSightLayers = (1 << 0) | (1 << LevelKit.WallLayer) | (1 << LevelKit.PlayerLayer);
            thief.ObscuringLayer = (1 << 0) | (1 << LevelKit.WallLayer);
            thief.GenericLoot = loot.GetComponent<MeshRenderer>();
            // The loot part had no body until now. Body adds a kinematic 2 kg one.
            thief.LootRigid = LevelKit.Body(loot, 2f, kinematic: true);
            thief.LootCol = lootCol;
            // These five are noises with a hearing radius, so thieves nearby hear them. The sounds
            // after them are plain effects.
            thief.KnockDownSound = LevelKit.Noise("ThiefKnockDown", 3f);
            thief.MinceSound = LevelKit.Noise("ThiefMince", 4f);
            thief.AlertFullSound = LevelKit.Noise("ThiefAlert", 5f);
            thief.SurpriseSound = LevelKit.Noise("ThiefSurprise");
            thief.HurtSound = LevelKit.Noise("ThiefHurt", 3f);
            thief.GiveUpSound = LevelKit.Sfx("ThiefGiveUp");
            thief.PlayerCollision = LevelKit.Sfx("ThiefRammed");
            thief.StandUpSound = LevelKit.Sfx("ThiefStandUp");
            thief.SlipSound = LevelKit.Sfx("ThiefSlip");
            thief.Looting = LevelKit.Sfx("ThiefLooting", loop: true);
            thief.hurtScream = LevelKit.Sfx("ThiefScream");
            thief.hurtScreamFemale = LevelKit.Sfx("ThiefScreamFemale");
            thief.Anims = anims;
            // The blood effect lives under the prefab holder and plays on awake. The chilled
            // effect sits on the root, loops, and waits to be played.
            thief.BloodFX = LevelKit.Fx("BloodSplash", prefabs, playOnAwake: true).gameObject;
            thief.ChilledParticle = LevelKit.Fx("Chilled", root.transform, loop: true);
            return root;
        }
    }
}
