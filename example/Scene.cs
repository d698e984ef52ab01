/*
 * Assembles in code the objects a scene asset would hold and links the references between them,
 * returning the handles Session needs. build first calls Player.Reset and VRRuntime.Reset; the
 * latter makes 16 new disconnected devices and empties SteamVR_Controller's per-index cache, so no
 * input from an earlier build carries over. The helpers build on one another: child makes a named
 * object under a parent, tracked adds a SteamVR_TrackedObject with an index, controller and
 * labelled build the two kinds of tracked device, and text adds a Text. Object names matter,
 * because Session's click and pick commands look objects up by name.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Valve.VR;

/// <summary>
/// What the scene file would hold: the objects, their names and components, and the fields the
/// editor wires. Built on a fresh world; the first frame then wakes it.
/// </summary>
public class Scene
{
    /// <summary>
    /// Session reads some of these after build: leftController and rightController in its connect
    /// command, and monitorCamera and processManager in show.
    /// </summary>
    public GameObject cameraRig, leftController, rightController, controllerSelect, instructionPanel, configDisplay;
    public Camera monitorCamera;
    public ProcessManager processManager;

    public static Scene build()
    {
        Player.Reset();
        VRRuntime.Reset();
        Scene scene = new Scene();
        scene.cameraRig = new GameObject("[CameraRig]");
        // Hmd is index 0, so the head follows device 0's pose while it is connected; it is also
        // what the device labels face.
        SteamVR_TrackedObject head = tracked("Camera (head)", scene.cameraRig, SteamVR_TrackedObject.EIndex.Hmd);
        scene.leftController = controller("Controller (left)", scene.cameraRig);
        scene.rightController = controller("Controller (right)", scene.cameraRig);
        SteamVR_TrackedObject trackedDeviceOne = labelled("TrackedDeviceOne", head.gameObject);
        SteamVR_TrackedObject trackedDeviceTwo = labelled("TrackedDeviceTwo", head.gameObject);

        // EIndex.None is -1, which SteamVR_TrackedObject casts to a uint far past 15, so
        // connectedDevice gives null and the thrower never moves with a device.
        SteamVR_TestThrow thrower = tracked("Thrower", scene.cameraRig, SteamVR_TrackedObject.EIndex.None).gameObject.AddComponent<SteamVR_TestThrow>();
        // show reports any active object whose name ends in "(Clone)" as thrown, reading its
        // FixedJoint or its Rigidbody velocity.
        thrower.prefab = new GameObject("ThrowBall", typeof(Rigidbody));
        thrower.attachPoint = child("AttachPoint", thrower.gameObject, typeof(Rigidbody)).GetComponent<Rigidbody>();

        scene.monitorCamera = new GameObject("MonitorCamera", typeof(Camera), typeof(AspectRatioLock)).GetComponent<Camera>();

        // All four manager-side components share one object; each of the other three has its
        // processManager field set further down.
        GameObject managerObject = new GameObject("ProcessManager", typeof(ProcessManager), typeof(ConfigAdjustControl), typeof(ControllerDeviceMonitor), typeof(NotificationUI));
        ProcessManager manager = scene.processManager = managerObject.GetComponent<ProcessManager>();
        // The canvas gets a RectTransform explicitly; from here on child adds one to every
        // descendant, and show lists as shown only the canvas's direct children.
        GameObject canvas = new GameObject("Canvas", typeof(RectTransform));

        child("Background", canvas, typeof(RectReset));
        WebcamDisplay webcamDisplay = child("WebcamDisplay", canvas, typeof(RawImage), typeof(WebcamDisplay)).GetComponent<WebcamDisplay>();
        ResizeWithParentCamera preview = child("WebcamPreview", canvas, typeof(RawImage), typeof(ResizeWithParentCamera)).GetComponent<ResizeWithParentCamera>();
        preview.camera = scene.monitorCamera;
        preview.targetSize = new Vector2(640, 360);

        child("StartMenu", canvas, typeof(DeviceSelector)).GetComponent<DeviceSelector>().processManager = manager;

        scene.controllerSelect = child("ControllerSelect", canvas, typeof(ControllerSelector));
        ControllerSelector selector = scene.controllerSelect.GetComponent<ControllerSelector>();
        selector.processManager = manager;
        selector.trackedDeviceOne = trackedDeviceOne;
        selector.trackedDeviceTwo = trackedDeviceTwo;
        selector.leftController = child("LeftDropdown", scene.controllerSelect, typeof(Dropdown)).GetComponent<Dropdown>();
        selector.rightController = child("RightDropdown", scene.controllerSelect, typeof(Dropdown)).GetComponent<Dropdown>();
        // Starts disabled, so show prints no text line for it until something enables it.
        selector.errorText = text("SelectError", scene.controllerSelect, "Pick two different devices", false);

        scene.instructionPanel = child("InstructionPanel", canvas, typeof(InstructionPanel));
        ((RectTransform)scene.instructionPanel.transform).anchoredPosition = new Vector2(0, -76.5f);
        InstructionPanel panel = scene.instructionPanel.GetComponent<InstructionPanel>();
        panel.processManager = manager;
        panel.InstructionLabel = text("InstructionLabel", scene.instructionPanel, "Instructions");
        // These start empty; show prints only non-empty, enabled Text, so they appear once
        // something fills them.
        panel.stepName = text("StepName", scene.instructionPanel, "");
        panel.stepText = text("StepText", scene.instructionPanel, "");
        panel.instructionText = text("InstructionText", scene.instructionPanel, "");
        panel.hideButton = child("HideButton", scene.instructionPanel, typeof(Button)).GetComponent<Button>();
        // Button captions are children named Text, so show prints them as HideButton/Text and
        // OpenTutorial/Text.
        text("Text", panel.hideButton.gameObject, "Hide Instructions");
        panel.openTutorial = child("OpenTutorial", scene.instructionPanel, typeof(Button)).GetComponent<Button>();
        text("Text", panel.openTutorial.gameObject, "Open Guide");

        scene.configDisplay = child("ConfigDisplay", canvas);
        child("InputField", scene.configDisplay, typeof(InputField));
        child("DeviceProperties", canvas, typeof(InputField), typeof(ListDeviceProperties));
        GameObject connectionWarning = child("ConnectionWarning", canvas, typeof(Image));
        // Inactive from the start, so show leaves it and its children out of its output until
        // something activates it.
        connectionWarning.SetActive(false);

        manager.instructionPanel = panel;
        manager.webcamDisplay = webcamDisplay;
        manager.controllerSelect = scene.controllerSelect;
        manager.monitorCamera = scene.monitorCamera;
        manager.configAdjustControl = managerObject.GetComponent<ConfigAdjustControl>();
        manager.configAdjustControl.processManager = manager;
        manager.trackedDeviceOne = trackedDeviceOne;
        manager.trackedDeviceTwo = trackedDeviceTwo;
        // A direct canvas child with a disabled Text, so show prints no text line for it and omits
        // it from the shown line.
        manager.errorText = text("ErrorText", canvas, "", false);
        ControllerDeviceMonitor monitor = managerObject.GetComponent<ControllerDeviceMonitor>();
        monitor.processManager = manager;
        monitor.connectionWarningImage = connectionWarning.GetComponent<Image>();
        NotificationUI notification = managerObject.GetComponent<NotificationUI>();
        notification.processManager = manager;
        notification.monitorCamera = scene.monitorCamera;
        return scene;
    }

    /// <summary>A child of a UI object is a UI object too, with a RectTransform.</summary>
    static GameObject child(string name, GameObject parent, params Type[] components)
    {
        // The test reads the parent's transform, so it carries down the tree: under the canvas,
        // child("X", canvas, typeof(Text)) gets Text plus RectTransform, and X's own children get
        // one too; under the rig the types are used as given.
        GameObject gameObject = new GameObject(name, parent.transform is RectTransform ? components.Append(typeof(RectTransform)).ToArray() : components);
        // This parent link is what activeInHierarchy, show's parent/name prefix and its Canvas
        // test all read.
        gameObject.transform.parent = parent.transform;
        return gameObject;
    }

    static SteamVR_TrackedObject tracked(string name, GameObject parent, SteamVR_TrackedObject.EIndex index)
    {
        SteamVR_TrackedObject trackedObject = child(name, parent, typeof(SteamVR_TrackedObject)).GetComponent<SteamVR_TrackedObject>();
        trackedObject.index = index;
        return trackedObject;
    }

    /// <summary>A rig controller: inactive until a controller connects for its side.</summary>
    static GameObject controller(string name, GameObject rig)
    {
        GameObject controller = tracked(name, rig, SteamVR_TrackedObject.EIndex.None).gameObject;
        // The tree is Model (with AlphaFade), then base with an attach child, and body, whose
        // Renderer show reports as faded once its material has a shader.
        GameObject model = child("Model", controller, typeof(AlphaFade));
        child("attach", child("base", model));
        child("body", model, typeof(Renderer));
        // Deactivated only after its children exist; Session's connect command with a side word
        // activates it again and sets its device index.
        controller.SetActive(false);
        return controller;
    }

    /// <summary>A device for manual selection, with a label that faces the player.</summary>
    static SteamVR_TrackedObject labelled(string name, GameObject player)
    {
        // Unlike child, this makes a root object, and its index None keeps it still until
        // something sets a device index.
        SteamVR_TrackedObject device = new GameObject(name, typeof(SteamVR_TrackedObject)).GetComponent<SteamVR_TrackedObject>();
        device.index = SteamVR_TrackedObject.EIndex.None;
        // show prints this TextMesh as 3D text when it is not empty.
        FacePlayer label = child("Label", device.gameObject, typeof(TextMesh), typeof(FacePlayer)).GetComponent<FacePlayer>();
        label.target = player;
        label.trackedObject = device;
        return device;
    }

    static Text text(string name, GameObject parent, string value, bool enabled = true)
    {
        Text text = child(name, parent, typeof(Text)).GetComponent<Text>();
        text.text = value;
        text.enabled = enabled;
        return text;
    }
}
