using UnityEngine;


[RequireComponent(typeof(Camera))]
public class AspectRatioLock : MonoBehaviour {

    [Header("AspectRatio")]
    public float RatioWidth = 16.0f;
    public float RatioHeight = 9.0f;
    //usefull for changing resolutions
    public float lastAspect = 0;
    public Rect scaleRect;

    // Update is called once per frame
    void Update () {

        //calculate new aspect ratio when resolution changed
        float currentAspect = (float)Screen.width / (float)Screen.height;
        //avoid redundant calculations if resolution has not changed
        if (currentAspect == lastAspect)
            return;
        lastAspect = currentAspect;

        float targetAspect = RatioWidth / RatioHeight; //calculation for scaling down camera if neccessary
        float heightRatio = currentAspect / targetAspect;

        Camera camera = GetComponent<Camera>();

        //if height ratio less than one, then scale down height
        if (heightRatio < 1.0f)
        {
            scaleRect = camera.rect;
            scaleRect.width = 1f;
            scaleRect.height = heightRatio;
            scaleRect.x = 0;
            scaleRect.y = (1f - heightRatio) / 2.0f;
            camera.rect = scaleRect;
        }

        //else scale width down
        else
        {
            float widthRation = 1f / heightRatio;
            scaleRect = camera.rect;
            scaleRect.width = widthRation;
            scaleRect.height = 1f;
            scaleRect.x = (1f - widthRation) / 2.0f;
            scaleRect.y = 0;
            camera.rect = scaleRect;
        }
    }
}
