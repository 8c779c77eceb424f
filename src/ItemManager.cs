/*
 * Drives two ItemSequence streams, one per plate, and in edit mode keeps the inspector values and
 * the setting asset in sync. In play mode, Start pairs leftSequence with character.rightPlate and
 * rightSequence with character.leftPlate. Update starts a new pair when isSpawning turns on, then
 * advances both sequences every frame. A further pair starts only after both sequences report
 * completion while isSpawning is still set. The sequences and the queue builder read speed and
 * stackLevel live, so changes from GameplayScene apply to later items.
 */
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
public class ItemManager : MonoBehaviour
{
    public string prefabName = "Item";
    public float speed = 1f;
    public int stackLevel = 3;
    public float spawnInterval = 3f;

    public Character character;
    public bool isSpawning;

    public ItemManagerSetting setting;
    public Transform poolContainer;

    public Transform[] leftSpawnPoints;
    public Transform[] rightSpawnPoints;

    private string[] innerItems = new string[]
    {
        "Candies", "Kiwi", "Mochi", "Pretzel", "Stroberi"
    };

    private string[] toppingItems = new string[]
    {
        "Whipping Cream",
        "Cherry"
    };

    /// <summary>
    /// Records that isSpawning was already seen as true, so StartSequence runs once on its rising
    /// edge rather than every frame.
    /// </summary>
    private bool spawnIsRunning;
    /// <summary>
    /// Completions in the current pair; reset by StartSequence.
    /// </summary>
    private int completeSequences;

    private List<GameObject> objectPool = new List<GameObject>();
    private ItemSequence leftSequence;
    private ItemSequence rightSequence;

    /// <summary>
    /// Edit mode only: the setting last pushed into this component, used to tell a newly assigned
    /// asset apart from inspector edits.
    /// </summary>
    private ItemManagerSetting lastSetting;

    void Start()
    {
        if (!Application.isPlaying)
        {
            return;
        }
        
        transform.localScale = character.transform.localScale;

        leftSequence = new ItemSequence(this, character.rightPlate, leftSpawnPoints);
        rightSequence = new ItemSequence(this, character.leftPlate, rightSpawnPoints);
        
        leftSequence.OnComplete = OnCompleteSequence;
        rightSequence.OnComplete = OnCompleteSequence;
        
        Debug.Log("Start Item Manager");
    }

    /// <summary>
    /// Builds stackLevel + 3 names: the fixed Pancake and Cream base, stackLevel random fillings
    /// and one random topping. With stackLevel 3 that gives 6 items, with the topping last.
    /// </summary>
    private List<string> GenerateItemQueue()
    {
        List<string> queue = new List<string>
        {
            "Pancake",
            "Cream"
        };

        for(int i = 0; i < stackLevel; i++)
        {
            queue.Add(GameUtil.GetRandomFrom(innerItems));
        }

        queue.Add(GameUtil.GetRandomFrom(toppingItems));
        Debug.Log("Generate new item queue: " + string.Join(",", queue.ToArray()));

        return queue;
    }

    /// <summary>
    /// In edit mode, a newly assigned setting is copied into this component once. After that, every
    /// frame copies this component's values back into the asset, so inspector changes are written
    /// to the setting.
    /// </summary>
    private void Update()
    {
        if (!Application.isPlaying)
        {
            if (setting != null)
            {
                if(lastSetting != setting)
                {
                    setting.ApplyTo(this);
                    lastSetting = setting;
                }
                else
                {
                    setting.SaveFrom(this);
                }
            }
            return;
        }

        if (isSpawning)
        {
            if(!spawnIsRunning)
            {
                StartSequence();
                spawnIsRunning = true;
            }
        }
        else
        {
            if(spawnIsRunning)
            {
                spawnIsRunning = false;
            }
        }
        
        UpdateSequence();
    }

    /// <summary>
    /// One side gets a random lead delay of 1 to 2 seconds and the other gets 0, which
    /// ItemSequence.Start raises to its 1 second minimum. For example, a delay of 1.6 gives 1.6 s
    /// on one side and 1 s on the other.
    /// </summary>
    private void StartSequence()
    {
        Debug.Log("Start sequence");
        completeSequences = 0;

        float leftDelay = 0;
        float rightDelay = 0;

        float delay = GameUtil.RandomRange(1f, 2f);

        if(GameUtil.RandomRange(0, 1f) >= 0.5f)
        {
            leftDelay = delay;
        }
        else
        {
            rightDelay = delay;
        }

        leftSequence.Start(GenerateItemQueue(), leftDelay);
        rightSequence.Start(GenerateItemQueue(), rightDelay);
    }

    private void UpdateSequence()
    {
        leftSequence.Update();
        rightSequence.Update();
    }

    /// <summary>
    /// Each sequence calls this after its plate clears; the second call starts the next pair.
    /// </summary>
    private void OnCompleteSequence()
    {
        completeSequences++;

        if (completeSequences == 2)
        {
            if (isSpawning)
            {
                StartSequence();
            }
        }
    }

    private void AddToObjectPool(GameObject itemObject)
    {
        objectPool.Add(itemObject);
        itemObject.SetActive(false);
    }

    public void ApplySetting(ItemManagerSetting setting)
    {
        setting.ApplyTo(this);
        this.setting = setting;
        Debug.Log("Applied setting " + setting.name);
    }

    /// <summary>
    /// Stops spawning and resets both sequences. spawnIsRunning drops on the next Update, so
    /// setting isSpawning again starts a fresh pair.
    /// </summary>
    internal void Restart()
    {
        isSpawning = false;
        leftSequence.Reset();
        rightSequence.Reset();
    }
}
