/*
 * Background cell that counts enemy deaths on it: each decrement of dieCount hides one of five
 * dots under tileCount. When the count reaches zero, the cell is scored as a block and a bound is
 * placed on it.
 */
using UnityEngine;
using DG.Tweening;

public class BGTile : MonoBehaviour {
    private int _dieCount = 5;
    [HideInInspector]
    public int dieCount {
        get {
            return _dieCount;
        }

        set {
            _dieCount = value;
            CountDots(value);
            if (value == 0) {
                GameManager.instance.BlockCreated();
                GenerateMainElements.instance.SpawnBound(transform.position.x, transform.position.y);
            }
        }
    }

    [SerializeField] Transform tileCount;

    private void CountDots (int count) {
        // Only counts 0 to 4 animate, so the 5 set in Start changes nothing. For count 3, dot 3
        // drops 0.1 and fades out over 0.2 s, then is disabled, and the row shifts to x = 2 ×
        // -0.0375 = -0.075.
        if (count < 5) {
            tileCount.GetChild(count).DOLocalMoveY(-0.1f, 0.2f);
            tileCount.GetChild(count).GetComponent<SpriteRenderer>().DOFade(0, 0.2f).OnComplete(() => {
                tileCount.GetChild(count).gameObject.SetActive(false);
            });
            tileCount.DOLocalMove(new Vector2((count - 1) * -0.0375f, 0), 0.2f);
        }
    }

    private void Start () {
        dieCount = 5;
    }
}
