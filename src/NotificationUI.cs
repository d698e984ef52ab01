/*
 * Draws the on-screen step instructions inside the area the monitor camera actually renders to.
 * Update copies the letterbox rectangle from the AspectRatioLock on that camera and derives the
 * label position and font size from it, and OnGUI draws the text for the current state with those
 * values.
 */
using UnityEngine;
using UnityEngine.UI;

public class NotificationUI : MonoBehaviour {
    
    public ProcessManager processManager;
    public Text instructionText;
    public Camera monitorCamera;
    public Rect aspectRatioRect; //hack because AspectRatioLock does not set on start...
    public Rect labelLocation;

    private GUIStyle labelStyle = new GUIStyle();

    public void Update()
    {
        // Read fresh each frame because scaleRect changes only after AspectRatioLock sees a new
        // screen aspect; until then it is an empty rectangle.
        aspectRatioRect = monitorCamera.GetComponent<AspectRatioLock>().scaleRect;
        // Half the unused margin places the label at the viewport's corner: a 1920 by 1080 screen
        // with a height ratio of 0.75 gives x 0 and y 135.
        float x = (Screen.width - Screen.width * aspectRatioRect.width) / 2; //centers
        float y = (Screen.height - Screen.height * aspectRatioRect.height) / 2;
        labelLocation = new Rect(x,y, Screen.width, Screen.height);
        // The font shrinks with the viewport area: width 1 and height 0.75 gives 18.75, cut to 18.
        labelStyle.fontSize = (int)(25 * aspectRatioRect.width * aspectRatioRect.height);
        labelStyle.stretchWidth = true;
        labelStyle.wordWrap = true;
        labelStyle.normal.textColor = Color.white;
    }

    /// <summary>
    /// Uses the layout from the last Update; states without a case, such as GET_WEBCAM, draw
    /// nothing.
    /// </summary>
    private void OnGUI()
    {
        switch (processManager.currentState)
        {
            
            case ConfigState.WAIT_FOR_CONTROLLERS:
                GUI.Label(labelLocation, "Step 1:\nTurn on TWO controllers ONLY. One should be attached to your camera in some way.", labelStyle);
                break;
            case ConfigState.IDENTIFY_CONTROLLERS:
                GUI.Label(labelLocation, "Step 2:\nPull the trigger on the controller that is NOT attached to the camera", labelStyle);
                break;
            case ConfigState.MARK_CAMERA_POINT:
                GUI.Label(labelLocation, "Step 3:\nPress Grips while REAR of the controller is directly infront of your camera lens\nTake a picture with the attached camera now!", labelStyle);
                break;
            case ConfigState.MARK_VIEW_POINTS:                
                GUI.Label(labelLocation, "Step 4:\nTouch the REAR of the controller to EACH of the marked points and press the grip.\nPull the trigger when complete\nNote: The more points the better.", labelStyle);
                break;
            case ConfigState.ADJUST_CONFIG:
                GUI.Label(labelLocation, "Step 6:Move the digital points until they line up with the real points.\n\nControls:\nArrow Keys: Horizontal/Vertical rotation.\nQ and W: Camera Tilt\nA and S: Field of View", labelStyle);
                break;
        }
    }

}
