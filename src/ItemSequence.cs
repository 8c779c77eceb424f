/*
 * Runs one plate's stream of falling items. Start takes a queue of item names; after a delay it
 * spawns one item, then one per spawn interval, and every frame moves the live items down and
 * tracks catches and misses. Progress goes to the scene as string events that include the plate's
 * name. After the last item leaves the list, CompleteSequence reports the result and clears the
 * plate 1.5 seconds later. The plate's onClear callback then returns the items to a per-sequence
 * pool and raises OnComplete for ItemManager.
 */
using System.Collections.Generic;
using UnityEngine;

public class ItemSequence
{
    private ItemManager itemManager;
    private Transform[] spawnPoints;
    private Plate targetPlate;
    private Queue<string> itemQueue;
    private List<Item> itemList;
    private bool isLastItem;
    /// <summary>
    /// Items that slid off the plate in this sequence; any miss makes the sequence count as failed.
    /// </summary>
    private int wrongItemCount;
    /// <summary>
    /// The item whose miss was already counted, so one item counts once while it stays off the
    /// plate.
    /// </summary>
    private Item lastWrongItem;
    private FennetoTween timer;
    private FennetoTween startDelay;
    /// <summary>
    /// True between spawns; false once the last item has spawned or after Reset.
    /// </summary>
    private bool timerIsRunning;
    private float timePassed;

    public System.Action OnComplete;

    public ItemSequence(ItemManager itemManager, Plate targetPlate, params Transform[] spawnPoints)
    {
        this.itemManager = itemManager;
        this.targetPlate = targetPlate;
        this.spawnPoints = spawnPoints;
        // Takes over the plate's clear callback, so caught items come back here for pooling.
        targetPlate.onClear = OnClearFromPlate;
    }

    public int TotalItem { get; private set; }

    private string PrefabName
    {
        get { return itemManager.prefabName; }
    }

    private Transform Container
    {
        get { return itemManager.transform; }
    }

    private ItemManagerSetting Setting
    {
        get { return itemManager.setting; }
    }

    private Queue<GameObject> objectPool = new Queue<GameObject>();

    /// <summary>
    /// The queue is copied, so the caller's list is left untouched. Delays under 1 second are
    /// raised to 1. When the delay ends, the first item spawns, the interval timer starts and an
    /// Exclamation event names the plate.
    /// </summary>
    public void Start(List<string> queue, float delay = 1f)
    {
        itemQueue = new Queue<string>(queue);
        itemList = new List<Item>();
        TotalItem = itemQueue.Count;
        wrongItemCount = 0;
        timePassed = 0;

        startDelay = FennetoTween.DelayedCall(delay < 1f ? 1f : delay, () =>
        {
            Spawn();
            timerIsRunning = true;

            Scene.SendEvent("Exclamation:" + targetPlate.name);

            FennetoTween.Clear(ref startDelay);
        });
    }

    /// <summary>
    /// Takes the next name from the queue and does nothing once the queue is empty. Pooled objects
    /// are reused before a new prefab is loaded from Resources.
    /// </summary>
    private void Spawn()
    {
        if(itemQueue.Count > 0)
        {
            GameObject itemObject = GetFromObjectPool();

            if(itemObject == null)
            {
                itemObject = GameObject.Instantiate
                (
                    Resources.Load<GameObject>("Prefabs/" + PrefabName),
                    Container, false
                );
            }
            else
            {
                itemObject.SetParent(Container);
            }

            itemObject.transform.position = GameUtil.GetRandomFrom(spawnPoints).position;

            // For a player who has not seen the tutorial, the first item on a plate whose name
            // contains "right" always drops from spawnPoints[1]. That array therefore needs at
            // least two points.
            if (!Game.hasSeenTutorial && targetPlate.name.ToLower().Contains("right"))
            {
                if (itemList.Count == 0)
                {
                    Debug.Log("Override position for tutorial. Using " + spawnPoints[1].gameObject.name);
                    itemObject.transform.position = spawnPoints[1].position;
                }
            }

            // The final item gets a collider height of 20 instead of 2 and stops the spawn timer,
            // since nothing follows it.
            isLastItem = itemQueue.Count == 1;
            
            string itemSprite = itemQueue.Dequeue();
            Item item = itemObject.GetComponent<Item>();
            item.ShowSprite(itemSprite);
            item.SetColliderHeight(isLastItem ? 20 : 2);
            item.Reset();
            // A reused item that missed before is a new item, so its next miss counts again.
            if (lastWrongItem == item) lastWrongItem = null;

            itemList.Add(item);

            Resound.PlaySFX("fall", false);

            if(isLastItem)
            {
                timerIsRunning = false;
            }
            else
            {
                timerIsRunning = true;
            }
        }
    }

