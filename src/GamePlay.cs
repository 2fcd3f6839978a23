/*
 * Drives each frame of play. It turns the ball mesh to suit the current mode, answers taps by
 * freezing the stair body and checking quick spawns, and ends the game when the ball drops below
 * the screen. It also runs a tutorial loop that slows the stairs until the player taps. MoveCamera
 * takes a raycast hit, retargets the camera to the stair hit and, once the game is over, drops the
 * stairs. CheckFalling decides whether the next jump lands on a node or ends the run, with state
 * shared through GlobalData flags and other singletons.
 */
using UnityEngine;

public class GamePlay : MonoBehaviour
{
    public static GamePlay Instance;
    public Node currentNode;

    public Node tutorialNode;

    public StairCollider lastStairCollider;
    public bool isPlayed;
    public bool isAvailableToTap = true;

    /// <summary>
    /// Indexed by mode in the same order as GameModeManager.gameModeList, so Start expects at least
    /// six entries.
    /// </summary>
    public Node[] currentNodeList;

    public int stairCount = 1;
    public int combo;

    public bool stairOutOfBound;

    public bool isStarted;
    /// <summary>
    /// Set by CheckStairFalling so that the stair body and rubies fall only once for this instance.
    /// </summary>
    private bool isStairFallen;
    
    /// <summary>
    /// Marks that the tutorial tap was taken. MoveCamera clears it when the ball reaches a new
    /// stair.
    /// </summary>
    private bool isTaped;

    private void Awake()
    {
        Instance = Instance == null ? this : null;
    }

    private void Start()
    {
        isPlayed = false;
        if (GameModeManager.GAME_MODE == GameModeManager.CLASSIC)
        {
            currentNode = currentNodeList[0];
        }
        else if (GameModeManager.GAME_MODE == GameModeManager.REVERSE)
        {
            currentNode = currentNodeList[1];
        }
        else if (GameModeManager.GAME_MODE == GameModeManager.FLAT)
        {
            currentNode = currentNodeList[2];
        }
        else if (GameModeManager.GAME_MODE == GameModeManager.ONE_CHANCE)
        {
            currentNode = currentNodeList[3];
        }
        else if (GameModeManager.GAME_MODE == GameModeManager.VANISH)
        {
            currentNode = currentNodeList[4];
        }
        else if (GameModeManager.GAME_MODE == GameModeManager.SLASH)
        {
            currentNode = currentNodeList[5];
        }
        else //classic mode
        {
            // Any unknown stored mode string falls back to the classic node.
            currentNode = currentNodeList[0];
        }
    }

    private void Update()
    {
        // Nothing below runs outside active, unpaused play.
        if (!GlobalData.isInGamePlay || GlobalData.isInPause)
            return;

        if (Ball.Instance.isToRotate && Ball.Instance.isBall == true)
        {
            Ball.Instance.Rotate();
        }

        // The ball mesh orientation is set only while the ball is not in ball form and the game is
        // not over.
        if (!Ball.Instance.isBall && !GlobalData.isInGameOver)
        {
            if (GameModeManager.GAME_MODE == GameModeManager.CLASSIC || 
                GameModeManager.GAME_MODE == GameModeManager.ONE_CHANCE || 
                GameModeManager.GAME_MODE == GameModeManager.VANISH||
                GameModeManager.GAME_MODE == GameModeManager.SLASH) //CLASSIC MODE NORMAL BALL ROTATION
            {
                Ball.Instance.ballMesh.transform.localRotation = CameraFollow.Instance.transform.rotation;
            }
            else if (GameModeManager.GAME_MODE == GameModeManager.REVERSE && Ball.Instance.isJumped == true) //-----REVERSE MODE BALL ROTATION-----//
            {
                // Slerp with a factor of deltaTime times 10 eases toward the target. At 60 frames
                // per second that factor is about 0.17, so roughly a sixth of the remaining angle
                // closes each frame, and only after the ball has jumped.
                Ball.Instance.ballMesh.transform.localRotation = Quaternion.Slerp(
                    Ball.Instance.ballMesh.transform.localRotation,
                    CameraFollow.Instance.transform.rotation * Quaternion.Euler(PV.V_0_180_0),
                    Time.deltaTime * 10f);
            }
            else if (GameModeManager.GAME_MODE == GameModeManager.FLAT) // -----FLAT MODE BALL ROTATION-----//
            {
                if (currentNode.gameObject.GetComponentInParent<StairBox>() != null)
                {
                    // Even-numbered stair boxes face the camera direction and odd ones turn by the
                    // PV.V_0_M90_0 rotation, so the ball's facing alternates as the boxes
                    // alternate.
                    if (currentNode.gameObject.GetComponentInParent<StairBox>().stairBoxNumber % 2 == 0)
                    {
                        Ball.Instance.ballMesh.transform.localRotation = Quaternion.Slerp(
                            Ball.Instance.ballMesh.transform.localRotation,
                            CameraFollow.Instance.transform.rotation, Time.deltaTime * 10f);
                    }
                    else // will rotate right side
                    {
                        Ball.Instance.ballMesh.transform.localRotation = Quaternion.Slerp(
                            Ball.Instance.ballMesh.transform.localRotation,
                            CameraFollow.Instance.transform.rotation * Quaternion.Euler(PV.V_0_M90_0),
                            Time.deltaTime * 10f);
                    }
                }
                else
                {
                    // With no StairBox above the node, the mesh snaps straight to the camera
                    // rotation.
                    Ball.Instance.ballMesh.transform.localRotation = CameraFollow.Instance.transform.rotation;
                }
            }
        }

        if (Input.GetMouseButtonDown(0))
        {
            // In the tutorial the first tap does not mark the game as started, so CheckFalling
            // keeps taking its tutorial branch.
            if (!isStarted && !GlobalData.isInTutorial)
            {
                isStarted = true;
            }

            #region NORMAL
            if (!GlobalData.isInGameOver && isAvailableToTap)
            {
                //===FREEZE STAIR BODY SYSTEM===//
                StairManager.Instance.FreezeStairBody();
                Stair.CheckQuickSpawn();
            }
            #endregion
        }

        // DoGameOver is called on every frame that reaches this check while the ball is below the
        // bottom of the screen.
        if (IsOutOfScreen())
        {
            Manage.Instance.DoGameOver();
        }

        // Everything after this return is tutorial-only.
        if (!GlobalData.isInTutorial)
        {
            return;
        }

        //-----MAKE STAIR MOVING WHEN TAP TO SCREEN FOR TUTORIAL-----//
        if (StairManager.Instance.IsToFreezeStairBody())
        {
            // While the stair body is in its freeze window, tapping is allowed, the stairs slow
            // down and the hand hint shows. Outside that window tapping is blocked and the stairs
            // move normally.
            Instance.isAvailableToTap = true;
            StairManager.Instance.SlowDownStairBodyMovement();
            ContextMenu.Instance.tutorialHand.SetActive(true);
        }
        else
        {
            StairManager.Instance.NormalStairBodyMovement();
            Instance.isAvailableToTap = false;
            ContextMenu.Instance.tutorialHand.SetActive(false);
        }

        if (Instance.isAvailableToTap && Input.GetMouseButtonDown(0) && !isTaped)
        {
            Instance.isAvailableToTap = false;
            isTaped = true;
            // Records the node after the current one as the tutorial jump target, which
            // CheckFalling uses while the tutorial runs.
            tutorialNode = currentNode.nextNode;
        }
    }


