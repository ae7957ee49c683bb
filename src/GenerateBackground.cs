/*
 * Lays out one background tile per grid cell at startup and indexes the tiles by cell, so other
 * code can reach the tile under a position.
 */
using System.Collections.Generic;
using UnityEngine;

public class GenerateBackground : MonoBehaviour
{
    public static GenerateBackground instance;
    [SerializeField] private Sprite tile;
    [SerializeField] private GameObject bgPrefab;

    private void Awake () {
        instance = this;
    }

    /// <summary>
    /// Keys run from (0,0) to (columnCount−1, columnCount−1) in whole units, which gives 25 entries
    /// when columnCount is 5.
    /// </summary>
    public Dictionary<Vector2, BGTile> bgTiles = new Dictionary<Vector2, BGTile>();

    private void Start () {
        for (int y = 0; y < K.columnCount; y++) {
            for (int x = 0; x < K.columnCount; x++) {
                Vector2 pos = new Vector2(x, y);

                GameObject bg = Instantiate(bgPrefab, pos, Quaternion.identity, transform);
                bg.GetComponent<SpriteRenderer>().sprite = tile;
                bgTiles.Add(pos, bg.GetComponent<BGTile>());
            }
        }
    }
}
