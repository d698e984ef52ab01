// Stand-in for the Unity engine's built-in components and assets. There is no rendering or
// physics: each holds the values set on it, and WebCamTexture records the webcam it plays.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum PrimitiveType
    {
        Sphere,
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class RequireComponent : Attribute
    {
        /// <summary>
        /// The required type is dropped here, while Unity's RequireComponent records it and adds
        /// that component alongside the one that asks for it.
        /// </summary>
        public RequireComponent(Type requiredComponent)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header)
        {
        }
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60;
        public float nearClipPlane = 0.3f;
        public float farClipPlane = 1000;
        public Rect rect = new Rect(0, 0, 1, 1);
    }

    public class Shader : Object
    {
        /// <summary>
        /// Any name gives a new shader here, whereas Unity's Shader.Find returns null for a shader
        /// it cannot find.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };
    }

    public class Texture : Object
    {
    }

    public class WebCamTexture : Texture
    {
        public string deviceName;
        public int requestedWidth, requestedHeight;
        public bool isPlaying { get; private set; }

        public WebCamTexture(string deviceName, int requestedWidth, int requestedHeight)
        {
            this.deviceName = deviceName;
            this.requestedWidth = requestedWidth;
            this.requestedHeight = requestedHeight;
        }

        /// <summary>
        /// Only the flag is set; no camera opens and no frames arrive, unlike Unity's
        /// WebCamTexture.
        /// </summary>
        public void Play() => isPlaying = true;

        public void Stop() => isPlaying = false;
    }

    /// <summary>Keeps its properties by name; color is "_Color" and mainTexture "_MainTex".</summary>
    public class Material : Object
    {
        public readonly Dictionary<string, object> properties = new Dictionary<string, object>();
        public readonly HashSet<string> keywords = new HashSet<string>();
        public Shader shader;
        public int renderQueue;

        public Color color
        {
            get => properties.TryGetValue("_Color", out object value) ? (Color)value : Color.white;
            set => SetColor("_Color", value);
        }

        public Texture mainTexture
        {
            get => properties.GetValueOrDefault("_MainTex") as Texture;
            set => SetTexture("_MainTex", value);
        }

        public void SetColor(string name, Color value) => properties[name] = value;
        public void SetTexture(string name, Texture value) => properties[name] = value;
        public void SetFloat(string name, float value) => properties[name] = value;
        public void SetInt(string name, int value) => properties[name] = value;
        public void EnableKeyword(string keyword) => keywords.Add(keyword);
        public void DisableKeyword(string keyword) => keywords.Remove(keyword);
    }

    public class Renderer : Component
    {
        Material materialValue;

        public Material material
        {
            get => materialValue ??= new Material();
            set => materialValue = value;
        }

        public Material[] materials = { null };
    }

    public class LineRenderer : Renderer
    {
        public Vector3[] positions = new Vector3[0];
        public Color startColor, endColor;
        public float startWidth, endWidth;
        public bool useWorldSpace = true;

        public void SetVertexCount(int count) => Array.Resize(ref positions, count);
        public void SetPosition(int index, Vector3 position) => positions[index] = position;

        public void SetColors(Color start, Color end)
        {
            startColor = start;
            endColor = end;
        }

        public void SetWidth(float start, float end)
        {
            startWidth = start;
            endWidth = end;
        }
    }

    public static class Resources
    {
        /// <summary>The project has no Resources folder, so nothing is found.</summary>
        public static Object Load(string path) => null;
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity, angularVelocity;
        public float maxAngularVelocity = 7;
    }

    public class FixedJoint : Component
    {
        public Rigidbody connectedBody;
    }

    public class TextMesh : Component
    {
        public string text = "";
    }
}

namespace UnityEngine.Rendering
{
    public enum BlendMode
    {
        One = 1,
        OneMinusSrcAlpha = 10,
    }
}
