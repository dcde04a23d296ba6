// Stand-in for Unity's UI package (UnityEngine.UI): the Image graphic. Not the real library; it
// only keeps its sprite and colour.
using UnityEngine;

namespace UnityEngine.UI
{
    public class Image : MaskableGraphic
    {
        private Sprite m_Sprite;

        public Sprite sprite
        {
            get { return m_Sprite; }
            set { m_Sprite = value; }
        }
    }
}
