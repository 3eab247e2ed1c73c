/*
 * Records a turn point and the corner direction body pieces take there.
 */
using UnityEngine;

[System.Serializable]
public class BendData
{
    public Vector3 position;
    public Vector2 direction;

}
