/*
 * Keeps the list of free grid cells, filled with every cell at Awake. Occupy and unoccupy events
 * from the player, and from each enemy registered through NewEnemySpawned, keep the list current.
 * When an occupy event empties the list, the game is reported won.
 */
using System.Collections.Generic;
using UnityEngine;

public class PositionManager : MonoBehaviour {


	public static PositionManager instance;
	
	Player player;
	List<Vector2> availablePositions = new List<Vector2>();
	

	private void Awake() 
	{
		// Runs in Awake so the player's subscriptions exist before Player.Start reports its
		// starting cell; a Player must already be in the scene.
		instance = this;
		SetAvailablePositions();
		player = FindObjectOfType<Player>();
		player.AddOnPositionOccupyListener(OnPositionOccupied);
		player.AddOnPositionUnOccupyListener(OnPositionUnOccupied);
	}

	private void OnPositionOccupied(Vector2 position)
	{
		RemovePosition(position);
		if(availablePositions.Count == 0)
		{
			GameManager.instance.GameWon();
		}
	}

	private void OnPositionUnOccupied(Vector2 position)
	{
		// Added without a duplicate check, while RemovePosition removes only one matching entry.
		availablePositions.Add(position);
	}
	

	private void SetAvailablePositions() 
	{
		for (int i = 0; i < K.columnCount; i++)
		{
			for (int j = 0; j < K.columnCount; j++)
			{
				// With columnCount 4 this adds 16 cells, (0,0) through (3,3).
				availablePositions.Add(new Vector2(j, i));
			}
		}	
	}

	public void RemovePosition(Vector2 position)
	{
		foreach (Vector2 pos in availablePositions)
		{
			if(pos == position)
			{
				// Breaking right after Remove stops the loop from continuing over the changed
				// list.
				availablePositions.Remove(pos);
				break;
			}
		}
	}

	public void NewEnemySpawned(_EnemyControl enemy)
	{
		enemy.AddOnOccupyPositionListener(OnPositionOccupied);
		enemy.AddOnUnOccupyPositionListener(OnPositionUnOccupied);
	}

	public Vector2 RandomAvailablePosition()
	{
		// Picks any free cell with equal chance; the list must not be empty.
		return availablePositions[Random.Range(0, availablePositions.Count)];
	}

	public bool IsPositionAvailable(Vector2 position)
	{
		bool avail = false;
		foreach (Vector2 pos in availablePositions)
		{
			if(pos == position) 
			{
				avail = true;
				break;
			}
		}

		return avail;
	}
}
