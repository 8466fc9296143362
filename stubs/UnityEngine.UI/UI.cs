// Stand-in for Unity's UI components: a Text's text and an Image's color, fill and sprite, which
// the host prints or keeps; nothing is drawn.
namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text = "";
    }

    public class Image : Behaviour
    {
        public Color color = new Color(1, 1, 1, 1);
        public float fillAmount = 1;
        public Sprite sprite;
    }
}
