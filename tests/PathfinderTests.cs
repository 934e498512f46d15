using System.Collections.Generic;
using TileSystem;
using UnityEngine;
using Xunit;

public class PathfinderTests : GameTest
{
	/// <summary>
	/// The level's tile map with its Pathfinder: one string a row, '#' solid, cells 4 units wide
	/// so that waypoints lie beyond the 3 units the walkers take as reached. Row 0 is at the top,
	/// from y = 0 down.
	/// </summary>
	internal static TileMap Map(params string[] rows)
	{
		GameObject go = new GameObject("TileMap");
		TileMap map = go.AddComponent<TileMap>();
		map.rows = rows.Length;
		map.columns = rows[0].Length;
		map.cellSize = 4f;
		map.solidCells = new bool[map.rows * map.columns];
		for (int i = 0; i < map.solidCells.Length; i++) map.solidCells[i] = rows[i / map.columns][i % map.columns] == '#';
		go.AddComponent<Pathfinder>();
		return map;
	}

	/// <summary>Column 3 is solid but for the bottom row.</summary>
	internal static readonly string[] Wall = { "...#...", "...#...", "...#...", "......." };

	// Centres of row 0, columns 1 and 5: either side of the wall.
	internal static readonly Vector3 BehindWall = new Vector3(6f, -2f, 0f), BeyondWall = new Vector3(22f, -2f, 0f);

	/// <summary>
	/// Steps until the walker is within 3 units of the target; it must keep off solid tiles,
	/// never jump, and pass under the wall (row 3 starts at y = -12).
	/// </summary>
	internal static void AssertWalksAroundTheWall(Transform walker, Transform target, float speed)
	{
		float lowest = walker.position.y;
		for (int frame = 0; frame < 1000 && Vector3.Distance(walker.position, target.position) >= 3f; frame++)
		{
			Vector3 before = walker.position;
			Host.Step();
			Assert.False(Pathfinder.IsPointSolid(walker.position), "in a solid tile at " + walker.position);
			Assert.True(Vector3.Distance(before, walker.position) <= speed * Host.FrameTime + 1e-3f, "jumped to " + walker.position);
			lowest = Mathf.Min(lowest, walker.position.y);
		}
		Assert.True(Vector3.Distance(walker.position, target.position) < 3f);
		Assert.True(lowest < -12f);
		Assert.DoesNotContain(Host.Logs, l => l.StartsWith("Error: "));
	}

	[Fact]
	public void FindPathTakesTheShortestRouteAroundSolidTiles()
	{
		Host.BuildScene(() => Map(".#...", ".....", "..#..", "....."));
		// From the bottom left cell to the top right one, z taken from the start.
		Vector3 from = new Vector3(2f, -14f, -1f), to = new Vector3(18f, -2f, -1f);
		List<Vector3> path = new List<Vector3> { Vector3.one };
		Assert.True(Pathfinder.FindPath(from, to, path));

		Assert.Equal(from, path[0]);
		Assert.Equal(to, path[path.Count - 1]);
		float length = 0f;
		for (int i = 1; i < path.Count; i++)
		{
			Assert.Equal(-1f, path[i].z);
			for (float t = 0f; t <= 1f; t += 0.05f)
			{
				Vector3 p = Vector3.Lerp(path[i - 1], path[i], t);
				Assert.False(Pathfinder.IsPointSolid(p), "leg " + i + " crosses a solid tile at " + p);
			}
			length += Vector3.Distance(path[i - 1], path[i]);
		}
		// Three straight cells and two diagonal ones, 4 units a cell; a route by other gaps is longer.
		Assert.Equal(4f * (3f + 2f * (float)System.Math.Sqrt(2.0)), length, 3);
	}

	[Fact]
	public void FindPathNeverCutsASolidCorner()
	{
		Host.BuildScene(() => Map(".#", ".."));
		List<Vector3> path = new List<Vector3>();
		// Top left to bottom right: the diagonal would graze the solid top right cell.
		Assert.True(Pathfinder.FindPath(new Vector3(2f, -2f, 0f), new Vector3(6f, -6f, 0f), path));
		Assert.Equal(new[] { new Vector3(2f, -2f, 0f), new Vector3(2f, -6f, 0f), new Vector3(6f, -6f, 0f) }, path);
	}

	[Fact]
	public void FindPathFailsWithoutAMapForASolidEndAndOffTheMap()
	{
		List<Vector3> path = new List<Vector3> { Vector3.one };
		Assert.False(Pathfinder.FindPath(BehindWall, BeyondWall, path));
		Assert.Empty(path);

		Host.BuildScene(() => Map(Wall));
		Assert.True(Pathfinder.FindPath(BehindWall, BeyondWall, path));
		Assert.False(Pathfinder.FindPath(BehindWall, new Vector3(14f, -2f, 0f), path));
		Assert.False(Pathfinder.FindPath(new Vector3(14f, -2f, 0f), BeyondWall, path));
		Assert.False(Pathfinder.FindPath(BehindWall, new Vector3(22f, 2f, 0f), path));
		Assert.False(Pathfinder.FindPath(new Vector3(-1f, -2f, 0f), BeyondWall, path));
		Assert.Empty(path);
	}

	[Fact]
	public void AlarmedEnemyWithJpsFollowsAPathAroundAWallToThePlayer()
	{
		Player player = null;
		GenericEnemy enemy = null;
		Host.BuildScene(() =>
		{
			Map(Wall);
			Kit.Camera();
			player = Kit.Player(BeyondWall);
			enemy = Kit.Enemy(BehindWall);
			enemy.useJPS = true;
		});
		Host.Step(25);
		Assert.Equal(BehindWall, enemy.transform.position);

		enemy.AlarmMe();
		AssertWalksAroundTheWall(enemy.transform, player.transform, enemy.navigatingToPlayerSpeed);

		// Within maximumRangeFromPlayer it roams: an aggressive enemy towards the player, a defensive one away.
		GenericEnemy aggressive = null, defensive = null;
		Host.BuildScene(() =>
		{
			Kit.Camera();
			player = Kit.Player(new Vector3(20f, 0f, 0f));
			System.Func<Vector3, string, GenericEnemy> roamer = (at, mode) => Kit.With(Kit.Enemy(at), mode, true, "useJPS", true,
				"alwaysUseJPS", true, "isEnemyStationary", false, "minMoveSpeed", 4f, "maxMoveSpeed", 4f);
			aggressive = roamer(new Vector3(24f, 3f, 0f), "isEnemyAggressive");
			defensive = roamer(new Vector3(24f, -3f, 0f), "isEnemyDefensive");
		});
		Host.Step(10);
		Assert.True(Vector3.Distance(aggressive.transform.position, player.transform.position) < 4.6f);
		Assert.True(Vector3.Distance(defensive.transform.position, player.transform.position) > 5.3f);
	}
}
