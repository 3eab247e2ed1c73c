/*
 * Moves one networked snake around a wrap-around field centred on its own transform. Only the
 * local player's copy acts: once the match starts, each frame checks the head for crashes and
 * fruit, steps the body on a fixed interval, and reads arrow keys. Key and ButtonSet turns are
 * queued and used one per step. Each turn leaves a bend, so pieces passing that point take a
 * corner direction.
 */
using System.Collections.Generic;
using UnityEngine;
using Mirror;

public class SnakeController : NetworkBehaviour
{    
    public Vector2 startOffset = new Vector2(-10, -10);
    public float movingInterval = 0.2f;
    public Vector2 curDirection = Vector2.right;
    public List<SnakePiece> snakePieces = new List<SnakePiece>();
    public List<BendData> bends = new List<BendData>();
    public int startingLength = 3;
    public Vector2 fieldSize = new Vector2(160, 90);

    public GameObject snakePiecePrefab;

    private bool kickstarted = false;

    private List<Vector2> moveInputQueue = new List<Vector2>();
    private bool queueNewPiece = false;
    private bool isDead = false;
    private float moveTimer;

    // MP
    public int Score = 0;
    public PlayerType playerType;

    /// <summary>
    /// The field spans fieldSize centred on the transform. With the default 160 by 90 at the
    /// origin, the edges are x ±80 and y ±45.
    /// </summary>
    public float topEdge { get { return transform.position.y + fieldSize.y / 2; } }
    public float botEdge { get { return transform.position.y - fieldSize.y / 2; } }
    public float leftEdge { get { return  transform.position.x - fieldSize.x / 2; } }
    public float rightEdge { get { return transform.position.x + fieldSize.x / 2; } }

    private void Start()
    {
        // Both machines agree on the labels. On the master, the local snake is Master and the
        // remote one Client; on the other machine, the local snake is Client and the remote one
        // Master.
        playerType = isLocalPlayer == GameData.isMaster ? PlayerType.Master : PlayerType.Client;

        // Only the local player subscribes to local button press events
        if (!isLocalPlayer) return;
        ButtonSet.OnUp += OnUp;
        ButtonSet.OnDown += OnDown;
        ButtonSet.OnLeft += OnLeft;
        ButtonSet.OnRight += OnRight;
    }

    /// <summary>
    /// Unsubscribes every time; removing a handler that was never added leaves the static delegate
    /// unchanged.
    /// </summary>
    private void OnDestroy()
    {
        ButtonSet.OnUp -= OnUp;
        ButtonSet.OnDown -= OnDown;
        ButtonSet.OnLeft -= OnLeft;
        ButtonSet.OnRight -= OnRight;
    }
   
    public void StartGame()
    {
        // Pieces are children of this transform, and index 0 is the head. Example: with
        // startOffset (-10, -10) and length 3, the head sits at the transform plus (10, 10), and
        // the other two pieces sit one and two units to its left.
        snakePieces = new List<SnakePiece>();
        for(int i =0; i<startingLength; i++)
        {
            Vector3 pos = (Vector2)transform.position - startOffset - Vector2.right * i;
            GameObject obj = Instantiate(snakePiecePrefab, pos, Quaternion.identity, transform);
            snakePieces.Add(obj.GetComponent<SnakePiece>());
        }            
    }

    void Update()
    {
        // Game over
        if (NetGameManager.instance.gameOver)
        {
            return;
        }

        if (!isLocalPlayer) {
            return;
        }

        // Waiting for another player        
        if (!NetGameManager.instance.gameStarted) return;
        
        // Check for crashes and fruit
        CheckHead();
        // PLAYER Local dies & Checks game over
        if (isDead)
        {
            return;
        }
        // CheckHead runs before this, so it tests where the last step left the head, and a crash
        // stops all later movement.
        Move();
        ProcessInput();        
    }   
    
    void ProcessInput() 
    {      
        if (Input.GetKeyDown(KeyCode.RightArrow)) 
        {
            OnRight();
        }
        else if (Input.GetKeyDown(KeyCode.LeftArrow))
        {
            OnLeft();
        }
        else if (Input.GetKeyDown(KeyCode.UpArrow))
        {
            OnUp();
        }
        else if (Input.GetKeyDown(KeyCode.DownArrow))
        {
            OnDown();
        }
    }

    void OnRight()
    {
        ChangeDir(Vector2.right);
    }

    void OnLeft()
    {
        ChangeDir(-Vector2.right);
    }

    void OnUp()
    {
        ChangeDir(Vector2.up);
    }

    void OnDown()
    {
        ChangeDir(-Vector2.up);
    }

    public void AddScore(int amount = 1)
    {
        Score += amount;
        SFXManager.instance.PlayCrunch();
    }

    void ChangeDir(Vector2 newDir)
    {
        // Checks the newest queued direction, not just the current one. So when moving right, up
        // then left is accepted, but right then left is refused.
        Vector2 lastDir = moveInputQueue.Count > 0 ? moveInputQueue[moveInputQueue.Count - 1] : curDirection;
        if (lastDir == -newDir) return;//reverse not allowed

        moveInputQueue.Add(newDir);
        SFXManager.instance.PlayTurn();
    }

