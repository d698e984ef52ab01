// Stand-in for the SteamVR Unity plugin: SteamVR, SteamVR_Controller, SteamVR_TrackedObject and
// SteamVR_Utils.RigidTransform, reading the simulated runtime in VRRuntime.cs.
using System.Linq;
using UnityEngine;
using Valve.VR;

public class SteamVR
{
    public static SteamVR instance { get; } = new SteamVR();
    public static bool[] connected => VRRuntime.devices.Select(d => d.connected).ToArray();
    public CVRSystem hmd { get; } = new CVRSystem();
}

public class SteamVR_Utils
{
    public struct RigidTransform
    {
        public Vector3 pos;
        public Quaternion rot;

        public RigidTransform(Vector3 pos, Quaternion rot)
        {
            this.pos = pos;
            this.rot = rot;
        }
    }
}

public class SteamVR_Controller
{
    public static class ButtonMask
    {
        public const ulong ApplicationMenu = 1ul << (int)EVRButtonId.k_EButton_ApplicationMenu;
        public const ulong Grip = 1ul << (int)EVRButtonId.k_EButton_Grip;
        public const ulong Trigger = 1ul << (int)EVRButtonId.k_EButton_SteamVR_Trigger;
    }

    /// <summary>
    /// A device's buttons as taken at its first read in a frame, so a press or touch is "down" or
    /// "up" in the one frame that sees the change. A device that is not connected reads as idle.
    /// </summary>
    public class Device
    {
        public uint index { get; private set; }
        ulong pressed, lastPressed, touched, lastTouched;
        int frame = -1;

        public Device(uint index) => this.index = index;

        VRDevice state => VRRuntime.connectedDevice(index) ?? new VRDevice();

        void update()
        {
            if (frame == Time.frameCount)
            {
                return;
            }
            frame = Time.frameCount;
            lastPressed = pressed;
            lastTouched = touched;
            pressed = state.pressed;
            touched = state.touched;
        }

        /// <summary>Whether the buttons in the mask went down (or up) since the frame before.</summary>
        bool changed(bool touch, ulong buttonMask, bool down)
        {
            update();
            bool now = ((touch ? touched : pressed) & buttonMask) != 0;
            bool before = ((touch ? lastTouched : lastPressed) & buttonMask) != 0;
            return now == down && before != down;
        }

        public bool GetPressDown(ulong buttonMask) => changed(false, buttonMask, true);
        public bool GetPressUp(ulong buttonMask) => changed(false, buttonMask, false);
        public bool GetTouchDown(ulong buttonMask) => changed(true, buttonMask, true);
        public bool GetTouchUp(ulong buttonMask) => changed(true, buttonMask, false);

        public bool GetPressDown(EVRButtonId buttonId) => GetPressDown(1ul << (int)buttonId);
        public bool GetPressUp(EVRButtonId buttonId) => GetPressUp(1ul << (int)buttonId);

        public Vector2 GetAxis(EVRButtonId buttonId = EVRButtonId.k_EButton_Axis0) => state.axes[buttonId - EVRButtonId.k_EButton_Axis0];

        public void TriggerHapticPulse(ushort durationMicroSec = 500, EVRButtonId buttonId = EVRButtonId.k_EButton_Axis0) => state.pulses.Add(durationMicroSec);

        public SteamVR_Utils.RigidTransform transform => new SteamVR_Utils.RigidTransform(state.position, state.rotation);
        public Vector3 velocity => state.velocity;
        public Vector3 angularVelocity => state.angularVelocity;
    }

    internal static Device[] devices = new Device[16];

    /// <summary>An index out of range gives a device that is never pressed.</summary>
    public static Device Input(int deviceIndex) => deviceIndex >= 0 && deviceIndex < devices.Length ? devices[deviceIndex] ??= new Device((uint)deviceIndex) : new Device((uint)deviceIndex);
}

/// <summary>Follows the pose of the device at index every frame.</summary>
public class SteamVR_TrackedObject : MonoBehaviour
{
    public enum EIndex
    {
        None = -1,
        Hmd,
        Device1, Device2, Device3, Device4, Device5, Device6, Device7, Device8,
        Device9, Device10, Device11, Device12, Device13, Device14, Device15,
    }

    public EIndex index;
    public Transform origin;

    void Update()
    {
        VRDevice device = VRRuntime.connectedDevice((uint)index);
        if (device != null)
        {
            transform.localPosition = device.position;
            transform.localRotation = device.rotation;
        }
    }

    public void SetDeviceIndex(int index) => this.index = (EIndex)index;
}
