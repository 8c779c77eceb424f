using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows one sprite of its list at a time on the object's Image.
/// </summary>
[RequireComponent(typeof(Image))]
public class ImageSwitcher : MonoBehaviour
{
    public Sprite[] images;

    private int activeImage;

    /// <summary>
    /// Wraps round the list, so ActiveImage++ cycles through it.
    /// </summary>
    public int ActiveImage
    {
        get { return activeImage; }
        set
        {
            activeImage = (value % images.Length + images.Length) % images.Length;
            GetComponent<Image>().sprite = images[activeImage];
        }
    }

    public void Show(int index)
    {
        ActiveImage = index;
    }

    public void Randomize()
    {
        ActiveImage = Random.Range(0, images.Length);
    }
}
