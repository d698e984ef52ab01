/*
 * Lists connected tracked devices in two dropdowns so the user can pick the devices by hand.
 * Enabling the object rebuilds the name-to-index map and both option lists, and done then assigns
 * the chosen indexes to the two tracked objects, or briefly shows an error if both dropdowns point
 * at the same entry.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;

public class ControllerSelector : MonoBehaviour
{

    public ProcessManager processManager;
    public SteamVR_TrackedObject trackedDeviceOne;
    public SteamVR_TrackedObject trackedDeviceTwo;
    public Text errorText;
    public Dropdown leftController;
    public Dropdown rightController;

    /// <summary>
    /// Keys are the shown option labels and values are tracked device indexes; done looks the index
    /// up by the selected label.
    /// </summary>
    Dictionary<string, int> deviceNames = new Dictionary<string, int>();

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

	void OnEnable () {
        refreshDevices();
	}

    public string GetTrackedDeviceString(uint deviceId, Valve.VR.ETrackedDeviceProperty property)
    {
        var error = Valve.VR.ETrackedPropertyError.TrackedProp_Success;
        // A first call with no buffer returns the size needed; a size of 0 or 1 holds no text, so
        // null is returned.
        var capactiy = SteamVR.instance.hmd.GetStringTrackedDeviceProperty(deviceId, property, null, 0, ref error);
        if (capactiy > 1)
        {
            var result = new System.Text.StringBuilder((int)capactiy);
            SteamVR.instance.hmd.GetStringTrackedDeviceProperty(deviceId, property, result, capactiy, ref error);
            return result.ToString();
        }
        return null;
    }

    //call it the names don't line up with the values.
    public void refreshDevices()
    {
        deviceNames = new Dictionary<string, int>();

        //fetch the dictionary of names, device id
        for (int i = 1; i < SteamVR.connected.Length; i++)
        {
            if (SteamVR.connected[i])
            {
                deviceNames.Add(string.Format("Device{0} - {1}", i, GetTrackedDeviceString((uint)i, Valve.VR.ETrackedDeviceProperty.Prop_ModelNumber_String)), i);
            }
        }

        leftController.value = 0;
        rightController.value = 0;

        populateDropdowns();

    }

    private void populateDropdowns()
    {
        leftController.ClearOptions();
        rightController.ClearOptions();
        var items = new List<string>(deviceNames.Keys);
        leftController.AddOptions(items);
        rightController.AddOptions(items);
    }

    public void done()
    {
        //make sure not the same controller
        if(leftController.value == rightController.value)
        {
            showError();
            return;
        }

        trackedDeviceOne.SetDeviceIndex(deviceNames[leftController.options[leftController.value].text]);
        trackedDeviceTwo.SetDeviceIndex(deviceNames[rightController.options[rightController.value].text]);
    }

    void showError()
    {
        StartCoroutine(errorCoroutine(3f));
    }

    /// <summary>
    /// Shows the error text for the given number of seconds, then hides it again.
    /// </summary>
    IEnumerator errorCoroutine(float delay)
    {
        errorText.enabled = true;
        yield return new WaitForSeconds(delay);
        errorText.enabled = false;
    }

}
