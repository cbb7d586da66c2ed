/*
 * Tests of the generator's start-up state, cursor snapping to the level grid, the first module's
 * flag and two list holders, each on objects it builds itself.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class GeneratorTests
{
	[Fact]
	public void AwakeSetsNoBrushAndPlacesTheBaseLevelHolder()
	{
		var empty = new GameObject().AddComponent<InfiniTileGenerator>();
		empty.Awake();
		Assert.Equal(900, empty.activeBrushSet);
		Assert.Single(empty.levels);
		// Awake with no level added leaves one null entry; Scene.Make adds level 0 first, and that
		// same object must come through Awake.
		Assert.Null(empty.levels[0]);

		InfiniTileGenerator g = Scene.Make();
		TGLevel baseLevel = g.levels[0];
		g.Awake();
		Assert.Equal(900, g.activeBrushSet);
		Assert.Same(baseLevel, Assert.Single(g.levels));
	}

	[Fact]
	public void CursorSnapsToTheLevelGrid()
	{
		InfiniTileGenerator g = Scene.Make("grass");
		g.levels[0].tileSize = 2;
		g.ghostTilePos = new Vector3(5.2f, 0, -0.9f);
		g.OnDrawGizmosSelected();
		Assert.Equal(6f, g.placementPoint.x);
		Assert.Equal(0f, g.placementPoint.z);

		// Snapping is in the generator's own space, halves going to the even cell.
		g.transform.position = new Vector3(1, 0, 0);
		g.ghostTilePos = new Vector3(2, 0, 3);
		g.OnDrawGizmosSelected();
		// With the generator at x 1, ghost x 2 is 1 locally, half a 2-unit cell, and rounds to the
		// even cell 0; z 3 is 1.5 cells, rounds to 2 and gives 4.
		Assert.Equal(0f, g.placementPoint.x);
		Assert.Equal(4f, g.placementPoint.z);
	}

	[Fact]
	public void ModuleOneExistsWhileTheMergeModuleHasItsCheck()
	{
		var level = new TGLevel();
		level.CheckModules();
		Assert.True(level.modules.mod1.exist);
	}

	[Fact]
	public void DataHelpersKeepTheCallersList()
	{
		var list = new List<GameObject>();
		var my = new MyList();
		my.ListOfLists(list);
		var things = new TileThings();
		things.ListOfLists(list);
		list.Add(new GameObject("later"));
		Assert.Same(list, my.GOList);
		Assert.Same(list, things.tilesGOs);
	}
}
