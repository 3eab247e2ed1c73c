/*
 * Skin asset holding head and body sprites keyed by direction, plus how much larger the head is
 * drawn.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "SkinData", menuName = "ScriptableObjects/SnakeSkin", order = 1)]
public class SnakeSkinScriptable : ScriptableObject
{
    public SkinData[] head;
    public SkinData[] body;
    public float headScaleMultiplier = 1.2f;
}

[System.Serializable]
public class SkinData
{
    public Vector2 direction;
    public Sprite sprite;

}
