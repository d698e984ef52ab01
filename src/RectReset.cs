/*
 * Every frame, puts this object's RectTransform back at its parent's local origin and sizes it to
 * the current screen width and height, so it follows window resizes.
 */
using UnityEngine;

public class RectReset : MonoBehaviour {

	// Use this for initialization
	void Start ()
    {
        RectTransform rect = gameObject.GetComponent<RectTransform>();
        rect.transform.localPosition = Vector3.zero;
        rect.sizeDelta= new Vector2(Screen.width, Screen.height);
    }
	
	// Update is called once per frame
	void Update ()
    {
        RectTransform rect = gameObject.GetComponent<RectTransform>();
        rect.transform.localPosition = Vector3.zero;
        rect.sizeDelta = new Vector2(Screen.width, Screen.height);
    }
}
