/// <summary>
/// The setup steps in the order they run. ControllerDeviceMonitor compares states with <=, so the
/// order matters.
/// </summary>
public enum ConfigState
{
    GET_WEBCAM,
    WAIT_FOR_CONTROLLERS,
    IDENTIFY_CONTROLLERS,
    MARK_CAMERA_POINT,
    MARK_VIEW_POINTS,
    ADJUST_CONFIG,
    SAVE_CONFIG,
}
