/*
 * Drives the wizard's panels, the on-screen notification, the camera's aspect lock, the connection
 * monitor and the device property calls through scripted sessions, then checks the UI components,
 * GUI labels and console output they leave. Device scripts name an index, a model and a serial,
 * and DeviceUtil joins model and serial into one unique string such as "VIVE-C-S2".
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Valve.VR;
using Xunit;
using static Play;
using static WizardTests;

/// <summary>Instruction panel, notification, aspect lock, connection monitor and device calls.</summary>
public class PanelTests
{
    /// <summary>
    /// Formats x, y, width and height after rounding, e.g. "0.125 0 0.75 1".
    /// </summary>
    static string rect(Rect r) => string.Join(" ", new[] { r.x, r.y, r.width, r.height }.Select(round));

    [Fact]
    public void instructionPanelShowsTheStepHidesAndOpensItsGuide()
    {
        Session session = start(Found);
        // After the Found script the wizard is on the second of five steps.
        Assert.Equal(("Identify your controller in hand", "2/5"), (text("StepName").text, text("StepText").text));
        Assert.StartsWith("Pull the trigger", text("InstructionText").text);

        session.then("click InstructionPanel showHidePanel");
        Assert.Equal(76.5f, ((RectTransform)session.scene.instructionPanel.transform).anchoredPosition.y);
        Assert.Equal("Show Instructions", GameObject.Find("HideButton").GetComponentInChildren<Text>().text);
        session.then("click InstructionPanel showHidePanel");
        // Each toggle flips anchoredPosition.y between -76.5 and 76.5, so two clicks put the panel
        // back where it was.
        Assert.Equal(-76.5f, ((RectTransform)session.scene.instructionPanel.transform).anchoredPosition.y);

        // The stub OpenURL writes "open URL: " and the link to the console, so the guide link is
        // read from what the click printed.
        Assert.Equal("open URL: https://guide.example/identify", session.printed("click InstructionPanel openGuide").Trim());
    }

    [Fact]
    public void notificationIsPlacedAndSizedForTheLockedAspect()
    {
        Session session = start("screen 2560 1080");
        // GUI.labels is cleared every frame before OnGUI, so it holds only the labels the last
        // frame drew.
        Assert.Empty(GUI.labels);
        session.then("click StartMenu next");
        var label = GUI.labels.Single();
        Assert.StartsWith("Step 1:", label.text);
        // The x of 320 is 0.125 of 2560, the same left margin the locked camera gets at this
        // screen size.
        Assert.Equal("320 0 2560 1080", rect(label.position));
        Assert.Equal(18, label.style.fontSize);
    }

    [Fact]
    public void aspectLockBoxesTheCameraOnlyWhenTheAspectChanges()
    {
        Session session = start("screen 1280 1024");
        // The lock keeps 16:9: 1280 wide gives 720 rows, 720/1024 is about 0.703 of the height,
        // and half the remaining 0.297 is the 0.148 offset.
        Assert.Equal("0 0.148 1 0.703", rect(session.scene.monitorCamera.rect));
        session.then("screen 2560 1080");
        // At 2560 by 1080 the 16:9 width is 1920, which is 0.75 of the screen, leaving 0.125 on
        // each side.
        Assert.Equal("0.125 0 0.75 1", rect(session.scene.monitorCamera.rect));
        session.scene.monitorCamera.rect = new Rect(0, 0, 1, 1);
        session.then("screen 1280 540");
        // 1280 by 540 has the same aspect as 2560 by 1080, so the rect set by hand is left as it
        // is.
        Assert.Equal("0 0 1 1", rect(session.scene.monitorCamera.rect));
    }

    [Fact]
    public void connectionMonitorWarnsWhileTimeStandsStillAndFindsTheDevicesAgain()
    {
        Session session = start("pause;frames 2");
        GameObject warning = named("ConnectionWarning");
        Assert.False(warning.activeSelf);

        session.then("resume;" + Found + ";pause;frames 2");
        Assert.True(warning.activeSelf);
        session.then("disconnect 2;connect 5 VIVE-C CAM2;disconnect 1;resume;wait 1.2");
        Assert.False(warning.activeSelf);
        Text error = session.scene.processManager.errorText;
        Assert.True(error.enabled);
        // The missing device is listed by its unique string, model VIVE-C with serial HAND1, the
        // one that was disconnected.
        Assert.Equal("A Device has gone missing! Please reconnect it to continue!\nVIVE-C-HAND1\n", error.text);
        Assert.Equal(SteamVR_TrackedObject.EIndex.Device5, session.scene.rightController.GetComponent<SteamVR_TrackedObject>().index);

        session.then("wait 1;connect 3 VIVE-C HAND1;wait 1.2");
        // Connecting a device with that serial again, now at index 3, puts it back on the left
        // controller.
        Assert.Equal(SteamVR_TrackedObject.EIndex.Device3, session.scene.leftController.GetComponent<SteamVR_TrackedObject>().index);
        session.then("wait 1");
        Assert.False(error.enabled);
    }

    [Fact]
    public void deviceCallsAnswerFromTheConnectedDevices()
    {
        Session session = start("connect 0 HMD H0;connect 2 VIVE-C S2;connect 3 VIVE-C S3;disconnect 3;click DeviceProperties updateProperties");
        // Device 3 was connected and then disconnected, so only indices 0 and 2 are listed;
        // carriage returns are removed so line endings do not matter.
        Assert.Equal("properties\n0 - HMD\n2 - VIVE-C\n", GameObject.Find("DeviceProperties").GetComponent<InputField>().text.Replace("\r", ""));

        VRRuntime.devices[2].properties[ETrackedDeviceProperty.Prop_HardwareRevision_String] = "product 128";
        VRRuntime.devices[2].properties[ETrackedDeviceProperty.Prop_FirmwareVersion_Uint64] = 1462663157ul;
        Assert.Equal("VIVE-C-S2", DeviceUtil.getUniqueString(SteamVR_TrackedObject.EIndex.Device2));
        Assert.Equal(2, DeviceUtil.getDeviceIdFromUniqueString("VIVE-C-S2"));
        // A unique string whose device is no longer connected gives -1.
        Assert.Equal(-1, DeviceUtil.getDeviceIdFromUniqueString("VIVE-C-S3"));
        Assert.Equal(("VIVE-C", "S2"), (DeviceUtil.getDeviceName(2), DeviceUtil.getDeviceSerialNumber(2)));
        Assert.Equal(("product 128", 1462663157L), (DeviceUtil.getDeviceHardwareRevision(2), DeviceUtil.getDeviceFirmwareVersion(2)));
        // For an index that is not connected the name is null and the firmware version 0.
        Assert.Equal((null, 0L), (DeviceUtil.getDeviceName(3), DeviceUtil.getDeviceFirmwareVersion(3)));
        Assert.Null(DeviceUtil.getDeviceName(16));
    }
}
