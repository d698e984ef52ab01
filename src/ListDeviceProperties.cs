/*
 * Lists every connected tracked device as its index and model number. updateProperties puts the
 * result into the InputField on the same object and also writes it to the log.
 */
using UnityEngine;
using System.Text;
using UnityEngine.UI;

public class ListDeviceProperties : MonoBehaviour
{

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void updateProperties()
    {
        StringBuilder sb = new StringBuilder();
        sb.AppendLine("properties");
        // Starts at 0, so the headset slot is listed too.
        for (int i = 0; i < SteamVR.connected.Length; i++)
        {
            if (SteamVR.connected[i])
            {
                // A null model string adds nothing, leaving a line like "3 - ".
                sb.AppendLine(i + " - " + GetTrackedDeviceString((uint)i, Valve.VR.ETrackedDeviceProperty.Prop_ModelNumber_String));
            }
        }

        GetComponent<InputField>().text = sb.ToString();
        Debug.Log(sb.ToString());
    }

    public string GetTrackedDeviceString(uint deviceId, Valve.VR.ETrackedDeviceProperty property)
    {
        var error = Valve.VR.ETrackedPropertyError.TrackedProp_Success;
        // A size of 1 or less from the first call means no text, so null is returned.
        var capactiy = SteamVR.instance.hmd.GetStringTrackedDeviceProperty(deviceId, property, null, 0, ref error);
        if (capactiy > 1)
        {
            var result = new System.Text.StringBuilder((int)capactiy);
            SteamVR.instance.hmd.GetStringTrackedDeviceProperty(deviceId, property, result, capactiy, ref error);
            return result.ToString();
        }
        return null;
    }
}
