/*
 * Drives each script through the stub engine and checks what it computed. Helpers build tagged
 * cameras, platforms whose material starts at alpha 0, and balls whose collider is a child of a
 * root, and Run advances the clock in equal frames. The assertions read world poses, material
 * alpha, the trigger lists that animators recorded, and how often a text appears in the captured
 * console output.
 */
using System;
using System.IO;
using System.Linq;
using Selvivo;
using UnityEngine;
using Xunit;

/// <summary>
/// Each test builds its objects, sends trigger events and runs frames as example/ does, then checks
/// what the scripts computed. One class, so the tests share the stand-in's level one at a time.
/// </summary>
public class JobTests
{
    readonly StringWriter log = new StringWriter();

    public JobTests()
    {
        // Host's list of objects and its clock are static, so each test must start from an empty
        // level and t = 0.
        Host.Clear();
        // Output goes to this instance's writer, so Logged counts only what this test printed.
        Console.SetOut(log);
    }

    static void Run(float seconds, float step = 0.25f)
    {
        // Frames run while t < seconds, so Run(1f) gives 4 frames of 0.25, and Run(3.25f) gives
        // 13. A step of 0.25 sums exactly in binary, so no extra frame creeps in.
        for (float t = 0f; t < seconds; t += step)
            Host.Frame(step);
    }

    /// <summary>
    /// Splitting around the text gives one more piece than there are occurrences, so an empty log
    /// counts 0.
    /// </summary>
    int Logged(string text) => log.ToString().Split(text).Length - 1;

    static void Near(Vector3 expected, Vector3 actual) =>
        Assert.True((expected - actual).magnitude < 1e-3f, $"expected {expected}, got {actual}");

    static void Turned(Quaternion expected, Transform transform)
    {
        // Two axes fix a rotation, and comparing the turned vectors lets q and -q both pass.
        Near(expected * Vector3.forward, transform.rotation * Vector3.forward);
        Near(expected * Vector3.up, transform.rotation * Vector3.up);
    }

    static Transform CameraTagged(string tag)
    {
        var camera = new GameObject("camera") { tag = tag };
        camera.AddComponent<Camera>();
        return camera.transform;
    }

    static T Platform<T>() where T : Component, new()
    {
        var platform = new GameObject("platform");
        // The renderer is added before the script, so it is already there when the script's Start
        // runs.
        platform.AddComponent<MeshRenderer>().material.color = new Color(1f, 1f, 1f, 0f);
        return platform.AddComponent<T>();
    }

    static float Alpha(Component platform) => platform.GetComponent<MeshRenderer>().material.color.a;

    /// <summary>A root object at the given place with a child collider.</summary>
    static Collider Ball(float x)
    {
        var root = new GameObject("ball");
        root.transform.position = new Vector3(x, 0f, 0f);
        // The collider stays at the root's position, with a local offset of zero, until a test
        // moves it.
        var collider = new GameObject("collider").AddComponent<Collider>();
        collider.transform.parent = root.transform;
        return collider;
    }

    static void Send(Component receiver, string message, Collider collider) => receiver.gameObject.SendMessage(message, collider);

    [Fact]
    public void CamPos_LogsWorldAndLocalPositionAfter5Seconds()
    {
        var rig = new GameObject("rig");
        rig.transform.position = new Vector3(1f, 2f, 3f);
        var camera = CameraTagged("MainCamera");
        camera.parent = rig.transform;
        camera.localPosition = new Vector3(0f, 1f, 0f);
        new GameObject("logger").AddComponent<CamPos>();

        // Twenty frames reach t = 5.00 with no output, and the next two, up to 5.50, must give
        // exactly one log pair. The camera's world position is (1, 2, 3) + (0, 1, 0).
        Run(5f);
        Assert.Equal("", log.ToString());
        Run(0.5f);
        Assert.Equal(1, Logged("Cam Pos:(1.00, 3.00, 3.00)"));
        Assert.Equal(1, Logged("Cam Pos (local):(0.00, 1.00, 0.00)"));
    }

