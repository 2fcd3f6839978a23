/*
 * Builds a horizontal row of item copies under a canvas, lays them out padding.x apart in Start,
 * and lets the pointer drag the row's panel sideways. A press near the row's height raises
 * OnPanelSelect and starts a drag, but the panel follows only while isFocus is set. On release,
 * Snap centres the nearest item, brings it forward by selectedItemZposition, and raises OnDeselect
 * for the old item and OnSelect for the new one. After Create, the caller must set padding and
 * subscribe before the first frame, because Start reads both.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A row of shop items that the player drags sideways; on release it snaps the nearest item to
/// the centre. Only the focused row follows the pointer.
/// </summary>
public class ScrollRectSnap : MonoBehaviour
{
    const float ROW_HALF_HEIGHT = 150f;

    public Transform itemHolderRectTransform;
    public GameObject scrollPanel;
    public GameObject[] items;
    public Vector2 padding;
    public float selectedItemZposition;
    public bool isFocus;

    public event System.Action OnInitialized;
    public event System.Action OnPanelSelect;
    public event System.Action<GameObject> OnSelect;
    public event System.Action<GameObject> OnDeselect;

    GameObject selectedItem;
    bool isDragging;
    float dragStartX;
    float panelStartX;

    public static ScrollRectSnap Create(List<GameObject> prefabs, Canvas canvas, Vector3 itemScale)
    {
        GameObject holder = new GameObject("ScrollRectSnap");
        holder.transform.SetParent(canvas.transform, false);
        ScrollRectSnap snap = holder.AddComponent<ScrollRectSnap>();
        snap.itemHolderRectTransform = holder.transform;
        snap.scrollPanel = new GameObject("ScrollPanel");
        snap.scrollPanel.transform.SetParent(holder.transform, false);
        snap.items = new GameObject[prefabs.Count];
        for (int i = 0; i < prefabs.Count; i++)
        {
            GameObject item = Instantiate(prefabs[i]);
            item.name = prefabs[i].name;
            item.transform.SetParent(snap.scrollPanel.transform, false);
            item.transform.localScale = itemScale;
            snap.items[i] = item;
        }
        return snap;
    }

    /// <summary>
    /// Runs after the caller has set the padding and subscribed.
    /// </summary>
    void Start()
    {
        for (int i = 0; i < items.Length; i++)
        {
            items[i].transform.localPosition = new Vector3(i * padding.x, 0f, 0f);
        }
        if (OnInitialized != null) OnInitialized();
        if (isFocus) Snap();
    }

    void Update()
    {
        // The pointer is measured from the screen centre so it can be compared with the row's
        // local positions.
        Vector3 pointer = Input.mousePosition - new Vector3(Screen.width / 2f, Screen.height / 2f, 0f);
        // A press counts for this row only if its height is within ROW_HALF_HEIGHT of the holder's
        // local y, so stacked rows each claim their own band.
        if (Input.GetMouseButtonDown(0) && Mathf.Abs(pointer.y - itemHolderRectTransform.localPosition.y) < ROW_HALF_HEIGHT)
        {
            isDragging = true;
            dragStartX = pointer.x;
            panelStartX = scrollPanel.transform.localPosition.x;
            if (OnPanelSelect != null) OnPanelSelect();
        }
        // An unfocused row still raises OnPanelSelect on a press but never moves.
        if (!isDragging || !isFocus) return;

        Vector3 panel = scrollPanel.transform.localPosition;
        if (Input.GetMouseButton(0))
        {
            scrollPanel.transform.localPosition = new Vector3(panelStartX + pointer.x - dragStartX, panel.y, panel.z);
        }
        else
        {
            isDragging = false;
            Snap();
        }
    }

    void Snap()
    {
        // The panel's offset in item widths picks the nearest item: with padding.x 300 and the
        // panel at -470, 470 / 300 = 1.57 rounds to item 2, and the panel moves to -600.
        int index = Mathf.RoundToInt(-scrollPanel.transform.localPosition.x / padding.x);
        // A drag past either end picks the first or last item.
        index = Mathf.Clamp(index, 0, items.Length - 1);
        GameObject item = items[index];
        Vector3 panel = scrollPanel.transform.localPosition;
        scrollPanel.transform.localPosition = new Vector3(-item.transform.localPosition.x, panel.y, panel.z);
        // Landing on the same item only recentres it and raises no events.
        if (item == selectedItem) return;

        if (selectedItem != null)
        {
            // The item that loses the selection returns to z 0.
            selectedItem.transform.localPosition = new Vector3(selectedItem.transform.localPosition.x, 0f, 0f);
            if (OnDeselect != null) OnDeselect(selectedItem);
        }
        selectedItem = item;
        item.transform.localPosition = new Vector3(item.transform.localPosition.x, 0f, -selectedItemZposition);
        if (OnSelect != null) OnSelect(item);
    }
}
