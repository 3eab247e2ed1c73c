/*
 * Shows the end-of-match screen with a win or loss text. Show hides the leave button and shows a
 * processing text until Processed is called. Leave hands the exit to the page through JSBridge
 * with status 0.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class GameOverScreen : MonoBehaviour
{
    public static GameOverScreen instance;
    public GameObject gameOverScreen;
    public TMP_Text winnerTxt;
    public GameObject processingText;
    public GameObject leaveButton;

    private void Awake()
    {
        instance = this;
    }
    void Start()
    {
        gameOverScreen.SetActive(false);

        leaveButton.GetComponent<Button>().onClick.AddListener(Leave);
    }

    void Leave()
    {
        // Call the bridge to React before leaving
        JSBridge.instance.OnClose(0);
    }

    public void Show(bool won)
    {
        gameOverScreen.SetActive(true);
        winnerTxt.text = won?"You Won":"You Lost";
        

        processingText.SetActive(true);
        leaveButton.SetActive(false);
    }

    public void Processed()
    {
        processingText.SetActive(false);
        leaveButton.SetActive(true);
    }

}