    [Fact]
    public void CamPos_WithoutMainCamera_LogsNothing()
    {
        // With no camera tagged MainCamera, Camera.main is null, and 44 frames pass with nothing
        // printed.
        CameraTagged("Untagged");
        new GameObject("logger").AddComponent<CamPos>();
        Run(11f);
        Assert.Equal("", log.ToString());
    }

    [Fact]
    public void CamPosEnforcer_PinsCameraUntilDisableAfter()
    {
        var camera = CameraTagged("MainCamera");
        var pin = new GameObject("pin");
        pin.transform.rotation = Quaternion.AngleAxis(30f, Vector3.up);
        pin.AddComponent<CamPosEnforcer>().disableAfter = 1f;

        // The pin is placed before the first frame, so the first Update already copies (4, 5, 6).
        pin.transform.position = new Vector3(4f, 5f, 6f);
        Run(1f);
        Near(new Vector3(4f, 5f, 6f), camera.position);
        Turned(pin.transform.rotation, camera);
        Assert.True(pin.activeSelf);

        // Between t = 1.00 and 1.50 the pin deactivates itself. Moving it afterwards must leave
        // the camera where it is, because inactive objects get no Update.
        Run(0.5f);
        Assert.False(pin.activeSelf);
        pin.transform.position = Vector3.zero;
        Run(1f);
        Near(new Vector3(4f, 5f, 6f), camera.position);
    }

    [Fact]
    public void CamPosEnforcer_WithoutMainCamera_MovesNothing()
    {
        var camera = CameraTagged("Untagged");
        var pin = new GameObject("pin");
        pin.transform.position = new Vector3(4f, 5f, 6f);
        pin.AddComponent<CamPosEnforcer>().disableAfter = 1f;
        Run(2f);
        Near(Vector3.zero, camera.position);
        Assert.False(pin.activeSelf);
    }

    [Fact]
    public void HiddenPlatform_ShowsPerFrameWhileRegistered_HidesAfterExit()
    {
        var platform = Platform<HiddenPlatform>();
        var ball = Ball(1f);
        Send(platform, "OnTriggerEnter", ball);
        // Frames of 0.5 s and 0.01 s both add 0.1, so alpha grows per frame, not per second.
        // Twelve more frames would make 1.4, but the test expects a stop at 0.8.
        Host.Frame(0.5f);
        Host.Frame(0.01f);
        Assert.Equal(0.2, Alpha(platform), 3);
        Run(3f);
        Assert.Equal(0.8, Alpha(platform), 3);

        Send(platform, "OnTriggerExit", ball);
        // After the exit, alpha falls by 0.1 per frame: 0.8 becomes 0.7, and twelve frames bring
        // it to 0.
        Host.Frame(0.01f);
        Assert.Equal(0.7, Alpha(platform), 3);
        Run(3f);
        Assert.Equal(0.0, Alpha(platform), 3);
    }

    [Fact]
    public void HiddenPlatform_CountsARootOnce_IgnoresOneBeyondMaxDistance()
    {
        var platform = Platform<HiddenPlatform>();
        // A root at distance 11 from the platform at the origin is ignored, and alpha stays 0
        // through four frames.
        Send(platform, "OnTriggerEnter", Ball(11f));
        Run(1f);
        Assert.Equal(0.0, Alpha(platform), 3);

        var near = Ball(1f);
        var sibling = new GameObject("second collider").AddComponent<Collider>();
        sibling.transform.parent = near.transform.root;
        // Two colliders that share one root must register only once.
        Send(platform, "OnTriggerEnter", near);
        Send(platform, "OnTriggerEnter", sibling);
        Assert.Equal(1, Logged("Added object"));
    }

