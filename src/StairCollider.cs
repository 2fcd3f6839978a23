using UnityEngine;

/// <summary>
/// On a stair's Body: tells the ball's ray which stair it stands on.
/// </summary>
public class StairCollider : MonoBehaviour
{
    public Stair stair;
}
