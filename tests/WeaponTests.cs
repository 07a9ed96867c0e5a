/*
 * Exercises the player's weapons in a scripted Unity world: the weapon wheel, what shots do to
 * glass, lights, cars, ragdolls and NPCs, dropping the gun on death, the GunControl draw, aim,
 * shoot and reload cycle, and breaking glass. Tests press keys through World.Hold and Release,
 * advance time with Frames and Seconds, then inspect scene objects and GunControl's static flags.
 * Aimed and Gunner build the shared starting states, and InLine places boxes on the camera's
 * forward ray so the next Shoot meets them. Between shots the tests wait about half a second,
 * since canShoot comes back roughly 0.45 s after firing.
 */
using System;
using UnityEngine;
using Xunit;

public class WeaponTests : WorldTest
{
    // The example scene with the pistol drawn and aimed, the camera settled.
    static ExampleScene Aimed()
    {
        var s = ExampleScene.Build();
        // Once PlayerGun's HideMeshes invoke has run.
        Seconds(0.1f);
        // Button 0 picks weapon 0, the pistol, as the wheel test confirms.
        s.Gun.wheelButtons[0].onClick.Invoke();
        // Holding E for a single frame starts aiming; the release afterwards keeps later presses
        // fresh.
        World.Hold("E");
        Frames(1);
        World.ReleaseAll();
        Seconds(3);
        return s;
    }

    // A box in the line of fire, dist ahead of the camera.
    static GameObject InLine(ExampleScene s, string name, float dist, string tag = "Untagged", Transform parent = null)
    {
        var t = s.MainCamera.transform;
        // Make already receives the world position, but a parent given to Make may move the child.
        var g = Make(name, parent, t.position + t.forward * dist, tag);
        // With a parent, the world position is set again so the box still lies dist along the
        // camera ray.
        if (parent != null) g.transform.position = t.position + t.forward * dist;
        Box(g, new Vector3(1, 1, 1));
        // Starting from the root also starts components on a parent, such as the NPC script on the
        // boss box that owns the head bone.
        Start(g.transform.root.gameObject);
        return g;
    }

    static void Shoot()
    {
        // One frame of Q fires a single shot; releasing it lets the next Shoot count as a new
        // press.
        World.Hold("Q");
        Frames(1);
        World.ReleaseAll();
    }

    [Fact]
    public void PlayerGunWheelOpensInSlowMotionAndSwitchesWeapon()
    {
        var s = ExampleScene.Build();
        Frames(1);
        World.Hold("Tab");
        Frames(1);
        World.ReleaseAll();
        Frames(1);
        // Tab opens the wheel at a time scale of 0.1 and blurs the camera.
        Assert.Equal(0.1f, Time.timeScale);
        Assert.True(s.MainCamera.GetComponent<BoxBlur>().enabled);
        Assert.True(s.Gun.canvasGroup.interactable && s.Gun.canvasGroup.blocksRaycasts);

        s.Gun.wheelButtons[0].onClick.Invoke();
        Assert.Equal(0, s.Gun.weapon);
        Assert.True(s.Gun.meshes[0].activeSelf);
        Assert.Equal(s.Gun.gunSoundClips[0], s.Gun.gunSound.clip);
        // Choosing a weapon closes the wheel and puts time back to normal speed.
        Assert.Equal(1, Time.timeScale);

        // Holding L1 while pushing the right stick highlights wheel button 2, and releasing L1
        // commits it as weapon 2.
        World.Hold("PS4_L1");
        World.Hold("Ps4_RH");
        Frames(1);
        Assert.Equal(s.Gun.wheelButtons[2].gameObject, World.Selected);
        World.Release("PS4_L1");
        Frames(1);
        Assert.Equal(2, s.Gun.weapon);
    }