    [Fact]
    public void HiddenPlatform_CleanupDropsDestroyedAndDistantRoots_KeepsOneInReach()
    {
        var platform = Platform<HiddenPlatform>();
        // One frame first, so Start has run before the entries arrive.
        Host.Frame(0.25f);
        var destroyed = Ball(1f);
        var distant = Ball(2f);
        Send(platform, "OnTriggerEnter", destroyed);
        Send(platform, "OnTriggerEnter", distant);
        var kept = Ball(3f);
        Send(platform, "OnTriggerEnter", kept);
        UnityEngine.Object.Destroy(destroyed.transform.root.gameObject);
        // One root is destroyed and one is moved to distance 20, while the third stays at 3.
        distant.transform.root.position = new Vector3(20f, 0f, 0f);

        Run(3f);
        Assert.Equal(2, Logged("[Cleanup] Removed object"));
        // Twelve frames must remove both, and the remaining root must keep the platform at its 0.8
        // ceiling.
        Assert.Equal(0.8, Alpha(platform), 3);

        // The one kept is checked again in a later cleanup.
        kept.transform.root.position = new Vector3(20f, 0f, 0f);
        Run(3f);
        Assert.Equal(3, Logged("[Cleanup] Removed object"));
    }

    [Fact]
    public void HiddenPlatform_WithoutMeshRenderer_LogsErrorAndDisables()
    {
        var platform = new GameObject("platform").AddComponent<HiddenPlatform>();
        Run(1f);
        // In four frames the error appears once, and the script disables itself.
        Assert.Equal(1, Logged("Error: Could not find MeshRenderer component!"));
        Assert.False(platform.enabled);
    }

    [Fact]
    public void HiddenPlatformEasy_ShowsPerSecond_HoldsWaitAfterExit_ThenHides()
    {
        var platform = Platform<HiddenPlatformEasy>();
        Host.Frame(0.25f);
        var ball = Ball(1f);
        Send(platform, "OnTriggerEnter", ball);
        // Half a second after the entry, alpha is 0.5, so it rises by 1 per second. One more
        // second stops it at 0.8.
        Host.Frame(0.5f);
        Assert.Equal(0.5, Alpha(platform), 3);
        Run(1f);
        Assert.Equal(0.8, Alpha(platform), 3);

        Send(platform, "OnTriggerExit", ball);
        // For two seconds after the exit, alpha must hold at 0.8.
        Run(2f);
        Assert.Equal(0.8, Alpha(platform), 3);
        Host.Frame(0.25f);
        // A 0.25 s frame then takes it from 0.8 to 0.55, a fall of 1 per second.
        Assert.Equal(0.55, Alpha(platform), 3);
        Run(1f);
        Assert.Equal(0.0, Alpha(platform), 3);
    }

    [Theory]
    [InlineData(OpenRotation.Axis.Y, false, 0f, 1f, 0f)]
    [InlineData(OpenRotation.Axis.X, false, 1f, 0f, 0f)]
    [InlineData(OpenRotation.Axis.Z, true, 0f, 0f, -1f)]
    public void OpenRotation_TurnsExactlyAngleAboutLocalAxisAfterWait(OpenRotation.Axis axis, bool invert, float x, float y, float z)
    {
        var lid = new GameObject("lid").AddComponent<OpenRotation>();
        // The lid starts turned 90° about forward, so its local axes differ from the world's.
        // Right-multiplying below checks that the turn is about the lid's own axis, with inverted
        // Z giving -Z.
        var start = Quaternion.AngleAxis(90f, Vector3.forward);
        lid.transform.rotation = start;
        lid.axis = axis;
        lid.invertAxis = invert;

        // Thirteen frames (t = 3.25) leave the pose unchanged; by t = 6.25 the turn must equal the
        // angle exactly, with no overshoot.
        Run(3.25f);
        Turned(start, lid.transform);
        Run(3f);
        Turned(start * Quaternion.AngleAxis(90f, new Vector3(x, y, z)), lid.transform);
        Assert.Equal(1, Logged("Lid opened."));
        Assert.False(lid.enabled);
    }

    [Fact]
    public void OpenRotation_NegativeAngle_TurnsNothing()
    {
        var lid = new GameObject("lid").AddComponent<OpenRotation>();
        // A negative angle must turn nothing, yet the lid still reports that it opened.
        lid.angle = -30f;
        Run(5f);
        Turned(Quaternion.identity, lid.transform);
        Assert.Equal(1, Logged("Lid opened."));
    }

