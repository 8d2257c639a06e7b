// The host's part: builds a level in code, as the game would load it, and runs its frames on the
// stand-in in stubs/. Physics is not simulated: the ball is moved here and its trigger events sent.
using System;
using Selvivo;
using UnityEngine;

// Builds a whole level in code, with one object per script and the fields each one needs, then
// steps it 600 times by 0.02 s, which is 12 seconds of game time. In each frame the scripts run
// first and the ball's root moves afterwards, so a script sees the ball where the previous frame
// left it. Trigger messages follow a fixed frame schedule and always carry the ball's child
// collider. Every hundredth frame prints the state of the scripts.
var rig = new GameObject("CameraRig");
rig.transform.position = new Vector3(0f, 2f, -10f);
var camera = new GameObject("Main Camera") { tag = "MainCamera" };
camera.AddComponent<Camera>();
// The parent is set before the local offset, so the camera starts at (0, 3, -10): the rig's (0, 2,
// -10) plus (0, 1, 0).
camera.transform.parent = rig.transform;
camera.transform.localPosition = new Vector3(0f, 1f, 0f);

new GameObject("CamPos").AddComponent<CamPos>();
var enforcer = new GameObject("CamPosEnforcer");
enforcer.transform.position = new Vector3(0f, 3f, -5f);
enforcer.AddComponent<CamPosEnforcer>();
var lid = new GameObject("Lid").AddComponent<OpenRotation>();
var ring = new GameObject("Ring").AddComponent<RotateRing>();
ring.axis = RotateRing.Axis.Z;
var platform = Platform("HiddenPlatform");
platform.AddComponent<HiddenPlatform>();
var platformEasy = Platform("HiddenPlatformEasy");
platformEasy.AddComponent<HiddenPlatformEasy>();
var lidAnim = new GameObject("LidAnim").AddComponent<StartLidAnim>();
lidAnim.animator = lidAnim.gameObject.AddComponent<Animator>();
lidAnim.triggerName = "Open";
var door = new GameObject("Door").AddComponent<TriggerAnimation>();
door.animator = door.gameObject.AddComponent<Animator>();
door.triggerName = "Play";
var teleporter = new GameObject("Teleporter").AddComponent<Teleporter>();
teleporter.target = new GameObject("Target").transform;
teleporter.target.position = new Vector3(0f, 5f, 20f);

var ball = new GameObject("Ball");
var body = ball.AddComponent<Rigidbody>();
body.velocity = new Vector3(1f, 0f, 0f);
var ballCollider = new GameObject("BallCollider").AddComponent<Collider>();
ballCollider.transform.parent = ball.transform;

const float step = 0.02f;
for (int frame = 1; frame <= 600; frame++)
{
    Host.Frame(step);
    ball.transform.position += body.velocity * step;
    // At frame 50 (t = 1.00) the root has moved 50 × 0.02 = 1 unit, to x = 1. Stay messages then
    // go every frame from 51 to 299, and Exit goes at 300.
    if (frame == 50)
        Send("OnTriggerEnter", platform, platformEasy, door.gameObject);
    else if (frame < 300 && frame > 50)
        Send("OnTriggerStay", platform, platformEasy);
    else if (frame == 300)
        Send("OnTriggerExit", platform, platformEasy);
    else if (frame == 450)
        Send("OnTriggerEnter", teleporter.gameObject);

    if (frame % 100 == 0)
        Console.WriteLine($"[t={Time.time:F2}] camera {camera.transform.position}, lid {lid.transform.rotation}, ring {ring.transform.rotation}, "
            + $"alpha {Alpha(platform):F2}/{Alpha(platformEasy):F2}, ball {ball.transform.position} moving {body.velocity}, "
            + $"triggers {lidAnim.animator.triggersSet.Count}/{door.animator.triggersSet.Count}, enforcer active: {enforcer.activeSelf}");
}

GameObject Platform(string name)
{
    var gameObject = new GameObject(name);
    gameObject.transform.position = new Vector3(2f, 0f, 0f);
    // Both platforms sit at x = 2 and start fully transparent, with alpha 0.
    gameObject.AddComponent<MeshRenderer>().material.color = new Color(1f, 1f, 1f, 0f);
    return gameObject;
}

void Send(string message, params GameObject[] receivers)
{
    foreach (var receiver in receivers)
        receiver.SendMessage(message, ballCollider);
}

float Alpha(GameObject gameObject) => gameObject.GetComponent<MeshRenderer>().material.color.a;
