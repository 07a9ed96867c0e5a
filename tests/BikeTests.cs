/*
 * Drives BikeControl and the other bike scripts through World steps with held inputs and set wheel
 * states, then reads back torques, steer angles, pitches, gauges and smoke. Bike builds a
 * kinematic bike with its child parts, three gear ratios and control on, plus a Probe that records
 * brake torque inside the physics step. Rear reports the rear wheel's rpm, ground contact and
 * sideways slip in place of the physics. Values set on the world, such as held keys, wheel states
 * and body velocity, stay in force until changed.
 */
using UnityEngine;
using Xunit;

public class BikeTests : WorldTest
{
    // Reads the brakes in the physics step, after BikeControl's FixedUpdate and before its Update.
    class Probe : MonoBehaviour
    {
        public WheelCollider[] wheels;
        public float front, rear;
        /// <summary>
        /// wheels[0] is the front and wheels[1] the rear, the order Bike gives wheelColliders.
        /// </summary>
        void FixedUpdate() { front = wheels[0].brakeTorque; rear = wheels[1].brakeTorque; }
    }

    static BikeControl Bike(out Rigidbody body, out Probe probe)
    {
        var g = Make("Bike", null, new Vector3(0, 0.5f, 0));
        body = g.AddComponent<Rigidbody>();
        body.isKinematic = true;
        g.AddComponent<AudioSource>();
        var bike = Add<BikeControl>(g, b =>
        {
            b.centerOfMass = Make("CenterOfMass", g.transform, new Vector3(0, -0.2f, 0)).transform;
            b.wheelColliders = new[] { Make("Front", g.transform, new Vector3(0, 0, 0.7f)).AddComponent<WheelCollider>(), Make("Rear", g.transform, new Vector3(0, 0, -0.7f)).AddComponent<WheelCollider>() };
            b.tireMeshes = new[] { Make("FrontTyre", g.transform).transform, Make("RearTyre", g.transform).transform };
            b.handel = new[] { Make("HandleL", g.transform).transform, Make("HandleR", g.transform).transform };
            b.secEngine = Make("Engine2", g.transform).AddComponent<AudioSource>();
            b.thirdEngine = Make("Engine3", g.transform).AddComponent<AudioSource>();
            b.exhaustSmokes = new[] { Make("Smoke", g.transform).AddComponent<ParticleSystem>() };
            b.rpmSpeedometer = Make("Rpm", g.transform).transform;
            b.speedSpeedometer = Make("Speed", g.transform).transform;
            b.gearRatio = new[] { 30, 60, 100 };
            b.controlable = true;
        });
        // Added after BikeControl, and the world calls scripts in the order they were added, so
        // Probe's FixedUpdate runs after BikeControl's in each physics step.
        probe = Add<Probe>(g, p => p.wheels = bike.wheelColliders);
        Start(g);
        return bike;
    }

    /// <summary>
    /// Reports the rear wheel grounded with the given rpm and sideways slip; the values stay until
    /// set again.
    /// </summary>
    static void Rear(BikeControl bike, float rpm, float slip = 0) =>
        World.SetWheel(bike.wheelColliders[1], rpm, true, new WheelHit { sidewaysSlip = slip });

    [Fact]
    public void BikeControlDrivesBrakesAndSteers()
    {
        var bike = Bike(out var body, out var probe);
        WheelCollider front = bike.wheelColliders[0], rear = bike.wheelColliders[1];
        Rear(bike, 100);
        World.Hold("W");
        Frames(2);
        Assert.Equal(250, rear.motorTorque);
        World.ReleaseAll();
        Seconds(0.5f);
        Assert.Equal(-1000, rear.motorTorque);
        World.Hold("S");
        Frames(2);
        Assert.Equal(-250, rear.motorTorque);
        Assert.Equal(5000, probe.front);
        Rear(bike, -100);

        World.Hold("Jump");
        Frames(2);
        Assert.Equal(100000, probe.rear);
        Assert.Equal(0.05f, rear.sidewaysFriction.stiffness);
        World.ReleaseAll();
        Seconds(0.5f);
        Assert.Equal(1000, rear.motorTorque);
        Assert.Equal(1, rear.sidewaysFriction.stiffness);

        World.Hold("Horizontal");
        Frames(2);
        Assert.Equal(35, front.steerAngle, 3);
        // 150 km/h in m/s, about 41.7; at that speed the steer angle drops from 35 to about 20.
        body.velocity = new Vector3(0, 0, 150 / 3.6f);
        Frames(2);
        Assert.Equal(20, front.steerAngle, 1);
        Assert.True(front.transform.rotation == bike.tireMeshes[0].rotation * Quaternion.Euler(0, -20, 0));
    }

