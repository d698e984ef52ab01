/*
 * Drives the calibration wizard through Play's text commands and checks each step's outcome:
 * device search or manual selection, hand choice by trigger, marking the camera point and view
 * points with the grip, then fine-tuning by keys or the held controller. The Found, Marking and
 * Adjusting scripts build on one another, so later tests start from the state an earlier step
 * leaves. Helpers read the scene through the Session, and named objects through Play.named, so
 * hidden objects are reachable too.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Valve.VR;
using Xunit;
using static Play;

/// <summary>The wizard's steps, run from the start menu as a user would.</summary>
public class WizardTests
{
    /// <summary>Automatic search: device 1 is the left controller, at the origin, 2 the right one.</summary>
    public const string Found = "click ProcessManager webcamSelected Cam A;click StartMenu next;"
        + "connect 1 VIVE-C HAND1 left;connect 2 VIVE-C CAM2 right;pose 2 0 1 2;frames 2";
    /// <summary>Device 1 held, the camera point 0.5 in front of the camera controller.</summary>
    public const string Marking = Found + ";press 1 Trigger;release 1 Trigger;pose 1 0 1 2.5;press 1 Grip;release 1 Grip";
    /// <summary>Two view points, then the trigger: fine-tuning.</summary>
    public const string Adjusting = Marking + ";pose 1 1 1 5;press 1 Grip;release 1 Grip;pose 1 -1 2 7;press 1 Grip;release 1 Grip;"
        + "press 1 Trigger;release 1 Trigger";

    /// <summary>
    /// Throws if no object has that name, because Play.named uses First.
    /// </summary>
    public static Text text(string name) => named(name).GetComponent<Text>();

    static ProcessManager manager(Session session) => session.scene.processManager;

    static Transform camera(Session session) => session.scene.monitorCamera.transform;

    /// <summary>
    /// Starts with Cam A and then Cam B, pressing next after each choice; the texture still showing
    /// Cam A proves that the second press had no effect.
    /// </summary>
    [Fact]
    public void nextPlaysTheWebcamAndShowsStepOneOnce()
    {
        Session session = start("click ProcessManager webcamSelected Cam A;click ProcessManager autoSelectToggle true;click StartMenu next;"
            + "click ProcessManager webcamSelected Cam B;click StartMenu next");
        WebCamTexture webcam = (WebCamTexture)GameObject.Find("WebcamDisplay").GetComponent<RawImage>().texture;
        Assert.Equal("Cam A", webcam.deviceName);
        Assert.True(webcam.isPlaying);
        // Step one of five is shown.
        Assert.Equal("1/5", text("StepText").text);
        Assert.Equal(ConfigState.WAIT_FOR_CONTROLLERS, manager(session).currentState);
    }

    [Fact]
    public void automaticSearchSavesModelAndSerial()
    {
        // Device 1 has role left and serial HAND1, and device 2 has role right and serial CAM2.
        Session session = start(Found);
        Assert.Equal(ConfigState.IDENTIFY_CONTROLLERS, manager(session).currentState);
        // Model and serial are joined with a hyphen.
        Assert.Equal("VIVE-C-HAND1", manager(session).trackedDeviceOneMetadata);
        Assert.Equal("VIVE-C-CAM2", manager(session).trackedDeviceTwoMetadata);
    }

    [Fact]
    public void manualSelectionNeedsTwoDifferentDevices()
    {
        // Both dropdowns pick index 2, which is the same device on both sides, so done must
        // refuse.
        Session session = start("connect 1 VIVE-C A left;connect 2 VIVE-C B right;connect 3 Tracker C;"
            + "click ProcessManager autoSelectToggle false;click StartMenu next;pick LeftDropdown 2;pick RightDropdown 2;click ControllerSelect done");
        Dropdown left = GameObject.Find("LeftDropdown").GetComponent<Dropdown>();
        // One option for each connected device, in id order, whatever its role.
        Assert.Equal(new[] { "Device1 - VIVE-C", "Device2 - VIVE-C", "Device3 - Tracker" }, left.options.Select(o => o.text));
        Assert.True(text("SelectError").enabled);
        // The error is shown only for a while; after 3 seconds it is hidden and the step has not
        // moved on.
        session.then("wait 3");
        Assert.False(text("SelectError").enabled);
        Assert.Equal(ConfigState.WAIT_FOR_CONTROLLERS, manager(session).currentState);

        session.then("pick RightDropdown 0;click ControllerSelect done");
        // Dropdown index i names Device i+1 here: left index 2 is Device3 and right index 0 is
        // Device1.
        Assert.Equal(SteamVR_TrackedObject.EIndex.Device3, session.scene.leftController.GetComponent<SteamVR_TrackedObject>().index);
        Assert.Equal(SteamVR_TrackedObject.EIndex.Device1, session.scene.rightController.GetComponent<SteamVR_TrackedObject>().index);
        Assert.Equal(ConfigState.IDENTIFY_CONTROLLERS, manager(session).currentState);
        Assert.False(session.scene.controllerSelect.activeSelf);
    }

    /// <summary>
    /// The devices picked first have no left or right role, so the step waits; reconnecting them
    /// with roles lets it go on.
    /// </summary>
    [Fact]
    public void manualSelectionWaitsForTheRigControllersWithoutFailing()
    {
        Session session = start();
        string log = session.printed("connect 1 VIVE-C A;connect 2 Tracker B;click ProcessManager autoSelectToggle false;"
            + "click StartMenu next;pick RightDropdown 1;click ControllerSelect done;frames 2");
        Assert.Equal(ConfigState.WAIT_FOR_CONTROLLERS, manager(session).currentState);
        // Output from both phases is collected so that any exception printed is caught.
        log += session.printed("connect 1 VIVE-C A left;connect 2 Tracker B right");
        Assert.Equal(ConfigState.IDENTIFY_CONTROLLERS, manager(session).currentState);
        Assert.DoesNotContain("Exception", log);
    }

    /// <summary>
    /// The controller whose trigger is pressed becomes the hand, and the camera is parented to the
    /// other one.
    /// </summary>
    [Fact]
    public void triggerPicksTheHandAndTheCameraFollowsTheOther()
    {
        Session session = start(Found + ";press 2 Trigger");
        Assert.Same(session.scene.rightController.GetComponent<SteamVR_TrackedObject>(), manager(session).HandController);
        Assert.Same(session.scene.leftController.transform, camera(session).parent);
        // Exactly one haptic pulse is recorded on the pressed device.
        Assert.Equal(1999, VRRuntime.devices[2].pulses.Single());
        Assert.Equal(ConfigState.MARK_CAMERA_POINT, manager(session).currentState);
    }

    /// <summary>
    /// With the camera controller at (0,1,2) turned 90° about y and the hand at (1,1.5,2), the
    /// world offset (1,0.5,0) becomes local z 1, y 0.5, x 0.
    /// </summary>
    [Fact]
    public void gripMarksTheCameraPointAlongTheCameraControllersAxes()
    {
        Session session = start(Found + ";press 1 Trigger;release 1 Trigger;pose 2 0 1 2 0 90 0;pose 1 1 1.5 2;press 1 Grip");
        Vector3 local = camera(session).localPosition;
        Assert.Equal((0f, 0.5f, 1f), (round(local.x), round(local.y), round(local.z)));
        Assert.Equal(ConfigState.MARK_VIEW_POINTS, manager(session).currentState);
    }

    /// <summary>
    /// The camera point is at (0,1,2.5) and the points (0,1,5) and (0,3,5) have centre (0,2,5); the
    /// offset (0,1,2.5) normalised gives (0,0.371,0.928).
    /// </summary>
    [Fact]
    public void viewPointsAimTheCameraAtTheirBoxCentre()
    {
        Session session = start(Marking + ";pose 1 0 1 5;press 1 Grip;release 1 Grip;pose 1 0 3 5;press 1 Grip;release 1 Grip");
        // Each accepted point leaves a Sphere object.
        Assert.Equal(2, Player.objects.Count(o => o.name == "Sphere"));
        Vector3 forward = camera(session).forward;
        Assert.Equal((0f, 0.371f, 0.928f), (round(forward.x), round(forward.y), round(forward.z)));
        session.then("press 1 Trigger");
        Assert.Equal(ConfigState.ADJUST_CONFIG, manager(session).currentState);
        Assert.True(manager(session).configAdjustControl.enabled);
    }

    /// <summary>
    /// The point (0,1,3) lies only 0.5 from the camera point (0,1,2.5) and is rejected, while
    /// (0,1,5) is accepted; one point is not enough for the trigger to move on.
    /// </summary>
    [Fact]
    public void viewPointsTooCloseOrTooFewShowErrors()
    {
        Session session = start(Marking + ";pose 1 0 1 3;frames 10");
        // Pulses from earlier steps are cleared, so only the error's pulses are checked.
        VRRuntime.devices[1].pulses.Clear();
        session.then("press 1 Grip;wait 0.3");
        Assert.Equal("Points need to be farther away from the camera!", manager(session).errorText.text);
        Assert.Empty(manager(session).viewPoints);
        // Every pulse sent while the rejected grip is held has the same length.
        Assert.Equal(new ushort[] { 3999 }, VRRuntime.devices[1].pulses.Distinct());

        session.then("release 1 Grip;pose 1 0 1 5;press 1 Grip;release 1 Grip;press 1 Trigger");
        Assert.StartsWith("You need more points!", manager(session).errorText.text);
        Assert.Equal(ConfigState.MARK_VIEW_POINTS, manager(session).currentState);
    }

    [Fact]
    public void keysTurnTheCameraAndChangeItsFieldOfView()
    {
        Session session = start(Adjusting);
        float pitch = camera(session).localEulerAngles.x;
        // One second of up-arrow changes the pitch, then shift plus S over ten frames narrows the
        // field of view.
        session.then("key UpArrow;wait 1;unkey UpArrow;key LeftShift;key S;frames 10");
        // angle() wraps the difference, so a crossing of 0/360 still compares as a small step.
        Assert.Equal(-1.02f, angle(camera(session).localEulerAngles.x - pitch), 2);
        Assert.Equal(59.78f, round(session.scene.monitorCamera.fieldOfView));
        string[] config = session.scene.configDisplay.GetComponentInChildren<InputField>().text.Split('\n');
        // The first nine lines are name=value pairs in this order, and the fov line holds the
        // camera's current value.
        Assert.Equal(new[] { "x", "y", "z", "rx", "ry", "rz", "fov", "near", "far" }, config.Take(9).Select(line => line.Split('=')[0]));
        Assert.Equal("fov=" + session.scene.monitorCamera.fieldOfView, config[6].TrimEnd());
    }

    /// <summary>
    /// Each phase holds one button while the controller's pose changes, then releases it.
    /// </summary>
    [Fact]
    public void heldControllerRollsWidensAndMovesTheCamera()
    {
        Session session = start(Adjusting + ";pose 1 0 1 3");
        Vector3 before = camera(session).position;
        float roll = camera(session).eulerAngles.z;
        session.then("press 1 Trigger;pose 1 0 1 3 0 0 10;frames 2;release 1 Trigger");
        // A 10° roll of the controller gives the camera a roll of -8°.
        Assert.Equal(-8f, angle(camera(session).eulerAngles.z - roll));
        session.then("press 1 ApplicationMenu;pose 1 0 1 3.1;frames 2;release 1 ApplicationMenu");
        // Pulling the held controller back by 0.1 with the menu button down gives a field of view
        // of 68.
        Assert.Equal(68f, round(session.scene.monitorCamera.fieldOfView));
        session.then("press 1 Grip;pose 1 0.5 1 3.1;frames 2;release 1 Grip");
        // Moving the controller 0.5 along +x with grip down moves the camera 0.5 along -x.
        Assert.Equal(-0.5f, round(camera(session).position.x - before.x));

        ConfigAdjustControl control = manager(session).configAdjustControl;
        // Sets the raw trigger and touchpad axes directly, so the read helpers are checked without
        // any pose.
        session.then("axis 1 Trigger 0.75 0;axis 1 Axis0 -0.5 0.25");
        SteamVR_Controller.Device device = SteamVR_Controller.Input(1);
        Assert.Equal(0.75f, control.GetTriggerPullRatio(device));
        Assert.Equal((-0.5f, 0.25f), (control.GetTouchpadAxis(device).x, control.GetTouchpadAxis(device).y));
    }

    [Fact]
    public void copyPutsTheConfigOnTheClipboard()
    {
        Session session = start(Adjusting + ";click ProcessManager copyConfigToClipboard");
        Assert.StartsWith("x=", GUIUtility.systemCopyBuffer);
        // The clipboard holds exactly the text shown in the config display.
        Assert.Equal(session.scene.configDisplay.GetComponentInChildren<InputField>().text, GUIUtility.systemCopyBuffer);
    }
}
