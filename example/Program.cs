// The start: does the part of the Unity editor and its user for the tile generator.
// Arguments: "x,z" paints there, "x,z,tile" first chooses that tile of the set, "erase:x,z" erases.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class Program
{
	public static void Main(string[] args)
	{
		var generator = new GameObject("InfiniTile").AddComponent<InfiniTileGenerator>();
		// Level 0 goes into the list before Awake; GeneratorTests expects Awake to keep a level
		// that is already there.
		new TGLevel().AddLevel(0, generator.levels, generator.transform, "0");
		generator.Awake();

		TGLevel level = generator.levels[0];
		level.createBrushSet();
		level.changeBrushSetContents(0, 0, Placeholder("grass", new Color(0.2f, 0.7f, 0.2f, 1)));
		level.changeBrushSetContents(0, 1, Placeholder("sand", new Color(0.9f, 0.8f, 0.5f, 1)));
		level.createWall();
		var wallTex = Texture("wall", new Color(0.5f, 0.5f, 0.5f, 1));
		var slots = new List<GameObject>();
		for (int i = 0; i < 10; i++) slots.Add(Placeholder("wall slot " + i, wallTex));
		generator.AddsWallSet(0, slots);
		level.changeActiveBrushSet(0, 0, generator);

		generator.tMergeTex = new Texture2D(512, 512);
		var alpha = new Color[512 * 512];
		// i / 512 is the row, counted from the bottom, so alpha rises from 0 on the bottom row to
		// 1 on the top one; index 1024 is row 2, with alpha 2/511.
		for (int i = 0; i < alpha.Length; i++) alpha[i] = new Color(1, 1, 1, (i / 512) / 511f);
		generator.tMergeTex.SetPixels(alpha);

		if (args.Length == 0) args = new[] { "0,0", "1,0", "1,1,1", "2,1" };
		foreach (string arg in args)
		{
			bool erase = arg.StartsWith("erase:");
			// Six characters is the length of "erase:"; a malformed number makes Parse throw
			// FormatException and ends the run.
			string[] p = arg.Substring(erase ? 6 : 0).Split(',');
			// The loop calls changeActiveTile only when a third number is given and never resets
			// it.
			if (p.Length > 2) level.changeActiveTile(0, int.Parse(p[2]), level);
			generator.ghostTilePos = new Vector3(float.Parse(p[0]), 0, float.Parse(p[1]));
			// This call snaps ghostTilePos into placementPoint, so it must run before AddATile or
			// DeleteATile.
			generator.OnDrawGizmosSelected();
			if (erase) generator.DeleteATile();
			else generator.AddATile();
		}

		// x and z are grid indices passed straight to basicTextureMerge; empty cells and cells
		// whose tile was destroyed are passed over.
		for (int x = 0; x < level.sortedTiles.GetLength(0); x++)
			for (int z = 0; z < level.sortedTiles.GetLength(1); z++)
				if (level.sortedTiles[x, z] != null && level.sortedTiles[x, z].tile)
					level.basicTextureMerge(x, z, level, generator.tMergeTex);

		Print(generator.transform, "");
	}

	// A prefab as the user would drag it in: a GameObject whose Material, named after it, carries the texture.
	static GameObject Placeholder(string name, Color color) { return Placeholder(name, Texture(name, color)); }

	static GameObject Placeholder(string name, Texture2D texture)
	{
		var go = new GameObject(name);
		go.AddComponent<Renderer>().sharedMaterial = new Material { name = name, mainTexture = texture };
		return go;
	}

	static Texture2D Texture(string name, Color color)
	{
		var texture = new Texture2D(512, 512) { name = name };
		var pixels = new Color[512 * 512];
		Array.Fill(pixels, color);
		texture.SetPixels(pixels);
		texture.Apply(false);
		return texture;
	}

	static void Print(Transform t, string indent)
	{
		Console.WriteLine(indent + t.name + " " + t.localPosition + (t.gameObject.renderer ? " " + t.gameObject.renderer.sharedMaterial.name : ""));
		foreach (Transform child in t) Print(child, indent + "  ");
	}
}
