using UnityEngine;

public class CanvasGroupBlinker : MonoBehaviour
{
    public float maxOpacity = 1.0f;
    public float minOpacity = 0.5f;
    public float speed = 1.0f;

    private CanvasGroup canvasGroup;
    private float t = 0.0f;

    void Awake()
    {
        // Expects a CanvasGroup on the same object.
        canvasGroup = GetComponent<CanvasGroup>();
    }

    void Update()
    {
        t += Time.deltaTime * speed;

        // Use a sinusoidal curve to change the opacity
        float curveValue = Mathf.Sin(t);

        // Map the curve value to the min and max opacity range
        float opacityValue = (curveValue + 1) / 2.0f;

        // The sine weight runs from 0 to 1, so one full cycle takes 2π/speed seconds. With speed 1
        // that is about 6.3 seconds.
        canvasGroup.alpha = Mathf.Lerp(minOpacity, maxOpacity, opacityValue);
    }
}
