using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps the items it catches, riding with it, until it is cleared.
/// </summary>
public class Plate : MonoBehaviour
{
    public System.Action<List<Item>> onClear;

    private List<Item> items = new List<Item>();

    public void AddItem(Item item)
    {
        items.Add(item);
        item.transform.SetParent(transform);
    }

    /// <summary>
    /// Reports even when empty, since ItemSequence waits for both plates to report.
    /// </summary>
    public void Clear()
    {
        List<Item> cleared = items;
        items = new List<Item>();

        if (onClear != null) onClear(cleared);
    }
}
