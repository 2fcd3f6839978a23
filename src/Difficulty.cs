/*
 * Holds difficulty values in static fields that other gameplay code reads. Awake seeds them from
 * the score-0 entries of score-keyed tables, and Update steps them whenever the current score
 * equals a table key. Non-one-chance modes update the shared ball jump duration; one-chance mode
 * updates its own jump duration and stair speed pair instead. GetLastDifficulty puts the values
 * back from the LAST_ fields.
 */
using System.Collections.Generic;
using UnityEngine;

public class Difficulty : MonoBehaviour
{
    public static Difficulty Instance;

    public static float MIN_STAIR_MOVE_DURATION;
    public static float MAX_STAIR_MOVE_DURATION;
    public static float BALL_JUMP_DURATION;
    public static float LAST_BALL_JUMP_DURATION;

    public static float LAST_MIN_STAIR_MOVE_DURATION;
    public static float LAST_MAX_STAIR_MOVE_DURATION;
    
    /// <summary>
    /// Keys are score thresholds. Update reads this table only after checking that
    /// stairMoveMaxDurationList holds the score, so both stair tables need the same keys.
    /// </summary>
    public Dictionary<int, float> stairMoveMinDurationList = new Dictionary<int, float>()
    {
        { 0, 0.4f },
        { 10, 0.4f },
        { 20, 0.4f }
    };
    
    public Dictionary<int, float> stairMoveMaxDurationList = new Dictionary<int, float>()
    {
        { 0, 0.6f},
        { 10, 0.6f},
        { 20, 0.5f}
    };

    /// <summary>
    /// Values persist between keys. At score 15 nothing matches, so the 0.8 written at score 10
    /// stays in force until score 20 writes 0.7. A lookup happens only on a frame where the score
    /// equals a key exactly.
    /// </summary>
    public Dictionary<int, float> ballJumpDuration = new Dictionary<int, float>()
    {
        {0 , 1f},
        {1 , 1f},
        {10 , 0.8f},
        {20 , 0.7f},
        {30 , 0.6f},
        {100 , 0.55f},
    };
    
    //-----ONE CHANCE MODE-----//
    public Dictionary<int, float> oneChanceBallJumpDuration = new Dictionary<int, float>()
    {
        {0 , 0.7f},
        {1 , 0.6f},
        {10 , 0.55f},
        {20 , 0.5f},
        {30 , 0.4f},
        {100 , 0.3f}
    };
    
    /// <summary>
    /// Shares its keys with the one-chance jump table and with ballJumpDuration, because Update
    /// looks them up after a ContainsKey on ballJumpDuration only.
    /// </summary>
    public Dictionary<int, float> oneChanceStairRandomSpeed = new Dictionary<int, float>()
    {
        {0 , 0.3f},
        {1 , 0.35f},
        {10 , 0.4f},
        {20 , 0.45f},
        {30 , 0.5f},
        {100 , 0.55f}
    };
    
    public static float ONE_CHANCE_BALL_JUMP_DURATION;
    public static float ONE_CHANCE_STAIR_RANDOM_SPEED;
    public static List<float> oneChanceFixedStairSpeed = new List<float>()
    {
        1f,1.5f,1.75f,2f,2.5f,5f, 6f
    };

    private void Awake()
    {
        Instance = Instance == null ? this : null;

        // Starting values come from the score-0 entries, so play begins at the easiest setting
        // before Update's first lookup.
        MIN_STAIR_MOVE_DURATION = stairMoveMinDurationList[0];
        MAX_STAIR_MOVE_DURATION = stairMoveMaxDurationList[0];
        BALL_JUMP_DURATION = ballJumpDuration[0];
        ONE_CHANCE_BALL_JUMP_DURATION= oneChanceBallJumpDuration[0];
        ONE_CHANCE_STAIR_RANDOM_SPEED = oneChanceStairRandomSpeed[0];
    }

    private void Update()
    {
        if (stairMoveMaxDurationList.ContainsKey(ScoreManager.score))
        {
            MIN_STAIR_MOVE_DURATION = stairMoveMinDurationList[ScoreManager.score];
            MAX_STAIR_MOVE_DURATION = stairMoveMaxDurationList[ScoreManager.score];
        }

        if (ballJumpDuration.ContainsKey(ScoreManager.score))
        {
            // In one-chance mode BALL_JUMP_DURATION is left untouched and the one-chance pair is
            // written instead.
            if (GameModeManager.GAME_MODE == GameModeManager.ONE_CHANCE)
            {
                ONE_CHANCE_BALL_JUMP_DURATION= oneChanceBallJumpDuration[ScoreManager.score];
                ONE_CHANCE_STAIR_RANDOM_SPEED = oneChanceStairRandomSpeed[ScoreManager.score];
            }
            else
            {
                BALL_JUMP_DURATION = ballJumpDuration[ScoreManager.score];
            }
        }
    }

    /// <summary>
    /// Stair durations come back from the LAST_ fields. In one-chance mode the jump duration and
    /// stair speed reset to 0.7 and 0.3, the score-0 entries of the one-chance tables, rather than
    /// to saved values.
    /// </summary>
    public static void GetLastDifficulty()
    {
        MIN_STAIR_MOVE_DURATION = LAST_MIN_STAIR_MOVE_DURATION;
        MAX_STAIR_MOVE_DURATION = LAST_MAX_STAIR_MOVE_DURATION;
        if (GameModeManager.GAME_MODE == GameModeManager.ONE_CHANCE)
        {
            ONE_CHANCE_STAIR_RANDOM_SPEED = 0.3f;
            ONE_CHANCE_BALL_JUMP_DURATION= 0.7f;
        }
        else
        {
            BALL_JUMP_DURATION = LAST_BALL_JUMP_DURATION;
        }
    }
}
