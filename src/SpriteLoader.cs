using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows an item's sprite by the item's name.
/// </summary>
[RequireComponent(typeof(Image))]
public class SpriteLoader : MonoBehaviour
{
    public string itemName;

    public void Show(string item)
    {
        itemName = item;
        GetComponent<Image>().sprite = Resources.Load<Sprite>("Items/" + item);
    }
}
