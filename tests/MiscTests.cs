/*
 * Checks UI, scene, network, text, audio and motion scripts. Press routes each call through a
 * fresh Button's onClick, as the UI would. Check steps frames until CheckNet.online flips, with
 * HttpClient pointed through an HTTP proxy on the loopback address. The network test uses it
 * twice: first with a port that has nothing listening, then with a one-shot local server that
 * answers 200.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class MiscTests : WorldTest
{
    // Calls a method the way a UI Button's onClick does.
    static void Press(UnityAction call)
    {
        // The button's object stays inactive, but onClick.Invoke runs its listeners anyway.
        var button = Make("Button").AddComponent<Button>();
        button.onClick.AddListener(call);
        button.onClick.Invoke();
    }

    [Fact]
    public void CellPhoneIntractDialsCallsAndShowsOneMenu()
    {
        var g = Make("Phone");
        var phone = Add<CellPhoneIntract>(g, p =>
        {
            p.homeMenu = Make("Home", g.transform).AddComponent<CanvasGroup>();
            p.contactsMenu = Make("Contacts", g.transform).AddComponent<CanvasGroup>();
            p.dialMenu = Make("Dial", g.transform).AddComponent<CanvasGroup>();
            p.callMenu = Make("Call", g.transform).AddComponent<CanvasGroup>();
            p.headerMenu = g.AddComponent<Text>();
            p.headerDial = Make("DialHeader", g.transform).AddComponent<Text>();
            p.headerCall = Make("CallHeader", g.transform).AddComponent<Text>();
            p.callNames = Make("CallNames", g.transform).AddComponent<Text>();
        });
        Start(g);
        // Backspace on an empty dial string leaves the header empty.
        Press(phone.BackSpace);
        Assert.Equal("", phone.headerDial.text);
        Press(phone.OpenDial);
        Assert.True(phone.dialMenu.gameObject.activeSelf && !phone.homeMenu.gameObject.activeSelf && !phone.callMenu.gameObject.activeSelf);
        foreach (var digit in new[] { "1", "2", "3" }) Press(() => phone.DialPad(digit));
        Assert.Equal("123", phone.headerDial.text);
        Press(phone.BackSpace);
        Assert.Equal("12", phone.dialString);
        Press(phone.OpenContacts);
        // While the dial menu is open, OpenContacts changes nothing.
        Assert.True(phone.onDial && !phone.onContacts && !phone.contactsMenu.gameObject.activeSelf);
        Press(phone.OpenHome);
        Press(phone.OpenContacts);
        Assert.True(phone.onContacts && phone.contactsMenu.gameObject.activeSelf && phone.dialString == "12");
        Press(phone.OpenDial);

        Press(phone.Call);
        // Calling moves the dialled number to the call header, shows Calling.. and clears the dial
        // header.
        Assert.Equal(("12", "Calling..", ""), (phone.headerCall.text, phone.callNames.text, phone.headerDial.text));
        Press(phone.OpenContacts);
        // After the call, OpenContacts opens contacts and hides the dial menu, unlike the attempt
        // made from the dial menu above.
        Assert.True(phone.onContacts && phone.contactsMenu.gameObject.activeSelf && !phone.dialMenu.gameObject.activeSelf);
    }

    [Fact]
    public void ChangeToSceneLoadsByNameAndQuits()
    {
        var changer = Make("Changer").AddComponent<ChangeToScene>();
        Press(() => changer.ToScene("Garage"));
        Frames(1);
        Assert.Equal("Garage", SceneManager.GetActiveScene().name);
        // A destroyed Unity object compares false, so loading the scene has removed the changer;
        // Quit can still be called through it.
        Assert.False(changer);
        Press(changer.Quit);
        Assert.True(World.HasQuit);
    }

    // Starts from the opposite of what is expected and waits until the request has changed it, or
    // a bound of about five seconds.
    static CheckNet Check(string proxy, bool expected)
    {
        // HttpClient.DefaultProxy routes requests made without their own proxy through this
        // address.
        HttpClient.DefaultProxy = new WebProxy(proxy);
        CheckNet.online = !expected;
        var g = Make("Net");
        var net = g.AddComponent<CheckNet>();
        Start(g);
        for (int i = 0; i < 500 && CheckNet.online != expected; i++)
        {
            Frames(1);
            // Stepping frames alone does not wait for the request, so the 10 ms sleep over at most
            // 500 rounds gives it real time to finish.
            Thread.Sleep(10);
        }
        return net;
    }

    [Fact]
    public void CheckNetTellsOnlineFromOffline()
    {
        IWebProxy was = HttpClient.DefaultProxy;
        // Binding to port 0 yields a free port. Stopping at once leaves it closed, so a proxy
        // there refuses connections.
        var closed = new TcpListener(IPAddress.Loopback, 0);
        closed.Start();
        int closedPort = ((IPEndPoint)closed.LocalEndpoint).Port;
        closed.Stop();
        var server = new TcpListener(IPAddress.Loopback, 0);
        server.Start();
        // A one-shot server: it accepts a single client, reads up to 4096 bytes of request,
        // answers 200 with the body ok, then closes.
        Task.Run(async () =>
        {
            using (var client = await server.AcceptTcpClientAsync())
            {
                var stream = client.GetStream();
                await stream.ReadAsync(new byte[4096], 0, 4096);
                byte[] reply = Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Length: 2\r\nConnection: close\r\n\r\nok");
                await stream.WriteAsync(reply, 0, reply.Length);
            }
        });
        try
        {
            var offline = Check("http://127.0.0.1:" + closedPort, false);
            Assert.Equal("Offline", offline.stat);
            Assert.False(CheckNet.online);
            World.Reset();
            var online = Check("http://127.0.0.1:" + ((IPEndPoint)server.LocalEndpoint).Port, true);
            Assert.Equal("Online", online.stat);
            Assert.True(CheckNet.online);
        }
        finally
        {
            HttpClient.DefaultProxy = was;
            server.Stop();
        }
    }

    [Fact]
    public void RandomTipsShowsFadesAndRecolours()
    {
        var g = Make("Tips");
        var tips = Add<RandomTips>(g, r => { r.text = g.AddComponent<Text>(); r.tipStrings = new[] { "Tip A" }; });
        Start(g);
        Seconds(0.9f);
        float faded = tips.text.color.a;
        // At 0.9 seconds the alpha is already below 1. By 1.9 seconds the text reads Tip A and its
        // alpha is higher than it was then.
        Assert.True(faded < 1);
        Seconds(1);
        Assert.Equal("Tip A", tips.text.text);
        Assert.True(tips.text.color.a > faded);

        tips.tipStrings = new[] { "" };
        // With only an empty string left, the text still reads Tip A nine seconds later and its
        // alpha is falling.
        Seconds(8);
        float shown = tips.text.color.a;
        Seconds(1);
        Assert.Equal("Tip A", tips.text.text);
        Assert.True(tips.text.color.a < shown);

        float alpha = tips.text.color.a;
        Press(tips.ChangeColor);
        // ChangeColor sets red to 0 and then back to 1, leaving alpha as it was each time.
        Assert.Equal((0f, alpha), (tips.text.color.r, tips.text.color.a));
        Press(tips.ChangeColor);
        Assert.Equal((1f, alpha), (tips.text.color.r, tips.text.color.a));
    }

    [Fact]
    public void ScoreTextScriptRisesFadesAndGoes()
    {
        var g = Make("Score");
        var text = g.AddComponent<TextMesh>();
        g.AddComponent<ScoreTextScript>();
        Start(g);
        Seconds(0.5f);
        // Precision 1 rounds to one decimal. After half a second the object has risen about 0.5
        // and faded to about half alpha, and by 1.1 seconds the destroyed object compares false.
        Assert.Equal(0.5f, g.transform.position.y, 1);
        Assert.Equal(0.5f, text.color.a, 1);
        Seconds(0.6f);
        Assert.False(g);
    }

    [Fact]
    public void TiltyLoadsItsSceneAndTogglesTheResolution()
    {
        var g = Make("Tilty");
        var tilty = Add<Tilty>(g, t => t.scene = "Menu");
        Start(g);
        Frames(1);
        Press(tilty.ToggleRes);
        // 1536x864 is 0.8 of 1920x1080 in each direction, and a second press goes back.
        Assert.Equal((1536, 864), (Screen.width, Screen.height));
        Press(tilty.ToggleRes);
        Assert.Equal((1920, 1080), (Screen.width, Screen.height));
        World.Hold("Escape");
        Frames(1);
        Assert.Equal("Menu", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void RandomAudioClipPlaysOneClipAtARandomPitch()
    {
        var g = Make("Radio");
        var clips = new[] { new AudioClip(), new AudioClip(), new AudioClip() };
        var source = g.AddComponent<AudioSource>();
        Add<RandomAudioClip>(g, r => { r.audioSource = source; r.audioClips = clips; });
        Start(g);
        Frames(1);
        Assert.True(source.isPlaying);
        Assert.Contains(source.clip, clips);
        Assert.InRange(source.pitch, 0.88f, 0.99f);
    }

    [Fact]
    public void RandomLocalRotRollsOnly()
    {
        var g = Make("Rock");
        g.transform.localEulerAngles = new Vector3(10, 20, 0);
        g.AddComponent<RandomLocalRot>();
        Start(g);
        Frames(1);
        Vector3 e = g.transform.localEulerAngles;
        // x and y are rounded to absorb float error and must stay at 10 and 20; only z is random,
        // within 0 to 359.
        Assert.Equal((10, 20), (Mathf.Round(e.x), Mathf.Round(e.y)));
        Assert.InRange(e.z, 0, 359);
    }

    [Fact]
    public void TransformMovesTurnsByItsAxisPerSecond()
    {
        var g = Make("Fan");
        g.AddComponent<TransformMoves>().rotAxis = new Vector3(0, 90, 0);
        Start(g);
        Seconds(1);
        Assert.Equal(90, g.transform.eulerAngles.y, 0);
    }

    [Fact]
    public void RigidbodyMovePushesAlongForward()
    {
        var g = Make("Boat");
        // Turned 90 degrees about y, the body's forward is +x, so velocity should grow along x and
        // stay zero along z.
        g.transform.rotation = Quaternion.Euler(0, 90, 0);
        var body = g.AddComponent<Rigidbody>();
        Add<RigidbodyMove>(g, r => { r.rig = body; r.force = 10; });
        Start(g);
        Seconds(0.5f);
        float half = body.velocity.x;
        Seconds(0.5f);
        // Velocity must exceed 1 at half a second and grow by more than 1 again by one second, so
        // the push keeps accelerating.
        Assert.True(half > 1 && body.velocity.x > half + 1);
        Assert.Equal(0, body.velocity.z, 3);
    }

    [Fact]
    public void SmoothFollowObjectDetachesAndEasesToItsTarget()
    {
        var parent = Make("Parent");
        var target = Make("Target");
        var g = Make("Follower", parent.transform);
        var follow = Add<SmoothFollowObject>(g, f => { f.target = target.transform; f.damp = 3; });
        Start(parent, target);
        Frames(1);
        Assert.Null(g.transform.parent);
        target.transform.position = new Vector3(10, 0, 0);
        Seconds(1);
        // One second with damp 3 eases the follower most of the way toward x 10, landing between 8
        // and 10.
        Assert.InRange(g.transform.position.x, 8, 10);
        follow.target = null;
        Frames(2);
        Assert.Empty(World.Errors);
    }

    [Fact]
    public void FollowTransformCopiesWithOffsets()
    {
        var target = Make("Target", null, new Vector3(1, 2, 3));
        target.transform.eulerAngles = new Vector3(0, 30, 0);
        var g = Make("Follower");
        Add<FollowTransform>(g, f => { f.target = target.transform; f.position = f.rotation = true; f.posOffset = Vector3.up; f.rotOffset = new Vector3(0, 10, 0); });
        Start(target, g);
        Frames(1);
        // Vector3 == allows a tiny tolerance. With the target at (1,2,3) and posOffset (0,1,0),
        // the follower is expected at (1,1,3).
        Assert.True(g.transform.position == new Vector3(1, 1, 3));
        // The target's 30 degrees plus the 10 degree offset gives 40.
        Assert.Equal(40, g.transform.eulerAngles.y, 3);
    }

    [Fact]
    public void CopyLocalCopiesTheLocalPositionWithOffset()
    {
        var root = Make("Root");
        var target = Make("Target", root.transform, new Vector3(1, 2, 3));
        var g = Make("Copy", root.transform);
        Add<CopyLocal>(g, c => { c.target = target.transform; c.offset = Vector3.one; });
        Start(root);
        Frames(1);
        // Both objects share the root, so their local positions compare in one space: (1,2,3) plus
        // (1,1,1) gives (2,3,4).
        Assert.True(g.transform.localPosition == new Vector3(2, 3, 4));
    }
}
