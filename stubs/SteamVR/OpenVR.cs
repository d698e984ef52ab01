// Stand-in for OpenVR (Valve.VR): the enums the code uses and CVRSystem's property calls, answered
// from the simulated runtime in VRRuntime.cs.
using System.Collections.Generic;
using System.Text;

namespace Valve.VR
{
    public enum EVRButtonId
    {
        k_EButton_ApplicationMenu = 1,
        k_EButton_Grip = 2,
        k_EButton_Axis0 = 32,
        k_EButton_Axis1 = 33,
        k_EButton_SteamVR_Trigger = k_EButton_Axis1,
    }

    public enum ETrackedDeviceProperty
    {
        Prop_ModelNumber_String,
        Prop_SerialNumber_String,
        Prop_HardwareRevision_String,
        Prop_FirmwareVersion_Uint64,
    }

    public enum ETrackedPropertyError
    {
        TrackedProp_Success,
        TrackedProp_BufferTooSmall,
        TrackedProp_UnknownProperty,
    }

    public class CVRSystem
    {
        /// <summary>
        /// Answers the string's length plus one, and fills the buffer when that fits in bufferSize;
        /// 0 for an unknown property or a device that is not connected.
        /// </summary>
        public uint GetStringTrackedDeviceProperty(uint deviceIndex, ETrackedDeviceProperty prop, StringBuilder value, uint bufferSize, ref ETrackedPropertyError error)
        {
            string text = VRRuntime.connectedDevice(deviceIndex)?.properties.GetValueOrDefault(prop) as string;
            error = text == null ? ETrackedPropertyError.TrackedProp_UnknownProperty : bufferSize <= text.Length ? ETrackedPropertyError.TrackedProp_BufferTooSmall : ETrackedPropertyError.TrackedProp_Success;
            if (error == ETrackedPropertyError.TrackedProp_Success)
            {
                value.Clear().Append(text);
            }
            return text == null ? 0 : (uint)text.Length + 1;
        }

        public ulong GetUint64TrackedDeviceProperty(uint deviceIndex, ETrackedDeviceProperty prop, ref ETrackedPropertyError error)
        {
            object number = VRRuntime.connectedDevice(deviceIndex)?.properties.GetValueOrDefault(prop);
            error = number is ulong ? ETrackedPropertyError.TrackedProp_Success : ETrackedPropertyError.TrackedProp_UnknownProperty;
            return number is ulong value ? value : 0;
        }
    }
}
