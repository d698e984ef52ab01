/*
 * Shows a connection warning while the game clock appears frozen. After the controller wait step,
 * each Update compares Time.time with the previous frame's value: no change turns the warning on,
 * and renewed change turns it off and asks processManager to re-match device indexes from
 * metadata.
 */
using UnityEngine;
using UnityEngine.UI;

public class ControllerDeviceMonitor : MonoBehaviour
{

    public ProcessManager processManager;
    public Image connectionWarningImage;

    // Use this for initialization
    void Start()
    {
        // Starting one second back means the first Update can never read as frozen.
        lastUpdateTime = Time.time - 1;
    }

    public SteamVR_TrackedObject deviceOne;
    public SteamVR_TrackedObject deviceTwo;
    public float lastUpdateTime;
    public bool timeStopped = false;

    SteamVR_TrackedObject.EIndex lastIndexOne = SteamVR_TrackedObject.EIndex.None;
    SteamVR_TrackedObject.EIndex lastIndexTwo = SteamVR_TrackedObject.EIndex.None;

    // Update is called once per frame
    void Update()
    {


        //ignore if not set yet
        if (processManager.currentState <= ConfigState.WAIT_FOR_CONTROLLERS)
            return;

        if (Time.time == lastUpdateTime && !timeStopped)
        {
            timeStopped = true;
            connectionWarningImage.transform.gameObject.SetActive(true);
        }
        else if(timeStopped && Time.time != lastUpdateTime)
        {
            timeStopped = false;
            connectionWarningImage.transform.gameObject.SetActive(false);

            //recheck to make sure devices are valid configs
            processManager.resetDeviceIndexFromMetadata();
        }
        lastUpdateTime = Time.time;
    }
}
