/*
 * Moves the player ball along jump arcs between nodes and reacts to what lies beneath it. DoJump
 * stores the start position and target node and raises isJumped, and FixedUpdate then calls Jump
 * on each physics step. When the arc completes, GamePlay.CheckFalling decides the outcome. Each
 * step also raycasts down to feed GamePlay's camera and to play a bounce sound, and ruby triggers
 * award currency.
 */
using System.Collections;
using UnityEngine;

public class Ball : MonoBehaviour
{
    public static Ball Instance;
    public Rigidbody rb;
    public BoxCollider boxCollider;
    public MeshRenderer meshRenderer;
    public GameObject defaultMesh;
    public GameObject ballMesh;
    public GameObject ballMeshParent;
    public GameObject ballEffect;
    public LayerMask layerMask;
    public Node nextNode;
    public Vector3 startPosition;
    public bool isJumped = false;
    public bool isToRotate = false;
    public bool isBall = false;
    bool isPlayed = false;
    public float jumpHeight = 1.2f;
    public float jumpDuration = 1.0f;
    public float rotationSpeed = 2.0f;
    float jumpTime = 0f;
    float rotateTime = 0f;

    private void Awake()
    {
        Instance = Instance == null ? this : null;
        // These fall flags are static, so they are cleared here to keep a value from an earlier
        // scene from shortening the next jump.
        GlobalData.isToFallBallInSlashMode = false;
        GlobalData.isToFallBallInOneChanceMode = false;
    }

    void FixedUpdate()
    {
        RaycastHit hit;
        // A hit within 0.4 units below the ball is handed to GamePlay. Outside the tutorial, a
        // miss clears GamePlay's last stair collider.
        if (Physics.Raycast(transform.position, -Vector3.up, out hit, 0.4f, layerMask)) {
            GamePlay.Instance.MoveCamera(hit);
        } else {
            if (!GlobalData.isInTutorial) GamePlay.Instance.lastStairCollider = null;
        }

        PlaySound(hit);

        if (isJumped) Jump();
    }

    void PlaySound(RaycastHit hit)
    {
        if (GlobalData.isInGameOver) return;

        // isPlayed latches after one bounce sound and rearms only once the ray finds nothing, so
        // resting on a stair plays a single sound.
        if (hit.collider != null && !isPlayed) {
            isPlayed = true;
            SoundManager.Instance.PlaySound(SoundManager.Instance.bounce);
        } else if (hit.collider == null) {
            isPlayed = false;
        }
    }

    IEnumerator Squeze()
    {
        // Squashes the mesh to 75% height over 0.3 s, waits 0.3 s, then scales it back to (1, 1,
        // 1).
        StartCoroutine(Action.ZoomTo(ballMesh, new Vector3(1f, 0.75f, 1f), 0.3f));
        yield return PV.P3;
        StartCoroutine(Action.ZoomTo(ballMesh, PV.V_1_1_1, 0.3f));
    }

    public void DoJump(Node node)
    {
        nextNode = node;
        isJumped = true;
        startPosition = gameObject.transform.position;
    }

    public void Jump()
    {
        // The duration is chosen again on every physics step, so a fall flag raised mid-jump
        // speeds up the rest of that arc.
        if (GameModeManager.GAME_MODE == "one_chance") {
            if (StairManager.Instance.lastFixedStair != null) {
                float dist = Vector3.Distance(StairManager.Instance.lastFixedStair.Body.transform.position, transform.position);
                if (GlobalData.isToFallBallInOneChanceMode) {
                    jumpDuration = 0.3f;
                } else if (dist > 2.35f) {
                    jumpDuration = Difficulty.ONE_CHANCE_BALL_JUMP_DURATION - 0.25f;
                } else {
                    jumpDuration = Difficulty.ONE_CHANCE_BALL_JUMP_DURATION;
                }
            }
        } else if (GameModeManager.GAME_MODE == "slash") {
            if (GlobalData.isToFallBallInSlashMode) {
                jumpDuration = 0.3f;
            } else {
                jumpDuration = Difficulty.BALL_JUMP_DURATION;
            }
        } else {
            jumpDuration = Difficulty.BALL_JUMP_DURATION;
        }

        GamePlay.Instance.currentNode = nextNode;
        Vector3 end = nextNode.transform.position;

        // jumpTime runs from 0 to 1. With a 0.02 s fixed step and a 0.5 s duration it grows by
        // 0.04 per step, so the ball arrives after about 25 steps. It peaks jumpHeight above the
        // straight path at jumpTime 0.5.
        if (jumpTime < 1.0f) {
            jumpTime += Time.fixedDeltaTime / jumpDuration;
            Vector3 h = Vector3.up * Mathf.Sin(Mathf.PI * jumpTime);
            // An overshoot past 1 makes the sine negative, and this clamp stops the ball dipping
            // below the path on that last step.
            h.y = h.y < 0 ? 0 : h.y;
            rb.MovePosition(Vector3.Lerp(startPosition, end, jumpTime) + h * jumpHeight);
        } else {
            isJumped = false;
            jumpTime = 0f;

            GamePlay.Instance.CheckFalling();
        }
    }

    public void Rotate()
    {
        // rotateTime grows by frame time, so the spin lasts about one second before isToRotate is
        // cleared.
        if (rotateTime < 1.0f) {
            rotateTime += Time.deltaTime / 1f;
            ballMeshParent.transform.rotation = Quaternion.Slerp(ballMeshParent.transform.localRotation, ballMeshParent.transform.localRotation * Quaternion.Euler((Vector3.forward + Vector3.up) * Ball.Instance.rotationSpeed), rotateTime);
        } else {
            rotateTime = 0f;
            isToRotate = false;
        }
    }

    private void OnTriggerEnter(Collider collideInfo)
    {
        RubyCollider ruby = collideInfo.gameObject.GetComponent<RubyCollider>();

        // Rubies are ignored during game over. A collected ruby hides its parent object and gets a
        // pooled particle effect placed at its position.
        if (ruby != null && !GlobalData.isInGameOver) {
            ruby.transform.parent.gameObject.SetActive(false);
            ScoreManager.GiveCurrency();

            GameObject rubyEffect = ObjectPool.Get.Object(Manage.Instance.rubyEffectParticle, Manage.Instance.rubyEffectsParent.transform, Manage.Instance.rubyParticleList);
            rubyEffect.SetActive(true);
            rubyEffect.transform.position = ruby.transform.position;
            rubyEffect.GetComponent<ParticleSystem>().Play();
            SoundManager.Instance.PlaySound(SoundManager.Instance.ruby);
        }
    }
}
