// Stand-in for TextMesh Pro (TMPro): the UI text component. Not the real library; it only keeps
// its string and colour.
using UnityEngine.UI;

namespace TMPro
{
    public class TextMeshProUGUI : MaskableGraphic
    {
        private string m_text = string.Empty;

        public string text
        {
            get { return m_text; }
            set { m_text = value; }
        }
    }
}
