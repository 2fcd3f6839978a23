using UnityEngine;

/// <summary>
/// Groups the stairs of flat mode; odd-numbered boxes run at -90 degrees.
/// </summary>
public class StairBox : MonoBehaviour
{
    public int stairBoxNumber;
}
