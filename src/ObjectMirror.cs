/*
 * Each frame sets target active exactly when source is itself active (activeSelf, ignoring its
 * parents).
 */
using UnityEngine;

public class ObjectMirror : MonoBehaviour
{
    public Transform source;
    public Transform target;

    void Update()
    {
        target.gameObject.SetActive(source.gameObject.activeSelf);
    }
}
