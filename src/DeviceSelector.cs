using UnityEngine;
using UnityEngine.UI;

public class DeviceSelector : MonoBehaviour
{
    public ProcessManager processManager;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void next()
    {
        processManager.stateComplete(ConfigState.GET_WEBCAM);
    }
}
