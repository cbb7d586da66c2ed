/*
 * Declares serializable data holders for tile and wall brush settings, which Unity can save and
 * show in the inspector. BrushSetWall adds per-wall bool lists to BrushSet, and the two
 * ListOfLists methods replace a stored GameObject list.
 */
using UnityEngine;
using System.Collections.Generic;
[System.Serializable]
public class BrushSet {
	public string name;
	public bool isActive;
	public int activeTileGO;
	public bool random;
	public bool randomTileRot;
	public bool conTex;
	public List<GameObject> tilesGOs;
	public float strength;
	public int grNr;
	public bool doUpper;
	public bool doLower;
	public int opt1;
	public int opt2;
	public bool fold;
	public bool fold2;
}

[System.Serializable]
public class BrushSetWall : BrushSet {
	public List<specials> specialsList;
	public List<bool> conBools;
}

[System.Serializable]
public class specials {
	public List<bool> sPlist;
}

[System.Serializable]
public class intBag { // just an int bag for storing ints
	public List<int> tokenBag;
}

[System.Serializable]
public class SortedTile {
	public GameObject tile;
	public Corners[] corners4;
}


[System.Serializable]
public class Corners {
	public List<GameObject> walls;
	public List<bool> whatWallSet;
	public List<bool> neighbourWalls;
}

[System.Serializable]
public class SHModules {
	/// <summary>
	/// Built by the field initializer, so mod1 is not null even before any serialized data is
	/// loaded into it.
	/// </summary>
	public Sh_modTexMerge mod1 = new Sh_modTexMerge();
}

[System.Serializable]
public class MyList {
	public List<GameObject> GOList;
	/// <summary>
	/// Stores the caller's list reference rather than a copy, so later changes to that list show up
	/// in GOList.
	/// </summary>
	public virtual void ListOfLists(List<GameObject> _GOList) {
		GOList = _GOList;
	}
}

[System.Serializable]
public class TileThings {
	public bool active;
	public bool random;
	public List<GameObject> tilesGOs;

	/// <summary>
	/// Same as MyList.ListOfLists: the passed list itself becomes tilesGOs.
	/// </summary>
	public virtual void ListOfLists(List<GameObject> _tilesGOs) {
		tilesGOs = _tilesGOs;
	}
}
