// Stand-in for the Unity UI components that the game's scripts call; it is not Unity.
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color = Color.white;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
    }

    public class Text : Graphic
    {
        public string text = string.Empty;
    }

    // The host wires the scene's buttons through onClick.
    public class Button : Behaviour
    {
        public UnityEvent onClick = new UnityEvent();
    }
}