    [Fact]
    public void PlayerGunShotsBreakGlassAndHitWhatTheyMeet()
    {
        var s = Aimed();
        Shoot();
        // The first shot meets the scene's glass and turns its collider off.
        Assert.True(s.Gun.meshes[0].activeSelf && s.Gun.muzzleRenderer[0].enabled && s.Gun.gunSound.isPlaying);
        Assert.Single(Find.Named("BulletShell(Clone)"));
        Assert.False(s.Glass.GetComponent<BoxCollider>().enabled);
        Assert.False(s.Gun.canShoot);
        Seconds(0.45f);
        Assert.True(s.Gun.canShoot);
        Assert.False(s.Gun.muzzleRenderer[0].enabled);

        // With the glass broken, the second shot reaches the NPC: health drops into 21–90, it
        // loses control, turns on the player and its first child is knocked away.
        Shoot();
        Frames(2);
        Assert.True(s.NpcScript.loseControl);
        Assert.InRange(s.NpcScript.health, 21, 90);
        Assert.Equal(s.Player.transform, s.NpcScript.target);
        Assert.True(s.Npc.transform.GetChild(0).GetComponent<Rigidbody>().velocity.magnitude > 1);

        // An untagged box named StreetLight is switched off by a hit, so the name alone picks this
        // case.
        var light = InLine(s, "StreetLight", 6);
        Seconds(0.5f);
        Shoot();
        Assert.False(light.activeSelf);

        var car = InLine(s, "Car", 6, "Vehicle");
        var carData = car.AddComponent<CarJointControl>();
        car.AddComponent<Rigidbody>().isKinematic = true;
        Seconds(0.5f);
        Shoot();
        // A health of 91–95 means one shot took off between 5 and 9 points.
        Assert.InRange(carData.health, 91, 95);
        Assert.Contains(Find.Named("BulletHole(Clone)"), h => h.transform.parent == car.transform);
        // At health 50 a further shot leaves the car's health unchanged.
        carData.health = 50;
        Seconds(0.5f);
        Shoot();
        Assert.Equal(50, carData.health);
        UnityEngine.Object.Destroy(car);

        // A Ragdoll-tagged hit leaves a blood hole parented to the object and one blood impact.
        var ragdoll = InLine(s, "Arm", 6, "Ragdoll");
        ragdoll.AddComponent<Rigidbody>().isKinematic = true;
        Seconds(0.5f);
        Shoot();
        Assert.Equal(ragdoll.transform, Find.Named("BloodHole(Clone)")[0].transform.parent);
        Assert.Single(Find.Named("BloodImpact(Clone)"));
        UnityEngine.Object.Destroy(ragdoll);

        var head = InLine(s, "Boss", 6, "NPC");
        head.AddComponent<Animator>();
        var boss = head.AddComponent<AztecaNPC>();
        // The head bone sits at 5.5, nearer than the boss box at 6, so the ray meets it first and
        // the head shot takes the boss to 0 health.
        var bone = InLine(s, "mixamorig:Head", 5.5f, "Untagged", head.transform);
        bone.AddComponent<Rigidbody>().isKinematic = true;
        Seconds(0.5f);
        Shoot();
        Assert.Equal(0, boss.health);
        Assert.Empty(World.Errors);
    }

