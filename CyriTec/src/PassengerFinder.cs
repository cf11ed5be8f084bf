/*
 * Detects characters entering and leaving a box volume given by this object's transform, using the
 * Character cell grid to limit which characters are tested. updateCells maps the eight corners of
 * the unit cube to world space and records every grid cell between their lowest and highest cell
 * coordinates; a static finder computes this only once, in onAwake. slowUpdate, scheduled in
 * onEnable, switches between two character sets. It refills the current set each tick and takes
 * each character it finds again out of the previous set. Characters not in the previous set fire
 * onEnter, and whatever is left in the previous set fires onExit.
 */
using System;
using UnityEngine;
using System.Collections.Generic;


public class PassengerFinder : GARRETRAMonoBehaviour
{
	[SerializeField]
	private bool staticFinder = true;

	private static Vector3[] _checkPoints = 
	{
		new Vector3(0.5f, 0.5f, 0.5f), new Vector3(0.5f, 0.5f, -0.5f),
		new Vector3(-0.5f, 0.5f, 0.5f), new Vector3(-0.5f, 0.5f, -0.5f),

		new Vector3(0.5f, -0.5f, 0.5f), new Vector3(0.5f, -0.5f, -0.5f),
		new Vector3(-0.5f, -0.5f, 0.5f), new Vector3(-0.5f, -0.5f, -0.5f),
	};

	private Action<GameObject> _onEnter;
	private Action<GameObject> _onExit;

	private Transform _trans;

	private List<int> _coveredCells = new List<int>(4);
	private int _currCharacterSet = 0;
	/// <summary>
	/// Double buffer indexed by _currCharacterSet; the other slot holds the previous tick's result.
	/// </summary>
	private HashSet<Character>[] _foundCharacters = { new HashSet<Character>(), new HashSet<Character>() };

	protected override void onAwake()
	{
		base.onAwake();
		_trans = base.transform;
		updateCells();
	}

	protected override void onEnable()
	{
		base.onEnable();
		InvokeRepeating(slowUpdate, 0.1f);
	}

	public HashSet<Character> getFoundCharacters()
	{
		return _foundCharacters[_currCharacterSet];
	}
	private HashSet<Character> getPrevFoundCharacters()
	{
		return _foundCharacters[(_currCharacterSet + 1) % 2];
	}

	public void registerOnEnter(Action<GameObject> del)
	{
		_onEnter += del;
	}

	public void unregisterOnEnter(Action<GameObject> del)
	{
		_onEnter -= del;
	}
	
	public void registerOnExit(Action<GameObject> del)
	{
		_onExit += del;
	}

	public void unregisterOnExit(Action<GameObject> del)
	{
		_onExit -= del;
	}
	
	private void updateCells()
	{
		int minX = int.MaxValue;
		int minZ = int.MaxValue;
		int maxX = int.MinValue;
		int maxZ = int.MinValue;

		for(int i=0; i<_checkPoints.Length; ++i)
		{
			Vector3 point = _trans.TransformPoint(_checkPoints[i]);
			int cellX, cellZ;
			Character.getCellCoordinates(point, out cellX, out cellZ);

			minX = Mathf.Min(minX, cellX);
			minZ = Mathf.Min(minZ, cellZ);

			maxX = Mathf.Max(maxX, cellX);
			maxZ = Mathf.Max(maxZ, cellZ);
		}

		_coveredCells.Clear();
		// Example: corners that fall in cells x 3..4 and z 7..7 give two indices, (3,7) and (4,7).
		for(int z=minZ; z<=maxZ; ++z)
		{
			for(int x=minX; x<=maxX; ++x)
			{
				_coveredCells.Add(Character.getCellIndex(x, z));
			}
		}
	}

	private void slowUpdate()
	{
		if (!staticFinder)
		{
			updateCells();
		}

		// Flipping the index makes the last tick's set the previous one; the new current set is
		// the one from two ticks ago, so it is cleared before use.
		_currCharacterSet = (_currCharacterSet + 1) % 2;
		getFoundCharacters().Clear();

		for (int i = 0; i < _coveredCells.Count; ++i)
		{
			HashSet<Character> charactersInCell = Character.getCellCharacter(_coveredCells[i]);
			if (charactersInCell == null) continue;

			foreach (var character in charactersInCell)
			{
				if (character == null) continue; // since the Character in the list are a uGARRETRAMonoBehaviours

				if (!isInsideVolume(character.getPosition())) continue;

				// Removing the character from the previous set marks it as still inside, so only
				// characters that have left remain there for the exit loop below.
				if (getPrevFoundCharacters().Contains(character))
				{
					getPrevFoundCharacters().Remove(character);
				}
				else if (_onEnter != null)
				{
					_onEnter.Execute(character.gameObject);
				}
				getFoundCharacters().Add(character);
			}
		}

		foreach (var character in getPrevFoundCharacters())
		{
			if (character != null && _onExit != null)
			{
				_onExit.Execute(character.gameObject);
			}
		}
	}

	public bool isInsideVolume(Vector3 point, float radius = 0.0f)
	{
		if(radius > 0)
		{
			// A positive radius moves the point toward this object's position by that distance, so
			// a sphere that partly overlaps the box can count as inside.
			point += radius * (_trans.position - point).normalized;
		}

		var localPos = _trans.InverseTransformPoint(point);
		// Only local x and z are tested, so the volume has no vertical limit; a local x or z of
		// exactly 0.5 still counts as inside.
		return HelperFunctions.abs(localPos.x) <= 0.5f && HelperFunctions.abs(localPos.z) <= 0.5f;
	}
}
