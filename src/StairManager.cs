using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The path of one mode: its first stair, the stairs added after it and the one that slides. The
/// scene gives the prefab, the offset from one stair to the next and how many stand ahead; in flat
/// mode stairsPerBox groups them under StairBox objects, odd boxes turned by -90 degrees.
/// </summary>
public class StairManager : MonoBehaviour
{
    public static StairManager Instance;
    public Stair firstStair;
    public GameObject stairPrefab;
    public Vector3 stairOffset;
    public int stairsAhead = 5;
    public int stairsPerBox;
    public float rubyChance = 0.25f;
    /// <summary>
    /// A freeze this close to the node is perfect; within freezeDistance the ball still lands.
    /// </summary>
    public float perfectDistance = 0.15f;
    public float freezeDistance = 0.4f;
    public float slowSpeedFactor = 0.25f;
    public Stair lastFixedStair;
    [HideInInspector]
    public float speedFactor = 1f;

    List<Stair> stairs = new List<Stair>();
    List<Transform> boxes = new List<Transform>();
    int stairNumber = 1;

    void Awake()
    {
        Instance = this;
        stairs.Add(firstStair);
        if (stairsPerBox > 0) boxes.Add(firstStair.transform.parent);
        for (int i = 0; i < stairsAhead; i++)
        {
            AddStair();
        }
    }

    void AddStair()
    {
        Stair last = stairs[stairs.Count - 1];
        int box = stairsPerBox > 0 ? stairNumber / stairsPerBox : 0;
        Quaternion turn = Quaternion.Euler(0f, -90f * (box % 2), 0f);
        Stair stair = Instantiate(stairPrefab).GetComponent<Stair>();
        stair.transform.position = last.transform.position + turn * stairOffset;
        stair.transform.rotation = turn;
        stair.transform.SetParent(stairsPerBox > 0 ? Box(box, stair.transform.position) : transform);
        stair.SetOffset(-stair.slideDistance);
        stair.ruby.SetActive(Random.value < rubyChance);
        last.node.nextNode = stair.node;
        stairs.Add(stair);
        stairNumber++;
    }

    Transform Box(int number, Vector3 position)
    {
        if (number >= boxes.Count)
        {
            GameObject box = new GameObject("StairBox" + number);
            box.transform.position = position;
            box.transform.SetParent(transform);
            box.AddComponent<StairBox>().stairBoxNumber = number;
            boxes.Add(box.transform);
        }
        return boxes[number];
    }

    public Stair MovingStair()
    {
        return stairs.Find((s) => s.isToMove);
    }

    /// <summary>
    /// Sets the Body after the last frozen one sliding and keeps as many stairs ahead of it; the
    /// stairs the ball has passed go.
    /// </summary>
    public void ActiveStairsBody()
    {
        int next = lastFixedStair == null ? 1 : stairs.IndexOf(lastFixedStair) + 1;
        while (stairs.Count - next <= stairsAhead) AddStair();
        stairs[next].Slide();

        int current = stairs.FindIndex((s) => s.node == GamePlay.Instance.currentNode);
        for (int i = 0; i < current - 1; i++)
        {
            Destroy(stairs[0].gameObject);
            stairs.RemoveAt(0);
        }
    }

    /// <summary>
    /// Each tap stops the sliding Body where it is and colours it; a freeze close to the node is
    /// perfect and earns the bonus; one beyond freezeDistance, where the ball will not land, sets
    /// the slash or one-chance mode's falling flag, so the ball's next hop is the short one.
    /// </summary>
    public void FreezeStairBody()
    {
        Stair stair = MovingStair();
        if (stair == null) return;
        stair.isToMove = false;
        lastFixedStair = stair;
        stair.Body.GetComponent<MeshRenderer>().material.color = ColorBank.Instance.GetColor();
        SoundManager.Instance.PlaySound(SoundManager.Instance.freeze);
        if (Mathf.Abs(stair.Offset) <= perfectDistance)
        {
            BonusScoreHandler.Instance.ShowBonusEffect();
        }
        else if (Mathf.Abs(stair.Offset) > freezeDistance)
        {
            GlobalData.isToFallBallInSlashMode |= GameModeManager.GAME_MODE == GameModeManager.SLASH;
            GlobalData.isToFallBallInOneChanceMode |= GameModeManager.GAME_MODE == GameModeManager.ONE_CHANCE;
        }
    }

    /// <summary>
    /// True while the Body of the stair ahead of the ball stands near its node, sliding or frozen
    /// there (the tutorial then lets a tap count).
    /// </summary>
    public bool IsToFreezeStairBody()
    {
        Stair stair = stairs.Find((s) => s.node == GamePlay.Instance.currentNode.nextNode);
        return stair != null && Mathf.Abs(stair.Offset) <= freezeDistance;
    }

    public void SlowDownStairBodyMovement()
    {
        speedFactor = slowSpeedFactor;
    }

    public void NormalStairBodyMovement()
    {
        speedFactor = 1f;
    }

    public void FallStairBody()
    {
        foreach (Stair stair in stairs)
        {
            stair.isToMove = false;
            stair.Body.AddComponent<Rigidbody>();
        }
    }

    public void FallRuby()
    {
        foreach (Stair stair in stairs)
        {
            if (stair.ruby.activeSelf) stair.ruby.AddComponent<Rigidbody>();
        }
    }
}
