// Stand-in for Unity's UI package (UnityEngine.UI): the components hold what is set on them; the
// host reads them to show the screen and calls their owners' methods for clicks.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        Material materialValue;

        public Material material
        {
            get => materialValue ??= new Material();
            set => materialValue = value;
        }
    }

    public class Text : Graphic
    {
        public string text = "";
    }

    public class Image : Graphic
    {
    }

    public class RawImage : Graphic
    {
        public Texture texture;
    }

    public class Button : MonoBehaviour
    {
    }

    public class InputField : MonoBehaviour
    {
        public string text = "";
    }

    public class Dropdown : MonoBehaviour
    {
        public class OptionData
        {
            public string text;
        }

        public int value;
        public List<OptionData> options = new List<OptionData>();

        public void ClearOptions() => options.Clear();

        public void AddOptions(List<string> items) => options.AddRange(items.Select(text => new OptionData { text = text }));
    }
}
