/*
 * Asset data for one enemy kind: its sprites, behaviour flags and hit directions, all read by
 * _EnemyControl.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "New Enemy", menuName = "Enemy")]
public class Enemy : ScriptableObject
{
    public Color spriteColor;
    public Sprite bgSprite;
    public Sprite upSprite;
    public Sprite downSprite;
    public Sprite leftSprite;
    public Sprite rightSprite;
    public bool move;
    public bool push;
    public bool rotationMovement;
    public bool attack;

    /// <summary>
    /// The length of this array picks the rotation and movement rules in _EnemyControl.
    /// </summary>
    public HitDir[] hitDirs;
}
