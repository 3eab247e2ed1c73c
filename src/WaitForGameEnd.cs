/*
 * Shows the loading objects until the game-completed endpoint reports that the match at
 * GameData.address has finished, then swaps to the game-end objects.
 */
using System.Collections;
using System.Collections.Generic;
using BrataVex.CasualGame;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class WaitForGameEnd : MonoBehaviour
{
    public GameObject[] loading;
    public GameObject[] gameEnd;

    void Start()
    {
        StartCoroutine(PollUntilGameEnd());
    }

    /// <summary>
    /// Polls once a second, and any reply other than exactly "0" ends the wait; a failed request
    /// counts as "0".
    /// </summary>
    IEnumerator PollUntilGameEnd()
    {
        // Seeded with "0" so the loop runs at least once.
        string response = "0";
        this.SetActiveAll(loading, true);
        this.SetActiveAll(gameEnd, false);

        while (response == "0")
        {
            using var www = new WWW(Constants.API_URL + "get_game_completed.php?address=" + GameData.address);
            yield return www;
            response = www.error == null ? www.text : "0";
            // Because this pause follows every reply, the end screen appears about a second after
            // the finished state is seen.
            yield return new WaitForSeconds(1);
        }

        this.SetActiveAll(loading, false);
        this.SetActiveAll(gameEnd, true);
    }


    /// <summary>
    /// Sets every object in the array; a null array or element throws.
    /// </summary>
    private void SetActiveAll(GameObject[] gameObjects, bool active)
    {
        foreach (var gameObject in gameObjects)
        {
            gameObject.SetActive(active);
        }
    }
}
