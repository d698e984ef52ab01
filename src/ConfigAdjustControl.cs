/*
 * Lets the hand controller fine-tune the monitor camera while a button is held. Each frame it
 * reads the device for the hand controller from processManager and runs three independent
 * handlers: trigger sets rotation, the application menu button sets field of view and grip moves
 * the camera. Each handler records a start or last reference when its button goes down, clears its
 * flag when the button comes up, and applies changes while the flag is set. Nothing runs until
 * processManager has a hand controller.
 */
using UnityEngine;

public class ConfigAdjustControl : MonoBehaviour {

    public ProcessManager processManager;

    //control rotation with the trigger
    private static readonly Vector3 CENTER = Vector3.zero; //pretty incosistent, but no where near the playing area range
    private Vector3 rotationStartingControllerEuler;
    private Vector3 rotationStartingCameraEuler;
    private bool isRotating = false;

    //control field of view with application menu
    private Vector3 fovStartingVector;
    private Quaternion fovStartingQuaternion;
    private float startingFOV;
    private bool isSlidingFOV;

    //position
    private Vector3 positionLastVector;
    private bool isMovingPosition = false;


    // Use this for initialization
    void Start () {

    }

    // Update is called once per frame
    void Update()
    {
        if (processManager.HandController == null) return;
        SteamVR_Controller.Device device = getDevice();
        handleRotation(device);
        handleFieldOfView(device);
        handlePosition(device);
    }

    /// <summary>
    /// Moves the camera by the hand's movement since the previous frame, so the offset builds up
    /// frame by frame while grip is held.
    /// </summary>
    private void handlePosition(SteamVR_Controller.Device device)
    {
        if (device.GetPressDown(SteamVR_Controller.ButtonMask.Grip))
        {
            isMovingPosition = true;
            positionLastVector = processManager.HandController.transform.position;
        }
        else if (device.GetPressUp(SteamVR_Controller.ButtonMask.Grip))
        {
            isMovingPosition = false;
        }

        if (isMovingPosition)
        {
            // Last minus current moves the camera opposite to the hand: moving the hand +0.1 along
            // x moves the camera -0.1 along x.
            Vector3 difference = positionLastVector - processManager.HandController.transform.position;
            processManager.monitorCamera.transform.position += difference;
            positionLastVector = processManager.HandController.transform.position;
        }
    }

    /// <summary>
    /// Field of view is always computed from the value captured at button-down, not added up frame
    /// by frame.
    /// </summary>
    private void handleFieldOfView(SteamVR_Controller.Device device)
    {
        if (device.GetPressDown(SteamVR_Controller.ButtonMask.ApplicationMenu))
        {
            fovStartingVector = device.transform.pos;
            fovStartingQuaternion = device.transform.rot;
            startingFOV = processManager.monitorCamera.fieldOfView;
            isSlidingFOV = true;
        }
        else if (device.GetPressUp(SteamVR_Controller.ButtonMask.ApplicationMenu))
        {
            isSlidingFOV = false;
        }

        if (isSlidingFOV)
        {
            float distanceChange = getRelativeDistance(fovStartingVector, fovStartingQuaternion, device.transform.pos);
            // Cubing keeps the sign and damps small motions: 0.05 forward gives 1 degree, 0.1
            // gives 8 degrees, and -0.1 gives -8.
            distanceChange = Mathf.Pow(distanceChange * 20, 3);
            processManager.monitorCamera.fieldOfView = startingFOV + distanceChange;
        }
    }

    /// <summary>
    /// Turns the offset into the controller's starting local frame, then scales its length by the
    /// cosine of its angle in the y-z plane. For example, (0, 0, 0.1) gives 0.1 and (0, 0, -0.1)
    /// gives -0.1, so backward motion narrows the view.
    /// </summary>
    private float getRelativeDistance(Vector3 startingPosition, Quaternion startingRotation, Vector3 newVector)
    {
        Vector3 relativePos = Quaternion.Inverse(startingRotation) * (newVector - startingPosition); //from https://forum.unity.com/threads/how-to-determine-an-objects-in-front-ness.146756/
        return Mathf.Cos(Mathf.Atan2(relativePos.y, relativePos.z)) * relativePos.magnitude;
    }

    private void handleRotation(SteamVR_Controller.Device device)
    {
        if (device.GetPressDown(SteamVR_Controller.ButtonMask.Trigger))
        {
            // Both start angles are captured together so every later frame sets the camera to
            // start angle plus offset, instead of stacking changes.
            rotationStartingControllerEuler = processManager.HandController.transform.eulerAngles;
            rotationStartingCameraEuler = processManager.monitorCamera.transform.eulerAngles;
            isRotating = true;
        }
        else if (device.GetPressUp(SteamVR_Controller.ButtonMask.Trigger))
        {
            isRotating = false;
        }

        if (isRotating)
        {
            //first get the different on the z axis (for normalizing at the end)
            float deg = processManager.HandController.transform.eulerAngles.z - rotationStartingControllerEuler.z;
            if (deg > 180) deg -= 360;
            if (deg < -180) deg += 360;

            deg = getAngleChangeOnAxis(processManager.HandController.transform.eulerAngles.z, rotationStartingControllerEuler.z);
            float inverY = deg = getAngleChangeOnAxis(processManager.HandController.transform.eulerAngles.x, rotationStartingControllerEuler.x);
            float yaw = deg = getAngleChangeOnAxis(processManager.HandController.transform.eulerAngles.y, rotationStartingControllerEuler.y);
            float roll = deg = getAngleChangeOnAxis(processManager.HandController.transform.eulerAngles.z, rotationStartingControllerEuler.z);
            processManager.monitorCamera.transform.eulerAngles = new Vector3(
                rotationStartingCameraEuler.x + inverY,
                rotationStartingCameraEuler.y + yaw,
                rotationStartingCameraEuler.z + roll);
        }
    }

    /// <summary>
    /// Wraps the change into -180..180 so crossing 0/360 is not read as a near full turn, then
    /// cubes it with the sign flipped. A start of 0 and a current 350 gives -10, then 2, then 8
    /// degrees.
    /// </summary>
    private float getAngleChangeOnAxis(float currentAngle, float startingAngle)
    {
        float deg = currentAngle - startingAngle;
        if (deg > 180) deg -= 360;
        if (deg < -180) deg += 360;
        return Mathf.Pow(deg * -.2f, 3);
    }

    private SteamVR_Controller.Device getDevice()
    {
        // Reads input through the tracked index currently assigned to the hand controller.
        return SteamVR_Controller.Input((int)processManager.HandController.index);
    }

    public float GetTriggerPullRatio(SteamVR_Controller.Device device)
    {
        return device.GetAxis(Valve.VR.EVRButtonId.k_EButton_Axis1).x;
    }

    public Vector2 GetTouchpadAxis(SteamVR_Controller.Device device)
    {
        return device.GetAxis(Valve.VR.EVRButtonId.k_EButton_Axis0);
    }

}