    private bool IsOutOfScreen()
    {
        var position = Ball.Instance.gameObject.transform.position;

        // A screen y below 0 means the ball's world position projects under the bottom edge of the
        // main camera's view.
        if (CameraFollow.Instance.mainCam.WorldToScreenPoint(position).y < 0)
        {
            return true;
        }

        return false;
    }


    public void MoveCamera(RaycastHit hit)
    {
        StairCollider stairCollider = hit.collider.gameObject.GetComponent<StairCollider>();

        // The first stair hit turns on ball rotation, which Update then applies each frame.
        if (stairCollider != null && Ball.Instance.isToRotate == false)
        {
            Ball.Instance.isToRotate = true;
        }

        // Comparing with lastStairCollider makes the camera retarget and body activation happen
        // once per stair, not on every hit against the same one.
        if (hit.collider != null && stairCollider != lastStairCollider)
        {
            lastStairCollider = stairCollider;
        
            stairCollider.stair.Body.SetActive(true);
            CameraFollow.Instance.target = stairCollider.stair.gameObject.transform;
            
            //-----TUTORIAL FALLING SYSTEM-----//
            if (GlobalData.isInTutorial && isTaped)
            {
                // After the tutorial tap the ball has reached a new stair, so tapping is locked
                // again and all stair bodies are activated.
                Instance.isAvailableToTap = false;
                isTaped = false;
                StairManager.Instance.ActiveStairsBody();
            }
        }

        // Stair falling is triggered only after game over.
        if (!GlobalData.isInGameOver)
        {
            return;
        }

        CheckStairFalling(stairCollider);
    }

    public void CheckFalling()
    {
        // IF NOT STARTED YET
        if (!isStarted && !GlobalData.isInTutorial)
        {
            // Before the first tap the ball keeps jumping on its current node.
            Ball.Instance.DoJump(Instance.currentNode);
        }
        else if (GlobalData.isInTutorial)
        {
            Ball.Instance.DoJump(tutorialNode);
        }
        else
        {
            // The jump succeeds only if the last stair touched has stopped moving. In that case
            // the ball goes to the next node and the score is increased.
            if (lastStairCollider != null && !lastStairCollider.stair.isToMove)
            {
                Ball.Instance.DoJump(Instance.currentNode.nextNode);
                ScoreManager.Instance.IncreaseScore();
            }
            else
            {
                // Otherwise the run ends. Coroutines stop, the game-over sound plays, gravity is
                // turned on so the ball drops, and the mesh is given an Euler rotation of -180
                // degrees about z.
                StopAllCoroutines();
                SoundManager.Instance.PlaySound(SoundManager.Instance.gameOver);
                Ball.Instance.isJumped = false;
                GlobalData.isInGameOver = true;
                Ball.Instance.rb.useGravity = true;
                TransformService.Rotate(Ball.Instance.ballMesh.transform, Quaternion.Euler(-Vector3.forward * 180),
                    3f, null);
            }   
        }
    }

    private void CheckStairFalling(StairCollider stairCollider)
    {
        if (stairCollider != null && !isStairFallen)
        {
            isStairFallen = true;
            StairManager.Instance.FallStairBody();
            StairManager.Instance.FallRuby();
        }
    }
}
