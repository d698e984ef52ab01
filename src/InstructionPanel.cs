/*
 * Shows the title, step counter and instructions for the current setup step, and can slide out of
 * view or open a help page. Each frame it compares processManager.currentState with the state it
 * last showed and rewrites the texts only on a change. The hide button toggles between two
 * anchored positions, and the vertical sign of the position tells which one is active.
 */
using UnityEngine;
using UnityEngine.UI;

public class InstructionPanel : MonoBehaviour {
    public ProcessManager processManager;
    public Text InstructionLabel;
    public Button hideButton;
    public Text stepName;
    public Text stepText;
    public Text instructionText;
    public Button openTutorial;
    
    /// <summary>
    /// The two positions are mirror images; showHidePanel reads a negative y as shown.
    /// </summary>
    private static readonly Vector2 PANEL_VECTOR_SHOWN = new Vector2(0, -76.5f);
    private static readonly Vector2 PANEL_VECTOR_HIDDEN = new Vector2(0, 76.5f);
    /// <summary>
    /// Holds the state the texts were last filled for, so Update can spot a change.
    /// </summary>
    private ConfigState lastState;
    private RectTransform rectTransform;
    private bool panelVisible = true;

	// Use this for initialization
	void Start () {
        // The transform must be cached before any showHidePanel call, which reads it.
        rectTransform = GetComponent<RectTransform>();
        setValues();
    }
	
	// Update is called once per frame
	void Update () {
        // Polling means a state change shows on the next frame at the latest; while the object is
        // inactive Update does not run, so it catches up when re-enabled.
        if (processManager.currentState != lastState)
        {
            setValues();
        }
	}

    private void setValues()
    {
        // Recorded before the switch, so a state with no case still counts as handled and its old
        // texts stay.
        lastState = processManager.currentState;
        switch(processManager.currentState)
        {
            // Counter strings are set by hand for each case; adding a step means changing every
            // one of them.
            case ConfigState.GET_WEBCAM :
                stepName.text = "Select your Webcam";
                stepText.text = "0/5";
                instructionText.text = "You shouldn't be seeing this right now. If you are, that means you decompiled my tool. First off, I'm okay with that :P Second, don't judge the quality of this code... I went with a 'If it works...' mentality. :D Ping me if you have a way for me to improve this.";
                break;
            case ConfigState.WAIT_FOR_CONTROLLERS:
                stepName.text = "Waiting for Controllers";
                stepText.text = "1/5";
                instructionText.text = "Trying to find two connected controllers. If this doesn't change in a couple seconds, restart SteamVR.\nIf that still doesn't work, you can select your devices manually by unchecking the automatic option in the starting menu.";
                break;
            case ConfigState.IDENTIFY_CONTROLLERS:
                stepName.text = "Identify your controller in hand";
                stepText.text = "2/5";
                instructionText.text = "Pull the trigger on the controller that is NOT attached to your camera.";
                break;
            case ConfigState.MARK_CAMERA_POINT:
                stepName.text = "Mark the real world camera lens point";
                stepText.text = "3/5";
                instructionText.text = "Press the Grips when the charging port of the controller is directly in front of your MR camera lens.";
                break;
            case ConfigState.MARK_VIEW_POINTS:
                stepName.text = "Mark your real world points";
                stepText.text = "4/5";
                instructionText.text = "Walk around and touch the charging port of the controller to each of the spots you marked in the real world. Pull the Trigger when done.";
                break;
            // This case sets the counter after the instructions; the order has no effect.
            case ConfigState.ADJUST_CONFIG:
                stepName.text = "Fine tune your settings";
                instructionText.text = " - Pitch/Yaw/Roll: With your controller held parallel to the ground pointed at your monitor, Hold the trigger and try to get the game dots close to your markers.\n - FOV: Holding application button and move the controller forward and backwards.\n - Camera Position: While holding the controller close to the camera, squeeze the grips and move the controller around until it lines up with the game controller.\nTip: Line up the controller with the GRIP when close up to the camera and the TRIGGER when farther away. Cycle each step until good.\nCopy the values in the bottom left when complete.";
                stepText.text = "5/5";
                break;
        }
    }

    public void showHidePanel()
    {
        // Negative y means the panel is in the shown position.
        if(rectTransform.anchoredPosition.y < 0)
        {
            hidePanel();
        }else
        {
            showPanel();
        }
    }

    private void showPanel()
    {        
        // The button label always names the action the next click will perform.
        hideButton.GetComponentInChildren<Text>().text = "Hide Instructions";
        rectTransform.anchoredPosition = PANEL_VECTOR_SHOWN;        
    }

    private void hidePanel()
    {        
        hideButton.GetComponentInChildren<Text>().text = "Show Instructions";
        rectTransform.anchoredPosition = PANEL_VECTOR_HIDDEN;
    }

    /// <summary>
    /// Opens the help page for the current step; the first two states share one page, and any other
    /// state opens nothing.
    /// </summary>
    public void openGuide()
    {
        switch(processManager.currentState)
        {
            case ConfigState.GET_WEBCAM:
                Application.OpenURL("https://guide.example/controllers");
                break;
            case ConfigState.WAIT_FOR_CONTROLLERS:
                Application.OpenURL("https://guide.example/controllers");
                break;
            case ConfigState.IDENTIFY_CONTROLLERS:
                Application.OpenURL("https://guide.example/identify");
                break;
            case ConfigState.MARK_CAMERA_POINT:
                Application.OpenURL("https://guide.example/camera-point");
                break;
            case ConfigState.MARK_VIEW_POINTS:
                Application.OpenURL("https://guide.example/view-points");
                break;
            case ConfigState.ADJUST_CONFIG:
                Application.OpenURL("https://guide.example/adjust");
                break;
        }
    }

    /// <summary>
    /// These switch the whole object, so Update and any pending refresh stop while it is off.
    /// </summary>
    public void enablePanel()
    {
        this.transform.gameObject.SetActive(true);
    }

    public void disablePanel()
    {
        this.transform.gameObject.SetActive(false);
    }
}
