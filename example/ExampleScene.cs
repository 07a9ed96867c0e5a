/*
 * Builds the example's whole scene in code and reports on it. Build creates each root through
 * Make, which switches off any object made without a parent, so the entire hierarchy stays
 * inactive while components are added and their fields are wired to one another; the last loop in
 * Build switches every root on at once. The scene's fields keep the objects and scripts that
 * Status and Program read afterwards, so Status needs a finished Build first.
 */
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;

/// <summary>
/// The example's one scene, built in code as the engine would load it: every object is made
/// inactive, given its components and the fields its Inspector sets, then switched on.
/// </summary>
public class ExampleScene
{
    /// <summary>
    /// Set only by Build; Status reads most of these, so a scene made any other way leaves them
    /// null.
    /// </summary>
    public GameObject Player, Hips, Rig, MainCamera, Glass, Npc;
    public PlayerControl Control;
    public PlayerGun Gun;
    public PlayerDeath Death;
    public SmoothFollowClip Follow;
    public Camera Camera;
    public AztecaNPC NpcScript;

    /// <summary>
    /// Only a root, with no parent, is switched off; a child keeps its own active flag but stays
    /// inactive until its root is switched on. The parent is set before localPosition, so the
    /// position is relative to the parent, or in world space for a root: Make("Hand", player, (0.3,
    /// 1.2, 0.3)) lands at (0.3, 2.2, 0.3) while the player is at (0, 1, 0).
    /// </summary>
    public static GameObject Make(string name, Transform parent = null, Vector3 position = default, string tag = "Untagged")
    {
        var g = new GameObject(name) { tag = tag };
        if (parent == null) g.SetActive(false);
        g.transform.parent = parent;
        g.transform.localPosition = position;
        return g;
    }

    /// <summary>
    /// Returns the collider so a caller can change it further, as the weapon loop does with
    /// isTrigger.
    /// </summary>
    static BoxCollider Box(GameObject g, Vector3 size)
    {
        var box = g.AddComponent<BoxCollider>();
        box.size = size;
        return box;
    }

    // An overlay that its script switches on when it is needed; the scene's Inspector leaves it off.
    static GUITexture Overlay(string name, Transform parent)
    {
        var overlay = Make(name, parent).AddComponent<GUITexture>();
        overlay.enabled = false;
        return overlay;
    }

    /// <summary>
    /// Names the objects name0 to name(count-1), each with one T; the wheel gets WheelButton0 to
    /// WheelButton7, and Program accepts exactly those indexes.
    /// </summary>
    static T[] Many<T>(int count, string name, Transform parent) where T : Component
    {
        var items = new T[count];
        for (int i = 0; i < count; i++) items[i] = Make(name + i, parent).AddComponent<T>();
        return items;
    }

    // Prefabs stand parked far below the scene; Instantiate copies them where they are needed.
    static GameObject Prefab(string name, bool body = false)
    {
        // A root, so it stays inactive until Build's final loop; with body set it also gets a
        // kinematic Rigidbody.
        var g = Make(name, null, new Vector3(0, -1000, 0));
        if (body) g.AddComponent<Rigidbody>().isKinematic = true;
        return g;
    }

