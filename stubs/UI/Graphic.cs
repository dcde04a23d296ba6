// Stand-in for Unity's UI package (UnityEngine.UI): Graphic and MaskableGraphic. Not the real
// library; a graphic only keeps its colour, nothing is drawn.
using UnityEngine;

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        private Color m_Color = Color.white;

        public virtual Color color
        {
            get { return m_Color; }
            set { m_Color = value; }
        }

        /// <summary>Whether the graphic is shown: active in the hierarchy and enabled.</summary>
        public virtual bool IsActive()
        {
            return isActiveAndEnabled;
        }
    }

    public class MaskableGraphic : Graphic
    {
    }
}
