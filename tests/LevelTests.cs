/*
 * Tests of how levels are numbered, inserted and deleted, how their heights add up and how moving
 * levels shifts their tiles, each starting from the four levels that FourLevels builds.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class LevelTests
{
	static InfiniTileGenerator FourLevels()
	{
		// lvlNr -1, 0, 1, 2 as the editor's "lower" and "higher" buttons make them
		InfiniTileGenerator g = Scene.Make();
		var tl = new TGLevel();
		tl.AddLevel(0, g.levels, g.transform, "higher");
		tl.AddLevel(1, g.levels, g.transform, "higher");
		tl.AddLevel(0, g.levels, g.transform, "lower");
		return g;
	}

	static List<string> ContainerNames(InfiniTileGenerator g) { return Scene.Children(g.gameObject).Select(t => t.name).ToList(); }

	[Fact]
	public void LevelsAreNumberedAroundLevelZeroWithTheirContainers()
	{
		InfiniTileGenerator g = FourLevels();
		Assert.Equal(new[] { -1, 0, 1, 2 }, g.levels.Select(l => l.lvlNr));
		Assert.Equal(g.levels.Select(l => "TileContainerL:" + l.lvlNr), g.levels.Select(l => l.unsortedContainer.name));
		Assert.All(g.levels, l => Assert.Same(g.transform, l.unsortedContainer.transform.parent));

		// a level inserted above level 0 pushes the higher ones up and renames their containers
		new TGLevel().AddLevel(1, g.levels, g.transform, "higher");
		Assert.Equal(new[] { -1, 0, 1, 2, 3 }, g.levels.Select(l => l.lvlNr));
		Assert.Equal("TileContainerL:3", g.levels[4].unsortedContainer.name);
		Assert.Equal(5, ContainerNames(g).Count(n => n.StartsWith("TileContainerL:")));
	}

	[Fact]
	public void LevelZeroCannotBeDeletedAndTheNextBecomesActive()
	{
		InfiniTileGenerator g = FourLevels();
		var tl = new TGLevel();
		// The first argument is the list index and the second the level number; index 1 holds
		// level 0 here.
		string log = Scene.Log(() => tl.DeleteLevel(1, 0, g.levels, g));
		Assert.Contains("Level 0 cannot be deleted!", log);
		Assert.Equal(4, g.levels.Count);

		GameObject gone = g.levels[2].unsortedContainer;
		// Collecting first gives this level a generated container, so its destruction can be
		// checked along with the level's own container.
		g.RecolectGenereted(2);
		GameObject generated = g.levels[2].generatedContainer;
		tl.DeleteLevel(2, 1, g.levels, g);
		Assert.Equal(new[] { -1, 0, 1 }, g.levels.Select(l => l.lvlNr));
		Assert.False(gone);
		Assert.False(generated);
		Assert.Equal(3, Scene.Children(g.gameObject).Count);
		// The level after the deleted one moves into index 2 and is the one made active.
		Assert.Equal(2, g.activeLevel);
		Assert.True(g.levels[2].isActive);

		// deleting the last level makes the one before it active
		tl.DeleteLevel(0, -1, g.levels, g);
		tl.DeleteLevel(1, 1, g.levels, g);
		Assert.Equal(0, Assert.Single(g.levels).lvlNr);
		Assert.Equal(0, g.activeLevel);
	}

	[Fact]
	public void HeightsFollowTheRulesInTheirComments()
	{
		InfiniTileGenerator g = FourLevels();
		float[] h = { 5, 3, 4, 8 };
		for (int i = 0; i < 4; i++) g.levels[i].lvlHeight = h[i];

		// With heights 5, 3, 4, 8 for levels -1 to 2, level 2 expects 3 + 4 = 7 (the heights of
		// levels 0 and 1), level -1 expects minus its own 5, and level 0 expects 0.
		Assert.Equal(7f, g.FindAbsoluteHeight(3));
		Assert.Equal(-5f, g.FindAbsoluteHeight(0));
		Assert.Equal(0f, g.FindAbsoluteHeight(1));

		var tl = new TGLevel();
		Assert.Equal(5f + 3f + 4f, tl.setAbsoluteHeight(0, -2, g.levels));
		Assert.Equal(-4f, tl.setAbsoluteHeight(3, 2, g.levels));
		Assert.Equal(3f, tl.setAbsoluteHeight(1, 0, g.levels));

		tl.setAbsoluteHeights(g.levels);
		Assert.Equal(new[] { 8f, 3f, 0f, -4f }, g.levels.Select(l => l.absoluteLvlHeight));
	}

	[Fact]
	public void MovingLevelsShiftsTheirTilesByTheRule()
	{
		InfiniTileGenerator g = FourLevels();
		var tile = new GameObject("t");
		tile.transform.parent = g.levels[3].unsortedContainer.transform;
		var low = new GameObject("l");
		low.transform.parent = g.levels[0].unsortedContainer.transform;
		var tl = new TGLevel();

		// The tile under index 3 is expected at y -1 after "add" at index 2, then at 2 after
		// "delete" once index 2's height is 3, then at 7 after "change" with its absolute height
		// set to 7; the tile under index 0 goes to y 1 after "add" at index 1.
		tl.moveLevels(2, g.levels, "add");
		Assert.Equal(-1f, tile.transform.localPosition.y);
		tl.moveLevels(1, g.levels, "add");
		Assert.Equal(1f, low.transform.localPosition.y);

		g.levels[2].lvlHeight = 3;
		tl.moveLevels(2, g.levels, "delete");
		Assert.Equal(2f, tile.transform.localPosition.y);

		g.levels[3].absoluteLvlHeight = 7;
		tl.moveLevels(3, g.levels, "change");
		Assert.Equal(7f, tile.transform.localPosition.y);
	}

	[Fact]
	public void MakeLVLContainerStoresUnderTheIndexAndNamesByTheNumber()
	{
		InfiniTileGenerator g = FourLevels();
		// The first argument picks the list slot, and the second only the number in the
		// container's name.
		g.MakeLVLContainer(3, 9);
		Assert.Equal("TileContainerL:9", g.levels[3].unsortedContainer.name);
		Assert.Same(g.transform, g.levels[3].unsortedContainer.transform.parent);
	}
}
