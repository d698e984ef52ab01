/*
 * Drives the simulated world from text commands and prints what it shows. Constructing a Session
 * builds a new Scene through the field initializer. Device commands write straight into
 * VRRuntime.devices, which the SteamVR classes read when frames run; key commands change
 * Input.keysHeld, and click and pick reach UI objects by name and components by reflection. show
 * prints the manager's state, visible UI, tracked objects, labels, camera, clipboard and haptic
 * pulses, clearing the pulses it reports. Bad input surfaces as exceptions for the caller to
 * report.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Valve.VR;

/// <summary>
/// The user's hands, keyboard and mouse: runs one command a line on the scene, then one frame
/// unless the command says otherwise, and shows the screen on "show".
/// </summary>
public class Session
{
    /// <summary>
    /// Scene.build resets the static VR runtime, so creating a second Session wipes the device
    /// state the first one set.
    /// </summary>
    public readonly Scene scene = Scene.build();
    readonly TextWriter output;

    public Session(TextWriter output) => this.output = output;

    public void run(string line)
    {
        // Removing empty entries allows any run of spaces between words; click rejoins its
        // argument with single spaces, so repeated spaces inside it are lost.
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // Blank and comment lines return before any frame runs.
        if (words.Length == 0 || words[0].StartsWith("#"))
        {
            return;
        }
        int frames = 1;
        // device is set only when the second word parses as an index in 0..15, the 16 devices
        // VRRuntime holds; otherwise it is null and the device commands below throw.
        VRDevice device = words.Length > 1 && int.TryParse(words[1], out int index) && index >= 0 && index < VRRuntime.devices.Length ? VRRuntime.devices[index] : null;
        switch (words[0])
        {
            case "frames":
                // frames n runs n frames; 0 or a negative count runs none.
                frames = int.Parse(words[1]);
                break;
            case "wait":
                // If FrameSeconds were 0.02, wait 1 would run 50 frames, and a wait shorter than
                // half a frame rounds to none.
                frames = (int)Math.Round(number(words[1]) / Player.FrameSeconds);
                break;
            case "connect":
                // connect index model serial [side]: model and serial become the string properties
                // CVRSystem answers while the device is connected.
                device.connected = true;
                device.properties[ETrackedDeviceProperty.Prop_ModelNumber_String] = words[2];
                device.properties[ETrackedDeviceProperty.Prop_SerialNumber_String] = words[3];
                // A fifth word "left" picks the left controller and any other word the right; that
                // object is activated and set to follow this device index.
                if (words.Length > 4)
                {
                    GameObject side = words[4] == "left" ? scene.leftController : scene.rightController;
                    side.SetActive(true);
                    side.GetComponent<SteamVR_TrackedObject>().SetDeviceIndex(int.Parse(words[1]));
                }
                break;
            case "disconnect":
                // Only the flag changes; pose, buttons and properties stay on the device and are
                // read again after a reconnect.
                device.connected = false;
                break;
            case "pose":
                device.position = vector(words, 2);
                // Three numbers give the position; three more, if present, are Euler angles in
                // degrees, otherwise the rotation is reset to identity.
                device.rotation = words.Length > 5 ? Quaternion.Euler(vector(words, 5)) : Quaternion.identity;
                break;
            case "velocity":
                device.velocity = vector(words, 2);
                device.angularVelocity = words.Length > 5 ? vector(words, 5) : Vector3.zero;
                break;
            case "press":
            case "release":
                // One bit per button: press 3 Grip sets bit 2 (mask 4), and press 3 Trigger sets
                // bit 33, the bit SteamVR_Controller.ButtonMask.Trigger tests.
                device.pressed = press(device.pressed, button(words[2]), words[0] == "press");
                break;
            case "touch":
            case "untouch":
                device.touched = press(device.touched, button(words[2]), words[0] == "touch");
                break;
            case "axis":
                // The slot is the button's offset from Axis0: Axis0 writes axes[0], Axis1 or
                // Trigger writes axes[1], and any other button gives an index outside the two
                // slots and throws.
                device.axes[button(words[2]) - EVRButtonId.k_EButton_Axis0] = new Vector2(number(words[3]), number(words[4]));
                break;
            case "key":
                // Key names match in any letter case; a held key stays held until unkey.
                Input.keysHeld.Add(Enum.Parse<KeyCode>(words[1], true));
                break;
            case "unkey":
                Input.keysHeld.Remove(Enum.Parse<KeyCode>(words[1], true));
                break;
            case "click":
                click(find(words[1]), words[2], string.Join(" ", words.Skip(3)));
                break;
            case "pick":
                find(words[1]).GetComponent<Dropdown>().value = int.Parse(words[2]);
                break;
            case "screen":
                Screen.SetResolution(int.Parse(words[1]), int.Parse(words[2]), false);
                break;
            case "pause":
            case "resume":
                // Frames still run while paused; only Time.timeScale becomes 0.
                Time.timeScale = words[0] == "pause" ? 0 : 1;
                break;
            case "show":
                show();
                // show runs no frame, so looking at the screen never advances the world.
                frames = 0;
                break;
            default:
                throw new ArgumentException("unknown command: " + words[0]);
        }
        for (int i = 0; i < frames; i++)
        {
            Player.RunFrame();
        }
    }

    /// <summary>
    /// Invariant culture keeps the dot as the decimal point whatever the machine's locale, so "0.5"
    /// is one half everywhere.
    /// </summary>
    static float number(string text) => float.Parse(text, CultureInfo.InvariantCulture);

    static Vector3 vector(string[] words, int start) => new Vector3(number(words[start]), number(words[start + 1]), number(words[start + 2]));

    /// <summary>The button whose OpenVR name ends with the word: Trigger, Grip, ApplicationMenu, Axis0...</summary>
    static EVRButtonId button(string word) => Enum.Parse<EVRButtonId>(Enum.GetNames<EVRButtonId>().First(n => n.EndsWith(word, StringComparison.OrdinalIgnoreCase)));

    /// <summary>
    /// Example: press(0, Grip, true) sets bit 2 and gives 4; press(4, Grip, false) gives 0;
    /// pressing a held button or releasing a free one leaves the mask unchanged.
    /// </summary>
    static ulong press(ulong buttons, EVRButtonId id, bool down) => down ? buttons | 1ul << (int)id : buttons & ~(1ul << (int)id);

    /// <summary>Only what is on the screen can be clicked: active objects.</summary>
    static GameObject find(string name) => GameObject.Find(name) ?? throw new ArgumentException("nothing shown is named " + name);

    /// <summary>A UI event: the public method of a component on the object, with the text as its argument.</summary>
    static void click(GameObject target, string methodName, string argument)
    {
        // Components are tried in the object's order and only the first with a public method of
        // that name is called; an overloaded name makes GetMethod throw AmbiguousMatchException.
        foreach (Component component in target.components)
        {
            MethodInfo method = component.GetType().GetMethod(methodName);
            if (method != null)
            {
                // Every parameter gets the same text, an enum by case-sensitive name and anything
                // else through Convert.ChangeType: a method taking one int gets 2 from "2", and a
                // parameterless method ignores the text.
                object[] arguments = method.GetParameters().Select(p => p.ParameterType.IsEnum ? Enum.Parse(p.ParameterType, argument) : Convert.ChangeType(argument, p.ParameterType, CultureInfo.InvariantCulture)).ToArray();
                // An exception inside the method arrives wrapped in TargetInvocationException; the
                // host prints its InnerException's message.
                method.Invoke(component, arguments);
                return;
            }
        }
        throw new ArgumentException(target.name + " has no method " + methodName);
    }

    void show()
    {
        output.WriteLine("state: " + scene.processManager.currentState);
        // An object with no Graphic at all still counts as shown, since All is true on an empty
        // sequence.
        output.WriteLine("shown: " + string.Join(", ", Player.objects.Where(o => o.activeInHierarchy && o.transform.parent?.gameObject.name == "Canvas" && o.components.OfType<Graphic>().All(g => g.enabled)).Select(o => o.name)));
        foreach (GameObject shown in Player.objects.Where(o => o.activeInHierarchy))
        {
            // Each line names the object with its parent's name in front, as
            // InstructionPanel/StepName.
            string name = shown.transform.parent == null ? shown.name : shown.transform.parent.gameObject.name + "/" + shown.name;
            foreach (Text text in shown.components.OfType<Text>().Where(t => t.enabled && t.text != ""))
            {
                output.WriteLine("text " + name + ": " + text.text.Replace("\n", "\n    "));
            }
            foreach (InputField field in shown.components.OfType<InputField>().Where(f => f.text != ""))
            {
                // Trailing whitespace is cut and lines are joined with " | ", so each field prints
                // on one line.
                output.WriteLine("field " + name + ": " + field.text.TrimEnd().Replace("\n", " | "));
            }
            foreach (TextMesh mesh in shown.components.OfType<TextMesh>().Where(m => m.text != ""))
            {
                output.WriteLine("3D text " + name + ": " + mesh.text);
            }
            foreach (Dropdown dropdown in shown.components.OfType<Dropdown>())
            {
                output.WriteLine("dropdown " + name + ": " + string.Join(" | ", dropdown.options.Select(o => o.text)) + " (picked " + dropdown.value + ")");
            }
            foreach (RawImage image in shown.components.OfType<RawImage>().Where(i => i.texture is WebCamTexture webcam && webcam.isPlaying))
            {
                WebCamTexture webcam = (WebCamTexture)image.texture;
                output.WriteLine("webcam " + name + ": " + webcam.deviceName + " " + webcam.requestedWidth + "x" + webcam.requestedHeight);
            }
            if (shown.transform is RectTransform box && box.sizeDelta.x != 0)
            {
                output.WriteLine("size " + name + ": " + box.sizeDelta.x + "x" + box.sizeDelta.y);
            }
            // Reading material creates one on a Renderer that had none; a material without a
            // shader is skipped, so a renderer prints only once its material has one.
            foreach (Renderer body in shown.components.OfType<Renderer>().Where(r => r.material.shader))
            {
                output.WriteLine("faded " + name + ": " + body.material.shader.name + ", alpha " + body.material.color.a.ToString("0.###", CultureInfo.InvariantCulture));
            }
            if (shown.name.EndsWith("(Clone)"))
            {
                output.WriteLine("thrown " + name + ": at " + format(shown.transform.position) + (shown.GetComponent<FixedJoint>() ? ", held" : ", velocity " + format(shown.GetComponent<Rigidbody>().velocity)));
            }
        }
        foreach (var label in GUI.labels)
        {
            output.WriteLine("label at (" + label.position.x + ", " + label.position.y + ") size " + label.style.fontSize + ": " + label.text.Replace("\n", "\n    "));
        }
        Transform camera = scene.monitorCamera.transform;
        Rect rect = scene.monitorCamera.rect;
        // The field of view is rounded to two decimals; the other numbers go through format.
        output.WriteLine("camera: position " + format(camera.position) + " rotation " + format(camera.eulerAngles) + " fov " + scene.monitorCamera.fieldOfView.ToString("0.##", CultureInfo.InvariantCulture)
            + " rect " + format(rect.x, rect.y, rect.width, rect.height));
        output.WriteLine("clipboard: " + GUIUtility.systemCopyBuffer.TrimEnd().Replace("\n", " | "));
        for (int i = 0; i < VRRuntime.devices.Length; i++)
        {
            if (VRRuntime.devices[i].pulses.Count > 0)
            {
                output.WriteLine("haptic pulses on device " + i + ": " + VRRuntime.devices[i].pulses.Count + ", the last " + VRRuntime.devices[i].pulses.Last() + " us");
                // Pulses are cleared once printed, so each show reports only those since the
                // previous one: three 500 us pulses print as 3, the last 500 us.
                VRRuntime.devices[i].pulses.Clear();
            }
        }
    }

    static string format(Vector3 v) => format(v.x, v.y, v.z);

    /// <summary>
    /// Up to three decimals with trailing zeros dropped: 1.23456 prints 1.235 and 2 prints 2.
    /// </summary>
    static string format(params float[] values) => "(" + string.Join(", ", values.Select(f => f.ToString("0.###", CultureInfo.InvariantCulture))) + ")";
}
