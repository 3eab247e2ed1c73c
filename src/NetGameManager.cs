/*
 * Runs the server side of a two-snake Mirror match. Each server frame Update counts the
 * SnakeController objects. With one, it runs a waiting timer; with two or more, it starts the
 * StartGame countdown; once the game has started, it tops up fruit and reports a departed
 * opponent. Status text is set on the server and sent to clients by RPC. GameOver records only the
 * first winner, tells clients, and sends the result to a validator URL before the application
 * quits.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Mirror;
using TMPro;

public class NetGameManager : NetworkBehaviour
   {
       /// <summary>
       /// Set in Awake. SnakeController reads gameStarted and gameOver through it and calls
       /// GameOver and DestroyFruit.
       /// </summary>
       public static NetGameManager instance;
       public TMP_Text statusText;
       public GameOverScreen gameOverScreen;

       public const int WAITING_TIME = 120;
       public bool gameStarted = false;
       private float waitingTimer = WAITING_TIME;
       public PlayerType winner = PlayerType.Client;
       public bool gameOver = false;

       [Header("MP")]
       public GameObject fruitPrefab;
       public List<GameObject> spawnedFruits = new List<GameObject>();
       public int maxFruits = 10;
       public float fruitSpawnInterval = 5f;
       public bool playerSpawned = false;

       private void Awake()
       {
           instance = this;
       }

       private void Start()
       {
           Application.targetFrameRate = 60;
       }

       void Update()
       {
           if (!isServer) return;

           var players = FindObjectsOfType<SnakeController>();

           if (!gameStarted) {
                // Waiting for another player
                if (players.Length > 1) {
                    gameStarted = true;
                    StartCoroutine(StartGame());
                } else {
                     if (players.Length == 1) {
                        // The timer runs only while exactly one snake exists, so it pauses when
                        // there are none.
                        waitingTimer -= Time.deltaTime;
                        if (waitingTimer <= 0) {
                            // Nobody came in time: the session ends
                            SetStatusText("Opponent abandoned the game");
                            Application.Quit();
                            return;
                        }
                        SetStatusText("Waiting for another player...\nRemaining time: " + waitingTimer.ToString("F0") + " seconds");
                     } else {
                        SetStatusText("Opponent abandoned the game");
                    }
                }
           } else { // Game is in progress
                // playerSpawned becomes true only after the countdown finishes, so a drop during
                // the countdown returns to waiting rather than reporting a departure.
                if (players.Length == 1)
                {
                    if (playerSpawned) 
                    {
                        SetStatusText("Opponent left the game");
                    } else {
                        // The other player hasn't spawned yet, cancel game
                         gameStarted = false;
                         SetStatusText("Waiting for another player...");
                    }
                }
                    
                
               ManageAndPopulateFruits();
           }

       }

       void ManageAndPopulateFruits()
       {
            // Adds at most one fruit per frame, so an empty list with maxFruits 10 fills over ten
            // frames, starting during the countdown.
            if (spawnedFruits.Count < maxFruits) {
               SpawnFruit();
           }
       }

       void SpawnFruit()
       {
           var position = GetRandomPoint();
           GameObject fruit = Instantiate(fruitPrefab, position, Quaternion.identity);
           NetworkServer.Spawn(fruit);
           spawnedFruits.Add(fruit);

       }

       /// <summary>
       /// Despawns the tracked fruit at this position and drops it from the list so a replacement
       /// can spawn. The break leaves the loop right after Remove, before foreach would step over
       /// the changed list.
       /// </summary>
       public void DestroyFruit(Vector2 position)
       {
           foreach (var fruit in spawnedFruits)
           {
               // The cast gives the position a z of zero.
               if (fruit.transform.position == (Vector3)position)
               {
                   NetworkServer.Destroy(fruit);
                   spawnedFruits.Remove(fruit);
                   break;
               }
           }
       }
    
       Vector2 GetRandomPoint()
       {
           var player = FindObjectOfType<SnakeController>();

           // Random offsets are truncated toward zero to whole units and subtracted from one
           // snake's position. Example: a 160 by 90 field gives x offsets in (-80, 80) and y
           // offsets in (-45, 45), so the point stays inside that snake's field.
           var x = player.transform.position.x - (int)Random.Range(-player.fieldSize.x / 2, player.fieldSize.x / 2);
           var y = player.transform.position.y - (int)Random.Range(-player.fieldSize.y / 2, player.fieldSize.y / 2);

           return new Vector2(x, y);
       }

       /// <summary>
       /// Counts down ten seconds and re-checks the player count each second, stopping silently if
       /// it falls to one or none. After the countdown it builds each snake's starting pieces and
       /// sets playerSpawned.
       /// </summary>
       public IEnumerator StartGame()
       {
           int counter = 10;
           var players = FindObjectsOfType<SnakeController>();
           while (counter > 0)
           {
                players = FindObjectsOfType<SnakeController>();
                if (players.Length <= 1) {
                    yield break;
                }
                SetStatusText("Game starts in " + counter);
                yield return new WaitForSeconds(1);
                counter--;
           }
           SetStatusText("Game Started");


           // start the game
           foreach (var player in players)
           {
               player.StartGame();
           }

           playerSpawned = true;

           //Status text stay on
           yield return new WaitForSeconds(1);
           SetStatusText("");

       }

       /// <summary>
       /// Does nothing on clients. On the server it sets the text locally and then sends it to
       /// every client.
       /// </summary>
       void SetStatusText(string text)
       {
            if (!isServer) {
                return;
            }
            statusText.text = text;
            RpcSetStatusText(text);
       }

       [ClientRpc]
       void RpcSetStatusText(string text)
       {
           statusText.text = text;
       }

       public void GameOver(SnakeController player) {
           winner = player.playerType;
           GameOver(winner);
           
       }
       public void GameOver(PlayerType winner)
       {
            // A collision can report more than once, but only the first call sets the result and
            // starts finalization.
            if (gameOver) return;

            SetStatusText("Player " + (winner == PlayerType.Master ? "1" : "2") + " wins!");
            Debug.Log("Game Over " + winner.ToString());

            gameOver = true;

           // Determine the winner and update the game data
            string winnerKey = winner == PlayerType.Master ? "master" : "client";
            // update the server
            StartCoroutine(CoroutineGameOver(winnerKey));

            RpcGameOver(winnerKey);
       }

       [ClientRpc]
       void RpcGameOver(string winnerKey)
       {
           // Each client compares the key with its own GameData.isMaster, so the same RPC shows a
           // win on one machine and a loss on the other.
           bool amIWinner = (winnerKey == "master" && GameData.isMaster) ||
                             (winnerKey == "client" && !GameData.isMaster);
           gameOverScreen.Show(amIWinner);
           Debug.Log("Game Over " + winnerKey);
       }

        IEnumerator CoroutineGameOver(string winnerKey)
        {
            // Master maps to the bet's owner fields and client to its joiner fields.
            string winnerPubkey = (winnerKey == "master") ? GameData.betData.owner : GameData.betData.joiner;
            string winnerId = (winnerKey == "master") ? GameData.betData.owner_id : GameData.betData.joiner_id;
            int masterScore = 0;
            int clientScore = 0;

            // The wager is multiplied by 1e8 before sending, and both scores are always sent as
            // zero.
            var data = new Dictionary<string, string> {
                { "gameAddress", GameData.address},
                { "winnerPublicKey", winnerPubkey },
                { "winnerUsername", winnerId }, 
                { "wager", (GameData.betData.wager*1e8).ToString() },
                { "game_id", GameData.betData.id.ToString() },
                { "loserUsername", winnerKey == "master" ? GameData.betData.joiner_id : GameData.betData.owner_id },
                { "masterScore", masterScore.ToString() },
                { "clientScore", clientScore.ToString() },
                { "masterId", GameData.betData.owner_id },
                { "clientId", GameData.betData.joiner_id }
                
            };
            
            // Escapes each value and joins the pairs with '&'; TrimEnd then removes the trailing
            // separator.
            var queryString = "?";
            foreach (var entry in data)
            {
                queryString += $"{entry.Key}={WWW.EscapeURL(entry.Value)}&";
            }
            queryString = queryString.TrimEnd('&');

            using var www = new WWW(Constants.VALIDATOR_URL + "finalize" + queryString);

            yield return www;
            // Clients are told the game was processed only if the request had no error. Either way
            // the server waits ten seconds and then quits.
            if (www.error == null)
            {
                RpcProcessed();
                Debug.Log("Processed game, quitting in 10 seconds...");
            }
            else
            {
                Debug.LogError("Game not processed: " + www.error + ", quitting in 10 seconds...");
            }
            yield return new WaitForSeconds(10);
            Application.Quit();

            

        }

        [ClientRpc]
        void RpcProcessed()
        {
            // Tell everyone
            gameOverScreen.Processed();
        }
    }
