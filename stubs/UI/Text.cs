// Stand-in for Unity's UI package (UnityEngine.UI): the Text label. Not the real library; it
// only keeps its string.
namespace UnityEngine.UI
{
    public class Text : MaskableGraphic
    {
        private string m_Text = string.Empty;

        public virtual string text
        {
            get { return m_Text; }
            set { m_Text = value; }
        }
    }
}
