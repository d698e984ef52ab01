/*
 * Makes a child object named "body" pulse in transparency. Each frame it looks for that child
 * until found, switches the child's material to a transparent sprite setup once, and then drives
 * the material's alpha with a sine wave whose speed is set by fadeRate.
 */
using UnityEngine;

public class AlphaFade : MonoBehaviour
{

    /// <summary>
    /// Stays null until the "body" child is found; Update uses null to mean setup has not happened
    /// yet.
    /// </summary>
    private Material material;
    private Color color;

    public float fadeRate = 2;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        // Until the child exists, each frame retries the lookup; the frame that finds it only sets
        // up the material, so fading starts on the next frame.
        if (material == null)
        {
            Transform body = transform.FindChild("body");
            if (body == null) return;
            setMaterial(body);
            return;
        }

        // Alpha swings between 0.05 and 0.55 around 0.3; with fadeRate 2 one full cycle takes
        // about 3.14 seconds.
        color.a = 0.3f + Mathf.Sin(Time.time * fadeRate) / 4f;
        material.SetColor("_Color", color);
    }

    private void setMaterial(Transform body)
    {
        material = body.gameObject.GetComponent<Renderer>().material;
        material.SetTexture("_MainTex", null);
        material.shader = Shader.Find("Sprites/Default");
        color = material.color;
        material.SetFloat("_Mode", 3);
        color.a = 0.5f;
        material.SetColor("_Color", color);
        material.SetInt("_SrcBlend", (int)UnityEngine.Rendering.BlendMode.One);
        material.SetInt("_DstBlend", (int)UnityEngine.Rendering.BlendMode.OneMinusSrcAlpha);
        material.SetInt("_ZWrite", 0);
        material.DisableKeyword("_ALPHATEST_ON");
        material.DisableKeyword("_ALPHABLEND_ON");
        material.EnableKeyword("_ALPHAPREMULTIPLY_ON");
        material.renderQueue = 3000;
    }
}
