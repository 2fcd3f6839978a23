using UnityEngine;

/// <summary>
/// The ball's landing point on a stair; nextNode is the next stair's.
/// </summary>
public class Node : MonoBehaviour
{
    public Node nextNode;
}
