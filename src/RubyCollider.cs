using UnityEngine;

/// <summary>
/// Marks a gem's trigger collider; its parent is the gem object.
/// </summary>
public class RubyCollider : MonoBehaviour
{
}
