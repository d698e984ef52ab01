/*
 * Steps a VR user through calibrating a monitor camera against two tracked controllers, one step
 * at a time: webcam, controller discovery, choosing the hand, marking the camera position, marking
 * view points, then manual tuning. Update runs the handler for currentState each frame, and each
 * handler calls stateComplete once its input arrives, which advances currentState by exactly one
 * step. The held controller (_hand) gives input and haptic feedback, while monitorCamera is
 * reparented under the other controller (_camera), so the final local position and rotation
 * describe the camera relative to that controller. In the last step those values are shown as
 * editable text that can be copied to the clipboard.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Valve.VR;
using System.Text;
using UnityEngine.UI;
using System;

public class ProcessManager : MonoBehaviour
{

    public ConfigState currentState;
    public InstructionPanel instructionPanel;
    public WebcamDisplay webcamDisplay;
    public String webcamName;
    public GameObject controllerSelect;
    public Camera monitorCamera;
    public ConfigAdjustControl configAdjustControl;
    public SteamVR_TrackedObject trackedDeviceOne;
    public SteamVR_TrackedObject trackedDeviceTwo;
    private SteamVR_TrackedObject leftController;
    private SteamVR_TrackedObject rightController;
    public String trackedDeviceOneMetadata;
    public String trackedDeviceTwoMetadata;

    private SteamVR_TrackedObject _hand;
    private SteamVR_TrackedObject _camera;
    public Transform attachPoint;
    private GameObject viewPointObjects;
    /// <summary>
    /// Markers are spheres of 0.02 units per axis, scaled further by addPointMarker's sizeScale.
    /// </summary>
    private static readonly Vector3 MARKER_SCALE = new Vector3(0.02f, 0.02f, 0.02f);
    /// <summary>
    /// Used in degrees per second, because waitForAdjustment multiplies it by Time.deltaTime before
    /// Transform.Rotate.
    /// </summary>
    private static readonly float ROTATE_SPEED = 1.0f;
    private GameObject configDisplayContainer;
    private InputField configDisplay;
    /// <summary>
    /// World positions of every accepted view point, in the order they were marked; lookAtCenter
    /// and the two-point minimum both read this list.
    /// </summary>
    public List<Vector3> viewPoints = new List<Vector3>();
    public Text errorText;

    /// <summary>
    /// Chooses between taking the named controllers as they are (true) and showing controllerSelect
    /// so the user assigns device indices (false); autoSelectToggle sets it.
    /// </summary>
    private bool autoControllerSelect = true;
    private void setIfExists(string objectName, ref SteamVR_TrackedObject controller)
    {

        // Once a controller is found, later calls return at once, so the scene is searched by name
        // only until the object appears.
        if (controller != null)
        {
            return;
        }
        GameObject gameObject = GameObject.Find(objectName);
        if (gameObject == null)
        {
            return;
        }
        controller = gameObject.GetComponent<SteamVR_TrackedObject>();
    }
    public SteamVR_TrackedObject HandController { get { return _hand; } }
    public SteamVR_TrackedObject CameraController { get { return _camera; } }
    void Start()
    {
        // UI for later steps starts hidden: the panel appears when the webcam step completes, and
        // the config display and adjust control appear at ADJUST_CONFIG.
        instructionPanel.disablePanel();
        configAdjustControl.enabled = false;
        controllerSelect.SetActive(false);
        // The scene must contain an object named ConfigDisplay with a child InputField at startup,
        // or the next line fails.
        configDisplayContainer = GameObject.Find("ConfigDisplay");
        configDisplay = configDisplayContainer.transform.Find("InputField").GetComponent<InputField>();

        configDisplayContainer.SetActive(false);

        // Empty parent that groups the view-point marker spheres in the hierarchy.
        viewPointObjects = new GameObject("viewPointObjects");

    }

    void Update()
    {
        // SAVE_CONFIG has no case, so once it is reached no step runs each frame.
        switch (currentState)
        {
            case ConfigState.GET_WEBCAM:
                waitForWebcam();
                break;
            case ConfigState.WAIT_FOR_CONTROLLERS:
                waitForTwoControllers();
                break;
            case ConfigState.IDENTIFY_CONTROLLERS:
                waitForCameraButtonClick();
                break;
            case ConfigState.MARK_CAMERA_POINT:
                waitForCameraPoint();
                break;
            case ConfigState.MARK_VIEW_POINTS:
                waitForViewPoints();
                break;
            case ConfigState.ADJUST_CONFIG:
                waitForAdjustment();
                break;
        }
    }

    /// <summary>
    /// Does nothing, so leaving GET_WEBCAM depends on something calling the public
    /// stateComplete(ConfigState).
    /// </summary>
    private void waitForWebcam()
    {

    }

    /// <summary>
    /// In auto mode this succeeds only once both named controller objects exist. In manual mode it
    /// copies the device indices picked into trackedDeviceOne and trackedDeviceTwo onto the found
    /// controllers, once both named controller objects exist.
    /// </summary>
    private void waitForTwoControllers()
    {
        bool success = false;

        // Searched on every frame of this step, because the controller objects may appear only
        // after the devices connect.
        setIfExists("Controller (left)", ref leftController);
        setIfExists("Controller (right)", ref rightController);

        if (autoControllerSelect)
        {

            // Turning auto mode back on hides the manual selector again.
            if (controllerSelect.activeSelf)
            {
                controllerSelect.SetActive(false);
            }

            if (leftController != null && rightController != null)
            {
                success = true;
            }
        }
        else
        {
            if (!controllerSelect.activeSelf)
            {
                controllerSelect.SetActive(true);
            }
            if (trackedDeviceOne.index != SteamVR_TrackedObject.EIndex.None && trackedDeviceTwo.index != SteamVR_TrackedObject.EIndex.None
                && leftController != null && rightController != null)
            {
                // Copies the chosen device indices onto the found controller objects, so
                // everything after this step reads the user's choice through leftController and
                // rightController.
                leftController.index = trackedDeviceOne.index;
                rightController.index = trackedDeviceTwo.index;
                controllerSelect.SetActive(false);
              
                success = true;
            }
        }
        if (success)
        {
            // Must run after the indices are final, because it stores strings for the devices now
            // assigned and tryDeviceIndexFromMetadata later maps those strings back to indices.
            saveDeviceMetadata();
            stateComplete();
        }
    }
    private void saveDeviceMetadata()
    {
        trackedDeviceOneMetadata= DeviceUtil.getUniqueString(leftController.index);
        trackedDeviceTwoMetadata= DeviceUtil.getUniqueString(rightController.index);
    }

    private void waitForCameraButtonClick()
    {
        bool success = false;
        // Left is checked first, so if both triggers go down in the same frame the left controller
        // becomes the held hand.
        if (SteamVR_Controller.Input((int)leftController.index).GetPressDown(EVRButtonId.k_EButton_SteamVR_Trigger))
        {
            setHeldAndCameraValues(Hand.LEFT);
            success = true;
        }
        else if (SteamVR_Controller.Input((int)rightController.index).GetPressDown(EVRButtonId.k_EButton_SteamVR_Trigger))
        {
            setHeldAndCameraValues(Hand.RIGHT);
			success = true;
        }

        if (success)
        {
            pulseHandHappy();
            stateComplete();
        }
    }

    /// <summary>
    /// The controller whose trigger was pulled becomes the hand and the other becomes the camera
    /// controller; monitorCamera is parented under the latter so its local transform is measured
    /// against it.
    /// </summary>
    private void setHeldAndCameraValues(Hand heldController)
    {
        switch (heldController)
        {
            case Hand.LEFT:
                _hand = leftController;
                _camera = rightController;
                break;
            case Hand.RIGHT:
                _hand = rightController;
                _camera = leftController;
                break;
            default:
                throw new Exception("somthin's broke");

        }
        // The marking point is a child transform on the held controller's model, found by path, so
        // the model must already be loaded.
        attachPoint = _hand.transform.Find("Model/base/attach");
        monitorCamera.transform.parent = _camera.transform;
    }

    private void waitForCameraPoint()
    {
        if (SteamVR_Controller.Input((int)_hand.index).GetPressDown(EVRButtonId.k_EButton_Grip))
        {
            // Places the camera where the hand's attach point is now, in the camera controller's
            // local axes, which keeps it fixed to that controller as both move.
            monitorCamera.transform.localPosition = getRelativePosition(monitorCamera.transform.parent, attachPoint.position);
            pulseHandHappy();
            stateComplete();
        }
    }

    /// <summary>
    /// Projects the offset onto origin's normalized right, up and forward axes, giving coordinates
    /// that use origin's rotation but not its scale. Example: origin at (1,0,0) with no rotation
    /// and position (1,2,3) gives (0,2,3).
    /// </summary>
    public static Vector3 getRelativePosition(Transform origin, Vector3 position)
    {
        Vector3 distance = position - origin.position;
        Vector3 relativePosition = Vector3.zero;
        relativePosition.x = Vector3.Dot(distance, origin.right.normalized);
        relativePosition.y = Vector3.Dot(distance, origin.up.normalized);
        relativePosition.z = Vector3.Dot(distance, origin.forward.normalized);
        return relativePosition;
    }

    private void waitForViewPoints()
    {
        if (SteamVR_Controller.Input(getIndex(_hand)).GetPressDown(EVRButtonId.k_EButton_Grip))
        {
            // A point closer than 1 unit to the camera is rejected with an error and the angry
            // pulse, and it is not recorded.
            if (Vector3.Distance(monitorCamera.transform.position, attachPoint.position) < 1)
            {
                StartCoroutine(showError("Points need to be farther away from the camera!", 3));
                pulseHandMad();
            }
            else
            {
                addPointMarker(attachPoint.position);
                // The camera is re-aimed after every accepted point, so it always looks at the
                // centre of all points so far.
                lookAtCenter();
                pulseHandHappy();
            }

        }
        else if (SteamVR_Controller.Input(getIndex(_hand)).GetPressDown(EVRButtonId.k_EButton_SteamVR_Trigger))
        {
            // Trigger ends the step only after at least two points have been accepted.
            if (viewPoints.Count < 2)
            {
                StartCoroutine(showError("You need more points! At least 2. The more the better!", 3));
                pulseHandMad();
            }
            else
            {
                pulseHandHappy();
                stateComplete();
            }
        }
    }

    /// <summary>
    /// Draws the marker and records the point in viewPoints; the colour defaults to red.
    /// </summary>
    private void addPointMarker(Vector3 vector, float sizeScale = 1, float R = 1, float G = 0, float B = 0)
    {

        GameObject viewPointObject = GameObject.CreatePrimitive(PrimitiveType.Sphere);
        viewPointObject.transform.parent = viewPointObjects.transform;
        Renderer rend = viewPointObject.GetComponent<Renderer>();
        rend.material.color = new Color(R, G, B);
        viewPointObject.transform.position = vector;
        viewPointObject.transform.localScale = MARKER_SCALE * sizeScale;
        viewPoints.Add(vector);

    }

    /// <summary>
    /// Aims the camera at the centre of the axis-aligned box around all points. Example: (0,0,2)
    /// and (2,1,4) give min (0,0,2), max (2,1,4), centre (1,0.5,3). It needs at least one point,
    /// which holds because it is called only after a point is added.
    /// </summary>
    private void lookAtCenter()
    {
        Vector3 minVector = viewPoints[0];
        Vector3 maxVector = viewPoints[0];
        foreach (var viewPoint in viewPoints)
        {
            minVector = Vector3.Min(minVector, viewPoint); //the bottom left
            maxVector = Vector3.Max(maxVector, viewPoint); //the top right 
        }
        lastLookPosition = Vector3.Lerp(minVector, maxVector, 0.5f);
        monitorCamera.transform.LookAt(lastLookPosition);
    }

    private void pulseHandHappy()
    {
        // One pulse of 0.1 seconds at half strength.
        StartCoroutine(LongVibration(.1f, 0.5f));
    }
    private void pulseHandMad()
    {
        // Two full-strength pulses of 0.1 seconds with a 0.02 second gap, about 0.22 seconds in
        // all.
        StartCoroutine(LongVibration(2, 0.1f, .02f, 1f));
    }
    /// <summary>
    /// Each pulse is awaited as a nested coroutine, so pulses run one after another, with a gap
    /// only between pulses and none before the first.
    /// </summary>
    IEnumerator LongVibration(int vibrationCount, float vibrationLength, float gapLength, float strength)
    {
        strength = Mathf.Clamp01(strength);
        for (int i = 0; i < vibrationCount; i++)
        {
            if (i != 0)
            {
                yield return new WaitForSeconds(gapLength);
            }
            yield return StartCoroutine(LongVibration(vibrationLength, strength));
        }
    }

    IEnumerator LongVibration(float length, float strength)
    {
        // Sends a pulse each frame until the summed frame times reach length. Strength 0.5 maps to
        // a duration value of 1999 after the ushort cast.
        for (float i = 0; i < length; i += Time.deltaTime)
        {
            SteamVR_Controller.Input(getIndex(_hand)).TriggerHapticPulse((ushort)Mathf.Lerp(0, 3999, strength), Valve.VR.EVRButtonId.k_EButton_Axis0);
            yield return null;
        }
    }


    private Vector3 lastLookPosition;
    private bool lookAtController;
    private Boolean moveWithController;
    private Vector3 lastPosition;
    /// <summary>
    /// Keyboard input tunes the camera: arrow keys turn it about the local x and y axes, Q and W
    /// roll it, A and S change field of view, and Shift doubles every rate. The text display is
    /// rewritten from the camera each frame, so edits typed into it do not last.
    /// </summary>
    private void waitForAdjustment()
    {
        float adjustmentSpeed = ROTATE_SPEED;
        if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))
        {
            adjustmentSpeed *= 2;
        }
        if (Input.GetKey(KeyCode.DownArrow))
        {
            monitorCamera.transform.Rotate(-1 * Vector3.left * adjustmentSpeed * Time.deltaTime);
        }
        else if (Input.GetKey(KeyCode.UpArrow))
        {
            monitorCamera.transform.Rotate(Vector3.left * adjustmentSpeed * Time.deltaTime);
        }

        if (Input.GetKey(KeyCode.LeftArrow))
        {
            monitorCamera.transform.Rotate(-1 * Vector3.up * adjustmentSpeed * Time.deltaTime);
        }
        else if (Input.GetKey(KeyCode.RightArrow))
        {
            monitorCamera.transform.Rotate(Vector3.up * adjustmentSpeed * Time.deltaTime);
        }

        if (Input.GetKey(KeyCode.Q))
        {
            monitorCamera.transform.Rotate(Vector3.forward * adjustmentSpeed * Time.deltaTime);
        }
        else if (Input.GetKey(KeyCode.W))
        {
            monitorCamera.transform.Rotate(-Vector3.forward * adjustmentSpeed * Time.deltaTime);
        }

        if (Input.GetKey(KeyCode.A))
        {
            // Field of view changes by a fixed amount per frame, not per second, so the rate
            // depends on frame rate.
            monitorCamera.fieldOfView += 0.01f * adjustmentSpeed;
        }
        else if (Input.GetKey(KeyCode.S))
        {
            monitorCamera.fieldOfView -= 0.01f * adjustmentSpeed;
        }
        else if (SteamVR_Controller.Input(getIndex(_hand)).GetPressDown(EVRButtonId.k_EButton_Grip))
        {
            lastPosition = _hand.transform.position;
            moveWithController = true;
        }
        else if (SteamVR_Controller.Input(getIndex(_hand)).GetPressUp(EVRButtonId.k_EButton_Grip))
        {
            moveWithController = false;
        }
        else if (SteamVR_Controller.Input(getIndex(_hand)).GetPressDown(EVRButtonId.k_EButton_SteamVR_Trigger))
        {
            lookAtController = true;
        }
        else if (SteamVR_Controller.Input(getIndex(_hand)).GetPressUp(EVRButtonId.k_EButton_SteamVR_Trigger))
        {
            lookAtController = false;
        }

        configDisplayContainer.SetActive(true);
        configDisplay.text = createConfigString();
    }

    private void addLine(GameObject go, Color color)
    {
        var lineRenderer = go.GetComponent<LineRenderer>();
        if (lineRenderer == null)
        {
            lineRenderer = go.AddComponent<LineRenderer>();
            lineRenderer.SetVertexCount(2);
        }

        lineRenderer.SetPosition(0, transform.position);
        lineRenderer.SetPosition(1, transform.forward * 20 + transform.position);

        lineRenderer.SetColors(color, color);
        lineRenderer.SetWidth(0.01F, 0.01F);

        lineRenderer.materials[0] = (Material)Resources.Load("Sprits-Default");
        lineRenderer.useWorldSpace = false;
    }

    /// <summary>
    /// One key=value line each for local position, local Euler rotation, field of view and clip
    /// planes; the numbers use the current culture's formatting.
    /// </summary>
    private String createConfigString()
    {
        StringBuilder configString = new StringBuilder();
        configString.AppendLine("x=" + monitorCamera.transform.localPosition.x);
        configString.AppendLine("y=" + monitorCamera.transform.localPosition.y);
        configString.AppendLine("z=" + monitorCamera.transform.localPosition.z);
        configString.AppendLine("rx=" + monitorCamera.transform.localEulerAngles.x);
        configString.AppendLine("ry=" + monitorCamera.transform.localEulerAngles.y);
        configString.AppendLine("rz=" + monitorCamera.transform.localEulerAngles.z);
        configString.AppendLine("fov=" + monitorCamera.fieldOfView);
        configString.AppendLine("near=" + monitorCamera.nearClipPlane);
        configString.AppendLine("far=" + monitorCamera.farClipPlane);
        return configString.ToString();
    }

    /// <summary>
    /// Advances only if the caller's expected state is current, so a repeated or late call, such as
    /// a second button press, cannot skip a step.
    /// </summary>
    public void stateComplete(ConfigState presumedState)
    {
        if (currentState != presumedState)
        {
            return;
        }
        stateComplete();
    }
    /// <summary>
    /// Each state moves to the next one in the declared order; GET_WEBCAM also starts the chosen
    /// webcam and shows the instructions.
    /// </summary>
    private void stateComplete()
    {
        switch (currentState)
        {
            case ConfigState.GET_WEBCAM:
                webcamDisplay.startWebcam(webcamName);
                instructionPanel.enablePanel();
                currentState = ConfigState.WAIT_FOR_CONTROLLERS;
                break;
            case ConfigState.WAIT_FOR_CONTROLLERS:
                currentState = ConfigState.IDENTIFY_CONTROLLERS;
                break;
            case ConfigState.IDENTIFY_CONTROLLERS:
                currentState = ConfigState.MARK_CAMERA_POINT;
                break;
            case ConfigState.MARK_CAMERA_POINT:
                currentState = ConfigState.MARK_VIEW_POINTS;
                break;
            case ConfigState.MARK_VIEW_POINTS:
                configAdjustControl.enabled = true;
                currentState = ConfigState.ADJUST_CONFIG;
                break;
            case ConfigState.ADJUST_CONFIG:
                currentState = ConfigState.SAVE_CONFIG;
                break;
        }
    }

    public void copyConfigToClipboard()
    {
        GUIUtility.systemCopyBuffer = configDisplay.text;
    }
    /// <summary>
    /// Shows the message for delay seconds, then hides the text.
    /// </summary>
    IEnumerator showError(string message, float delay)
    {
        errorText.text = message;
        errorText.enabled = true;
        yield return new WaitForSeconds(delay);
        errorText.enabled = false;
    }

    private int getIndex(SteamVR_TrackedObject obj)
    {
        return obj == null ? (int)SteamVR_TrackedObject.EIndex.None : (int)obj.index;
    }

    public void webcamSelected(string selectedWebcamName)
    {
        webcamName = selectedWebcamName;
    }

    public void autoSelectToggle(bool selected)
    {
        autoControllerSelect = selected;
    }

    public void resetDeviceIndexFromMetadata()
    {
        StartCoroutine(tryDeviceIndexFromMetadata());
    }
    /// <summary>
    /// Reassigns both controllers from the stored strings. While either index is None, it waits 1
    /// second, starts itself again and shows which stored string was not found, so it retries once
    /// a second until both devices resolve. A device that resolved gives a null string, which adds
    /// nothing to the message.
    /// </summary>
    IEnumerator tryDeviceIndexFromMetadata()
    {
        leftController.SetDeviceIndex(DeviceUtil.getDeviceIdFromUniqueString(trackedDeviceOneMetadata));
        rightController.SetDeviceIndex(DeviceUtil.getDeviceIdFromUniqueString(trackedDeviceTwoMetadata));

        String missingDeviceOne=null;
        if (leftController.index == SteamVR_TrackedObject.EIndex.None)
        {
            missingDeviceOne = trackedDeviceOneMetadata + "\n";
        }
        String missingDeviceTwo=null;
        if (rightController.index == SteamVR_TrackedObject.EIndex.None)
        {
            missingDeviceTwo = trackedDeviceTwoMetadata + "\n";
        }

        if (leftController.index == SteamVR_TrackedObject.EIndex.None || rightController.index == SteamVR_TrackedObject.EIndex.None)
        {
            yield return new WaitForSeconds(1f);
            resetDeviceIndexFromMetadata();
            StartCoroutine(showError("A Device has gone missing! Please reconnect it to continue!\n" + missingDeviceOne+missingDeviceTwo, 1f));
        }
    }
    enum Hand
    {
        LEFT=0,
        RIGHT=1,
    }
}