    [Fact]
    public void PlayerGunLeavesItsOwnBodyAndBareTargetsAlone()
    {
        var s = Aimed();
        var wall = InLine(s, "Wall", 6);
        Shoot();
        // An untagged wall gets a bullet hole as its child and one wall impact.
        Assert.Equal(wall.transform, Find.Named("BulletHole(Clone)")[0].transform.parent);
        Assert.Single(Find.Named("WallImpact(Clone)"));
        UnityEngine.Object.Destroy(wall);

        // On a layer the camera's occlusion check skips, so only the gun's ray meets it.
        InLine(s, "Shoulder", 1.5f, "Untagged", s.Player.transform).layer = 10;
        Seconds(0.5f);
        Shoot();
        // Still only one wall impact, and the glass is still whole: a shot that meets the player's
        // own shoulder makes no impact and goes no further.
        Assert.Single(Find.Named("WallImpact(Clone)"));
        Assert.True(s.Glass.GetComponent<BoxCollider>().enabled);
        UnityEngine.Object.Destroy(Find.Named("Shoulder")[0]);

        // A bare box named GlassCollider at 6 stands in front of an NPC-tagged box with no NPC
        // script at 7.
        var bare = InLine(s, "GlassCollider", 6);
        var npc = InLine(s, "Stranger", 7, "NPC");
        Seconds(0.5f);
        Shoot();
        // The bare pane gives a glass impact but breaks nothing.
        Assert.Single(Find.Named("GlassImpact(Clone)"));
        bare.SetActive(false);
        Seconds(0.5f);
        Shoot();
        // With the pane hidden, the next shot still leaves the scene's glass collider on.
        Assert.True(s.Glass.GetComponent<BoxCollider>().enabled);
    }

    [Fact]
    public void PlayerGunDropsTheGunOnDeath()
    {
        var s = Aimed();
        // After one frame with died set, the pistol is unparented, given a rigidbody of mass 3,
        // and its collider stops being a trigger.
        s.Death.died = true;
        Frames(1);
        var pistol = s.Gun.meshes[0];
        Assert.Null(pistol.transform.parent);
        Assert.Equal(3, pistol.GetComponent<Rigidbody>().mass);
        Assert.False(pistol.GetComponent<BoxCollider>().isTrigger);
    }

    static GunControl Gunner(out Transform hand)
    {
        // The gunner stands at x = 50, away from the example scene's contents.
        ExampleScene.Build();
        // These flags are static, so they are reset here in case an earlier test changed them.
        GunControl.isAiming = GunControl.isReloading = false;
        GunControl.canShoot = true;
        var g = Make("Gunner", null, new Vector3(50, 0, 0));
        g.AddComponent<Animator>();
        var palm = Make("Hand", g.transform, new Vector3(0.3f, 1.2f, 0.3f)).transform;
        hand = palm;
        var bag = Make("Holster", g.transform, new Vector3(0.2f, 1, 0)).transform;
        var shootCam = Make("ShootCam", g.transform, new Vector3(0, 1, 0)).transform;
        var shaker = Make("CamAnim", shootCam);
        shaker.AddComponent<Animator>();
        shaker.AddComponent<CamAnim>();
        // The shell prototype waits far below the scene, and the impact and hole prototypes hang
        // under it.
        var shell = Make("Shell", null, new Vector3(0, -1000, 0));
        var gun = Add<GunControl>(g, c =>
        {
            c._gunAnim = Make("Pistol", bag).AddComponent<Animator>();
            c.pistol = c._gunAnim.transform;
            c.pistolBag = bag;
            c.pistolHand = palm;
            c.aimCursor = Make("AimCursor", g.transform).AddComponent<GUITexture>();
            c.hitCursor = Make("HitCursor", g.transform).AddComponent<GUITexture>();
            c.cameraShoot = shootCam;
            c.impactMetal = Make("ImpactMetal", shell.transform);
            c.impactWall = Make("ImpactWall", shell.transform);
            c.impactblood = Make("ImpactBlood", shell.transform);
            c.bulletHole = Make("Hole", shell.transform);
            c.bloodHole = Make("BloodHole", shell.transform);
            c.muzzleFlash = Make("Muzzle", c.pistol).transform;
            c.muzzleRender = c.muzzleFlash.gameObject.AddComponent<Renderer>();
            c.lightFlash = c.muzzleFlash.gameObject.AddComponent<Light>();
            c.gunSound = g.AddComponent<AudioSource>();
            c.shellPos = Make("ShellPos", c.pistol).transform;
            c.shell = shell.AddComponent<Rigidbody>();
        });
        Start(g, shell);
        Frames(1);
        return gun;
    }