    [Theory]
    [InlineData(RotateRing.Axis.X, false, 1f, 0f, 0f)]
    [InlineData(RotateRing.Axis.Y, true, 0f, -1f, 0f)]
    public void RotateRing_TurnsSpeedTimesStepAboutAxis(RotateRing.Axis axis, bool invert, float x, float y, float z)
    {
        var ring = new GameObject("ring").AddComponent<RotateRing>();
        ring.axis = axis;
        ring.invertAxis = invert;
        // The first frame runs Start and Update, so both frames turn: 0.75 s for 37.5°, which is
        // 50° per second. Inverted Y turns about -Y.
        Host.Frame(0.5f);
        Host.Frame(0.25f);
        Turned(Quaternion.AngleAxis(37.5f, new Vector3(x, y, z)), ring.transform);
    }

    [Fact]
    public void StartLidAnim_SetsTriggerOnceAfterWait()
    {
        var lid = new GameObject("lid").AddComponent<StartLidAnim>();
        lid.animator = lid.gameObject.AddComponent<Animator>();
        lid.triggerName = "Open";
        // No trigger by t = 3.25, and exactly one hash of "Open" by t = 5.25.
        Run(3.25f);
        Assert.Empty(lid.animator.triggersSet);
        Run(2f);
        Assert.Equal(new[] { Animator.StringToHash("Open") }, lid.animator.triggersSet);
    }

    [Fact]
    public void StartLidAnim_WithoutAnimator_SetsNothing()
    {
        var lid = new GameObject("lid").AddComponent<StartLidAnim>();
        // The animator field is left unset, so this Animator on the same object must get nothing,
        // and the script disables itself.
        var unassigned = lid.gameObject.AddComponent<Animator>();
        lid.triggerName = "Open";
        Run(5f);
        Assert.Empty(unassigned.triggersSet);
        Assert.False(lid.enabled);
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void Teleporter_MovesRootToTargetPoseAndStopsIt(bool withRigidbody)
    {
        var teleporter = new GameObject("teleporter").AddComponent<Teleporter>();
        teleporter.target = new GameObject("target").transform;
        teleporter.target.position = new Vector3(0f, 5f, 20f);
        teleporter.target.rotation = Quaternion.AngleAxis(45f, Vector3.up);
        var ball = Ball(1f);
        // The collider sits one unit above its root, so after the teleport it must be at (0, 6,
        // 20). A turn about up leaves that offset unchanged.
        ball.transform.localPosition = new Vector3(0f, 1f, 0f);
        // The Rigidbody goes on the root, not on the object that holds the collider.
        var body = withRigidbody ? ball.transform.root.gameObject.AddComponent<Rigidbody>() : null;
        if (body)
            body.velocity = body.angularVelocity = new Vector3(1f, 2f, 3f);

        // No frame runs, so the teleport must happen inside the message handler itself.
        Send(teleporter, "OnTriggerEnter", ball);
        Near(new Vector3(0f, 5f, 20f), ball.transform.root.position);
        Near(new Vector3(0f, 6f, 20f), ball.transform.position);
        Turned(teleporter.target.rotation, ball.transform.root);
        Assert.Equal(1, Logged("Object teleported."));
        if (body)
        {
            Near(Vector3.zero, body.velocity);
            Near(Vector3.zero, body.angularVelocity);
        }
    }

    [Theory]
    [InlineData("Play", 2)]
    [InlineData("", 0)]
    public void TriggerAnimation_SetsTriggerOnEveryEntry(string name, int expected)
    {
        var door = new GameObject("door").AddComponent<TriggerAnimation>();
        door.animator = door.gameObject.AddComponent<Animator>();
        door.triggerName = name;
        // One frame, so Start has run. Each entry then adds one trigger, and an empty name adds
        // none.
        Host.Frame(0.25f);
        Send(door, "OnTriggerEnter", Ball(0f));
        Send(door, "OnTriggerEnter", Ball(0f));
        Assert.Equal(Enumerable.Repeat(Animator.StringToHash(name), expected), door.animator.triggersSet);
    }
}
