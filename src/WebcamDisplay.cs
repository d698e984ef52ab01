using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Plays the webcam picked in the start menu into the RawImage on this object.
/// </summary>
public class WebcamDisplay : MonoBehaviour
{

    public RawImage rawimage;
    public WebCamTexture webcamTexture;

    public void startWebcam(string webcamName)
    {
        rawimage = GetComponent<RawImage>();
        webcamTexture = new WebCamTexture(webcamName, 1920, 1080);
        rawimage.texture = webcamTexture;
        rawimage.material.mainTexture = webcamTexture;
        webcamTexture.Play();
    }

    private void OnDestroy()
    {
        if (webcamTexture != null)
        {
            webcamTexture.Stop();
        }
    }
}
