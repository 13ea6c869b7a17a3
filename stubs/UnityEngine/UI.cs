// A stand-in for Unity's UI (UnityEngine.UI): the few members that the game's scripts use, as plain values.
namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text;
    }

    public class Image : Behaviour
    {
        public Color color = Color.white;
        public Sprite overrideSprite;
        public float fillAmount = 1;
    }

    public class Button : Behaviour
    {
        public Image image;
    }
}
