// Stand-in for the TileSystem tile-map library: a grid of square cells, placed by its transform
// with row 0 at the top, and which of them hold solid tiles.
using UnityEngine;

namespace TileSystem
{
	public class TileMap : MonoBehaviour
	{
		public int rows;
		public int columns;
		public float cellSize = 1f;

		/// <summary>Row by row, rows × columns entries.</summary>
		public bool[] solidCells;

		public bool IsSolid(int row, int column)
		{
			return solidCells[row * columns + column];
		}

		/// <summary>False when the point is off the map.</summary>
		public bool WorldToCell(Vector3 point, out int row, out int column)
		{
			Vector3 local = point - transform.position;
			column = (int)System.Math.Floor(local.x / cellSize);
			row = (int)System.Math.Floor(-local.y / cellSize);
			return row >= 0 && row < rows && column >= 0 && column < columns;
		}

		public Vector3 CellCenter(int row, int column)
		{
			return transform.position + new Vector3((column + 0.5f) * cellSize, -(row + 0.5f) * cellSize, 0f);
		}
	}
}
