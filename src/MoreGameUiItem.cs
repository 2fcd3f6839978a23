/*
 * Shows one ad image and, when clicked, opens the link given to SetInfo or set in the inspector;
 * it does nothing while the link is empty.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class MoreGameUiItem : MonoBehaviour,IPointerClickHandler {
    [SerializeField]
    private RawImage image;
    [SerializeField]
    private string url;
    public void SetInfo(Texture2D texture2D, string url) {
        this.url = url;
        image.texture = texture2D;
    }

    public void OnPointerClick(PointerEventData eventData) {
        if (!string.IsNullOrEmpty(url)) {
            Application.OpenURL(url);
        }
    }
}
