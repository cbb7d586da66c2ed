/*
 * Tests for wall brush sets and their shuffle bags. They cover how creating and deleting walls
 * resizes each wall's conBools, the generator's editor calls for setting, toggling and
 * auto-filling wall slots, and how tokens are grouped, counted and refilled in the bags.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class WallTests
{
	[Fact]
	public void NewWallSetHasTenSlotsSpecialsPerSetAndASquareConBoolsTable()
	{
		InfiniTileGenerator g = Scene.Make("grass", "sand");
		TGLevel level = g.levels[0];
		level.createBrushSet();
		level.createWall();
		level.createWall();

		// Two createWall calls leave the new wall at index 2, so the level already held one wall.
		BrushSetWall w = level.wallsSetList[2];
		Assert.Equal(10, w.tilesGOs.Count);
		Assert.All(w.tilesGOs, s => Assert.Null(s));
		Assert.Equal(new[] { 2, 0 }, w.specialsList.Select(s => s.sPlist.Count));
		// With three walls, every wall has one conBools entry per wall.
		Assert.All(level.wallsSetList, x => Assert.Equal(3, x.conBools.Count));

		level.wallsSetList[0].conBools[2] = true;
		level.deleteWall(1);
		// Deleting wall 1 removes index 1 from each conBools, so wall 0's entry for old wall 2
		// moves to index 1.
		Assert.Equal(new[] { false, true }, level.wallsSetList[0].conBools);
		Assert.All(level.wallsSetList, x => Assert.Equal(2, x.conBools.Count));
		// The two remaining walls share the default group, 10 tokens each.
		Assert.Equal(20, level.shuffleBags.Single().tokenBag.Count);
	}

	[Fact]
	public void EditorWallCallsFillToggleAndLog()
	{
		InfiniTileGenerator g = Scene.Make("grass");
		TGLevel level = g.levels[0];
		level.createWall();
		List<GameObject> slots = Scene.WallSlots();
		g.AddsWallSet(1, slots);
		Assert.Same(slots, level.wallsSetList[1].tilesGOs);

		g.ChangeWallSet(1);
		Assert.True(level.wallsSetList[1].isActive);
		Assert.Equal(1, g.lastActiveWallSet);
		g.ChangeWallSet(1);
		// A second ChangeWallSet on the same set turns it off again.
		Assert.False(level.wallsSetList[1].isActive);

		string full = Scene.Log(() => g.AutoFillWalls(2, slots[0], slots[1], slots[2]));
		Assert.Contains("Autofill : 2[wall slot 0", full);
		Assert.DoesNotContain("Nothing inside", full);
		// A null slot makes AutoFillWalls log "Nothing inside".
		Assert.Contains("Nothing inside", Scene.Log(() => g.AutoFillWalls(2, slots[0], null, slots[2])));
	}

	[Fact]
	public void ShuffleBagsHoldStrengthTimesTenTokensPerGroupShuffled()
	{
		var level = new TGLevel();
		for (int i = 0; i < 3; i++) level.createWall();
		level.wallsSetList[1].grNr = 3;
		level.wallsSetList[1].strength = 2;
		level.repopulateShuffleBags();

		Assert.Equal(2, level.shuffleBags.Count);
		List<int> first = level.shuffleBags[0].tokenBag;
		var ordered = Enumerable.Repeat(0, 10).Concat(Enumerable.Repeat(2, 10)).ToList();
		// Walls 0 and 2 stay in one group with 10 tokens each, while wall 1 gets its own bag with
		// strength 2 × 10 = 20 tokens.
		Assert.Equal(ordered, first.OrderBy(t => t));
		Assert.NotEqual(ordered, first); // shuffled
		Assert.Equal(Enumerable.Repeat(1, 20), level.shuffleBags[1].tokenBag);
	}

	[Fact]
	public void BagsAreMadeOnlyWhenMissingAndRefilledByGroup()
	{
		InfiniTileGenerator g = Scene.Make("grass");
		TGLevel level = g.levels[0];
		level.shuffleBags = null;
		g.ShuffleBagFill();
		// With the bag list null, ShuffleBagFill builds it; one wall gives 10 tokens.
		Assert.Equal(10, level.shuffleBags.Single().tokenBag.Count);

		level.shuffleBags[0].tokenBag = new List<int> { 0 };
		g.ShuffleBagFill();
		// Bags that already exist are left as they are, even when nearly empty.
		Assert.Single(level.shuffleBags[0].tokenBag);
		level.repopulateOneBag(0);
		Assert.Equal(Enumerable.Repeat(0, 10), level.shuffleBags[0].tokenBag);

		level.shuffleBags[0].tokenBag = new List<int>();
		level.repopulateOneBag(0);
		// A bag emptied completely is not refilled by repopulateOneBag.
		Assert.Empty(level.shuffleBags[0].tokenBag);
	}
}
