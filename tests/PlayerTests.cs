/*
 * Checks the player control, ragdoll, trap, lift, hand IK, health and death scripts. Most tests
 * build the shared example scene with ExampleScene.Build and reach its player, camera, follow,
 * control, NPC and death objects through it. The rest build a minimal rig by hand, often on a
 * 50x50 ground box whose top sits at y 0. Each test holds inputs and steps frames or seconds
 * before asserting.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class PlayerTests : WorldTest
{
    [Fact]
    public void PlayerControlDiesAtZeroHealthAndReadsTheCameraAim()
    {
        var s = ExampleScene.Build();
        Frames(2);
        // No frame is stepped between setting the follow's aim and reading isAiming, so the change
        // must show up at once.
        s.Follow.aiming = true;
        Assert.True(s.Control.isAiming);

        // Likewise, assigning zero health must at once mark the player dead and drop the time
        // scale to 0.1.
        s.Control.playerHealth = 0;
        Assert.True(s.Control.died);
        Assert.Equal(0.1f, Time.timeScale);
    }

    [Fact]
    public void CoolGuyControlWalksRunsFallsAndGetsUp()
    {
        var s = ExampleScene.Build();
        Frames(1);
        Vector3 camForward = s.MainCamera.transform.forward;
        camForward.y = 0;
        World.Hold("Vertical");
        Seconds(1.5f);
        // Measured from (0,1,0), the displacement must lie within 15 degrees of the flat camera
        // forward, and the player must face within 25 degrees of it.
        Vector3 moved = s.Player.transform.position - new Vector3(0, 1, 0);
        Assert.True(Vector3.Angle(moved, camForward.normalized) < 15);
        Assert.True(Vector3.Angle(s.Player.transform.forward, camForward) < 25);
        float walking = s.Control.currentSpeed;

        World.Hold("LeftShift");
        Seconds(2);
        Assert.True(s.Control.isRunning);
        Assert.True(s.Control.currentSpeed > walking + 1);

        World.ReleaseAll();
        World.Hold("F");
        Frames(1);
        Assert.False(s.Control.controlable);
        Assert.False(s.Player.GetComponent<CharacterController>().enabled);
        World.ReleaseAll();
        // Control is still off 3.5 seconds after the fall, and a second later it is back, with the
        // player standing and the controller on.
        Seconds(3.5f);
        Assert.False(s.Control.controlable);
        Seconds(1);
        Assert.True(s.Control.controlable && s.Control.isStanding);
        Assert.True(s.Player.GetComponent<CharacterController>().enabled);
    }

    [Fact]
    public void TrevorFullRagdollWalksFallsGetsUpAndJumps()
    {
        var ground = Make("Ground", null, new Vector3(0, -0.5f, 0));
        Box(ground, new Vector3(50, 1, 50));
        var p = Make("Trevor", null, new Vector3(0, 1, 0), "Player");
        p.AddComponent<Animator>();
        p.AddComponent<CharacterController>();
        var rag = Make("Ragdoll");
        // Nine body parts sit under the ragdoll root at the player's height, each paired by index
        // with a target under the player.
        var stab = Add<RagdollStability>(rag, r => { r.bodyParts = new Rigidbody[9]; r.targetBody = new Transform[9]; });
        for (int i = 0; i < 9; i++)
        {
            stab.bodyParts[i] = Make("Body" + i, rag.transform, new Vector3(0, 1, 0)).AddComponent<Rigidbody>();
            stab.targetBody[i] = Make("Target" + i, p.transform).transform;
        }
        var t = Add<TrevorFullRagdoll>(p, c =>
        {
            c.ragdollStability = stab;
            c.ragdollGuide = Add<RagdollGuide>(rag, g => { g.playerParts = new ConfigurableJoint[0]; g.targetParts = new Transform[0]; });
            c.bodyRot = rag.AddComponent<FollowTransform>();
            c.aimPoint = Make("Aim", Make("Pivot", p.transform, new Vector3(0, 3.37f, 0)).transform).transform;
            c.raycastLayer = 1;
        });
        Start(ground, p, rag);

        // A hit of 16 to the head must take control away and switch stability off by the next
        // frame; five seconds later both are back.
        t.BodyHitVelocity(16, "Head");
        Frames(1);
        Assert.True(t.loseControl);
        Assert.False(stab.enabled);
        Seconds(5);
        Assert.False(t.loseControl);
        Assert.True(t.controlable && stab.enabled);

        World.Hold("Vertical");
        Seconds(1);
        Assert.True(p.transform.position.z > 0.5f && Math.Abs(p.transform.position.x) < 0.01f);
        float y = p.transform.position.y;
        World.Hold("Jump");
        Frames(10);
        Assert.True(p.transform.position.y > y + 0.3f);
    }

    [Fact]
    public void PlayerFullRagdollWalksRunsAndBlendsTheJumpLayer()
    {
        var ground = Make("Ground", null, new Vector3(0, -0.5f, 0));
        Box(ground, new Vector3(50, 1, 50));
        var p = Make("Player", null, new Vector3(0, 1, 0));
        var anim = p.AddComponent<Animator>();
        var cc = p.AddComponent<CharacterController>();
        p.AddComponent<PlayerFullRagdoll>();
        Start(ground, p);

        World.Hold("Vertical");
        Frames(10);
        // Ten frames of Vertical reach a forward speed of 2, and two frames of LeftShift reach 5,
        // while layer 2 stays at zero weight.
        Assert.Equal(2, cc.velocity.z, 2);
        World.Hold("LeftShift");
        Frames(2);
        Assert.Equal(5, cc.velocity.z, 2);
        Assert.Equal(0, anim.GetLayerWeight(2));

        // Lifting the player to y 20 leaves it in the air, and a quarter second later layer 2 must
        // weigh more than 0.4.
        p.transform.position = new Vector3(0, 20, 0);
        Seconds(0.25f);
        Assert.True(anim.GetLayerWeight(2) > 0.4f);
    }

    [Fact]
    public void RagdollScriptHandsTheBodyToPhysicsOnSpace()
    {
        var s = ExampleScene.Build();
        var bone = Make("Spine", s.Player.transform).AddComponent<Rigidbody>();
        s.Player.AddComponent<RagdollScript>();
        Frames(1);
        Assert.True(bone.isKinematic);
        Assert.True(s.Player.GetComponent<CharacterController>().enabled);
        Assert.True(s.Control.controlable && !s.Control.loseControl);

        // Space hands the bone to physics, turns off the Animator and CharacterController, and
        // takes control away.
        World.Hold("Space");
        Frames(1);
        Assert.False(bone.isKinematic);
        Assert.False(s.Player.GetComponent<Animator>().enabled);
        Assert.False(s.Player.GetComponent<CharacterController>().enabled);
        Assert.True(!s.Control.controlable && s.Control.loseControl);
    }

    [Fact]
    public void RagdollGuideDrivesEachJointTowardItsTarget()
    {
        var rig = Make("Rig");
        var guide = Add<RagdollGuide>(rig, g =>
        {
            g.playerParts = new[] { Make("J0", rig.transform).AddComponent<ConfigurableJoint>(), Make("J1", rig.transform).AddComponent<ConfigurableJoint>() };
            g.targetParts = new[] { Make("T0", rig.transform).transform, Make("T1", rig.transform).transform };
            g.spring = 800;
        });
        Start(rig);
        Frames(1);
        guide.targetParts[1].localRotation = Quaternion.Euler(0, 90, 0);
        Frames(1);

        foreach (var j in guide.playerParts)
        {
            Assert.Equal(800, j.angularXDrive.positionSpring);
            Assert.Equal(800, j.angularYZDrive.positionSpring);
            Assert.Equal(ConfigurableJointMotion.Free, j.angularYMotion);
        }
        // Each joint's target rotation is the inverse of its target's local rotation: identity for
        // the untouched target, and -90 about y for the one turned +90.
        Assert.True(guide.playerParts[0].targetRotation == Quaternion.identity);
        Assert.True(guide.playerParts[1].targetRotation == Quaternion.Euler(0, -90, 0));
    }

    [Fact]
    public void RagdollStabilityPullsEachBodyTowardItsTarget()
    {
        var rig = Make("Rig");
        var body = Make("Body", rig.transform);
        Box(body, Vector3.one);
        var stab = Add<RagdollStability>(rig, r =>
        {
            r.bodyParts = new[] { body.AddComponent<Rigidbody>() };
            r.targetBody = new[] { Make("Target", null, new Vector3(0.1f, 0, 0)).transform };
            r.isTrigger = true;
        });
        Start(rig, stab.targetBody[0].gameObject);
        // One 0.02 second step toward a target 0.1 to the right gives an x velocity of 0.1 / 0.02
        // = 2, closing the gap in one step.
        World.Step(0.02f);

        Assert.True(body.GetComponent<Collider>().isTrigger);
        Assert.Equal(RigidbodyInterpolation.Interpolate, stab.bodyParts[0].interpolation);
        Assert.Equal(2, stab.bodyParts[0].velocity.x, 3);
    }

    [Fact]
    public void RagdollPartScriptScoresOnlyHardHitsFromOthers()
    {
        var ragdoll = Make("Ragdoll");
        var part = Make("Part", ragdoll.transform);
        Box(part, Vector3.one);
        part.AddComponent<Rigidbody>();
        part.AddComponent<RagdollPartScript>();
        var sibling = Make("Sibling", ragdoll.transform, new Vector3(0, 0, 3));
        Box(sibling, Vector3.one);
        var rock = Make("Rock", null, new Vector3(0, 0, -3));
        Box(rock, Vector3.one);
        Start(ragdoll, rock);
        // Console output is captured over half a second. The single expected line is 500, with the
        // sibling closing at 20 per second and the rock at 4.6.
        sibling.AddComponent<Rigidbody>().velocity = new Vector3(0, 0, -20);
        var rb = rock.AddComponent<Rigidbody>();
        rb.velocity = new Vector3(0, 0, 4.6f);

        var log = new StringWriter();
        TextWriter was = Console.Out;
        Console.SetOut(log);
        try { Seconds(0.5f); }
        finally { Console.SetOut(was); }
        Assert.Equal("500", log.ToString().Trim());
    }

    [Fact]
    public void KillCollidersSwitchesChildCollidersButNotTheController()
    {
        var root = Make("Root");
        var cc = root.AddComponent<CharacterController>();
        var arm = Box(Make("Arm", root.transform), Vector3.one);
        // The root's CharacterController is also a Collider, yet it must stay enabled while the
        // child box is switched off.
        root.AddComponent<KillColliders>().enable = false;
        Start(root);
        Frames(1);
        Assert.False(arm.enabled);
        Assert.True(cc.enabled);
    }

    [Fact]
    public void KillOnTriggerDropsThePlayerAndAztecaNpcsOnly()
    {
        var s = ExampleScene.Build();
        var trap = Make("Trap", null, new Vector3(0, 1, 3));
        Box(trap, new Vector3(4, 2, 1), true);
        trap.AddComponent<KillOnTrigger>();
        var npcTrap = Make("NpcTrap", null, new Vector3(0, 1, 14));
        Box(npcTrap, new Vector3(1, 1, 1), true);
        npcTrap.AddComponent<KillOnTrigger>();
        var plain = Make("PlainNPC", null, new Vector3(0, 1, 14), "NPC");
        Box(plain, Vector3.one);
        plain.AddComponent<Rigidbody>().isKinematic = true;
        Start(trap, npcTrap, plain);

        Frames(2);
        // The scene's NPC loses control within two frames, while the player, not yet walking,
        // keeps it.
        Assert.True(s.NpcScript.loseControl);
        Assert.False(s.Control.loseControl);
        World.Hold("Vertical");
        Seconds(2);
        // Two seconds of walking forward carry the player into the trap at z 3.
        Assert.True(s.Control.loseControl);
    }

    [Fact]
    public void ElevatorLiftsThePlayerAndComesBackDown()
    {
        var lift = Make("Lift");
        Box(lift, new Vector3(2, 1, 2), true);
        var elevator = Add<Elevator>(lift, e => { e.elevator = lift.transform; e.targetPos = new Vector3(0, 5, 0); e.speed = 2; });
        var player = Make("Player", null, new Vector3(10, 0, 0), "Player");
        player.AddComponent<CharacterController>();
        Start(lift, player);
        Frames(1);

        // Standing on the lift's trigger parents the player to it. The lift is still at 0 at 1.9
        // seconds and above 1 a second later.
        player.transform.position = Vector3.zero;
        Seconds(1.9f);
        Assert.Equal(lift.transform, player.transform.parent);
        Assert.Equal(0, lift.transform.position.y);
        Seconds(1);
        Assert.True(lift.transform.position.y > 1);

        // Stepping off unparents the player within half a second, and within five more seconds the
        // lift is back at 0 with up false.
        player.transform.position = new Vector3(10, 0, 0);
        Seconds(0.5f);
        Assert.Null(player.transform.parent);
        Seconds(5);
        Assert.Equal(0, lift.transform.position.y, 3);
        Assert.False(elevator.up);
    }

    [Fact]
    public void HandIKReachesForANearFire()
    {
        var body = Make("Body");
        var anim = body.AddComponent<Animator>();
        Make("LeftShoulder", body.transform, new Vector3(-0.2f, 1.4f, 0));
        var fire = Make("Fire", null, new Vector3(-0.2f, 1.4f, 0.5f), "Fire");
        body.AddComponent<HandIK>();
        Start(body, fire);

        Seconds(1.5f);
        // With the fire near, the left hand's IK weight holds at 0.5 with its position on the
        // fire. Once the fire is moved away, the weight drops to 0.
        Assert.Equal(0.5f, anim.GetIKPositionWeight(AvatarIKGoal.LeftHand));
        Assert.True(anim.GetIKPosition(AvatarIKGoal.LeftHand) == fire.transform.position);
        fire.transform.position = new Vector3(0, 1, 5);
        Seconds(1.5f);
        Assert.Equal(0, anim.GetIKPositionWeight(AvatarIKGoal.LeftHand));
    }

    [Fact]
    public void PlayerHealthShowsAndRegeneratesUntilFullOrDead()
    {
        var s = ExampleScene.Build();
        var health = s.Player.GetComponent<PlayerHealth>();
        Frames(1);
        s.Control.playerHealth = 30;
        Seconds(2);
        // Two seconds after health drops to 30, the bar shows 30 and its fill is red.
        Assert.Equal(30, health.healthBar.value);
        Assert.True(health.healthBarFill.color.r > 0.9f && health.healthBarFill.color.g < 0.1f);
        Seconds(13);
        // Thirteen seconds later, health has regained 3 to 9 points.
        Assert.InRange(s.Control.playerHealth, 33, 39);

        s.Control.playerHealth = 97;
        Seconds(30);
        // From 97, thirty seconds bring health to between 100 and 106, and the fill turns green.
        Assert.InRange(s.Control.playerHealth, 100, 106);
        Assert.True(health.healthBarFill.color.g > 0.9f);

        s.Control.playerHealth = 30;
        // Once the death script reports died, health must not rise at all.
        s.Death.died = true;
        Seconds(30);
        Assert.Equal(30, s.Control.playerHealth);
    }

    [Fact]
    public void PlayerDeathPlaysOnceAndReloadsSceneZero()
    {
        var s = ExampleScene.Build();
        var skin = s.Death.skinMaterials[0];
        skin.mainTexture = s.Death.bloodyTextures[0];
        Frames(1);
        // A bloody skin texture set before the first frame is put back to the normal one, and the
        // death overlays start off.
        Assert.Equal(s.Death.normalTextures[0], skin.mainTexture);
        Assert.False(s.Death.wasted.enabled || s.Death.vigg.enabled || s.Death.vigg1.enabled);

        s.Death.GetKilled();
        Assert.Equal(0.1f, Time.timeScale);
        Assert.Equal(s.Death.bloodyTextures[0], skin.mainTexture);
        Time.timeScale = 1;
        // A second GetKilled with the time scale at 1 leaves it at 1, so the death plays only
        // once; 0.1 is then restored by hand.
        s.Death.GetKilled();
        Assert.Equal(1, Time.timeScale);
        Time.timeScale = 0.1f;

        Seconds(2.5f);
        Assert.True(s.Death.wasted.enabled && s.Death.vigg.enabled && s.Death.vigg1.enabled);
        Assert.True(s.MainCamera.GetComponent<BoxBlur>().enabled);
        Assert.True(s.MainCamera.GetComponent<UnityStandardAssets.ImageEffects.Grayscale>().enabled);
        // By 2.5 seconds the overlays, blur and grayscale are on, and the camera's field of view
        // lies between 35 and 38.
        Assert.InRange(s.Camera.fieldOfView, 35, 38);
        Seconds(9.5f);
        Assert.True(s.Player);
        Seconds(0.5f);
        // The player still exists 12 seconds in and is gone half a second later.
        Assert.False(s.Player);
    }
}
