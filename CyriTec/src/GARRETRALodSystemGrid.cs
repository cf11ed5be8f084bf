/*
 * Assigns LOD levels by square-ring cell distance on an XZ grid centred on the main camera's cell.
 * Each registered object is filed under the cells of its box corners, with maps in both
 * directions. When the camera enters a new cell, each LodLevel recomputes its ring at that level's
 * cell distance and queues the cells that crossed it. A coroutine then spends a per-step budget
 * updating queued cells, outermost level first. Each object updates at most once per centre, and
 * forceCompleteUpdate re-centres and refreshes every occupied cell.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class GARRETRALodSystemGrid : GARRETRALodSystemBase
{
	//-------------------------------------------------------------

	public float cellSize = 30.0f;
	/// <summary>
	/// Budget per coroutine step. Each cell costs one ticket plus one per object it updates.
	/// </summary>
	public int updatesPerFrame = 10;

	/// <summary>
	/// Holds the cell-to-objects and object-to-cells maps, which registerObject and
	/// unregisterObject keep in step.
	/// </summary>
	private Dictionary<int, HashSet<LodObjectInfo>>	_cell2Obj = new Dictionary<int, HashSet<LodObjectInfo>>();
	private Dictionary<ISASLodObject, List<int>>	_obj2Cell = new Dictionary<ISASLodObject, List<int>>();

	private List<LodLevel>	_lodLevels     = new List<LodLevel>(8);
	private Pair<int, int>	_centerCell    = new Pair<int, int>();
	private HashSet<int>	_updatedCells  = new HashSet<int>();
	/// <summary>
	/// Objects already updated since the last centre change. An object filed in several cells is
	/// therefore updated only once.
	/// </summary>
	private HashSet<LodObjectInfo>	_updatedObjects = new HashSet<LodObjectInfo>();
	private IEnumerator		_process;

	//-------------------------------------------------------------

	private static int mapCoord(int n)
	{
		// Maps ints onto non-negatives so they can be packed: 0→0, 1→2, -1→1, -2→3.
		n *= 2;
		if (n < 0)
			n = -n - 1;
		return n;
	}
	/// <summary>
	/// Reverses mapCoord; odd 3 gives (-4)/2 = -2 and even 2 gives 1.
	/// </summary>
	private static int invMapCoord(int n)
	{
		if (n % 2 == 0)
			return n / 2;
		return (-n - 1) / 2;
	}

	public static int getCellIndex(int x, int y)
	{
		x = mapCoord(x);
		y = mapCoord(y);
		// Packs mapped x above bit 16 and mapped y in the low 16 bits, so (1,-1) becomes
		// (2<<16)|1. Decoding round-trips only while mapped y stays below 65536.
		return (x << 16) | y;
	}

	public static void getCellCoordinates(int index, out int x, out int y)
	{
		x = index >> 16;
		y = index & 0xFFFF;
		x = invMapCoord(x);
		y = invMapCoord(y);
	}

	public void getCellCoordinates(Vector3 pos, out int x, out int y)
	{
		// Flooring sends negative positions to negative cells; with cellSize 30, x = -1 lands in
		// cell -1, not 0.
		x = Mathf.FloorToInt(pos.x / cellSize);
		y = Mathf.FloorToInt(pos.z / cellSize);
	}

	public Vector3 getCellCenter(int index)
	{
		int x, y;
		getCellCoordinates(index, out x, out y);
		// Cell centres lie on y = 0, since the grid covers only X and Z.
		return new Vector3((x + 0.5f) * cellSize, 0, (y + 0.5f) * cellSize);
	}

	/// <summary>
	/// Stores an object's box as a rectangle of cell coordinates, together with the object it
	/// belongs to.
	/// </summary>
	private class LodObjectInfo
	{
		public int				minX, maxX, minY, maxY;
		public ISASLodObject	obj;

		public int getMinLodLevel(Pair<int, int> currCenter, List<LodLevel> lodLevels)
		{
			var dx = getMinDist(currCenter.first,  minX, maxX);
			var dy = getMinDist(currCenter.second, minY, maxY);
			// Uses the Chebyshev gap from the centre cell to the rectangle, which is zero inside
			// it. Centre (5,0) and x 1..2, y 0..0 give max(3,0) = 3.
			return getLODLevel(Mathf.Max(dx, dy), lodLevels);
		}

		private int getMinDist(int centerCoord, int min, int max)
		{
			if (centerCoord < min)
				return min - centerCoord;
			else if (centerCoord > max)
				return centerCoord - max;
			return 0;
		}
	}

	/// <summary>
	/// Tracks the square ring of cells at exactly _minDist from the centre. The current and
	/// previous rings are double-buffered, and a queue holds cells whose objects crossed the ring
	/// since the last move.
	/// </summary>
	private class LodLevel : GARRETRAFriendSingleton<GARRETRALodSystemBase>.Friend
	{
		private int						_minDist;
		private HashSet<int>[]			_border       = { new HashSet<int>(), new HashSet<int>() };
		private int						_currBorder   = 0;
		private int						_lastBorder   = 1;
		private HashSet<int>			_cellsToUpdate = new HashSet<int>();
		private Pair<int, int>			_currCenter = new Pair<int, int>();

		public LodLevel(int minDistance)
		{
			_minDist = minDistance;
		}

		public int getNextCellToUpdate()
		{
			return HelperFunctions.getFirst(_cellsToUpdate);
		}
		public int getNumOfCellsToUpdate()
		{
			return _cellsToUpdate.Count;
		}
		public void removeCellFromUpdateList(int cellIndex)
		{
			_cellsToUpdate.Remove(cellIndex);
		}

		public int getMinCellDistance()	{ return _minDist; }

		public void updateCenter(int cx, int cy)
		{
			// Swaps the buffers, so the previous current ring becomes the last ring and the freed
			// buffer is refilled.
			var tmp = _currBorder;
			_currBorder = _lastBorder;
			_lastBorder = tmp;
			_border[_currBorder].Clear();
			// The top and bottom rows include the corners and the side loop excludes them;
			// _minDist 1 yields 3+3+1+1 = 8 cells.
			for (int bx = cx - _minDist; bx <= cx + _minDist; bx++)
			{
				addToCurrBorder(bx, cy + _minDist);
				addToCurrBorder(bx, cy - _minDist);
			}
			for (int by = cy - _minDist + 1; by < cy + _minDist; by++)
			{
				addToCurrBorder(cx + _minDist, by);
				addToCurrBorder(cx - _minDist, by);
			}

			// Queues new ring cells that lay outside the square around the old centre, and old
			// ring cells now outside the new square.
			foreach (int index in _border[_currBorder])
				if (GARRETRALodSystemGrid.getDistanceBetween(index, _currCenter.first, _currCenter.second) > _minDist)
					_cellsToUpdate.Add(index);
			foreach (int index in _border[_lastBorder])
				if (GARRETRALodSystemGrid.getDistanceBetween(index, cx, cy) > _minDist)
					_cellsToUpdate.Add(index);

			_currCenter.first  = cx;
			_currCenter.second = cy;
		}
		private void addToCurrBorder(int x, int y)
		{
			var index = GARRETRALodSystemGrid.getCellIndex(x, y);
			// Removing each new ring cell from the last ring leaves that set holding only cells
			// that dropped off the ring.
			_border[_lastBorder].Remove(index);
			_border[_currBorder].Add(index);
		}
		/// <summary>
		/// Clears both rings and the queue but keeps _currCenter, so the next updateCenter compares
		/// against the previous centre.
		/// </summary>
		public void reset()
		{
			_border[_currBorder].Clear();
			_border[_lastBorder].Clear();
			_cellsToUpdate.Clear();
		}
	}

	/// <summary>
	/// Chebyshev distance in cells, so diagonal neighbours count as 1.
	/// </summary>
	public static int getDistanceBetween(int cellIndex, int cx, int cy)
	{
		int x, y;
		getCellCoordinates(cellIndex, out x, out y);
		return Mathf.Max(Mathf.Abs(x - cx), Mathf.Abs(y - cy));
	}

	/// <summary>
	/// Returns the highest level whose minimum cell distance is below cellDist. Minima {0,1,3} give
	/// 1 for distance 2 and 0 for distance 0 or 1.
	/// </summary>
	private static int getLODLevel(int cellDist, List<LodLevel> lodLevels)
	{
		for (int i = lodLevels.Count - 1; i >= 0; i--)
		{
			if (lodLevels[i].getMinCellDistance() < cellDist)
				return i;
		}
		return 0;
	}

	public int getCellDistanceToCenter(int cellIndex)
	{
		return getDistanceBetween(cellIndex, _centerCell.first, _centerCell.second);
	}

	public int getObjectCount()
	{
		return _obj2Cell.Count;
	}
	public int getCellCount()
	{
		return _cell2Obj.Count;
	}
	public int getCellCountToUpdate()
	{
		int cellsToUpdate = 0;
		for (int i = 0; i < _lodLevels.Count; i++)
			cellsToUpdate += _lodLevels[i] == null ? 0 : _lodLevels[i].getNumOfCellsToUpdate();
		return cellsToUpdate;
	}

	override protected void onEnable()
	{
		init();
	}

	override protected void onDisable()
	{
		if (_process != null)
		{
			StopCoroutine(_process);
			_process = null;
		}
	}

	override protected void onStart()
	{
		// Only the main camera drives this grid, so extra sources are reported and otherwise
		// ignored.
		if (additionalLODSources.Count > 0)
			Debug.LogError("Additional LOD sources are NOT supported with the GRID based approach!", gameObject);
		onLodLevelDistancesChanged();
	}

	public override void onLodLevelDistancesChanged()
	{
		base.onLodLevelDistancesChanged();
		_lodLevels.Clear();
		for (int i = 0; i < _currLodLevelDistances.Count; i++)
		{
			// Flooring converts thresholds to whole cells; 100 with cellSize 30 gives 3, and any
			// threshold below cellSize gives 0.
			int dist = Mathf.FloorToInt(_currLodLevelDistances[i] / cellSize);
			_lodLevels.Add(new LodLevel(dist));
		}
		// Rebuilding the levels discards their rings, so everything is refreshed and the coroutine
		// restarts with fresh state.
		forceCompleteUpdate();
		init();
	}

	private void init()
	{
		if (_process != null)
			StopCoroutine(_process);
		// On an inactive object the iterator is only created, not started.
		_process = lodProcess();
		if (gameObject.activeInHierarchy)
			StartCoroutine(_process);
	}

	/// <summary>
	/// Re-registers every object so its cells are recomputed from its current box. The keys are
	/// copied first because unregistering changes the map.
	/// </summary>
	public  void refreshLodObjectsBounds()
	{
		Debug.Log("Refreshing lod objects' bounds");
		var registeredObjects = new List<ISASLodObject>();
		foreach (var obj in _obj2Cell.Keys)
			registeredObjects.Add(obj);
		foreach (var obj in registeredObjects)
			unregisterObject(obj);
		foreach (var obj in registeredObjects)
			registerObject(obj);
		Debug.Log(string.Format("Done refreshing bounds of {0} lod objects.", registeredObjects.Count));
	}

	private IEnumerator lodProcess()
	{
		// Waits two frames before the first pass.
		yield return null;
		yield return null;
		// Without a main camera the last known cell is kept, starting at (0,0).
		int cx = 0, cy = 0;
		while (true)
		{
			if (pause == true)
			{
				yield return null;
				continue;
			}
			if (GARRETRACamera.main != null)
				getCellCoordinates(GARRETRACamera.main.transform.position, out cx, out cy);
			// On a cell change, the levels queue their crossings and the centre is replaced, which
			// clears both updated sets; no cells are updated in that step.
			if (_centerCell.first != cx || _centerCell.second != cy)
			{				
				for (int i = 0; i < _lodLevels.Count; i++)
					_lodLevels[i].updateCenter(cx, cy);
				setNewCenter(cx, cy);
				yield return new WaitForFixedUpdate();
			}
			else
			{
				// Half the budget, rounded up, goes to the outermost level. With 10 per frame it
				// gets 5, and its leftover plus the other 5 is spent from level 0 upwards, outer
				// level included. Overspending carries into the second share as a deficit.
				int ticketsForOuterRing = Mathf.CeilToInt(updatesPerFrame * 0.5f);
				int updateTickets = ticketsForOuterRing;
				updateCells(_lodLevels.Count - 1, ref updateTickets);

				updateTickets += updatesPerFrame - ticketsForOuterRing;
				for (int level = 0; level < _lodLevels.Count && updateTickets > 0; level++)
				{
					updateCells(level, ref updateTickets);
				}
				yield return new WaitForFixedUpdate();
			}
		}
	}

	private void updateCells(int lodLevel, ref int updateTickets)
	{
		// A cell leaves the queue once updated, even if it costs more tickets than remained.
		while (updateTickets > 0 && _lodLevels[lodLevel].getNumOfCellsToUpdate() > 0)
		{
			int cellIndex = _lodLevels[lodLevel].getNextCellToUpdate();
			updateTickets -= (1 + updateCell(cellIndex));
			_lodLevels[lodLevel].removeCellFromUpdateList(cellIndex);
		}
	}

	/// <summary>
	/// A negative forcedLodLevel means each object's level comes from its distance to the centre.
	/// </summary>
	private int updateCell(int cellIndex, int forcedLodLevel = -1)
	{
		_updatedCells.Add(cellIndex);
		HashSet<LodObjectInfo> objList;
		if (_cell2Obj.TryGetValue(cellIndex, out objList))
		{
			int updates = 0;
			foreach (var objInfo in objList)
			{
				// Objects already updated since the last reset are skipped and are not charged.
				if (_updatedObjects.Contains(objInfo))
					continue;
				var lodLevel = forcedLodLevel;
				if (forcedLodLevel < 0)
					lodLevel = objInfo.getMinLodLevel(_centerCell, _lodLevels);
				objInfo.obj.updateObject(lodLevel);
				_updatedObjects.Add(objInfo);
				updates++;
			}
			return updates;
		}
		return 0;
	}

	private void setNewCenter(int cx, int cy)
	{
		_centerCell.first  = cx;
		_centerCell.second = cy;
		_updatedCells.Clear();
		_updatedObjects.Clear();
	}

	[ContextMenu("Force Complete Update")]
	override public void forceCompleteUpdate()
	{
		// Runs only while the object is active, and the coroutine waits until a main camera
		// exists.
		if (gameObject.activeInHierarchy)
			StartCoroutine(forceCompleteUpdateCo());
	}
	private IEnumerator forceCompleteUpdateCo()
	{
		while (GARRETRACamera.main == null)
			yield return null;
		var newPos = GARRETRACamera.main.transform.position;
		Debug.Log(string.Format("Forcing complete LOD update (camera pos: {0})", newPos));
		int cx, cy;
		getCellCoordinates(newPos, out cx, out cy);
		setNewCenter(cx, cy);
		for (int i = 0; i < _lodLevels.Count; i++)
		{
			_lodLevels[i].reset();
			// Each level's ring is rebuilt around the new centre after its reset.
			_lodLevels[i].updateCenter(_centerCell.first, _centerCell.second);
		}
		// Updates every occupied cell directly; objects spanning several cells are updated once
		// thanks to _updatedObjects.
		foreach (var cell in _cell2Obj)
			updateCell(cell.Key);
	}

	[ContextMenu("Force LOD level 0")]
	public void forceLodLevel0() { forceLodLevelOnAllObjects(0); }
	public override void forceLodLevelOnAllObjects(int lodLevel)
	{
		// Leaves every object marked as updated, so the regular pass skips them until the camera
		// changes cell.
		_updatedCells.Clear();
		_updatedObjects.Clear();
		foreach (var cell in _cell2Obj)
			updateCell(cell.Key, lodLevel);
	}

	public override void registerObject(ISASLodObject obj)
	{
		if (obj == null)
			return;
		// A duplicate registration is logged and ignored, which keeps both maps consistent.
		if (_obj2Cell.ContainsKey(obj))
		{
			Debug.LogError("The object that wants to be registered is already registered! " + obj.ToString());
			return;
		}
		var aabb = obj.getAABB();
		var xLines = new int[2];
		var yLines = new int[2];
		// Only the four corner cells of the box are recorded. An object wider than two cells is
		// missing from the cells between them, and a box inside one cell repeats the same index
		// four times.
		getCellCoordinates(aabb.min, out xLines[0], out yLines[0]);
		getCellCoordinates(aabb.max, out xLines[1], out yLines[1]);
		var objInfo = new LodObjectInfo() { obj = obj, minX = xLines[0], maxX = xLines[1], minY = yLines[0], maxY = yLines[1] };
		var cellList = new List<int>(8);
		foreach (var x in xLines)
			foreach (var y in yLines)
			{
				var index = getCellIndex(x, y);
				registerObject(objInfo, index);
				cellList.Add(index);
			}
		_obj2Cell[obj] = cellList;
	}

	private void registerObject(LodObjectInfo objInfo, int cellIndex)
	{
		HashSet<LodObjectInfo> cellObjs;
		if (_cell2Obj.TryGetValue(cellIndex, out cellObjs) == false)
			cellObjs = new HashSet<LodObjectInfo>();
		cellObjs.Add(objInfo);
		_cell2Obj[cellIndex] = cellObjs;
	}

	public override void unregisterObject(ISASLodObject obj)
	{
		if (obj == null)
			return;
		List<int> cellList;
		if (_obj2Cell.TryGetValue(obj, out cellList))
		{
			foreach (var cellIndex in cellList)
				_cell2Obj[cellIndex].RemoveWhere(x => x.obj == obj);
			_obj2Cell.Remove(obj);
		}
	}
}
