/*
 * Moves the player one grid cell per swipe and drives each turn through listener events. A move
 * first checks for a border. It then either knocks out an enemy in the way without changing cell,
 * or tweens to the next cell after reporting the old cell freed and the new one taken. Once either
 * finishes and one frame passes, PostPush applies one recorded push: the chosen enemy and the
 * player shift along its direction, or the player dies. Push entries are cleared at the start of
 * every move.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class Player : MonoBehaviour {

	[Header("Debugger")]
	[SerializeField] private bool debug;
	[SerializeField] private Vector2 debugPosition;
	[Header("----------------------------")]

	[Space]
	[SerializeField] private LayerMask borderMask;

	/// <summary>
	/// These delegates are null until something subscribes, so they are checked before firing.
	/// </summary>
	System.Action OnStartMoving;
	System.Action OnDoneMoving;

	System.Action<Vector2> OnOccupyPosition;
	System.Action<Vector2> OnUnOccupyPosition;

	System.Action OnMoveStartPerformAction;
	System.Action OnMoveDonePerformAction;

	[HideInInspector] public Vector2 targetPosition;
	[SerializeField] private Color spriteColor;
	[SerializeField] private GameObject deathExplodePrefab;

	/// <summary>
	/// Each entry holds the keys enemy, targetDir and death, written by Push and read by PostPush.
	/// </summary>
	List<Dictionary<string, object>> pushingEnemies = new List<Dictionary<string, object>>();

	public void AddOnMoveStartListener(System.Action _OnStartMoving)
	{
		OnStartMoving += _OnStartMoving;
	}

	public void AddOnMoveDoneListener(System.Action _OnDoneMoving)
	{
		OnDoneMoving += _OnDoneMoving;
	}

	public void RemoveStartMoveListener(System.Action _OnStartMoving)
	{
		OnStartMoving -= _OnStartMoving;
	}

	public void RemoveDoneMoveListener(System.Action _OnDoneMoving)
	{
		OnDoneMoving -= _OnDoneMoving;
	}

	public void AddOnPositionOccupyListener(System.Action<Vector2> _OnOccupyPosition)
	{
		OnOccupyPosition += _OnOccupyPosition;
	}

	public void AddOnPositionUnOccupyListener(System.Action<Vector2> _OnUnOccupyPosition)
	{
		OnUnOccupyPosition += _OnUnOccupyPosition;
	}

	public void AddOnMoveStartPerformAction(System.Action _OnMoveStartPerformAction)
	{
		OnMoveStartPerformAction += _OnMoveStartPerformAction;
	}

	public void RemoveOnMoveStartPerformAction(System.Action _OnMoveStartPerformAction)
	{
		OnMoveStartPerformAction -= _OnMoveStartPerformAction;
	}

	public void AddOnMoveDonePerformAction(System.Action _OnMoveDonePerformAction)
	{
		OnMoveDonePerformAction += _OnMoveDonePerformAction;
	}

	public void RemoveOnMoveDonePerformAction(System.Action _OnMoveDonePerformAction)
	{
		OnMoveDonePerformAction -= _OnMoveDonePerformAction;
	}

	//--------------------------

	private void Start()
	{
		FindObjectOfType<SwipeCatch>().AddOnSwipe(OnSwipe);
		if(!debug)
		{
			// Integer Random.Range excludes the maximum, so both coordinates fall in 0 to
			// columnCount-1. With columnCount 4 the start is one of 16 cells.
			transform.position = new Vector2(UnityEngine.Random.Range(0, K.columnCount), UnityEngine.Random.Range(0, K.columnCount));
		}
		else transform.position = debugPosition;

		// Reports the starting cell as occupied and runs the move-done actions once, as if a move
		// had just finished.
		if(OnOccupyPosition != null) OnOccupyPosition(transform.position);
		if(OnMoveDonePerformAction != null) OnMoveDonePerformAction();
	}

	private void OnSwipe(SwipeControl.SWIPE_DIRECTION iDirection)
	{
		// transform.up and transform.right are unit directions that follow the player's rotation.
		if(iDirection == SwipeControl.SWIPE_DIRECTION.SD_UP) Move(transform.up);
		if(iDirection == SwipeControl.SWIPE_DIRECTION.SD_DOWN) Move(-transform.up);
		if(iDirection == SwipeControl.SWIPE_DIRECTION.SD_LEFT) Move(-transform.right);
		if(iDirection == SwipeControl.SWIPE_DIRECTION.SD_RIGHT) Move(transform.right);
	}

	private void Move(Vector3 moveDir)
	{
		ResetPush();

		// targetPosition is updated even when the border check below cancels the move.
		targetPosition = transform.position + moveDir;
		// Both rays reach one unit, exactly the next cell.
		RaycastHit2D[] hits = Physics2D.RaycastAll(transform.position, moveDir, 1f);

		bool border = Physics2D.Raycast(transform.position, moveDir, 1f, borderMask);
		if(border) return;
		
		foreach (RaycastHit2D hit in hits)
		{
			// The first enemy hit ends the move. The player bumps 0.2 units toward it over 0.05 s
			// and returns over 0.02 s, then the enemy dies and the turn events fire with no occupy
			// or unoccupy change.
			if(hit.collider.tag == K.Tag.Enemy) 
			{
				Vector3 originalPos = transform.position;
				CameraControl.instance.Shake();
				hit.collider.GetComponent<_EnemyControl>().DieAnimation();
				transform.DOMove((transform.position + moveDir * 0.2f), 0.05f).OnComplete(()=>
				{
					transform.DOMove(originalPos, 0.02f).OnComplete(()=>
					{
						hit.collider.GetComponent<_EnemyControl>().Die();

						if(OnMoveStartPerformAction != null) OnMoveStartPerformAction();

						if(OnDoneMoving != null) OnDoneMoving();

						if(OnMoveDonePerformAction != null) OnMoveDonePerformAction();

						StartCoroutine(DelayFrame(1, ()=>
						{
							PostPush();
						}));
					});
				});
				return;
			}
		}

		SoundManager.instance.MoveSound();
		if(OnStartMoving != null) OnStartMoving();

		// The old cell is freed and the target claimed before the tween starts, so listeners see
		// the new layout during the 0.2 s move.
		if(OnUnOccupyPosition != null) OnUnOccupyPosition(transform.position);

		if(OnMoveStartPerformAction != null) OnMoveStartPerformAction();

		if(OnOccupyPosition != null) OnOccupyPosition(transform.position + moveDir);

		transform.DOMove((transform.position + moveDir), 0.2f).OnComplete(()=>
		{
			if(OnDoneMoving != null) OnDoneMoving();
			if(OnMoveDonePerformAction != null) OnMoveDonePerformAction();
			// Waiting one frame lets entries added through Push by the move-done listeners reach
			// the list before PostPush reads it.
			StartCoroutine(DelayFrame(1, ()=>
			{
				PostPush();
			}));
		});
	}

	private void ResetPush()
	{
		pushingEnemies.Clear();
	}

	public void Push(_EnemyControl enemy, Vector3 targetDir, bool death)
	{
		Dictionary<string, object> data = new Dictionary<string, object>();
		data.Add("enemy", enemy);
		data.Add("targetDir", targetDir);
		data.Add("death", death);

		pushingEnemies.Add(data);
	}

	private void PostPush()
	{
        Dictionary<string, object> data = new Dictionary<string, object>();
		// Picks the first entry whose death is false; if every entry is a death entry, the last
		// one is kept. For [death, push, death] the second entry is used, and an empty list leaves
		// data empty so nothing happens.
		foreach (var register in pushingEnemies)
		{
			data = register;
			if(!(bool)register["death"]) break;
		}

		if(data != null && data.Count > 0)
		{
			_EnemyControl enemy = (_EnemyControl)data["enemy"];
			Vector3 targetDir = (Vector3)data["targetDir"];
			bool death = (bool)data["death"];

			// The enemy's old cell is freed and the cell one step along targetDir is claimed
			// before its 0.2 s tween.
			if(OnUnOccupyPosition != null) OnUnOccupyPosition(enemy.transform.position);
			if(OnOccupyPosition != null) OnOccupyPosition(enemy.transform.position + targetDir);
			
			enemy.transform.DOMove((enemy.transform.position + targetDir), 0.2f);

			if(!death)
			{
				if(OnStartMoving != null) OnStartMoving();
				if(OnOccupyPosition != null) OnOccupyPosition(transform.position + targetDir);
				transform.DOMove((transform.position + targetDir), 0.2f).OnComplete(()=>
				{
					if(OnDoneMoving != null) OnDoneMoving();
				});
			}
			else
			{
				// A death entry plays the explosion and removes the player instead of moving it.
				DieAnimation();
				Die();
			}
		}
	}

	public void DieAnimation()
	{
		SoundManager.instance.DieSound();
		GameObject obj = Instantiate(deathExplodePrefab, transform.position, Quaternion.identity);

		for (int i = 0; i < obj.transform.childCount; i++)
		{
			Transform child = obj.transform.GetChild(i);
			// Each child of the explosion prefab needs a ParticleSystem, whose start color is set
			// to spriteColor.
			var main = child.GetComponent<ParticleSystem>().main;
			main.startColor = spriteColor;
		}
	}

	public void Die()
	{
        Debug.Log("Player Death");
		GameManager.instance.PlayerDead();
        // Frees the player's cell before the object is destroyed.
        OnUnOccupyPosition(transform.position);
        Destroy(this.gameObject);
	}

	private IEnumerator Delay (float delay, System.Action OnComplete = null) 
	{
		yield return new WaitForSeconds(delay);
		if(OnComplete != null) OnComplete();
	}

	/// <summary>
	/// Waits until the end of numFrames frames, then calls OnComplete if one was given.
	/// </summary>
	private IEnumerator DelayFrame (int numFrames = 1, System.Action OnComplete = null) 
	{
		for (int i = 0; i < numFrames; i++)
		{
			yield return new WaitForEndOfFrame();
		}
		if(OnComplete != null) OnComplete();
	}
}