    [Fact]
    public void GunControlDrawsAimsShootsAndReloads()
    {
        var gun = Gunner(out var hand);
        PlayerControl.currentWeapon = 2;
        // With currentWeapon 2, CheckTool draws the pistol; by 0.6 s it has moved from the holster
        // to the hand.
        gun.CheckTool();
        Seconds(0.6f);
        Assert.Equal(hand, gun.pistol.parent);

        var wall = Make("Wall", null, new Vector3(50, 1, 5), "Metal");
        Box(wall, Vector3.one);
        Start(wall);
        World.Hold("E");
        Frames(1);
        Assert.True(GunControl.isAiming);
        World.ReleaseAll();
        Seconds(0.5f);
        // The aim cursor fades in to full alpha within half a second of aiming.
        Assert.Equal(1, gun.aimCursor.color.a);
        World.Hold("Q");
        Frames(1);
        World.ReleaseAll();
        World.Hold("Q");
        Frames(1);
        // The second Q press fires; the ejected shell appears under shellPos, and the Metal tag
        // picks the metal impact.
        Assert.Equal(1, gun.shellPos.childCount);
        Assert.Single(Find.Named("ImpactMetal(Clone)"));
        Assert.Equal(wall.transform, Find.Named("Hole(Clone)")[0].transform.parent);
        UnityEngine.Object.Destroy(wall);

        var enemy = Make("Enemy", null, new Vector3(50, 1, 5), "Enemy");
        Box(enemy, Vector3.one);
        var body = enemy.AddComponent<Rigidbody>();
        Start(enemy);
        World.ReleaseAll();
        Seconds(0.3f);
        World.Hold("Q");
        Frames(3);
        // The gun faces +z toward the enemy at z = 5, so a hit pushes its body along z faster than
        // 10.
        Assert.True(body.velocity.z > 10);
        Assert.True(gun.hitCursor.color.a > 0);

        World.Hold("R");
        Frames(1);
        // Pressing R cancels aiming and starts a reload.
        Assert.False(GunControl.isAiming);
        World.ReleaseAll();
        World.Hold("E");
        Seconds(3.5f);
        // Holding E during the reload does not bring aiming back.
        Assert.False(GunControl.isAiming);
        Assert.True(GunControl.isReloading);
        World.ReleaseAll();
        Seconds(1);
        // By 4.5 s after R the reload has finished, shooting is allowed again and the cursor has
        // faded out.
        Assert.True(GunControl.canShoot && !GunControl.isReloading);
        Assert.Equal(0, gun.aimCursor.color.a);

        // Switched off mid reload and mid pull-out: both can start again once it is back.
        gun.pistol.parent = gun.pistolBag;
        gun.CheckTool();
        World.Hold("R");
        Frames(1);
        World.ReleaseAll();
        // Disabling the object mid-reload and mid-pull-out clears the reload flag, and shooting is
        // allowed again when it comes back.
        gun.gameObject.SetActive(false);
        Frames(1);
        gun.gameObject.SetActive(true);
        Assert.True(GunControl.canShoot && !GunControl.isReloading);
        gun.CheckTool();
        Seconds(0.6f);
        Assert.Equal(hand, gun.pistol.parent);
    }

    [Fact]
    public void GlassGlobalSwapsTheMeshAndDropsItsCollider()
    {
        var pane = Make("Pane");
        var glass = Add<GlassGlobal>(pane, g => { g.meshFilter = pane.AddComponent<MeshFilter>(); g.replacedGlass = new Mesh(); });
        var box = Box(pane, Vector3.one);
        Start(pane);
        // Breaking puts replacedGlass on the mesh filter and turns off the pane's box collider.
        glass.BreakGlass();
        Assert.Equal(glass.replacedGlass, glass.meshFilter.mesh);
        Assert.False(box.enabled);
    }
}
