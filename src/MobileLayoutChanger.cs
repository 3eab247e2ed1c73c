/*
 * Picks a layout once at startup. In portrait (width below height) the RectTransform copies
 * position, size and scale from mobileLayout; otherwise it keeps the values captured in Awake.
 * Awake records those values before Start can overwrite them, and a later rotation is not
 * followed.
 */
using UnityEngine;

public class MobileLayoutChanger : MonoBehaviour
{
    public RectTransform mobileLayout;
    private RectTransform rectTransform;
    private Vector2 originalSize;
    private Vector3 originalScale;
    private Vector2 originalPosition;

    void Awake()
    {
        rectTransform = GetComponent<RectTransform>();

        originalSize = rectTransform.sizeDelta;
        originalScale = rectTransform.localScale;
        originalPosition = rectTransform.position;
    }

    void Start()
    {
        if (Screen.width < Screen.height)
        {
            Debug.Log("Changing " + gameObject.name + " to mobile layout");
            rectTransform.position = mobileLayout.position;
            rectTransform.sizeDelta = mobileLayout.sizeDelta;
            rectTransform.localScale = mobileLayout.localScale;
        }
        else
        {
            rectTransform.position = originalPosition;
            rectTransform.sizeDelta = originalSize;
            rectTransform.localScale = originalScale;
        }
    }
}
