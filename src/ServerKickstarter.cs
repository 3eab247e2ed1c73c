using UnityEngine;
using Mirror;
using UnityEngine.SceneManagement;

/// <summary>
/// Has no behaviour in either callback; it only marks an object in a scene.
/// </summary>
public class ServerKickstarter : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
}
