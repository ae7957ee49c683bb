/*
 * Spawns enemies after each player move and places bounds on finished cells. Awake loads the enemy
 * types and Start hooks the player's move events. Each finished move schedules a spawn three
 * frame-ends later at a random free cell taken from PositionManager. The newest enemy cannot
 * attack until the next player move starts or another enemy spawns. Debug mode instead spawns
 * chosen types at one fixed cell, up to a set count.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GenerateMainElements : MonoBehaviour {
    public static GenerateMainElements instance;

    [Header ("Debugger")]
    [SerializeField] private bool debug;
    [SerializeField] private bool generateFirst;
    [SerializeField] private int generateNumOfEnemies;
    [SerializeField] private Enemy[] debugEnemies;
    [SerializeField] private Vector2 spawnPosition;
    private int numEnemies;
    private bool firstDone;

    [Header ("----------------------------")]
    [Space]
    [SerializeField] private Object[] enemies;
    [SerializeField] private GameObject enemyPrefab;
    [SerializeField] private GameObject boundPrefab;
    private int spawnedEnemyIndex;

    [SerializeField] LayerMask playerMask;
    [SerializeField] LayerMask notPlayerMask;

    private Player player;
    private _EnemyControl lastEnemy;

    private void Awake () {
        instance = this;
        // Replaces the inspector list with every Enemy asset in a Resources folder named Enemies.
        enemies = Resources.LoadAll("Enemies", typeof(Enemy));
    }

    private void Start () {
        player = FindObjectOfType<Player>();
        player.AddOnMoveStartPerformAction(OnPlayerMoveStartPerformAction);
        player.AddOnMoveDonePerformAction(OnPlayerMoveDonePerformAction);
    }

    private void OnPlayerMoveStartPerformAction () {
        if (lastEnemy != null)
            lastEnemy.canAttackPlayer = true;
    }

    private void OnPlayerMoveDonePerformAction () {
        if (!debug) {
            StartCoroutine(DelayFrame(3, () => {
                SpawnEnemy();
            }));
        } else {
            // Without generateFirst, the first finished move spawns nothing, and numEnemies caps
            // how many debug spawns are made.
            if (generateFirst || firstDone) {
                if (numEnemies < generateNumOfEnemies) {
                    StartCoroutine(DelayFrame(3, () => {
                        SpawnEnemyDebugger();
                    }));
                }
            }
            firstDone = true;
        }
    }

    private void SpawnEnemy () {
        // The integer Range excludes its upper bound, so any loaded type can be picked.
        int randomIndex = UnityEngine.Random.Range(0, enemies.Length);

        GameObject go = Instantiate(enemyPrefab, PositionManager.instance.RandomAvailablePosition(), Quaternion.identity, transform);
        go.name = "Enemy_" + spawnedEnemyIndex++;
        _EnemyControl enemy = go.GetComponent<_EnemyControl>();
        enemy.type = enemies[randomIndex] as Enemy;
        // The new enemy starts unarmed while the previous one is armed here; this one is armed
        // when the player next starts a move.
        enemy.canAttackPlayer = false;

        if (lastEnemy != null)
            lastEnemy.canAttackPlayer = true;

        lastEnemy = enemy;


        // PositionManager receives the enemy after its type is set but before its Start runs.
        PositionManager.instance.NewEnemySpawned(enemy);
    }

    private void SpawnEnemyDebugger () {
        // When the fixed cell is taken, the spawn is skipped and not counted.
        if (PositionManager.instance.IsPositionAvailable(spawnPosition) == false) {
            Debug.Log ("Position not available");
            return;
        }
        numEnemies++;

        int randomIndex = UnityEngine.Random.Range(0, debugEnemies.Length);

        GameObject go = Instantiate(enemyPrefab, spawnPosition, Quaternion.identity, transform);
        go.name = "Enemy_" + spawnedEnemyIndex++;
        _EnemyControl enemy = go.GetComponent<_EnemyControl>();
        enemy.type = debugEnemies[randomIndex];
        enemy.canAttackPlayer = false;

        if (lastEnemy != null)
            lastEnemy.canAttackPlayer = true;

        lastEnemy = enemy;

        PositionManager.instance.NewEnemySpawned(enemy);
    }

    public void SpawnBound (float x, float y) {
        // Rounds to the cell so the removed position matches grid keys, while the name keeps the
        // raw coordinates.
        Vector2 pos = new Vector2(Mathf.RoundToInt(x), Mathf.RoundToInt(y));
        GameObject go = Instantiate(boundPrefab, pos, Quaternion.identity, transform);
        go.name = "Bound_" + x + "_" + y;
        PositionManager.instance.RemovePosition(pos);
    }

    private IEnumerator DelayFrame(int numFrames = 1, System.Action OnComplete = null) {
        // Waits for numFrames frame-ends, then calls OnComplete; with 3, the callback runs after
        // the third frame-end.
        for (int i = 0; i < numFrames; i++) {
            yield return new WaitForEndOfFrame();
        }
        if (OnComplete != null)
            OnComplete();
    }

    /// <summary>
    /// Waits delay seconds of scaled time, then calls OnComplete.
    /// </summary>
    private IEnumerator Delay(float delay, System.Action OnComplete) {
        yield return new WaitForSeconds(delay);
        if (OnComplete != null)
            OnComplete();
    }
}
