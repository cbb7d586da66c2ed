/*
 * Tests that the chosen brush set and tile decide what gets painted, that choosing the active set
 * again turns it off, and that a wall's specials list keeps in step with a set made after the
 * wall.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class PaletteTests
{
	[Fact]
	public void ChosenSetAndTileAreTheOnesPainted()
	{
		InfiniTileGenerator g = Scene.Make("grass", "sand");
		TGLevel level = g.levels[0];
		level.createBrushSet();
		level.changeBrushSetContents(1, 0, Scene.Prefab("stone"));

		// Set 1 holds stone in slot 0, so the painted tile is named "1,0:Tile" and carries stone's
		// material.
		g.ChangeBrushSet(1);
		Scene.Paint(g, 0, 0);
		GameObject stone = Scene.Children(level.unsortedContainer)[0].gameObject;
		Assert.Equal("1,0:Tile", stone.name);
		Assert.Equal("stone", stone.renderer.sharedMaterial.name);

		level.changeActiveBrushSet(0, 0, g);
		level.changeActiveTile(0, 1, level);
		Scene.Paint(g, 1, 0);
		GameObject sand = Scene.Children(level.unsortedContainer)[1].gameObject;
		Assert.Equal("0,1:Tile", sand.name);
		Assert.Equal("sand", sand.renderer.sharedMaterial.name);
	}

	[Fact]
	public void ChangeBrushSetTogglesTheSetOff()
	{
		InfiniTileGenerator g = Scene.Make("grass");
		// Scene.Make already chose set 0, so the first call turns it off and the second turns it
		// back on.
		g.ChangeBrushSet(0);
		Assert.Equal(900, g.activeBrushSet);
		Assert.False(g.levels[0].brushSetList[0].isActive);
		g.ChangeBrushSet(0);
		Assert.Equal(0, g.activeBrushSet);
		Assert.True(g.levels[0].brushSetList[0].isActive);
	}

	[Fact]
	public void WallSpecialsStayParallelToASetMadeAfterTheWall()
	{
		InfiniTileGenerator g = Scene.Make("grass");
		TGLevel level = g.levels[0];
		level.createBrushSet();
		GameObject rock = Scene.Prefab("rock");
		string log = Scene.Log(() => {
			level.changeBrushSetContents(1, 0, Scene.Prefab("stone"));
			level.changeBrushSetContents(1, 1, rock);
		});
		Assert.DoesNotContain("SHAZAM", log);
		Assert.Equal(2, level.wallsSetList[0].specialsList[1].sPlist.Count);

		// Rock is already in slot 1, so giving it to slot 0 leaves a one-entry set, and the wall's
		// specials for set 1 shrink with it.
		level.changeBrushSetContents(1, 0, rock); // a slot inside the set is taken out
		Assert.Equal(new[] { "rock" }, level.brushSetList[1].tilesGOs.Select(t => t.name));
		Assert.Single(level.wallsSetList[0].specialsList[1].sPlist);

		level.changeActiveBrushSet(1, 0, g);
		Scene.Paint(g, 0, 0);
		Assert.Equal("1,0:Tile", Scene.Children(level.unsortedContainer).Single().name);
		Assert.Equal(4, Scene.Children(level.generatedContainer).Count);

		// Deleting set 0 also removes its specials entry, so one of each is left.
		level.deleteBrushSet(0);
		Assert.Single(level.brushSetList);
		Assert.Single(level.wallsSetList[0].specialsList);
	}
}
