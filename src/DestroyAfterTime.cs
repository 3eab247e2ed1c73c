/*
 * Counts timer down each frame and, once it reaches zero or below, removes the object with
 * Mirror's NetworkServer.Destroy.
 */
using UnityEngine;

public class DestroyAfterTime : MonoBehaviour
{
    public float timer = 2;
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        if (timer > 0)
        {
            timer -= Time.deltaTime;

        }
        else
        {
            Mirror.NetworkServer.Destroy(gameObject);
        }
    }
}