    /// <summary>
    /// Runs 0.1 seconds after the last item leaves. The plate is cleared 1.5 seconds later, which
    /// pools the caught items and ends the sequence.
    /// </summary>
    private void CompleteSequence()
    {
        bool complete = wrongItemCount == 0;
        Scene.SendEvent("CompleteSequence:" + targetPlate.name + ":" + complete);

        FennetoTween.DelayedCall(1.5f, ClearPlate);
    }

    private void ClearPlate()
    {
        targetPlate.Clear();
    }

    /// <summary>
    /// Clears the plate, pools the items still falling, drops itemList so Update stops moving
    /// items, and cancels a pending start. Any exception is logged and swallowed, so
    /// ItemManager.Restart still goes on to the other sequence.
    /// </summary>
    public void Reset()
    {
        try
        {
            Debug.Log("Trying to reset " + targetPlate.name);

            ClearPlate();
            timerIsRunning = false;

            for (int i = 0; i < itemList.Count; i++)
            {
                AddToObjectPool(itemList[i]);
            }

            itemList.Clear();
            itemList = null;

            if(startDelay != null)
            {
                FennetoTween.StopDelayedCall(ref startDelay, false);
            }
        }
        catch (System.Exception e)
        {
            Debug.Log("Err " + e.Message);
        }
    }

    /// <summary>
    /// Items from the plate go back to the pool before OnComplete lets ItemManager count this side
    /// as done.
    /// </summary>
    private void OnClearFromPlate(List<Item> itemList)
    {
        for (int i = 0; i < itemList.Count; i++)
        {
            AddToObjectPool(itemList[i]);
        }

        if (OnComplete != null) OnComplete();
    }

    /// <summary>
    /// Pooled items are parked under poolContainer at the first spawn point. If that point cannot
    /// be reached, the failure is logged and the item is still queued.
    /// </summary>
    private void AddToObjectPool(Item item)
    {
        GameObject itemObject = item.gameObject;
        itemObject.transform.SetParent(itemManager.poolContainer);

        try
        {
            itemObject.transform.position = spawnPoints[0].position;
        }
        catch(System.Exception e)
        {
            Debug.Log("Pooling exception: " + e.Message);
        }

        objectPool.Enqueue(itemObject);
    }

    private GameObject GetFromObjectPool()
    {
        if(objectPool.Count > 0)
        {
            return objectPool.Dequeue();
        }

        return null;
    }

    /// <summary>
    /// The interval timer ticks only between spawns; at spawnInterval it spawns and restarts from
    /// 0. Items move down by speed * 60 * deltaTime local units. Speed 2 gives 2 units per frame at
    /// 60 fps, which is 120 per second whatever the frame rate.
    /// </summary>
    public void Update()
    {
        if(timerIsRunning)
        {
            if(timePassed >= Setting.spawnInterval)
            {
                timePassed = 0;
                Spawn();
            }
            else
            {
                timePassed += Time.deltaTime;
            }
        }
        
        if(itemList == null)
        {
            return;
        }

        // Iterates backwards so that RemoveAt does not skip the next item.
        for (int i = itemList.Count - 1; i >= 0; i--)
        {
            Item item = itemList[i];
            item.transform.localPosition += (Vector3.down * itemManager.speed * 60f * Time.deltaTime);

            // A caught item leaves the list but is not pooled here; it stays on the plate until
            // the plate clears. The event is skipped for the final item, which is scored through
            // CompleteSequence instead.
            if (item.IsCollideWithPlate)
            {
                itemList.RemoveAt(i);
                
                if(itemList.Count > 0 || itemQueue.Count > 0)
                {
                    Scene.SendEvent("CollideWithPlate:" + targetPlate.name);
                }
            }
            else if(item.IsOutOfScreen)
            {
                // An item that fell off screen is pooled at once.
                itemList.RemoveAt(i);
                AddToObjectPool(item);
                Debug.Log("Removed Item " + i + " because it is out of screen. Item left: " + itemList.Count);
            }
            else if(item.IsOutOfPlate)
            {
                if(lastWrongItem != item)
                {
                    Debug.Log("Item is out of plate");

                    wrongItemCount++;
                    lastWrongItem = item;

                    Scene.SendEvent("OutOfPlate");
                }
            }

            // Checked inside the loop once the queue is empty, so it fires on the frame the final
            // item is removed, whether it was caught or fell off screen.
            if(itemList.Count == 0 && itemQueue.Count == 0)
            {
                Debug.Log("Executing onComplete sequence for " + targetPlate.name);
                FennetoTween.DelayedCall(0.1f, CompleteSequence);
            }
        }
    }
}
