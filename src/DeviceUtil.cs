/*
 * Builds and resolves a text key made of each tracked device's model number and serial number so a
 * device can be found again even if its index changes. Every overload of getUniqueString ends in
 * the uint version, and getDeviceIdFromUniqueString scans indexes to find a key.
 */
using UnityEngine;
using Valve.VR;

public static class DeviceUtil
{

    public static string getUniqueString(SteamVR_TrackedObject.EIndex deviceId)
    {
        return getUniqueString((int)deviceId);
    }
    public static string getUniqueString(int deviceId)
    {
        return getUniqueString((uint)deviceId);
    }

    public static string getUniqueString(uint deviceId)
    {
        // A property with no text comes back null, which string.Format writes as empty, giving a
        // key like "-serial".
        return string.Format("{0}-{1}", getDeviceName(deviceId), getDeviceSerialNumber(deviceId));
    }

    public static int getDeviceIdFromUniqueString(string uniqueString)
    {
        // Scans from index 1 and builds keys for every slot, connected or not; -1 means no device
        // matched.
        for(int i=1; i<SteamVR.connected.Length; i++)
        {
            if(uniqueString.Equals(getUniqueString(i)))
            {
                return i;
            }
        }
        return -1;
    }


    public static string getDeviceName(uint deviceId)
    {
        return GetTrackedDeviceString(deviceId, ETrackedDeviceProperty.Prop_ModelNumber_String);
    }
    public static string getDeviceSerialNumber(uint deviceId)
    {
        return GetTrackedDeviceString(deviceId, ETrackedDeviceProperty.Prop_SerialNumber_String);
    }

    public static long getDeviceFirmwareVersion(uint deviceId)
    {
        // The unsigned value is cast to long, so values above long.MaxValue turn negative.
        return (long)GetTrackedDeviceUInt64(deviceId, ETrackedDeviceProperty.Prop_FirmwareVersion_Uint64);
    }

    public static string getDeviceHardwareRevision(uint deviceId)
    {
        return GetTrackedDeviceString(deviceId, Valve.VR.ETrackedDeviceProperty.Prop_HardwareRevision_String);
    }


    public static string GetTrackedDeviceString(uint deviceId, Valve.VR.ETrackedDeviceProperty property)
    {
        var error = Valve.VR.ETrackedPropertyError.TrackedProp_Success;
        // The first call with a null buffer only asks for the needed size; sizes of 1 or less
        // return null.
        var capactiy = SteamVR.instance.hmd.GetStringTrackedDeviceProperty(deviceId, property, null, 0, ref error);
        if (capactiy > 1)
        {
            var result = new System.Text.StringBuilder((int)capactiy);
            SteamVR.instance.hmd.GetStringTrackedDeviceProperty(deviceId, property, result, capactiy, ref error);
            return result.ToString();
        }
        return null;
    }

    public static ulong GetTrackedDeviceUInt64(uint deviceId, Valve.VR.ETrackedDeviceProperty property)
    {
        var error = Valve.VR.ETrackedPropertyError.TrackedProp_Success;
        return SteamVR.instance.hmd.GetUint64TrackedDeviceProperty(deviceId, property, ref error);
    }
}
