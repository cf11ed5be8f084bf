/*
 * Keeps a flat list of objects and walks it in a coroutine. Each object gets the level for its
 * nearest source: the main camera when enabled and present, plus the additional transforms. Work
 * is rate-limited to about checksPerSecond through a fractional credit; when the credit runs out,
 * the loop yields a frame and earns more from that frame's deltaTime.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class GARRETRALodSystemSimple : GARRETRALodSystemBase
{
	public int checksPerSecond = 100;

	private List<ISASLodObject>	_objects = new List<ISASLodObject>();

	private float getMinDistanceSq(ISASLodObject obj)
	{
		var pos = obj.getPosition();
		// With no camera and no valid source the distance is float.MaxValue, which maps to the
		// highest level whose threshold is below it.
		float minDistSq = useMainCamAsLODSource && GARRETRACamera.main != null
							? Vector3.SqrMagnitude(GARRETRACamera.main.transform.position - pos)
							: float.MaxValue;
		for (int i = 0; i < additionalLODSources.Count; i++)
		{
			if (additionalLODSources[i] == null)
				continue;
			minDistSq = Mathf.Min(minDistSq, Vector3.SqrMagnitude(additionalLODSources[i].position - pos));
		}
		return minDistSq;
	}

	override protected void onEnable()
	{
		// A new routine is created only when none is held; onDisable drops the reference so a
		// later enable creates another.
		if (_loddingRoutine == null)
		{
			_loddingRoutine = loddingCo();
			StartCoroutine(_loddingRoutine);
		}
	}

	override protected void onDisable()
	{
		_loddingRoutine = null;
	}

	public override void registerObject(ISASLodObject obj)
	{
		if (obj == null)
			return;
		_objects.Add(obj);
	}

	public override void unregisterObject(ISASLodObject obj)
	{
		if (obj == null)
			return;
		_objects.Remove(obj);
	}

	private IEnumerator _loddingRoutine;
	private IEnumerator loddingCo()
	{
		float checksToDo = 0;
		while (true)
		{
			if (pause == true)
			{
				yield return null;
				continue;
			}
			for (int i = 0; i < _objects.Count; i++)
			{
				if (_objects[i] == null)
				{
					// Stepping i back after RemoveAt keeps the next object from being skipped.
					_objects.RemoveAt(i);
					i--;
					continue;
				}
				_objects[i].updateObject(getLODLevelFromRadialDist(getMinDistanceSq(_objects[i])));
				// Each object spends one unit of credit, and when the credit reaches zero the loop
				// yields before continuing.
				checksToDo--;
				if (checksToDo <= 0)
				{
					yield return null;

					// Destroyed extra sources are pruned during the pause, before distances are
					// measured again.
					additionalLODSources.RemoveAll(x => x == null);

					// At 100 checks per second and a 0.02 s frame, 2 checks are earned per frame.
					// The cap at the object count stops a long frame from buying more than one
					// full pass.
					checksToDo += checksPerSecond * Time.deltaTime;
					if (checksToDo > _objects.Count)
						checksToDo = _objects.Count;
				}
			}
			// Yields when the list is empty, so the outer loop does not spin without giving up the
			// frame.
			if (_objects.Count <= 0)
				yield return null;
		}
	}

	public override void forceCompleteUpdate()
	{
		for (int i = 0; i < _objects.Count; i++)
		{
			if (_objects[i] == null)
				continue;
			_objects[i].updateObject(getLODLevelFromRadialDist(getMinDistanceSq(_objects[i])));
		}
	}

	public override void forceLodLevelOnAllObjects(int lodLevel)
	{
		for (int i = 0; i < _objects.Count; i++)
		{
			if (_objects[i] == null)
				continue;
			_objects[i].updateObject(lodLevel);
		}
	}
}
