/*
 * Checks the camera scripts by building scenes, holding inputs and running the World for set
 * times, then testing positions, bearings, fields of view and which camera or effect is on.
 * Bearing gives the horizontal angle in degrees of the direction from the second transform to the
 * first, measured from +z towards +x. Delta turns the difference of two bearings into a signed
 * turn in -180 to 180, and LooksAt accepts a camera whose forward lies within 5 degrees of the
 * line to a point. Several tests start from ExampleScene.Build and reach its player, rig, camera,
 * gun and death scripts through the object it returns.
 */
using UnityEngine;
using UnityStandardAssets.ImageEffects;
using Xunit;

public class CameraTests : WorldTest
{
    static float Bearing(Transform from, Transform to)
    {
        Vector3 d = from.position - to.position;
        return (float)System.Math.Atan2(d.x, d.z) * Mathf.Rad2Deg;
    }

    /// <summary>
    /// From 350 to 10: (10 - 350 + 540) % 360 - 180 = 20, a turn of 20 degrees rather than -340;
    /// the +540 keeps the left operand positive for bearings in -180 to 180.
    /// </summary>
    static float Delta(float a, float b) => (b - a + 540) % 360 - 180;

    static bool LooksAt(Transform cam, Vector3 point) => Vector3.Angle(cam.forward, point - cam.position) < 5;

    [Fact]
    public void SmoothFollowClipTrailsAimsAvoidsWallsAndWatchesTheFall()
    {
        var s = ExampleScene.Build();
        World.Hold("Vertical");
        Seconds(2);
        World.ReleaseAll();
        Assert.True(s.Rig.transform.position.z > 0);
        s.Rig.SendMessage("Dirr");
        Seconds(1.1f);
        Assert.True(s.Follow.direct);

        // onClick.Invoke runs the first wheel button's listeners as a click does, before aiming
        // with E.
        s.Gun.wheelButtons[0].onClick.Invoke();
        World.Hold("E");
        Seconds(1);
        Assert.InRange(s.Camera.fieldOfView, 35, 36);
        World.ReleaseAll();

        float playerZ = s.Player.transform.position.z;
        // The wall stands 1 unit behind the player and is 0.2 thick, so its faces are at playerZ -
        // 1.1 and playerZ - 0.9; the rig must stay on the player's side of the nearer face.
        var wall = Make("Wall", null, new Vector3(0, 2, playerZ - 1));
        Box(wall, new Vector3(10, 10, 0.2f));
        Start(wall);
        Seconds(2);
        Assert.True(s.Rig.transform.position.z > playerZ - 0.9f);

        // The world skips Update on disabled scripts, so the loseControl set here stays true and
        // the rig must turn to the hips.
        s.Control.enabled = false;
        s.Control.loseControl = true;
        Seconds(2);
        Assert.True(LooksAt(s.Rig.transform, s.Hips.transform.position));
        s.Death.died = true;
        Seconds(3);
        Assert.True(s.Camera.fieldOfView > 70);
    }

    [Fact]
    public void CoolGuyCamFollowsOrbitsDriftsAndWatchesTheFall()
    {
        var s = ExampleScene.Build();
        // Disabled so that its Update does not run and currentSpeed and loseControl, set by hand
        // below, keep the values given.
        s.Control.enabled = false;
        var cam = Make("CoolCam", null, new Vector3(0, 2, -4));
        Add<CoolGuyCam>(cam, c => { c.target = s.Player.transform; c.faceTo = s.Control.aimPoint; c.cam = cam.AddComponent<Camera>(); c.distAway = 1.5f; c.smooth = 4; });
        Start(cam);
        Seconds(2);
        // Bearing with the player still, the zero for the drift measured once speed is set.
        float still = Bearing(cam.transform, s.Player.transform);
        s.Control.currentSpeed = 5;
        Seconds(2);
        Assert.InRange(Delta(still, Bearing(cam.transform, s.Player.transform)), 5, 15);
        s.Control.currentSpeed = 0;

        float before = Bearing(cam.transform, s.Player.transform);
        // Half a second of Mouse X and a second to settle must orbit the camera 60 to 80 degrees.
        World.Hold("Mouse X");
        Seconds(0.5f);
        World.ReleaseAll();
        Seconds(1);
        Assert.InRange(Delta(before, Bearing(cam.transform, s.Player.transform)), 60, 80);

        // The player jumps 5 units forward and the camera must close back to within 1 to 4 units.
        s.Player.transform.position += new Vector3(0, 0, 5);
        Seconds(2);
        Assert.InRange(Vector3.Distance(cam.transform.position, s.Player.transform.position), 1, 4);

        // The drift takes the short way round to a heading past 0 degrees.
        s.Player.transform.eulerAngles = new Vector3(0, 270, 0);
        s.Control.currentSpeed = 5;
        before = Bearing(cam.transform, s.Player.transform);
        Seconds(1);
        Assert.InRange(Delta(before, Bearing(cam.transform, s.Player.transform)), -30, -5);
        s.Control.loseControl = true;
        Seconds(2);
        Assert.True(LooksAt(cam.transform, s.Hips.transform.position));
    }

