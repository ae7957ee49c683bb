/*
 * Surrounds the play grid with a one-cell ring of border objects at startup.
 */
using UnityEngine;

public class GenerateBorder : MonoBehaviour {
    [SerializeField] private GameObject borderPrefab;
    private int borderIndex;

    private void Start () {
        Generate();
    }

    private void Generate () {
        for (int y = -1; y < K.columnCount + 1; y++) {
            for (int x = -1; x < K.columnCount + 1; x++) {
                // Only ring cells at -1 or columnCount qualify. For a 5-wide grid that is 7×7 −
                // 5×5 = 24 borders, named Border_0 to Border_23.
                if (x == -1 || y == -1 || x == K.columnCount || y == K.columnCount) {
                    SpawnBorder(x, y);
                }
            }
        }
    }

    private void SpawnBorder (float x, float y) {
        Vector2 pos = new Vector2(Mathf.RoundToInt(x), Mathf.RoundToInt(y));
        GameObject border = Instantiate(borderPrefab, pos, Quaternion.identity, transform);
        border.name = "Border_" + borderIndex++;
    }
}
