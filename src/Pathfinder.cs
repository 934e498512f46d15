using UnityEngine;
using System.Collections.Generic;
using JumpPointSearch;
using TileSystem;

/// <summary>
/// Finds paths over the level's tile map, on the same object, with Jump Point Search. The last
/// Pathfinder to wake serves the static calls.
/// </summary>
public class Pathfinder : MonoBehaviour
{
	private static Pathfinder instance;
	private TileMap tileMap;

	void Awake()
	{
		instance = this;
		tileMap = GetComponent<TileMap>();
	}

	public static bool IsPointSolid(Vector3 point)
	{
		int row, column;
		return instance != null && instance.tileMap.WorldToCell(point, out row, out column) && instance.tileMap.IsSolid(row, column);
	}

	/// <summary>
	/// Fills path with from, the centres of the jump points between, and to. False when either end
	/// is off the map or solid, or no route exists.
	/// </summary>
	public static bool FindPath(Vector3 from, Vector3 to, List<Vector3> path)
	{
		path.Clear();
		if (instance == null)
		{
			return false;
		}

		TileMap map = instance.tileMap;
		int fromRow, fromColumn, toRow, toColumn;
		if (!map.WorldToCell(from, out fromRow, out fromColumn) || !map.WorldToCell(to, out toRow, out toColumn))
		{
			return false;
		}

		JumpPointFinder finder = new JumpPointFinder(map.columns, map.rows, (x, y) => map.IsSolid(y, x));
		List<GridPoint> points = finder.FindPath(new GridPoint(fromColumn, fromRow), new GridPoint(toColumn, toRow));
		if (points == null)
		{
			return false;
		}

		path.Add(from);
		for (int i = 1; i < points.Count - 1; i++)
		{
			Vector3 centre = map.CellCenter(points[i].y, points[i].x);
			centre.z = from.z;
			path.Add(centre);
		}
		path.Add(to);
		return true;
	}
}
