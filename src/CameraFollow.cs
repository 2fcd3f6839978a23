/*
 * Eases the camera rig toward a per-mode target transform each frame. Once GamePlay reports play
 * has begun, it keeps ContextMenu's hsHolder hidden and hsParticle disabled.
 */
using UnityEngine;

public class CameraFollow : MonoBehaviour
{
    public static CameraFollow Instance;
    public Transform target;
    public Camera mainCam;
    public Transform[] targetList;
    public float duration = 0.3f;

    private void Awake()
    {
        if (Instance == null) Instance = this;
    }

    void Start()
    {
        // targetList must hold six entries, one per mode in this order. An unrecognised mode falls
        // back to the first entry.
        if (GameModeManager.GAME_MODE == "classic") {
            target = targetList[0];
        } else if (GameModeManager.GAME_MODE == "reverse") {
            target = targetList[1];
        } else if (GameModeManager.GAME_MODE == "flat") {
            target = targetList[2];
        } else if (GameModeManager.GAME_MODE == "one_chance") {
            target = targetList[3];
        } else if (GameModeManager.GAME_MODE == "vanish") {
            target = targetList[4];
        } else if (GameModeManager.GAME_MODE == "slash") {
            target = targetList[5];
        } else {
            target = targetList[0];
        }
    }

    void Update()
    {
        if (GamePlay.Instance.isPlayed) {
            if (ContextMenu.Instance.hsHolder.activeSelf) ContextMenu.Instance.hsHolder.SetActive(false);
            ContextMenu.Instance.hsParticle.Disable();
        }

        // Lerping by deltaTime / duration closes a fixed share of the gap each frame. At 60 fps
        // and 0.3 s that share is about 5.6%, so the camera eases in.
        transform.position = Vector3.Lerp(transform.position, target.position, Time.deltaTime / duration);
        // Rotation follows the target only in classic, reverse and vanish, and other modes keep
        // the camera's current rotation.
        if (GameModeManager.GAME_MODE == "classic" || GameModeManager.GAME_MODE == "reverse" || GameModeManager.GAME_MODE == "vanish") {
            transform.rotation = Quaternion.Slerp(transform.rotation, target.rotation, Time.deltaTime / duration);
        }
    }
}