    void Move()
    {
        if (moveTimer > 0)
        {
            moveTimer -= Time.deltaTime;
            return;
        }

        moveTimer = movingInterval;
        Vector2 oldHeadPosition = snakePieces[0].transform.position;
        Vector2 oldTailPosition = snakePieces[snakePieces.Count - 1].transform.position;

        if(moveInputQueue.Count > 0)
        {
            // The bend combines the reverse of the old heading with the new heading. Example:
            // moving right (1, 0) and turning up (0, 1) gives (-1, 1); moving up and turning left
            // gives (-1, -1).
            Vector2 bendDirection = Vector2.zero;
            if (curDirection.x != 0)//moving horizontal
                bendDirection = new Vector2(-curDirection.x, moveInputQueue[0].y);
            else
                bendDirection = new Vector2(moveInputQueue[0].x, -curDirection.y);

            curDirection = moveInputQueue[0];
            moveInputQueue.RemoveAt(0);
            // The bend is stored at the head's pre-step position, which is exactly where piece 1
            // lands in the loop below.
            bends.Add(new BendData()
            {
                position = snakePieces[0].transform.position,
                direction = bendDirection
            });
        }

        // Walks from tail to head so each piece copies its predecessor's position before the
        // predecessor moves. A piece first faces its predecessor; a bend at its new position then
        // overrides that direction.
        for(int i = snakePieces.Count -1; i > 0; i--)
        {
            Vector3 dir = (snakePieces[i - 1].transform.position - snakePieces[i].transform.position).normalized;
            snakePieces[i].direction = dir;
            snakePieces[i].isHead = false;
            snakePieces[i].transform.position = snakePieces[i - 1].transform.position;

            BendData tailBend = null;
            foreach (BendData data in bends)
            {
                if (data.position == snakePieces[i].transform.position)
                {
                    snakePieces[i].direction = data.direction;
                    // A bend is discarded only once the tail reaches it, since no later piece
                    // needs it.
                    if (i == snakePieces.Count-1)
                    {
                        tailBend = data;
                    }
                    break;
                }                
            }
            if (tailBend != null)
            {
                bends.Remove(tailBend);
            }
        }

        // The new piece fills the spot the tail just left. It is added after the loop, so it does
        // not move this step.
        if (queueNewPiece)
        {
            GameObject piece = Instantiate(snakePiecePrefab, oldTailPosition, Quaternion.identity, transform);
            snakePieces.Add(piece.GetComponent<SnakePiece>());
            AddScore();

            queueNewPiece = false;
        }

        snakePieces[0].transform.position = oldHeadPosition + curDirection;
        snakePieces[0].direction = curDirection;
        snakePieces[0].isHead = true;

        // A head past an edge reappears on the opposite edge. Example: with a centre at x 0 and
        // width 160, x 81 becomes x -80.
        if (snakePieces[0].transform.position.x > rightEdge)
        {
            snakePieces[0].transform.position = new Vector2(leftEdge, snakePieces[0].transform.position.y);
        } else if (snakePieces[0].transform.position.x < leftEdge)
        {
            snakePieces[0].transform.position = new Vector2(rightEdge, snakePieces[0].transform.position.y);
        }

        if (snakePieces[0].transform.position.y > topEdge)
        {
            snakePieces[0].transform.position = new Vector2(snakePieces[0].transform.position.x, botEdge);
        } else if(snakePieces[0].transform.position.y < botEdge)
        {
            snakePieces[0].transform.position = new Vector2(snakePieces[0].transform.position.x, topEdge);
        }
    }

    void CheckHead()
    {
        // The head's own collider is skipped. Any other SnakePiece, from either snake, counts as a
        // crash and gives the win to the other player type.
        Collider2D[] overlapResult = Physics2D.OverlapCircleAll(snakePieces[0].transform.position, 0.25f);
        foreach (Collider2D collider in overlapResult)
        {
            SnakePiece piece = collider.GetComponent<SnakePiece>();
            if (piece != null)
            {
                if (collider.transform == snakePieces[0].transform) continue;
                Debug.Log("Crashed into " + collider.name, gameObject);
                isDead = true;
                NetGameManager.instance.GameOver(playerType == PlayerType.Master ? PlayerType.Client : PlayerType.Master);

                SFXManager.instance.PlayDeath();
            }

            // Fruit makes the snake grow on the next step, is removed through the manager by
            // position, and is deactivated at once so later overlap checks skip it.
            var fruit = collider.GetComponent<Fruit>();
            if (fruit != null) {
                queueNewPiece = true;
                NetGameManager.instance.DestroyFruit(collider.transform.position);
                collider.gameObject.SetActive(false);
            }
        }

    }

    void OnDrawGizmos()
    {
        // Shows the field bounds and the head's 0.25 check circle in the editor.
        Gizmos.DrawWireCube(transform.position, new Vector3(fieldSize.x, fieldSize.y));
        if (snakePieces.Count > 0)
        {
            Gizmos.DrawWireSphere(snakePieces[0].transform.position, 0.25f);
        }

    }

}
