/*
 * Controls one enemy on the grid. Setting type builds one indicator per hit direction, and Start
 * announces the spawn cell, scales the enemy in and picks a random facing. On each player move,
 * OnPlayerMoveDone checks for an attack first. OnPlayerMoveDonePerformAction then tries to rotate,
 * else push, else step, with attackedPlayer carrying the result between the two. Cells are claimed
 * and freed only through the occupy listeners, and Die frees the cell and drops the player
 * subscriptions.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using System;

public class _EnemyControl : MonoBehaviour {
    [SerializeField ] private Enemy _type;
    public Enemy type {
        get {
            return _type;
        }
        // Init uses Dictionary.Add, so type can be set only once per instance, and only after
        // Awake has filled directions.
        set {
            _type = value;
            Init();
        }
    }
    private Player player;

    [SerializeField] private SpriteRenderer bgGFX;
    [SerializeField] private Transform directionGFX;

    [SerializeField] LayerMask playerMask;
    [SerializeField] LayerMask notPlayerMask;

    /// <summary>
    /// A rounded z of 0, 360 (through % 360) or 180 means the hit axis is vertical; 90 and 270 mean
    /// it is horizontal.
    /// </summary>
    private bool isVertical {
        get {
            if (Mathf.RoundToInt(transform.localRotation.eulerAngles.z) % 360 == 0 || Mathf.RoundToInt(transform.localRotation.eulerAngles.z) == 180)
                return true;
            else
                return false;
        }
    }

    private bool attackedPlayer;
    public bool canAttackPlayer;

    /// <summary>
    /// Odd hit counts (1 or 3) may face any of four ways, exactly two may face 0 or 90, and other
    /// counts keep the prefab's rotation.
    /// </summary>
    private float[] rotationForOdds = new float[] { 0, 90, 180, 270 };
    private float[] rotationForEvens = new float[] { 0, 90 };

    /// <summary>
    /// Local z angle for each hit direction, counterclockwise, so 90 turns up into left.
    /// </summary>
    private Dictionary<HitDir, float> directions = new Dictionary<HitDir, float>();
    private List<SpriteRenderer> directionsSR = new List<SpriteRenderer>();
    /// <summary>
    /// Keyed by an indicator's world z angle, rounded and taken mod 360.
    /// </summary>
    private Dictionary<float, Sprite> directionSprite = new Dictionary<float, Sprite>();

    private Action<Vector2> OnOccupyPosition;
    public void AddOnOccupyPositionListener(Action<Vector2> _OnOccupyPosition) { OnOccupyPosition += _OnOccupyPosition; }
    private Action<Vector2> OnUnOccupyPosition;
    public void AddOnUnOccupyPositionListener(Action<Vector2> _OnUnOccupyPosition) { OnUnOccupyPosition += _OnUnOccupyPosition; }

    [SerializeField] GameObject deathExplodePrefab;

    private void Awake () {
        // Awake runs during Instantiate, before the type setter, so directions is ready for Init.
        player = FindObjectOfType<Player>();
        if (player != null) {
            player.AddOnMoveDoneListener(OnPlayerMoveDone);
            player.AddOnMoveDonePerformAction(OnPlayerMoveDonePerformAction);
        }

        directions.Add(HitDir.Up, 0);
        directions.Add(HitDir.Left, 90);
        directions.Add(HitDir.Down, 180);
        directions.Add(HitDir.Right, 270);
    }

    private void Init () {
        bgGFX.sprite = type.bgSprite;

        directionSprite.Add(0, type.upSprite);
        directionSprite.Add(180, type.downSprite);
        directionSprite.Add(90, type.leftSprite);
        directionSprite.Add(270, type.rightSprite);

        CreateDirectionGFX();
    }

    private void RotateDirectionSprites () {
        foreach (SpriteRenderer sr in directionsSR) {
            // Picks each indicator's sprite from where it points in world space. With the enemy at
            // 90, the Up child points at 90 and shows leftSprite, and the Right child at 270 + 90
            // = 360 → 0 shows upSprite.
            sr.sprite = directionSprite[Mathf.RoundToInt(sr.transform.rotation.eulerAngles.z) % 360];
        }
    }

    /// <summary>
    /// Indicators are created without sprites; Start fills them once the random facing is set.
    /// </summary>
    private void CreateDirectionGFX () {
        foreach (HitDir hitDir in type.hitDirs) {
            GameObject go = new GameObject();
            SpriteRenderer sr = go.AddComponent(typeof(SpriteRenderer)) as SpriteRenderer;
            sr.sortingOrder = 2;
            go.name = hitDir.ToString();
            go.transform.SetParent(directionGFX);
            go.transform.localPosition = Vector2.zero;
            go.transform.localRotation = Quaternion.Euler(0, 0, directions[hitDir]);
            directionsSR.Add (sr);
        }
    }

    private void Start () {
        // Listeners added before Start receive the spawn cell.
        if (OnOccupyPosition != null)
            OnOccupyPosition(transform.position);

        transform.localScale = Vector2.zero;
        transform.DOScale(new Vector3(1, 1, 1), 0.2f);

        if (type.hitDirs.Length % 2 != 0) {
            transform.localRotation = Quaternion.Euler(0, 0, rotationForOdds[UnityEngine.Random.Range(0, rotationForOdds.Length)]);
        } else if (type.hitDirs.Length == 2) {
            transform.localRotation = Quaternion.Euler(0, 0, rotationForEvens[UnityEngine.Random.Range(0, rotationForEvens.Length)]);
        }

        // Keeps the background upright while the parent is turned.
        bgGFX.transform.rotation = Quaternion.identity;

        RotateDirectionSprites ();
    }

    private void OnPlayerMoveDone () {
        attackedPlayer = false;
        // Only an armed enemy whose type attacks can strike, and the flag is reset on every move.
        if (type.attack && canAttackPlayer) {
            attackedPlayer = Attack();
        }
    }

    private void OnPlayerMoveDonePerformAction () {
        // This depends on OnPlayerMoveDone having already run for the same move.
        if (attackedPlayer)
            return;

        bool isGonnaRotate = false;
        if (type.rotationMovement) {
            isGonnaRotate = Rotate();
        }
        // Rotate, push and move are exclusive, because a turn or a push uses up this move's
        // action.
        if (isGonnaRotate)
            return;

        bool isGonnaPush = false;
        if (type.push) {
            isGonnaPush = Push();
        }
        if (isGonnaPush)
            return;

        if (type.move) {
            Move();
        }
    }

    private bool Attack () {
        bool attack = false;

        Vector3[] hitDirs = HitDirs();

        foreach (Vector3 dir in hitDirs) {
            // Probes one unit along each hit direction; the first hit ends the loop, so at most
            // one attack happens.
            if (Physics2D.Raycast(transform.position, dir, 1, playerMask)) {
                Vector3 originalPos = transform.position;
                CameraControl.instance.Shake();
                player.DieAnimation();
                // Lunges 0.2 units in 0.05 s, springs back in 0.02 s, and only then kills the
                // player.
                transform.DOMove(transform.position + (dir * 0.2f), 0.05f).OnComplete(() => {
                    transform.DOMove(originalPos, 0.02f).OnComplete (() => {
                        player.Die();
                    });
                });

                attack = true;
                break;
            }
        }

        return attack;
    }

    private bool Rotate () {
        // Faces the player along the larger axis of the cell difference. Diff (2,-1) gives 270 and
        // (0,3) gives 0. Ties use x, so (1,1) gives 270 and (0,0) gives 90.
        Vector2 diff = Diff();
        float zRotation = Mathf.RoundToInt(transform.localRotation.eulerAngles.z);

        if (Mathf.Abs(diff.x) > Mathf.Abs(diff.y)) {
            zRotation = diff.x > 0 ? 270 : 90;
        } else if (Mathf.Abs(diff.y) > Mathf.Abs(diff.x)) {
            zRotation = diff.y > 0 ? 0 : 180;
        } else {
            zRotation = diff.x > 0 ? 270 : 90;
        }

        // Returns false when already facing that way, so push or move can still run. Otherwise the
        // turn uses the action, the indicator sprites refresh when it finishes, and the background
        // counter-rotates.
        if (Mathf.RoundToInt(transform.localRotation.eulerAngles.z) % 360 == Mathf.RoundToInt(zRotation)) {
            return false;
        } else {
            transform.DOLocalRotate(new Vector3(0, 0, zRotation), 0.2f, RotateMode.Fast).OnComplete(RotateDirectionSprites);
            bgGFX.transform.DORotate(Vector3.zero, 0.2f, RotateMode.Fast);
            return true;
        }
    }

    private bool Push () {
        bool push = false;

        Vector3[] hitDirs = HitDirs();
        Vector3 pushDir = Vector3.zero;
        foreach (Vector3 dir in hitDirs) {
            if (Physics2D.Raycast(transform.position, dir, 1, playerMask)) {
                push = true;
                pushDir = dir;
                break;
            }
        }

        if (push) {
            // A two-unit ray against non-player layers decides the flag passed to Player for the
            // push direction.
            if (Physics2D.Raycast(transform.position, pushDir, 2, notPlayerMask)) {
                player.Push(this, pushDir, true);
            } else {
                player.Push(this, pushDir, false);
            }
        }


        return push;
    }

    private void Move () {
        Vector3 dir = Vector3.zero;
        Vector2 diff = Diff();

        // One hit direction steps forward regardless of the player. Two step along their own axis
        // toward the player, or not at all when level with it. Four prefer the vertical
        // difference, so diff (3,-1) steps down. Any other count leaves dir at zero.
        if (type.hitDirs.Length == 1) {
            dir = transform.up;
        } else if (type.hitDirs.Length == 2) {
            if (isVertical) {
                if (diff.y < 0) {
                    dir = -Vector3.up;
                } else if (diff.y > 0) {
                    dir = Vector3.up;
                }
            } else {
                if (diff.x > 0) {
                    dir = Vector3.right;
                } else if (diff.x < 0) {
                    dir = -Vector3.right;
                }
            }
        } else if (type.hitDirs.Length == 4) {
            if (diff.y > 0) {
                dir = Vector3.up;
            } else if (diff.y < 0) {
                dir = -Vector3.up;
            } else if (diff.x > 0) {
                dir = Vector3.right;
            } else if (diff.x < 0) {
                dir = -Vector3.right;
            }
        }

        Vector2 targetPosition = transform.position + dir;

        // The cell is freed before the wait and claimed again if the target is taken, so the enemy
        // ends up holding exactly one cell.
        if (OnUnOccupyPosition != null)
            OnUnOccupyPosition(transform.position);

        // The availability check runs two frame-ends later.
        StartCoroutine (DelayFrame(2, () => {
            if (PositionManager.instance.IsPositionAvailable(targetPosition)) {
                if (OnOccupyPosition != null)
                    OnOccupyPosition(targetPosition);

                transform.DOMove(targetPosition, 0.2f);

            } else {
                if (OnOccupyPosition != null)
                    OnOccupyPosition(transform.position);
            }
        }));
    }

    public void Die () {
        if (OnUnOccupyPosition != null)
            OnUnOccupyPosition(transform.position);
        GameManager.instance.EnemyDeath();
        // The rounded position must be a cell present in bgTiles, and the tile there loses one
        // count.
        GenerateBackground.instance.bgTiles[new Vector2(Mathf.RoundToInt(transform.position.x), Mathf.RoundToInt(transform.position.y))].dieCount--;
        // Unsubscribing stops the player from calling into the destroyed enemy.
        player.RemoveDoneMoveListener(OnPlayerMoveDone);
        player.RemoveOnMoveDonePerformAction(OnPlayerMoveDonePerformAction);
        Destroy(gameObject);
    }

    public void DieAnimation () {
        SoundManager.instance.DieSound();
        GameObject effect = Instantiate(deathExplodePrefab, transform.position, Quaternion.identity);
        // Every child of the effect needs a ParticleSystem component, and each one is tinted with
        // the type's colour.
        for (int i = 0; i < effect.transform.childCount; i++) {
            Transform tr = effect.transform.GetChild(i);
            var main = tr.GetComponent<ParticleSystem>().main;
            main.startColor = type.spriteColor;
        }
    }

    /// <summary>
    /// Converts the type's hit directions into world vectors for the current rotation, keeping
    /// their order.
    /// </summary>
    private Vector3[] HitDirs () {
        Vector3[] allDirs = new Vector3[type.hitDirs.Length];

        for (int i = 0; i < type.hitDirs.Length; i++) {
            if (type.hitDirs[i] == HitDir.Up) {
                allDirs[i] = transform.up;
            } else if (type.hitDirs[i] == HitDir.Down) {
                allDirs[i] = -transform.up;
            } else if (type.hitDirs[i] == HitDir.Left) {
                allDirs[i] = -transform.right;
            } else if (type.hitDirs[i] == HitDir.Right) {
                allDirs[i] = transform.right;
            }
        }

        return allDirs;
    }

    private Vector2 Diff () {
        Vector2 playerPos = player.transform.position;
        // Both positions are rounded to cells, so a player mid-tween at (2.6, 1) against an enemy
        // at (1, 1) gives (2, 0).
        int posX = Mathf.RoundToInt(playerPos.x) - Mathf.RoundToInt(transform.position.x);
        int posY = Mathf.RoundToInt(playerPos.y) - Mathf.RoundToInt(transform.position.y);

        return new Vector2(posX, posY);
    }

    /// <summary>
    /// Waits delay seconds, then calls OnComplete if one is given.
    /// </summary>
    private IEnumerator Delay(float delay, Action OnComplete = null) {
        yield return new WaitForSeconds(delay);
        if (OnComplete != null)
            OnComplete();
    }

    /// <summary>
    /// Yields numFrames end-of-frame waits before calling OnComplete.
    /// </summary>
    private IEnumerator DelayFrame(int numFrames = 1, Action OnComplete = null) {
        for (int i = 0; i < numFrames; i++) {
            yield return new WaitForEndOfFrame();
        }
        if (OnComplete != null)
            OnComplete();
    }
}
