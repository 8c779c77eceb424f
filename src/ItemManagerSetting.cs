/*
 * Asset holding one difficulty's stack level, fall speed and spawn interval, copied into or out of
 * an ItemManager field by field.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Item Manager Setting", fileName = "Assets/Data/Setting.asset", order = 1)]
public class ItemManagerSetting : ScriptableObject
{
    public string type;
    public int stackLevel = 1;
    public float speed = 2f;
    public float spawnInterval = 1f;

    /// <summary>
    /// type is the asset name without "Setting", so an asset named HardSetting gets type Hard.
    /// </summary>
    private void OnEnable()
    {
        type = name.Replace("Setting", string.Empty);
    }

    public void SaveFrom(ItemManager itemManager)
    {
        stackLevel = itemManager.stackLevel;
        speed = itemManager.speed;
        spawnInterval = itemManager.spawnInterval;
    }

    public void ApplyTo(ItemManager itemManager)
    {
        itemManager.stackLevel = stackLevel;
        itemManager.speed = speed;
        itemManager.spawnInterval = spawnInterval;
    }
}
