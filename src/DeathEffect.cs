/*
 * Removes its object two seconds after it starts, through a delayed Die call.
 */
using UnityEngine;

public class DeathEffect : MonoBehaviour {
	void Start () {
        Invoke("Die", 2f);
	}

    private void Die () {
        Destroy(gameObject);
    }
}
