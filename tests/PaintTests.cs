/*
 * Tests of painting and erasing through Scene.Paint and Scene.Erase: the tiles in a level's
 * unsorted container, its sortedTiles grid, the walls in its generated container, the warnings
 * when nothing can be painted, and rebuilding after an erase, a reload, regeneration or cleaning.
 * AssertLoneTileAt holds the state that a single painted tile should leave, wherever it stands.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class PaintTests
{
	static List<string> Names(GameObject container) { return Scene.Children(container).Select(t => t.name).ToList(); }

	static InfiniTileGenerator TwoNeighbours()
	{
		InfiniTileGenerator g = Scene.Make("grass");
		Scene.Paint(g, 0, 0);
		Scene.Paint(g, 1, 0);
		return g;
	}

	/// <summary>
	/// A lone tile must be the only child, sit at (x, 0, z) in its container, fill the only
	/// non-null grid cell and have exactly these four walls; the names are sorted so that creation
	/// order does not matter.
	/// </summary>
	static void AssertLoneTileAt(TGLevel level, float x, float z)
	{
		Transform tile = Scene.Children(level.unsortedContainer).Single();
		Assert.Equal(new Vector3(x, 0, z), tile.localPosition);
		Assert.Same(tile.gameObject, level.sortedTiles.Cast<SortedTile>().Single(s => s != null).tile);
		Assert.Equal(new[] { "0,0ws0.d0", "0,0ws0.d1", "0,0ws0.d2", "0,0ws0.d3" }, Names(level.generatedContainer).OrderBy(n => n));
	}

	[Fact]
	public void PaintingTwoNeighboursGridsThemAndBuildsWalls()
	{
		InfiniTileGenerator g = TwoNeighbours();
		TGLevel level = g.levels[0];

		Assert.Equal("TileContainerL:0", level.unsortedContainer.name);
		List<Transform> tiles = Scene.Children(level.unsortedContainer);
		// Tiles are named by set and tile index, "0,0" for grass here; PaletteTests expects
		// "1,0:Tile" for set 1.
		Assert.Equal(new[] { "0,0:Tile", "0,0:Tile" }, tiles.Select(t => t.name));
		Assert.Equal(2, level.sortedTiles.GetLength(0));
		// The grid spans only the painted cells, x 0 to 1 in a single z row, so the second tile
		// sits at [1, 0].
		Assert.Equal(1, level.sortedTiles.GetLength(1));
		Assert.Same(tiles[1].gameObject, level.sortedTiles[1, 0].tile);

		Assert.Equal("Generated.L0", level.generatedContainer.name);
		List<Transform> walls = Scene.Children(level.generatedContainer);
		Assert.NotEmpty(walls);
		Assert.All(walls, w => Assert.StartsWith("wall slot", w.gameObject.renderer.sharedMaterial.name));
		// The walls that the cells list at their corners, with null and destroyed entries left
		// out, must be exactly the generated container's children.
		var listed = level.sortedTiles.Cast<SortedTile>().SelectMany(s => s.corners4).SelectMany(c => c.walls).Where(w => w).ToList();
		Assert.Equal(walls.Select(w => w.gameObject).OrderBy(w => w.name), listed.OrderBy(w => w.name));

		// Painting an occupied cell again adds neither a tile nor a wall.
		Scene.Paint(g, 0, 0);
		Assert.Equal(2, Scene.Children(level.unsortedContainer).Count);
		Assert.Equal(walls.Count, Scene.Children(level.generatedContainer).Count);
	}

	[Fact]
	public void NoActiveBrushOrAnEmptySetWarnsAndPaintsNothing()
	{
		InfiniTileGenerator g = Scene.Make();
		TGLevel level = g.levels[0];
		Assert.Contains("No active tile Set", Scene.Log(() => Scene.Paint(g, 0, 0)));

		GameObject grass = Scene.Prefab("grass");
		level.changeBrushSetContents(0, 0, grass);
		level.changeActiveBrushSet(0, 0, g);
		// Giving slot 0 the same prefab a second time leaves the set with no tile, as the expected
		// warning shows.
		level.changeBrushSetContents(0, 0, grass);
		Assert.Contains("No tile in this set", Scene.Log(() => Scene.Paint(g, 0, 0)));
		Assert.Empty(Scene.Children(level.unsortedContainer));
	}

	[Fact]
	public void ConnectorWallsAreBuiltBetweenTwoWallSetsOfAGroup()
	{
		InfiniTileGenerator g = Scene.Make("grass");
		TGLevel level = g.levels[0];
		level.createWall();
		g.AddsWallSet(1, Scene.WallSlots());
		foreach (BrushSetWall w in level.wallsSetList)
		{
			for (int i = 0; i < w.conBools.Count; i++) w.conBools[i] = true;
			w.tilesGOs[8] = null; // the first connector slot is left empty
		}
		// A fixed list of 0, 1, 0, 1 and so on (400 entries) replaces the bag's tokens, so the run
		// does not depend on what the bag held.
		level.shuffleBags[0].tokenBag = Enumerable.Range(0, 400).Select(i => i % 2).ToList();

		Scene.Paint(g, 1, 1);
		Scene.Paint(g, 2, 0);
		Scene.Paint(g, 0, 1);

		Assert.Equal(3, Scene.Children(level.unsortedContainer).Count);
		List<Transform> connectors = Scene.Children(level.generatedContainer).Where(t => t.name.StartsWith("connector:")).ToList();
		Assert.NotEmpty(connectors);
		// With slot 8 empty in both sets, each connector is expected to hold a single clone of
		// slot 9.
		Assert.All(connectors, c => Assert.Equal("wall slot 9", Scene.Children(c.gameObject).Single().gameObject.renderer.sharedMaterial.name));
	}

	[Fact]
	public void ErasingATileRebuildsItsNeighboursWalls()
	{
		InfiniTileGenerator g = TwoNeighbours();
		TGLevel level = g.levels[0];
		Scene.Erase(g, 1, 0);
		AssertLoneTileAt(level, 0, 0);
	}

	[Fact]
	public void ErasingTheLowestTileRebuildsTheSameWallsAsWhenTheGridOriginStays()
	{
		// a far tile painted first keeps the origin in place when (0,0) goes
		InfiniTileGenerator pinned = Scene.Make("grass");
		Scene.Paint(pinned, 3, -2);
		InfiniTileGenerator moved = Scene.Make("grass");
		foreach (InfiniTileGenerator g in new[] { pinned, moved })
		{
			// Both scenes get the column (0,0), (0,1), (0,2) and then lose its lowest tile; only
			// pinned also has the far tile.
			for (int z = 0; z < 3; z++) Scene.Paint(g, 0, z);
			Scene.Erase(g, 0, 0);
		}
		// Only walls with world x below 2 are compared; the far tile stands at x 3.
		Assert.Equal(Walls(moved, 2), Walls(pinned, 2));
	}

	static List<string> Walls(InfiniTileGenerator g, float belowX)
	{
		// Each wall is described by its world position, the direction its local forward points
		// after rotation, and its material name, then sorted so that the lists of two scenes can
		// be compared.
		return Scene.Children(g.levels[0].generatedContainer).Where(t => t.position.x < belowX)
			.Select(t => t.position + " " + t.rotation * new Vector3(0, 0, 1) + " " + t.gameObject.renderer.sharedMaterial.name).OrderBy(n => n).ToList();
	}

	[Fact]
	public void ErasingAfterAReloadRebuildsTheGridAndPassesOverUnknownObjects()
	{
		InfiniTileGenerator g = TwoNeighbours();
		TGLevel level = g.levels[0];
		var rock = new GameObject("Rock");
		rock.transform.parent = level.generatedContainer.transform;
		var shed = new GameObject("Shed");
		shed.transform.parent = level.generatedContainer.transform;
		// Clearing the grid stands for a reload, so the erase has to work out the grid again from
		// the containers.
		level.sortedTiles = null;

		string log = Scene.Log(() => Scene.Erase(g, 0, 0));
		Assert.Contains("Some unknown objects are in the generated container.", log);
		Assert.True(rock);
		Assert.Contains("Rock", Names(level.generatedContainer));
		// Rock and Shed are detached so that only walls are left for AssertLoneTileAt to count.
		rock.transform.parent = shed.transform.parent = null;
		// the old walls of the tile left were found in the container and made anew
		AssertLoneTileAt(level, 1, 0);
	}

	[Fact]
	public void RegeneratingMakesEveryTileAgainFromItsName()
	{
		InfiniTileGenerator g = Scene.Make("grass", "sand");
		TGLevel level = g.levels[0];
		level.changeActiveTile(0, 1, level);
		Scene.Paint(g, 0, 0);
		level.changeActiveTile(0, 0, level);
		Scene.Paint(g, 1, 0);
		Scene.Paint(g, 2, 0);
		List<Transform> old = Scene.Children(level.unsortedContainer);
		List<Transform> oldWalls = Scene.Children(level.generatedContainer);
		old[1].name = "7,0:Tile"; // a set that is gone
		old[2].name = "0,9:Tile"; // a tile that is gone

		level.regenerateLevel(level, g.gameObject);

		Assert.All(old, t => Assert.False(t.gameObject));
		Assert.All(oldWalls, t => Assert.False(t.gameObject));
		// The grid is 3 by 1, so Cast reads it in x order; both renamed tiles are expected back as
		// "0,0:Tile".
		Assert.Equal(new[] { "0,1:Tile", "0,0:Tile", "0,0:Tile" }, level.sortedTiles.Cast<SortedTile>().Select(s => s.tile.name));
		Assert.Equal("sand", level.sortedTiles[0, 0].tile.renderer.sharedMaterial.name);
		Assert.Equal(3, Scene.Children(level.unsortedContainer).Count);
		Assert.NotEmpty(Scene.Children(level.generatedContainer));
	}

	[Fact]
	public void PaintingAnywhereWorksAfterCleaning()
	{
		InfiniTileGenerator g = Scene.Make("grass");
		TGLevel level = g.levels[0];
		Scene.Paint(g, 0, 0);
		GameObject oldContainer = level.unsortedContainer;
		g.CleanOneLevel(0);
		// Cleaning destroys the level's container and leaves an empty one in its place.
		Assert.False(oldContainer);
		Assert.Empty(Scene.Children(level.unsortedContainer));
		Scene.Paint(g, 3, 1);
		AssertLoneTileAt(level, 3, 1);

		g.CleanLevels();
		Scene.Paint(g, 2, 2);
		AssertLoneTileAt(level, 2, 2);
	}

	[Fact]
	public void PaintingWorksAfterErasingTheLastTile()
	{
		InfiniTileGenerator g = Scene.Make("grass");
		Scene.Paint(g, 1, 0);
		Scene.Erase(g, 1, 0);
		Assert.Empty(Scene.Children(g.levels[0].unsortedContainer));
		Scene.Paint(g, 3, 1);
		AssertLoneTileAt(g.levels[0], 3, 1);
	}
}
