/*
 * Tests for basicTextureMerge. Each test builds a level through the Scene helpers and paints tiles
 * with solid textures. It then merges one tile with its painted neighbours through an alpha mask
 * and checks the resulting material's pixels, its name, its registration in poceduralTextures and
 * its reuse on a second merge.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class TextureMergeTests
{
	static readonly Color Grass = new Color(0.2f, 0.7f, 0.2f, 1), Sand = new Color(0.9f, 0.8f, 0.5f, 1);

	// tile 0 painted at each (x,z) pair of first, then tile 1 at each pair of second
	static TGLevel Paint(Texture2D tile0, Texture2D tile1, int[] first, int[] second)
	{
		InfiniTileGenerator g = Scene.Make();
		TGLevel level = g.levels[0];
		level.changeBrushSetContents(0, 0, Scene.Prefab("tile 0", tile0));
		level.changeBrushSetContents(0, 1, Scene.Prefab("tile 1", tile1));
		// Tile 0 is made active before the first cells are painted, and changeActiveTile switches
		// to tile 1 only for the second list, so each list gets its own tile.
		level.changeActiveBrushSet(0, 0, g);
		for (int i = 0; i < first.Length; i += 2) Scene.Paint(g, first[i], first[i + 1]);
		level.changeActiveTile(0, 1, level);
		for (int i = 0; i < second.Length; i += 2) Scene.Paint(g, second[i], second[i + 1]);
		return level;
	}

	// grass (tile 0) painted at each given cell of row 0, sand (tile 1) at (0,0) when asked
	static TGLevel Paint(bool sand, params int[] grassX)
	{
		// Each x becomes the pair (x, 0), so Paint(true, 1) puts grass at (1,0) and sand at (0,0),
		// immediately left of it.
		return Paint(Scene.Texture(Grass), Scene.Texture(Sand), grassX.SelectMany(x => new[] { x, 0 }).ToArray(), sand ? new[] { 0, 0 } : new int[0]);
	}

	static Texture2D Alpha()
	{
		var t = new Texture2D(512, 512);
		var px = new Color[512 * 512];
		// Row index is i / 512, so alpha rises linearly with the row: row 0 gives 0, row 511 gives
		// 1; colour channels are all zero.
		for (int i = 0; i < px.Length; i++) px[i] = new Color(0, 0, 0, (i / 512) / 511f);
		t.SetPixels(px);
		return t;
	}

	static void AssertPixel(Color want, Color got)
	{
		// Only r, g and b are compared, to 4 decimal places; alpha is ignored.
		Assert.Equal(want.r, got.r, 4);
		Assert.Equal(want.g, got.g, 4);
		Assert.Equal(want.b, got.b, 4);
	}

	[Fact]
	public void ATileIsBlendedTowardItsNeighbourByTheAlphaMask()
	{
		TGLevel level = Paint(true, 1);
		GameObject grass = level.sortedTiles[1, 0].tile;
		Material before = grass.renderer.sharedMaterial;

		level.basicTextureMerge(1, 0, level, Alpha());

		Material merged = grass.renderer.sharedMaterial;
		// The merge assigns a new material rather than editing the old one in place.
		Assert.NotSame(before, merged);
		Assert.Equal("0,0I0,1IIIIIII", merged.name);
		Assert.Contains(merged, level.poceduralTextures);
		Color[] px = ((Texture2D)merged.mainTexture).GetPixels();
		for (int i = 0; i < px.Length; i++)
		{
			int y = i / 512;
			float a = y >= 384 ? y / 511f : 0; // the neighbour left of the tile merges into rows 384 to 511
			// At row 511, a = 1 and the pixel is pure sand; at row 383, a = 0 and it stays grass.
			AssertPixel(new Color(Grass.r + (Sand.r - Grass.r) * a, Grass.g + (Sand.g - Grass.g) * a, Grass.b + (Sand.b - Grass.b) * a, 1), px[i]);
		}
		// The source texture's row 511 is still grass, so the merge wrote into a new texture
		// instead of the tile's own.
		Assert.Equal(Grass.g, ((Texture2D)before.mainTexture).GetPixels()[511 * 512].g);

		level.basicTextureMerge(1, 0, level, Alpha());
		// A repeated merge with the same neighbours returns the already built material.
		Assert.Same(merged, grass.renderer.sharedMaterial);
	}

	[Fact]
	public void ATileWithNoNeighbourKeepsItsMaterial()
	{
		TGLevel level = Paint(false, 0);
		Material before = level.sortedTiles[0, 0].tile.renderer.sharedMaterial;
		// Nothing is painted around (0,0), so the merge has nothing to blend.
		level.basicTextureMerge(0, 0, level, Alpha());
		Assert.Same(before, level.sortedTiles[0, 0].tile.renderer.sharedMaterial);
	}

	[Fact]
	public void AMergeWithNoAlphaTextureLeavesTheTileLookingAsItWas()
	{
		TGLevel level = Paint(true, 1);
		string log = Scene.Log(() => level.basicTextureMerge(1, 0, level, null));
		Assert.Contains("No alpha texture.Aborting merge.", log);
		// After the aborted merge every pixel is still plain grass.
		foreach (Color c in ((Texture2D)level.sortedTiles[1, 0].tile.renderer.sharedMaterial.mainTexture).GetPixels()) AssertPixel(Grass, c);
	}

	[Fact]
	public void EveryNeighbourKeepsItsBandAndEachBandStartsFromTheTilesOwnCorner()
	{
		Color black = new Color(0, 0, 0, 1), white = new Color(1, 1, 1, 1), red = new Color(1, 0, 0, 1), green = new Color(0, 1, 0, 1);
		// A uniform alpha of 0.5 makes every blended pixel the midpoint of the two colours, e.g.
		// black and white give 0.5 grey.
		var alpha = Scene.Texture(new Color(0, 0, 0, 0.5f));

		// a white tile between two black ones: the west band (rows 384-511) and the east band (rows 0-127) both blend
		TGLevel level = Paint(Scene.Texture(black), Scene.Texture(white), new[] { 0, 0, 2, 0 }, new[] { 1, 0 });
		level.basicTextureMerge(1, 0, level, alpha);
		Color[] merged = ((Texture2D)level.sortedTiles[1, 0].tile.renderer.sharedMaterial.mainTexture).GetPixels();
		// Row 60 lies in the east band and row 450 in the west band; both blend white with black
		// to grey.
		AssertPixel(new Color(0.5f, 0.5f, 0.5f, 1), merged[60 * 512 + 256]);
		AssertPixel(new Color(0.5f, 0.5f, 0.5f, 1), merged[450 * 512 + 256]);
		// Row 256 lies outside both bands and keeps the tile's white.
		AssertPixel(white, merged[256 * 512 + 256]);

		// a tile with a black neighbour to its north-east: the block at (384,0) blends the tile's own red corner there
		var own = new Texture2D(512, 512);
		var px = new Color[512 * 512];
		// Red fills columns 384-511 of rows 0-127 and green fills columns 0-127 of rows 384-511;
		// the rest is white.
		for (int i = 0; i < px.Length; i++) px[i] = i % 512 >= 384 && i / 512 < 128 ? red : i % 512 < 128 && i / 512 >= 384 ? green : white;
		own.SetPixels(px);
		level = Paint(own, Scene.Texture(black), new[] { 0, 0 }, new[] { 1, 1 });
		level.basicTextureMerge(0, 0, level, alpha);
		merged = ((Texture2D)level.sortedTiles[0, 0].tile.renderer.sharedMaterial.mainTexture).GetPixels();
		// Column 450 of row 60 is in the red corner, so red blended with black at 0.5 gives (0.5,
		// 0, 0).
		AssertPixel(new Color(0.5f, 0, 0, 1), merged[60 * 512 + 450]);
	}
}