    [Fact]
    public void BikeControlCrashesOnARearSlideAndGetsUp()
    {
        var bike = Bike(out _, out _);
        Frames(1);
        // A sideways slip of 3 on the rear at 50 rpm loses control within one frame.
        Rear(bike, 50, 3);
        Frames(1);
        Assert.True(bike.loseControl && !bike.controlable);
        Seconds(1);
        Assert.InRange(bike.wheelColliders[1].brakeTorque, 4800, 5200);

        Rear(bike, 0);
        // GetUp is started by name; control must return between 2.4 and 2.6 seconds later.
        bike.StartCoroutine("GetUp");
        Seconds(2.4f);
        Assert.False(bike.controlable);
        Seconds(0.2f);
        Assert.True(bike.controlable && !bike.loseControl);
    }

    [Fact]
    public void BikeControlSoundsGaugesSmokeAndSpeedLimits()
    {
        var bike = Bike(out var body, out _);
        Frames(1);
        Assert.True(bike.exhaustSmokes[0].isPlaying);
        // 12.5 m/s is 45 km/h.
        body.velocity = new Vector3(0, 0, 12.5f);
        Frames(2);
        Assert.False(bike.exhaustSmokes[0].isPlaying);
        Assert.Equal(1, bike.gear);
        Assert.Equal(1.3f, bike.bikeAudio.pitch, 3);
        Assert.Equal(1, bike.secEngine.pitch, 3);
        // Written as 360 - 64.5: an angle of -64.5 degrees as eulerAngles reports it on the 0 to
        // 360 range.
        Assert.Equal(360 - 64.5f, bike.speedSpeedometer.localEulerAngles.z, 1);

        body.velocity = new Vector3(0, 0, 120 / 3.6f);
        Frames(1);
        Assert.Equal(1, bike.gear);

        // -40 km/h, about -11.1 m/s, going backwards with the rear at -200 rpm while S is held.
        body.velocity = new Vector3(0, 0, -40 / 3.6f);
        Rear(bike, -200);
        World.Hold("S");
        Frames(2);
        Assert.Equal(-3, bike.wheelColliders[1].motorTorque);

        // Reset clears PlayerPrefs, so the steer-arrow preference is set after it and before the
        // new bike is built.
        World.Reset();
        PlayerPrefs.SetInt("useSteerArrows", 1);
        bike = Bike(out _, out _);
        World.Hold("D");
        Seconds(0.3f);
        Assert.Equal(35, bike.wheelColliders[0].steerAngle, 3);
    }

    [Fact]
    public void BikeSpringFaceToFacesItsTargetLessTheOffset()
    {
        var root = Make("Root");
        var target = Make("Target", root.transform, new Vector3(0, 0, 5));
        var spring = Make("Spring", root.transform);
        Add<BikeSpringFaceTo>(spring, b => { b.target = target.transform; b.offset = new Vector3(10, 20, 0); });
        Start(root);
        Frames(1);
        Assert.True(spring.transform.localRotation == Quaternion.Euler(-10, -20, 0));
    }

    [Fact]
    public void WheelControlSmokesWhileTheWheelSlips()
    {
        var g = Make("Wheel");
        var wheel = g.AddComponent<WheelCollider>();
        var smoke = Make("Smoke", g.transform).AddComponent<ParticleSystem>();
        g.AddComponent<WheelControl>().wheelSmoke = smoke;
        Start(g);
        // A forward slip of -0.5 gives smoke at start speed 0.5, its size without the sign.
        World.SetWheel(wheel, 0, true, new WheelHit { forwardSlip = -0.5f });
        Frames(1);
        Assert.True(smoke.isPlaying);
        Assert.Equal(0.5f, smoke.startSpeed);
        World.SetWheel(wheel, 0, true, new WheelHit());
        Frames(1);
        Assert.False(smoke.isPlaying);
        // A wheel off the ground gives no smoke even with a sideways slip of 1.
        World.SetWheel(wheel, 0, false, new WheelHit { sidewaysSlip = 1 });
        Frames(1);
        Assert.False(smoke.isPlaying);
    }

    [Fact]
    public void RandomBikeColorPaintsEachMaterial()
    {
        var colors = new[] { Color.red, Color.white, Color.black };
        var mats = new[] { new Material(new Shader("Bike")), new Material(new Shader("Bike")) };
        var g = Make("Paint");
        Add<RandomBikeColor>(g, r => { r.colors = colors; r.mat = mats; });
        Start(g);
        Frames(1);
        // Any of the three colours passes for each material.
        foreach (var m in mats) Assert.Contains(m.GetColor("_SpecColor"), colors);
    }
}
