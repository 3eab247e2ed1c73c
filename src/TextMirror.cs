using TMPro;
using UnityEngine;

/// <summary>
/// Copies the source text to this object's TMP_Text every frame, so the copy always trails any
/// change by at most one frame.
/// </summary>
public class TextMirror : MonoBehaviour
{
    public TMP_Text source;
    private TMP_Text target;

    // Start is called before the first frame update
    void Start()
    {
        target = GetComponent<TMP_Text>();
    }

    // Update is called once per frame
    void Update()
    {
        target.text = source.text;
    }
}
