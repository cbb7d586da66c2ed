using UnityEngine;
using Xunit;

public class TextureMergeTests
{
	static readonly Color Grass = new Color(0.2f, 0.7f, 0.2f, 1), Sand = new Color(0.9f, 0.8f, 0.5f, 1);

	// grass (tile 0) painted at each given cell, sand (tile 1) at (0,0) first when asked
	static InfiniTileGenerator Paint(bool sand, params int[] grassX)
	{
		InfiniTileGenerator g = Scene.Make();
		TGLevel level = g.levels[0];
		level.changeBrushSetContents(0, 0, Scene.Prefab("grass", Scene.Texture(Grass)));
		level.changeBrushSetContents(0, 1, Scene.Prefab("sand", Scene.Texture(Sand)));
		level.changeActiveBrushSet(0, 0, g);
		level.changeActiveTile(0, 1, level);
		if (sand) Scene.Paint(g, 0, 0);
		level.changeActiveTile(0, 0, level);
		foreach (int x in grassX) Scene.Paint(g, x, 0);
		return g;
	}

	static Texture2D Alpha()
	{
		var t = new Texture2D(512, 512);
		var px = new Color[512 * 512];
		for (int i = 0; i < px.Length; i++) px[i] = new Color(0, 0, 0, (i / 512) / 511f);
		t.SetPixels(px);
		return t;
	}

	static void AssertPixel(Color want, Color got)
	{
		Assert.Equal(want.r, got.r, 4);
		Assert.Equal(want.g, got.g, 4);
		Assert.Equal(want.b, got.b, 4);
	}

	[Fact]
	public void ATileIsBlendedTowardItsNeighbourByTheAlphaMask()
	{
		InfiniTileGenerator g = Paint(true, 1);
		TGLevel level = g.levels[0];
		GameObject grass = level.sortedTiles[1, 0].tile;
		Material before = grass.renderer.sharedMaterial;

		level.basicTextureMerge(1, 0, level, Alpha());

		Material merged = grass.renderer.sharedMaterial;
		Assert.NotSame(before, merged);
		Assert.Equal("0,0I0,1IIIIIII", merged.name);
		Assert.Contains(merged, level.poceduralTextures);
		Color[] px = ((Texture2D)merged.mainTexture).GetPixels();
		for (int i = 0; i < px.Length; i++)
		{
			int y = i / 512;
			float a = y >= 384 ? y / 511f : 0; // the neighbour left of the tile merges into rows 384 to 511
			AssertPixel(new Color(Grass.r + (Sand.r - Grass.r) * a, Grass.g + (Sand.g - Grass.g) * a, Grass.b + (Sand.b - Grass.b) * a, 1), px[i]);
		}
		Assert.Equal(Grass.g, ((Texture2D)before.mainTexture).GetPixels()[511 * 512].g);

		level.basicTextureMerge(1, 0, level, Alpha());
		Assert.Same(merged, grass.renderer.sharedMaterial);
	}

	[Fact]
	public void ATileWithNoNeighbourKeepsItsMaterial()
	{
		InfiniTileGenerator g = Paint(false, 0);
		TGLevel level = g.levels[0];
		Material before = level.sortedTiles[0, 0].tile.renderer.sharedMaterial;
		level.basicTextureMerge(0, 0, level, Alpha());
		Assert.Same(before, level.sortedTiles[0, 0].tile.renderer.sharedMaterial);
	}

	[Fact]
	public void AMergeWithNoAlphaTextureLeavesTheTileLookingAsItWas()
	{
		InfiniTileGenerator g = Paint(true, 1);
		TGLevel level = g.levels[0];
		string log = Scene.Log(() => level.basicTextureMerge(1, 0, level, null));
		Assert.Contains("No alpha texture.Aborting merge.", log);
		foreach (Color c in ((Texture2D)level.sortedTiles[1, 0].tile.renderer.sharedMaterial.mainTexture).GetPixels()) AssertPixel(Grass, c);
	}

	[Fact]
	public void EveryNeighbourKeepsItsBandAndEachBandStartsFromTheTilesOwnCorner()
	{
		Color black = new Color(0, 0, 0, 1), white = new Color(1, 1, 1, 1), red = new Color(1, 0, 0, 1), green = new Color(0, 1, 0, 1);
		var alpha = Scene.Texture(new Color(0, 0, 0, 0.5f));

		// a white tile between two black ones: the west band (rows 384-511) and the east band (rows 0-127) both blend
		InfiniTileGenerator g = Scene.Make();
		TGLevel level = g.levels[0];
		level.changeBrushSetContents(0, 0, Scene.Prefab("black", Scene.Texture(black)));
		level.changeBrushSetContents(0, 1, Scene.Prefab("white", Scene.Texture(white)));
		level.changeActiveBrushSet(0, 0, g);
		Scene.Paint(g, 0, 0);
		Scene.Paint(g, 2, 0);
		level.changeActiveTile(0, 1, level);
		Scene.Paint(g, 1, 0);
		level.basicTextureMerge(1, 0, level, alpha);
		Color[] merged = ((Texture2D)level.sortedTiles[1, 0].tile.renderer.sharedMaterial.mainTexture).GetPixels();
		AssertPixel(new Color(0.5f, 0.5f, 0.5f, 1), merged[60 * 512 + 256]);
		AssertPixel(new Color(0.5f, 0.5f, 0.5f, 1), merged[450 * 512 + 256]);
		AssertPixel(white, merged[256 * 512 + 256]);

		// a tile with a black neighbour to its north-east: the block at (384,0) blends the tile's own red corner there
		var own = new Texture2D(512, 512);
		var px = new Color[512 * 512];
		for (int i = 0; i < px.Length; i++) px[i] = i % 512 >= 384 && i / 512 < 128 ? red : i % 512 < 128 && i / 512 >= 384 ? green : white;
		own.SetPixels(px);
		g = Scene.Make();
		level = g.levels[0];
		level.changeBrushSetContents(0, 0, Scene.Prefab("corners", own));
		level.changeBrushSetContents(0, 1, Scene.Prefab("black", Scene.Texture(black)));
		level.changeActiveBrushSet(0, 0, g);
		Scene.Paint(g, 0, 0);
		level.changeActiveTile(0, 1, level);
		Scene.Paint(g, 1, 1);
		level.basicTextureMerge(0, 0, level, alpha);
		merged = ((Texture2D)level.sortedTiles[0, 0].tile.renderer.sharedMaterial.mainTexture).GetPixels();
		AssertPixel(new Color(0.5f, 0, 0, 1), merged[60 * 512 + 450]);
	}
}