    [Fact]
    public void TrevorCameraWidensWhileRunningAndClosesOnTheFallenBody()
    {
        var player = Make("Trevor", null, Vector3.zero, "Player");
        var hips = Make("Hips", null, new Vector3(0, 0, 30));
        // Disabled in its setup, so its Update never runs and the flags set here and below hold.
        var trevor = Add<TrevorFullRagdoll>(player, t => { t.enabled = false; t.isRunning = true; t.hips = hips.transform; });
        var cam = Make("Cam", null, new Vector3(0, 2, -4));
        var follow = Add<TrevorCamera>(cam, c => { c.target = player.transform; c.faceTo = player.transform; c.cam = cam.AddComponent<Camera>(); c.smooth = 4; c.distAway = 1.5f; });
        Start(player, hips, cam);
        Seconds(3);
        Assert.True(follow.cam.fieldOfView > 67);
        Assert.True(LooksAt(cam.transform, player.transform.position));

        // The hips lie 30 units ahead; after 8 s of the fall the camera must be at least 15 units
        // closer to them than now.
        trevor.isStanding = false;
        float far = Vector3.Distance(cam.transform.position, hips.transform.position);
        Seconds(8);
        Assert.True(Vector3.Distance(cam.transform.position, hips.transform.position) < far - 15);
    }

    [Fact]
    public void GarnonoOrbitCameraOrbitsWithinItsPitchLimits()
    {
        var player = Make("Player");
        var control = Add<PlayerControl>(player, p => { p.enabled = false; p.isRunning = true; p.currentSpeed = 5; });
        var cam = Make("Orbit");
        Add<GarnonoOrbitCamera>(cam, c => { c.target = player.transform; c.cam = cam.AddComponent<Camera>(); c.playerControl = control; });
        Start(player, cam);

        // Held at -1, Mouse Y pitches the camera to 80 within 2 s; held at 1 for 3 s it stops at
        // 340, that is -20 read on the 0 to 360 range.
        World.Hold("Mouse Y", -1);
        Seconds(2);
        Assert.Equal(80, cam.transform.eulerAngles.x, 2);
        World.Hold("Mouse Y", 1);
        World.Hold("Mouse X");
        Seconds(3);
        Assert.Equal(340, cam.transform.eulerAngles.x, 2);
        // The orbit keeps 5 units from the player, and with the player marked running at speed 5
        // the field of view must lie between 63 and 65.
        Assert.Equal(5, Vector3.Distance(cam.transform.position, player.transform.position), 3);
        Assert.InRange(cam.GetComponent<Camera>().fieldOfView, 63, 65);
    }

    [Fact]
    public void BikeCameraTrailsSwingsOnReverseAndRecentres()
    {
        var bike = Make("Bike", null, new Vector3(0, 1, 0));
        var body = bike.AddComponent<Rigidbody>();
        body.isKinematic = true;
        body.velocity = new Vector3(0, 0, 20);
        var cam = Make("BikeCam", null, new Vector3(0, 2, -6));
        // camerai takes the GameObject; the Camera is added beside it for the field-of-view
        // checks.
        var follow = Add<BikeCamera>(cam, c => { c.bike = bike.transform; c.camerai = cam; cam.AddComponent<Camera>(); });
        Start(bike, cam);
        Seconds(3);
        Assert.Equal(70, cam.GetComponent<Camera>().fieldOfView, 3);
        // With the bike at y 1, the trailing camera sits 6.4 behind and 1.4 above it.
        Assert.Equal(-6.4f, cam.transform.position.z, 1);
        Assert.Equal(2.4f, cam.transform.position.y, 1);

        // Reversing with rotate on swings the camera round to 6.4 in front.
        body.velocity = new Vector3(0, 0, -5);
        follow.rotate = true;
        Seconds(3);
        Assert.Equal(6.4f, cam.transform.position.z, 1);

        body.velocity = Vector3.zero;
        follow.rotate = false;
        // A 0.6 s drag of Mouse X at rest swings the camera out past x -3; moving forward at 10
        // brings it back behind.
        World.Hold("Mouse X");
        Seconds(0.6f);
        World.ReleaseAll();
        Seconds(3);
        Assert.True(cam.transform.position.x < -3);
        body.velocity = new Vector3(0, 0, 10);
        Seconds(3);
        Assert.Equal(-6.4f, cam.transform.position.z, 1);

        // A drag orbits by its per-frame amount whatever the frame rate: 10 frames of 3 degrees.
        body.velocity = Vector3.zero;
        World.Hold("Mouse X");
        // These ten steps last 1/12 s in all; at the default 1/60 s the same ten frames take twice
        // as long.
        for (int i = 0; i < 10; i++) World.Step(1 / 120f);
        World.ReleaseAll();
        Seconds(3);
        Assert.InRange(cam.transform.eulerAngles.y, 29, 31);
    }

