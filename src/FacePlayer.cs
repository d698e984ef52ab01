using UnityEngine;
using System;

public class FacePlayer : MonoBehaviour
{

    public GameObject target;
    public SteamVR_TrackedObject trackedObject;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        GetComponent<TextMesh>().text = trackedObject.transform.position.x == 0 ? String.Empty : trackedObject.index.ToString();
        transform.rotation = Quaternion.LookRotation(transform.position - target.transform.position);
    }

}