    public static ExampleScene Build()
    {
        var s = new ExampleScene();
        // The centre sits half the box height below zero, so the 200 by 1 by 200 box spans y from
        // -1 to 0 and its top is the floor at y = 0.
        var ground = Make("Ground", null, new Vector3(0, -0.5f, 0));
        Box(ground, new Vector3(200, 1, 200));

        s.Player = Make("Player", null, new Vector3(0, 1, 0), "Player");
        s.Player.AddComponent<Animator>();
        s.Player.AddComponent<CharacterController>();
        // Hips is its own root at the player's start position, not a child of Player, so parenting
        // does not carry it along with the player.
        s.Hips = Make("Hips", null, new Vector3(0, 1, 0));
        // The aim point sits at the pivot's origin, so with the player at y = 1 it starts at world
        // y = 4.37.
        var pivot = Make("CamPivot", s.Player.transform, new Vector3(0, 3.37f, 0));
        var hand = Make("Hand", s.Player.transform, new Vector3(0.3f, 1.2f, 0.3f));

        s.Control = s.Player.AddComponent<PlayerControl>();
        s.Control.aimPoint = Make("AimPoint", pivot.transform).transform;
        s.Control.arrowPointer = Make("Arrow", s.Player.transform).transform;
        s.Control.hips = s.Hips.transform;
        s.Control.raycastLayer = 1;

        // The main camera: a rig that follows the player, holding the camera as its child.
        s.Rig = Make("CameraRig", null, new Vector3(0, 2, -3));
        s.Follow = s.Rig.AddComponent<SmoothFollowClip>();
        s.MainCamera = Make("Main Camera", s.Rig.transform, Vector3.zero, "MainCamera");
        s.Camera = s.MainCamera.AddComponent<Camera>();
        var blur = s.MainCamera.AddComponent<BoxBlur>();
        // Blur and grayscale start disabled; each gets its shader by name, and the blur's shader
        // goes inside a new Material.
        blur.enabled = false;
        blur.BlurMaterial = new Material(new Shader("Hidden/BoxBlur"));
        blur.DownRes = 1;
        var gray = s.MainCamera.AddComponent<Grayscale>();
        gray.enabled = false;
        gray.shader = new Shader("Hidden/Grayscale Effect");
        s.MainCamera.AddComponent<BloomOptimized>();
        var camAnim = s.MainCamera.AddComponent<PlayerCamAnim>();
        // The camera animation script drives an Animator on the same camera object.
        camAnim._camAnim = s.MainCamera.AddComponent<Animator>();
        // The rig follows the player and faces the aim point, which moves with the pivot under the
        // player.
        s.Follow.target = s.Player.transform;
        s.Follow.faceTo = s.Control.aimPoint;
        s.Follow.cam = s.Camera;
        s.Follow.CamOcclusion = 1;
        s.Follow.distAway = 1.5f;
        s.Follow.smooth = 4;

        var canvas = Make("Canvas");
        s.Gun = s.Player.AddComponent<PlayerGun>();
        var gun = s.Gun;
        gun.playerControl = s.Control;
        gun.smoothFollowClip = s.Follow;
        gun._camAnim = camAnim;
        gun.gunLayerMask = Physics.DefaultRaycastLayers;
        gun.canvasGroup = Make("Wheel", canvas.transform).AddComponent<CanvasGroup>();
        gun.wheelButtons = Many<Button>(8, "WheelButton", gun.canvasGroup.transform);
        // The control buttons are bare objects under the canvas, with no component added.
        gun.controlButts = new[] { Make("AimButton", canvas.transform), Make("ShootButton", canvas.transform) };
        gun.wheelFx = s.Player.AddComponent<AudioSource>();
        gun.gunSound = Make("GunSound", s.Player.transform).AddComponent<AudioSource>();
        // The clip names run Pistol, None, Rifle, matching weapon slots 0 to 2.
        gun.gunSoundClips = new[] { new AudioClip { name = "Pistol" }, new AudioClip { name = "None" }, new AudioClip { name = "Rifle" } };
        // Every per-weapon array has 3 entries and is filled by the same slot index in the loop
        // below, so all of them must keep the same length.
        gun.meshes = new GameObject[3];
        gun._weaponsAnim = new Animator[3];
        gun.muzzleRenderer = new Renderer[3];
        gun.muzzleLight = new Light[3];
        gun.shellPos = new Transform[3];
        // Each slot sits under the hand. It holds a weapon with a 0.1 by 0.2 by 0.3 trigger box,
        // which reports overlaps without blocking movement, and a muzzle 0.2 forward along local z
        // whose renderer and light start disabled. A shell spawn point sits at the weapon's
        // origin.
        for (int i = 0; i < 3; i++)
        {
            gun.meshes[i] = Make("Weapon" + i, hand.transform);
            Box(gun.meshes[i], new Vector3(0.1f, 0.2f, 0.3f)).isTrigger = true;
            gun._weaponsAnim[i] = gun.meshes[i].AddComponent<Animator>();
            var muzzle = Make("Muzzle" + i, gun.meshes[i].transform, new Vector3(0, 0, 0.2f));
            gun.muzzleRenderer[i] = muzzle.AddComponent<Renderer>();
            gun.muzzleRenderer[i].enabled = false;
            gun.muzzleLight[i] = muzzle.AddComponent<Light>();
            gun.muzzleLight[i].enabled = false;
            gun.shellPos[i] = Make("ShellPos" + i, gun.meshes[i].transform).transform;
        }
        gun.wallImpact = Prefab("WallImpact");
        gun.sparkImpact = Prefab("SparkImpact");
        gun.glassImpact = Prefab("GlassImpact");
        gun.bulletHole = Prefab("BulletHole");
        gun.bloodHole = Prefab("BloodHole");
        gun.bloodImpact = Prefab("BloodImpact");
        gun.bulletShell = Prefab("BulletShell", true);
        // Prefab made this body kinematic; the shell's alone is turned dynamic, so physics moves
        // it and any copy of it.
        gun.bulletShell.GetComponent<Rigidbody>().isKinematic = false;
        // Unlike the overlays below, the crosshair starts enabled.
        gun.crossHair = Make("CrossHair", canvas.transform).AddComponent<GUITexture>();
        gun.vignette = Overlay("Vignette", canvas.transform);
        gun.green = Overlay("Green", canvas.transform);

        var health = s.Player.AddComponent<PlayerHealth>();
        // The bar's fill and background are children of the slider's object.
        health.healthBar = Make("HealthBar", canvas.transform).AddComponent<Slider>();
        health.healthBarFill = Make("Fill", health.healthBar.transform).AddComponent<Image>();
        health.healthBarBG = Make("Background", health.healthBar.transform).AddComponent<Image>();
        health.greenCol = new Color(0, 1, 0);
        health.darkGreenCol = new Color(0, 0.4f, 0);
        health.redCol = Color.red;
        health.darkRedCol = new Color(0.4f, 0, 0);

        s.Death = s.Player.AddComponent<PlayerDeath>();
        s.Death.sound = Make("DeathSound", s.Player.transform).AddComponent<AudioSource>();
        s.Death.wasted = Overlay("Wasted", canvas.transform);
        s.Death.vigg = Overlay("DeathVignette", canvas.transform);
        s.Death.vigg1 = Overlay("DeathVignette1", canvas.transform);
        s.Death.green = Overlay("DeathGreen", canvas.transform);
        // One skin material, with one normal and one bloody texture, matched by position across
        // the three arrays.
        s.Death.skinMaterials = new[] { new Material(new Shader("Standard")) { name = "Skin" } };
        s.Death.normalTextures = new[] { new Texture2D(1, 1) { name = "Skin" } };
        s.Death.bloodyTextures = new[] { new Texture2D(1, 1) { name = "SkinBloody" } };
        s.Player.AddComponent<PlayerSpecialAbility>();

        // In front of the player: a glass pane, and behind it an NPC, both tall enough to stand in
        // the line of fire of the camera that looks up over the player's shoulder.
        s.Glass = Make("GlassCollider", null, new Vector3(0, 25, 8));
        // The intact mesh goes on the filter and the broken one is kept aside; Status reports the
        // glass as broken once its BoxCollider is disabled.
        var glass = s.Glass.AddComponent<GlassGlobal>();
        glass.meshFilter = s.Glass.AddComponent<MeshFilter>();
        glass.meshFilter.mesh = new Mesh { name = "Glass" };
        glass.replacedGlass = new Mesh { name = "BrokenGlass" };
        Box(s.Glass, new Vector3(30, 50, 0.1f));

        s.Npc = Make("NPC", null, new Vector3(0, 0, 14), "NPC");
        s.Npc.AddComponent<Animator>();
        s.NpcScript = s.Npc.AddComponent<AztecaNPC>();
        // A kinematic bone 40 above the NPC; its 30 by 80 by 1 box covers x from -15 to 15 and y
        // from 0 to 80 at z = 14, behind the glass. AztecaNPC finds it through
        // GetComponentsInChildren and makes it dynamic once loseControl is set.
        var bone = Make("mixamorig:Hips", s.Npc.transform, new Vector3(0, 40, 0));
        bone.AddComponent<Rigidbody>().isKinematic = true;
        Box(bone, new Vector3(30, 80, 1));

        // Every root made above is listed here; a new root left out of this list stays inactive,
        // along with all its children.
        foreach (var root in new[] { ground, s.Player, s.Hips, s.Rig, canvas, gun.wallImpact, gun.sparkImpact, gun.glassImpact,
            gun.bulletHole, gun.bloodHole, gun.bloodImpact, gun.bulletShell, s.Glass, s.Npc })
            root.SetActive(true);
        return s;
    }

    /// <summary>One status line: time, position, speed, aiming, weapon, field of view, health, glass, NPC health.</summary>
    public string Status()
    {
        // Formatted with the invariant culture, so decimals always use a point: a position of (0,
        // 1, 0) prints as pos=(0.00, 1.00, 0.00).
        Vector3 p = Player.transform.position;
        return string.Format(CultureInfo.InvariantCulture,
            "t={0:F2} pos=({1:F2}, {2:F2}, {3:F2}) speed={4:F2} aiming={5} weapon={6} fov={7:F1} health={8:F0} glass={9} npc={10:F0}",
            Time.time, p.x, p.y, p.z, Control.currentSpeed, Follow.aiming, Gun.weapon, Camera.fieldOfView,
            Control.playerHealth, Glass.GetComponent<BoxCollider>().enabled ? "intact" : "broken", NpcScript.health);
    }
}
