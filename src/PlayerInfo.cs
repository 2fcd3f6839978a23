/*
 * Holds the visuals, sounds, lock overlay and ball-or-character flag for one shop item; Select
 * passes this item to PurchaseManager.Instance to choose or buy it.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayerInfo : MonoBehaviour {

    public Image characterImage;
    public Material bodyMaterial;
    public GameObject character;
    public GameObject ballEffect;
    public GameObject locker;
    public AudioClip jumpSound;
    public AudioClip gameOverSound;
    public bool isBall = true;

    public void Select()
    {
        PurchaseManager.Instance.Select(this);
    }
}
