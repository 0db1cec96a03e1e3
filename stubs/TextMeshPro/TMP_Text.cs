// Stand-in for TextMesh Pro (TMPro): text components that hold their text.
using UnityEngine;

namespace TMPro
{
    public class TMP_Text : MonoBehaviour
    {
        [SerializeField] protected string m_text = "";

        public virtual string text
        {
            get => m_text;
            set => m_text = value;
        }
    }

    // Text placed in the world.
    public class TextMeshPro : TMP_Text
    {
    }

    // Text on a UI canvas.
    public class TextMeshProUGUI : TMP_Text
    {
    }
}
