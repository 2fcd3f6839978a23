using UnityEngine;

/// <summary>
/// One stair of the path: its Node is where the ball lands, its Body the block the ball lands on.
/// While isToMove the Body slides back and forth across the path, to slideDistance on each side
/// of the node.
/// </summary>
public class Stair : MonoBehaviour
{
    public Node node;
    public GameObject Body;
    public GameObject ruby;
    public bool isToMove;
    public float slideDistance = 2f;

    Vector3 restPosition;
    float sweepDuration = 1f;
    float sweepTime;

    void Awake()
    {
        restPosition = Body.transform.localPosition;
    }

    /// <summary>
    /// How far the Body stands from its node across the path.
    /// </summary>
    public float Offset
    {
        get { return Body.transform.localPosition.x - restPosition.x; }
    }

    /// <summary>
    /// Sets the Body sliding from one side; a sweep from side to side takes a random time between
    /// the difficulty's bounds. In one-chance mode the difficulty gives the speed instead, in
    /// sweeps per quarter second.
    /// </summary>
    public void Slide()
    {
        sweepDuration = Random.Range(Difficulty.MIN_STAIR_MOVE_DURATION, Difficulty.MAX_STAIR_MOVE_DURATION);
        if (GameModeManager.GAME_MODE == GameModeManager.ONE_CHANCE)
        {
            sweepDuration = 0.25f / Difficulty.ONE_CHANCE_STAIR_RANDOM_SPEED;
        }
        sweepTime = 0f;
        isToMove = true;
        Body.SetActive(true);
        SetOffset(-slideDistance);
        Body.GetComponent<MeshRenderer>().material.color = ColorBank.Instance.stairMovementColor;
    }

    public void SetOffset(float offset)
    {
        Body.transform.localPosition = restPosition + Vector3.right * offset;
    }

    void Update()
    {
        if (!isToMove) return;
        sweepTime += Time.deltaTime * StairManager.Instance.speedFactor;
        SetOffset((Mathf.PingPong(sweepTime / sweepDuration, 1f) * 2f - 1f) * slideDistance);
    }

    /// <summary>
    /// After a tap: outside the tutorial, when no Body slides, the next one starts.
    /// </summary>
    public static void CheckQuickSpawn()
    {
        if (GlobalData.isInTutorial) return;
        if (StairManager.Instance.MovingStair() == null)
        {
            StairManager.Instance.ActiveStairsBody();
        }
    }
}
