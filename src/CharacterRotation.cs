/*
 * Spins whatever transform is assigned to characterTransform around its own up axis at 100 degrees
 * per second. The first instance to wake becomes the shared Instance.
 */
using UnityEngine;

public class CharacterRotation : MonoBehaviour {

    public static CharacterRotation Instance;

    public Transform characterTransform;

    void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
    }

    void Update()
    {
        if (characterTransform != null)
        {
            characterTransform.Rotate(Vector3.up * 100 * Time.deltaTime, Space.Self);
        }
    }

}