    [Fact]
    public void VelocityCamSwingsWhenReversingAndWidensWithSpeed()
    {
        var rig = Make("Rig");
        var body = rig.AddComponent<Rigidbody>();
        body.isKinematic = true;
        // Reversing at 10 m/s swings the camera to a yaw of 160 with the field of view at 61; at
        // 200 forward it reads 70 and faces forward again within 1 degree.
        body.velocity = new Vector3(0, 0, -10);
        var cam = Make("Cam", rig.transform);
        Add<VelocityCam>(cam, v => { v._rig = body; v.cam = cam.AddComponent<Camera>(); v.defaultFOV = 60; });
        Start(rig);
        Seconds(3);
        Assert.Equal(160, cam.transform.localEulerAngles.y, 0);
        Assert.Equal(61, cam.GetComponent<Camera>().fieldOfView, 3);

        body.velocity = new Vector3(0, 0, 200);
        Seconds(3);
        Assert.Equal(70, cam.GetComponent<Camera>().fieldOfView, 3);
        Assert.True(Quaternion.Angle(cam.transform.localRotation, Quaternion.identity) < 1);
    }

    [Fact]
    public void FollowPlayerHeadTakesOverTheViewUntilDeath()
    {
        var s = ExampleScene.Build();
        var listener = s.MainCamera.AddComponent<AudioListener>();
        // Tagged MainCamera, 1.7 above the player and inactive until switched on below.
        var head = Make("HeadCam", s.Player.transform, new Vector3(0, 1.7f, 0), "MainCamera");
        head.SetActive(false);
        var bloom = head.AddComponent<BloomOptimized>();
        var headBlur = head.AddComponent<BoxBlur>();
        var fph = Add<FollowPlayerHead>(head, f =>
        {
            f.player = s.Control; f.tpsCam = s.Camera; f.tpsAudioListener = listener;
            f.thisCam = head.AddComponent<Camera>(); f.pistolPos = new Vector3(0.2f, 1.6f, 0.3f);
        });
        Frames(1);
        // No frame is stepped between SetActive and the check, so the BloomFX preference must be
        // read on activation itself.
        PlayerPrefs.SetInt("BloomFX", 1);
        head.SetActive(true);
        Assert.True(bloom.enabled);
        head.SetActive(false);
        PlayerPrefs.DeleteAll();
        head.SetActive(true);
        Assert.False(bloom.enabled);
        // With the head camera on, the gun's weapon camera and blur are the head's, and the
        // third-person camera and its listener are off.
        Assert.Equal(fph.thisCam, s.Gun.weaponCam);
        Assert.Equal(headBlur, s.Gun.blur);
        Assert.False(s.Camera.enabled || listener.enabled);

        s.Gun.wheelButtons[0].onClick.Invoke();
        World.Hold("E");
        // Four seconds of aiming with E bring the near clip to 0.2 and the head to pistolPos.
        Seconds(4);
        Assert.Equal(0.2f, fph.thisCam.nearClipPlane, 3);
        Assert.True(Vector3.Distance(head.transform.localPosition, fph.pistolPos) < 0.01f);

        // One frame after death the head is off and the gun, camera and listener are back on the
        // main camera.
        s.Death.died = true;
        Frames(1);
        Assert.False(head.activeSelf);
        Assert.Equal(s.Camera, s.Gun.weaponCam);
        Assert.Equal(s.MainCamera.GetComponent<BoxBlur>(), s.Gun.blur);
        Assert.True(s.Camera.enabled && listener.enabled);
    }

