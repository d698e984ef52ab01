/*
 * Plays a webcam chosen by a fixed device name, asked for at 1920×1080, on this object's RawImage
 * and stops it when destroyed. Each frame it also sets the image size from targetSize and the
 * camera's viewport width.
 */
using UnityEngine;
using UnityEngine.UI;

public class ResizeWithParentCamera : MonoBehaviour
{

    public Camera camera;
    public Vector2 targetSize;
    public RawImage rawimage;
    public WebCamTexture webcamTexture;
    private Rect rect;
    private void Start()
    {
        rawimage = GetComponent<RawImage>();
        rect = ((RectTransform)transform).rect;
        webcamTexture = new WebCamTexture("XSplitBroadcaster", 1920, 1080);
        rawimage.texture = webcamTexture;
        rawimage.material.mainTexture = webcamTexture;
        webcamTexture.Play();
    }
    void Update()
    {
        // Scales with the fraction of the screen the camera's viewport covers horizontally; for
        // example, targetSize (1920,1080) with viewport width 0.5 gives 960×540.
        Vector2 screenSize = targetSize * camera.rect.width;
        ((RectTransform)transform).sizeDelta = screenSize;
    }
    private void OnDestroy()
    {
        webcamTexture.Stop();
    }
}
