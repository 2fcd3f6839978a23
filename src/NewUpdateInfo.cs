using UnityEngine;

/// <summary>
/// The panel that tells of a new version of the game.
/// </summary>
public class NewUpdateInfo : MonoBehaviour
{
    public static NewUpdateInfo Instance;
    public GameObject updateInfoPanel;

    void Awake()
    {
        if (Instance == null) Instance = this;
    }

    public void CloseUpdateInfo()
    {
        updateInfoPanel.SetActive(false);
    }
}
