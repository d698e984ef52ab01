// Stand-in for the VR runtime and the Vive hardware: 16 simulated tracked devices (0 is the HMD)
// that the host connects, moves and presses, and that the OpenVR and SteamVR stand-ins read.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Valve.VR
{
    public class VRDevice
    {
        public bool connected;
        public readonly Dictionary<ETrackedDeviceProperty, object> properties = new Dictionary<ETrackedDeviceProperty, object>();
        public Vector3 position, velocity, angularVelocity;
        public Quaternion rotation = Quaternion.identity;
        /// <summary>Bit masks by EVRButtonId.</summary>
        public ulong pressed, touched;
        /// <summary>By EVRButtonId from k_EButton_Axis0.</summary>
        public readonly Vector2[] axes = new Vector2[2];
        /// <summary>The durations of the haptic pulses asked of the device.</summary>
        public readonly List<ushort> pulses = new List<ushort>();
    }

    public static class VRRuntime
    {
        public static VRDevice[] devices;

        static VRRuntime() => Reset();

        public static void Reset()
        {
            devices = Enumerable.Range(0, 16).Select(i => new VRDevice()).ToArray();
            SteamVR_Controller.devices = new SteamVR_Controller.Device[devices.Length];
        }

        /// <summary>The device at that index if it is connected, else null.</summary>
        public static VRDevice connectedDevice(uint index) => index < devices.Length && devices[index].connected ? devices[index] : null;
    }
}
