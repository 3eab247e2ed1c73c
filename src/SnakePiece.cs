/*
 * Draws one snake segment each frame from a skin asset. The direction and isHead values set by
 * SnakeController's Move pick the sprite whose direction matches exactly. The head is enlarged by
 * the skin's multiplier. The colour depends on whether the owning SnakeController is the local
 * player.
 */
using Mirror;
using UnityEngine;

public class SnakePiece : NetworkBehaviour
{
    public SnakeSkinScriptable skin;
    public Vector2 direction = Vector2.right;
    public SpriteRenderer spriteRenderer;
    public Color myColor; // locally owned player piece
    public Color myBodyColor; // locally owned player piece
    public Color enemyColor = Color.green; // enemyplayer piece
    public Color enemyBodyColor = Color.green; // enemyplayer piece

    public bool isHead = false;
    private Vector3 defaultSize;

    void Awake()
    {
        defaultSize = transform.localScale;
    }

    void OnValidate()
    {
        // In the editor, fills an unassigned renderer with the first SpriteRenderer on this object
        // or its children.
        if(spriteRenderer == null)
        {
            spriteRenderer = GetComponentInChildren<SpriteRenderer>();
        }
    }

    void Start()
    {
    }

    void Update()
    {
        spriteRenderer.transform.localScale = Vector3.one * (isHead ? skin.headScaleMultiplier : 1);

        if (isHead)
        {           
            // If no head entry matches, the previous sprite stays.
            foreach(SkinData data in skin.head)
            {
                if(data.direction == direction)
                {
                    spriteRenderer.sprite = data.sprite;
                    break;
                }
            }
            if(GetComponentInParent<SnakeController>().isLocalPlayer) {
                spriteRenderer.color = myColor;
            } else {
                spriteRenderer.color = enemyColor;
            }            

        } else
        {
            Sprite defaultSprite = null;
            bool spriteChanged = false;
            // Body directions can be bend vectors such as (-1, 1). If no entry matches, the first
            // body sprite is used.
            foreach (SkinData data in skin.body)
            {
                if(defaultSprite == null)
                {
                    defaultSprite = data.sprite;
                }

                if(data.direction == direction)
                {
                    spriteRenderer.sprite = data.sprite;
                    spriteChanged = true;
                    break;
                }
            }

            if (GetComponentInParent<SnakeController>().isLocalPlayer) {
                spriteRenderer.color = myBodyColor;
            } else {
                spriteRenderer.color = enemyBodyColor;                
            }   
            
            if (!spriteChanged)
            {
                spriteRenderer.sprite = defaultSprite;
            }
        }

    }
}