    [Fact]
    public void CopyFOVCopiesItsTargetEachFrame()
    {
        var a = Make("A");
        var target = a.AddComponent<Camera>();
        var b = Make("B");
        b.AddComponent<CopyFOV>().targetCam = target;
        Start(a, b);
        // Changed after the scripts have started, so the copy has to happen within the stepped
        // frame.
        target.fieldOfView = 42;
        Frames(1);
        Assert.Equal(42, b.GetComponent<Camera>().fieldOfView);
    }

    [Fact]
    public void SwitchCamSwapsOnV()
    {
        var one = Make("One");
        var two = Make("Two");
        var sw = Make("Switch");
        Add<SwitchCam>(sw, c => { c.cam = one; c.cam2 = two; });
        Start(one, sw);
        World.Hold("V");
        Frames(1);
        Assert.True(two.activeSelf && !one.activeSelf);
        // A frame with V released separates the two holds, so the second one counts as a new press
        // and swaps back.
        World.ReleaseAll();
        Frames(1);
        World.Hold("V");
        Frames(1);
        Assert.True(one.activeSelf && !two.activeSelf);
    }

    [Fact]
    public void CamAnimBlendsActionRunAndShake()
    {
        var s = ExampleScene.Build();
        s.Control.enabled = false;
        var cam = Make("ShakeCam");
        var anim = cam.AddComponent<Animator>();
        var camAnim = cam.AddComponent<CamAnim>();
        Start(cam);
        // badSituation is static, shared by every CamAnim, so it is set on the class.
        CamAnim.badSituation = true;
        Seconds(1.1f);
        Assert.Equal(1, anim.GetLayerWeight(1));
        s.Control.isRunning = true;
        s.Control.inputY = 1;
        Frames(1);
        Assert.Equal(1, anim.GetLayerWeight(2));
        // No frame is stepped before the check, so GoodSituation must take effect within the
        // SendMessage call.
        cam.SendMessage("GoodSituation");
        Assert.False(CamAnim.badSituation);

        // hardShake must stay set with layer 3 at full weight past 0.25 s and be cleared by 0.35
        // s.
        camAnim.hardShake = true;
        Seconds(0.25f);
        Assert.Equal(1, anim.GetLayerWeight(3));
        Assert.True(camAnim.hardShake);
        Seconds(0.1f);
        Assert.False(camAnim.hardShake);
    }

    [Fact]
    public void PlayerCamAnimShakesForItsDurationAndKeepsBloomOnlyForBloomFX()
    {
        // Set before the scene is built; World.Reset clears PlayerPrefs, so the second build runs
        // without BloomFX and bloom stays off.
        PlayerPrefs.SetInt("BloomFX", 1);
        var s = ExampleScene.Build();
        var shake = s.MainCamera.GetComponent<PlayerCamAnim>();
        Frames(1);
        Assert.True(s.MainCamera.GetComponent<BloomOptimized>().enabled);
        // A 0.5 s shake: layer 3 is at weight 1 at 0.3 s and back to 0 by 0.7 s.
        shake.HardShake(0.5f);
        Seconds(0.3f);
        Assert.Equal(1, shake._camAnim.GetLayerWeight(3));
        Seconds(0.4f);
        Assert.Equal(0, shake._camAnim.GetLayerWeight(3));

        World.Reset();
        s = ExampleScene.Build();
        Frames(1);
        Assert.False(s.MainCamera.GetComponent<BloomOptimized>().enabled);
    }

    [Fact]
    public void FocusPointMovesToWhatTheCameraSees()
    {
        // The unit box centred at z 10 has its near face at 9.5, where the focus point must
        // settle.
        var cam = Make("Cam", null, Vector3.zero, "MainCamera");
        cam.AddComponent<Camera>();
        var box = Make("Box", null, new Vector3(0, 0, 10));
        Box(box, Vector3.one);
        var focus = Make("Focus", null, new Vector3(0, 0, 1));
        focus.AddComponent<FocusPoint>();
        Start(cam, box, focus);
        Seconds(3);
        Assert.Equal(9.5f, focus.transform.position.z, 1);
        // Destroy takes effect at the end of a stepped frame, so one frame runs before the focus
        // is moved; with nothing in view it then stays where it is put.
        Object.Destroy(box);
        Frames(1);
        focus.transform.position = new Vector3(1, 1, 1);
        Seconds(1);
        Assert.True(focus.transform.position == new Vector3(1, 1, 1));
    }
}
