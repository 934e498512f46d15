using System;
using System.Collections.Generic;

namespace JumpPointSearch {
	/// <summary>
	/// A cell of the grid: x is the column and y the row, rows counting down, so N is y - 1.
	/// </summary>
	public struct GridPoint {
		public int x;
		public int y;

		public GridPoint(int x, int y) {
			this.x = x;
			this.y = y;
		}
	}

	/// <summary>
	/// Jump Point Search over a grid of walkable and solid cells, in the eight directions. A
	/// diagonal step needs both cells beside it walkable, so a path never cuts a solid corner.
	/// </summary>
	public class JumpPointFinder {
		private static readonly Direction[] directions = {
			Direction.N, Direction.NE, Direction.E, Direction.SE, Direction.S, Direction.SW, Direction.W, Direction.NW
		};

		private readonly int width;
		private readonly int height;
		private readonly Func<int, int, bool> isSolid;
		private GridPoint goal;

		public JumpPointFinder(int width, int height, Func<int, int, bool> isSolid) {
			this.width = width;
			this.height = height;
			this.isSolid = isSolid;
		}

		private static int StepX(Direction direction) {
			if ((direction & (Direction.NE | Direction.E | Direction.SE)) != 0) return 1;
			return (direction & (Direction.NW | Direction.W | Direction.SW)) != 0 ? -1 : 0;
		}

		private static int StepY(Direction direction) {
			if ((direction & (Direction.SE | Direction.S | Direction.SW)) != 0) return 1;
			return (direction & (Direction.NE | Direction.N | Direction.NW)) != 0 ? -1 : 0;
		}

		private static Direction ToDirection(int dx, int dy) {
			foreach (Direction direction in directions) {
				if (StepX(direction) == dx && StepY(direction) == dy) return direction;
			}
			return 0;
		}

		private bool Walkable(int x, int y) {
			return x >= 0 && y >= 0 && x < width && y < height && !isSolid(x, y);
		}

		private bool CanStep(int x, int y, int dx, int dy) {
			return Walkable(x + dx, y + dy) && (dx == 0 || dy == 0 || (Walkable(x + dx, y) && Walkable(x, y + dy)));
		}

		/// <summary>
		/// The directions worth searching from a point: all eight from the start, else the ones
		/// ahead of the move that reached it.
		/// </summary>
		private Direction Neighbours(GridPoint point, GridPoint? parent) {
			Direction found = 0;
			if (parent == null) {
				foreach (Direction direction in directions) found |= direction;
			} else {
				int dx = Math.Sign(point.x - parent.Value.x), dy = Math.Sign(point.y - parent.Value.y);
				if (dx != 0 && dy != 0) {
					found = ToDirection(dx, 0) | ToDirection(0, dy) | ToDirection(dx, dy);
				} else if (dx != 0) {
					found = ToDirection(dx, 0) | ToDirection(0, 1) | ToDirection(0, -1) | ToDirection(dx, 1) | ToDirection(dx, -1);
				} else {
					found = ToDirection(0, dy) | ToDirection(1, 0) | ToDirection(-1, 0) | ToDirection(1, dy) | ToDirection(-1, dy);
				}
			}
			foreach (Direction direction in directions) {
				if (!CanStep(point.x, point.y, StepX(direction), StepY(direction))) found &= ~direction;
			}
			return found;
		}

		/// <summary>
		/// Steps from (x, y) along (dx, dy) to the next jump point: the goal, a cell with a forced
		/// neighbour, or on a diagonal a cell from which a straight jump finds one.
		/// </summary>
		private GridPoint? Jump(int x, int y, int dx, int dy) {
			while (CanStep(x, y, dx, dy)) {
				x += dx;
				y += dy;
				if (x == goal.x && y == goal.y) return new GridPoint(x, y);
				if (dx != 0 && dy != 0) {
					if (Jump(x, y, dx, 0) != null || Jump(x, y, 0, dy) != null) return new GridPoint(x, y);
				} else if (dx != 0) {
					if ((Walkable(x, y - 1) && !Walkable(x - dx, y - 1)) || (Walkable(x, y + 1) && !Walkable(x - dx, y + 1))) return new GridPoint(x, y);
				} else {
					if ((Walkable(x - 1, y) && !Walkable(x - 1, y - dy)) || (Walkable(x + 1, y) && !Walkable(x + 1, y - dy))) return new GridPoint(x, y);
				}
			}
			return null;
		}

		private static float Octile(GridPoint a, GridPoint b) {
			int dx = Math.Abs(a.x - b.x), dy = Math.Abs(a.y - b.y);
			return Math.Max(dx, dy) + 0.41421356f * Math.Min(dx, dy);
		}

		/// <summary>
		/// The jump points from start to goal, both included; null when either is solid or off the
		/// grid, or no route exists.
		/// </summary>
		public List<GridPoint> FindPath(GridPoint start, GridPoint goal) {
			if (!Walkable(start.x, start.y) || !Walkable(goal.x, goal.y)) return null;
			this.goal = goal;

			float[] cost = new float[width * height];
			int[] parent = new int[width * height];
			bool[] closed = new bool[width * height];
			for (int i = 0; i < cost.Length; i++) {
				cost[i] = float.PositiveInfinity;
				parent[i] = -1;
			}

			int startIndex = start.y * width + start.x, goalIndex = goal.y * width + goal.x;
			cost[startIndex] = 0f;
			List<int> open = new List<int> { startIndex };
			while (open.Count > 0) {
				int best = 0;
				for (int i = 1; i < open.Count; i++) {
					if (cost[open[i]] + Octile(At(open[i]), goal) < cost[open[best]] + Octile(At(open[best]), goal)) best = i;
				}
				int current = open[best];
				open.RemoveAt(best);
				if (closed[current]) continue;
				closed[current] = true;

				if (current == goalIndex) {
					List<GridPoint> path = new List<GridPoint>();
					for (int i = current; i >= 0; i = parent[i]) path.Insert(0, At(i));
					return path;
				}

				GridPoint point = At(current);
				GridPoint? from = parent[current] < 0 ? (GridPoint?)null : At(parent[current]);
				Direction search = Neighbours(point, from);
				foreach (Direction direction in directions) {
					if ((search & direction) == 0) continue;
					GridPoint? jumpPoint = Jump(point.x, point.y, StepX(direction), StepY(direction));
					if (jumpPoint == null) continue;
					int next = jumpPoint.Value.y * width + jumpPoint.Value.x;
					float nextCost = cost[current] + Octile(point, jumpPoint.Value);
					if (!closed[next] && nextCost < cost[next]) {
						cost[next] = nextCost;
						parent[next] = current;
						open.Add(next);
					}
				}
			}
			return null;
		}

		private GridPoint At(int index) {
			return new GridPoint(index % width, index / width);
		}
	}
}
