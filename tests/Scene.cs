/*
 * Helpers that every test file builds on: Make sets up a scene, Paint and Erase act at a point by
 * snapping the cursor through OnDrawGizmosSelected before adding or deleting, and Log captures
 * what the code writes to the console. Log swaps the process-wide Console.Out, which is why the
 * assembly runs tests one at a time; tests running in parallel would write into each other's
 * capture.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

// Builds a scene as the start does: the host's part, then the generator's own calls.
static class Scene
{
	/// <summary>
	/// One static texture is shared by the wall slots of every scene.
	/// </summary>
	static readonly Texture2D wallTex = Texture(new Color(0.5f, 0.5f, 0.5f, 1));

	// A generator with the base level, Awake called, brush set 0 holding the given tiles,
	// one wall set with its 10 slots filled, and set 0 chosen.
	public static InfiniTileGenerator Make(params string[] tiles)
	{
		var g = new GameObject("InfiniTile").AddComponent<InfiniTileGenerator>();
		new TGLevel().AddLevel(0, g.levels, g.transform, "0");
		g.Awake();
		TGLevel level = g.levels[0];
		level.createBrushSet();
		for (int i = 0; i < tiles.Length; i++) level.changeBrushSetContents(0, i, Prefab(tiles[i]));
		level.createWall();
		g.AddsWallSet(0, WallSlots());
		// With no tiles, no set is chosen; PaintTests checks the warning this state gives.
		if (tiles.Length > 0) level.changeActiveBrushSet(0, 0, g);
		return g;
	}

	public static List<GameObject> WallSlots()
	{
		var slots = new List<GameObject>();
		for (int i = 0; i < 10; i++) slots.Add(Prefab("wall slot " + i, wallTex));
		return slots;
	}

	/// <summary>
	/// Red is the name's length divided by 10, 0.5 for "grass", so names of equal length share a
	/// colour; the tests tell prefabs apart by material name instead.
	/// </summary>
	public static GameObject Prefab(string name) { return Prefab(name, Texture(new Color(name.Length / 10f, 0.5f, 0.2f, 1))); }

	public static GameObject Prefab(string name, Texture2D tex)
	{
		var go = new GameObject(name);
		go.AddComponent<Renderer>().sharedMaterial = new Material { name = name, mainTexture = tex };
		return go;
	}

	public static Texture2D Texture(Color c)
	{
		var t = new Texture2D(512, 512);
		var px = new Color[512 * 512];
		Array.Fill(px, c);
		t.SetPixels(px);
		return t;
	}

	public static void Paint(InfiniTileGenerator g, float x, float z)
	{
		g.ghostTilePos = new Vector3(x, 0, z);
		g.OnDrawGizmosSelected();
		g.AddATile();
	}

	public static void Erase(InfiniTileGenerator g, float x, float z)
	{
		g.ghostTilePos = new Vector3(x, 0, z);
		g.OnDrawGizmosSelected();
		g.DeleteATile();
	}

	public static List<Transform> Children(GameObject container) { return container.transform.Cast<Transform>().ToList(); }

	public static string Log(Action a)
	{
		TextWriter old = Console.Out;
		var w = new StringWriter();
		Console.SetOut(w);
		// The finally block puts the old writer back even when the action throws.
		try { a(); } finally { Console.SetOut(old); }
		return w.ToString();
	}
}
