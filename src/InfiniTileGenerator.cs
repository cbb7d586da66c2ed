/*
 * Builds tile maps in the Unity editor one level at a time. Each tile is a prefab instance under
 * its level's tile container, and each level also keeps the tiles in a 2D grid (sortedTiles),
 * indexed by (local position − smallest position) / tileSize. OnDrawGizmosSelected snaps a ghost
 * position to that grid and stores it in placementPoint, which AddATile and DeleteATile turn into
 * a cell. Both then rebuild the grid through ReGetTiles, ReSortTiles and FillSortedList, and call
 * GenerateTileBorders, which places wall and connector pieces at a tile's four corners according
 * to which neighbours are missing. A rebuild carries each cell's wall lists over from the previous
 * grid using the one-shot shifts sortedOffsetX/Z and smallestFluctChangeX/Z, and RecolectGenereted
 * rebuilds those lists from the generated container by position and object name.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Random = UnityEngine.Random;

using Debug = UnityEngine.Debug;



[Serializable]
public class InfiniTileGenerator : MonoBehaviour
{
	/// <summary>
	/// Entries are addressed by their position in this list, not by lvlNr; FindAbsoluteHeight
	/// treats list order as stacking order.
	/// </summary>
	[HideInInspector][SerializeField]
	public List<TGLevel> levels = new List<TGLevel>(); // additional levels can be added
	
	/// <summary>
	/// Index into levels used by the painting, gizmo and wall-generation methods; methods that take
	/// a level number work on that level instead.
	/// </summary>
	[SerializeField][HideInInspector]
	public int activeLevel;
    
    [HideInInspector]
    public int sortedLengthX;

    [HideInInspector]
    public int sortedLengthZ;
  
  	/// <summary>
  	/// Grid-snapped point in the generator's local space, written by OnDrawGizmosSelected and read
  	/// by AddATile and DeleteATile to find the target cell.
  	/// </summary>
  	[HideInInspector]
  	public Vector3 placementPoint;
  	/// <summary>
  	/// Mirrors the active level's activeBrushSet while a set is selected; Awake and ChangeBrushSet
  	/// write the 900 sentinel, which AddATile refuses to paint with.
  	/// </summary>
  	[HideInInspector] [SerializeField]
  	public int activeBrushSet; // 900 = NONE
  
  	// walls variables
  	[HideInInspector] [SerializeField]
  	public int lastActiveWallSet;

	[HideInInspector] [SerializeField]
	public BrushSet[] wallSetClipBoard;
	
  	/// <summary>
  	/// Copy of the grid taken by ReSortTiles just before it allocates a new one; FillSortedList
  	/// copies entries back from it so existing wall lists survive a rebuild.
  	/// </summary>
  	[HideInInspector]
  	public SortedTile[,] oldSortedTiles;

	/// <summary>
	/// Cell of the last tile placed by AddATile. FillSortedList applies it only when negative,
	/// meaning the tile extended the grid below its old minimum, and then resets it to 0.
	/// </summary>
	[HideInInspector]
	public  int sortedOffsetX=0;

	[HideInInspector]
	public int sortedOffsetZ=0;

	[HideInInspector]
	public Vector3 nPos;

   	[HideInInspector]
   	public Vector3 zxc;
  
  	/// <summary>
  	/// World position of the ghost tile; OnDrawGizmosSelected converts it to local space and snaps
  	/// it to the grid.
  	/// </summary>
  	[HideInInspector]
  	public Vector3 ghostTilePos;

  	[HideInInspector] [SerializeField]
  	public bool editing=false;
   
  	[HideInInspector] [SerializeField]
  	public bool cleaning=false;

    /// <summary>
    /// Number of cells the grid minimum rose in the last ReSortTiles, for example after deleting
    /// the lowest tile; FillSortedList reads old cells shifted by this amount, then zeroes it.
    /// </summary>
    [HideInInspector]
    public int smallestFluctChangeX;

    [HideInInspector]
    public int smallestFluctChangeZ;

    // texture2d ref passed to import
    [HideInInspector]
    public Texture2D tMergeTex;



    /// <summary>
    /// Clears the brush selection on load and makes sure levels has at least one entry, even if
    /// that entry is null.
    /// </summary>
    public void Awake(){
    	activeBrushSet = 900;
    	if(levels.Count <= 0){
    		TGLevel dummyTGLevel =null;
    		levels.Add(dummyTGLevel);
    	}
    }

	/// <summary>
	/// Returns the vertical offset of levels[activeIndex] from the level whose lvlNr is 0, summing
	/// the lvlHeight of the entries between them in list order. Example: heights [2, 3, 4] with
	/// level 0 at index 0 and activeIndex 2 give 2 + 3 = 5; with level 0 at index 2 and activeIndex
	/// 0 they give −(2 + 3) = −5. If no entry has lvlNr 0, index 0 is used.
	/// </summary>
	public float FindAbsoluteHeight(int activeIndex) {
		float fTemp=0f;
  		int zeroIndex=0; // level 0 - off course
  
  		// When several entries have lvlNr 0, the last one wins.
  		for (int x=0;x<levels.Count;x++) if(levels[x].lvlNr==0) {
  			zeroIndex=x; // find level element used as level 0
  			Debug.Log("FINDING ABSOLUTE HEIGHT:::: level '0' is at:"+x+" and active is at:"+activeIndex);
  		}


  		int firstEl=0;
  		int lastEl=0; 

  		// Above level 0, entries zeroIndex to activeIndex − 1 are added, so the active level's own
  		// height is left out. Below it, entries activeIndex to zeroIndex − 1 are subtracted, so
  		// the active level's height is included and level 0's is not.
  		if(activeIndex >zeroIndex){ // active level number is higher then zero level

  			firstEl = zeroIndex;
  			lastEl = activeIndex;
	  

			for(int f=firstEl;f<lastEl;f++){
				fTemp+=levels[f].lvlHeight;
				Debug.Log("Dodaje height levelu:"+levels[f].lvlNr+":"+levels[f].lvlHeight+" do elementu"+activeIndex+" listy");
			}
	  	} else if(activeIndex < zeroIndex){
	  		firstEl = activeIndex;
  			lastEl = zeroIndex;

  			for(int f=firstEl;f<lastEl;f++){
  				fTemp-=levels[f].lvlHeight;
				Debug.Log("Dodaje height levelu:"+levels[f].lvlNr);
			}

	  	} else if(activeIndex==zeroIndex){
	  		Debug.Log("This level is level 0");
	  		return 0;
	  	}
	  
  		return fTemp;
    }

    /// <summary>
    /// Creates an empty GameObject at the generator and parents it there, so its local offset is
    /// zero; tiles placed under it become the level's unsorted tiles.
    /// </summary>
    public void  MakeLVLContainer(int lvlNr,int nameNr){
        GameObject ct = new GameObject("TileContainerL:"+nameNr);
       
        ct.transform.position = transform.position;
        ct.transform.parent = transform;

        levels[lvlNr].unsortedContainer = ct;
    }

    public void  ChangeLVLContents(){
    }

    /// <summary>
    /// Replaces the level's unsortedTiles with the current children of its tile container and
    /// rebuilds the grid. Both branches below store the same list, so the container hierarchy alone
    /// decides which tiles exist.
    /// </summary>
    public void ReGetTiles(int levelNr){

        List<GameObject> childObjs = new List<GameObject>();   // Use for the gatherall function

        foreach (Transform t in levels[levelNr].unsortedContainer.transform)
        {
            childObjs.Add(t.gameObject);    
        }

        int tileAmnt = levels[levelNr].unsortedTiles.Count;
        if(tileAmnt != childObjs.Count){ // in lvl '0' is get's some strange bug with deletes caseing sortedtiles to have diffrent 
            // texture index resulting in sortedTile fail
            levels[levelNr].unsortedTiles = new List<GameObject>();
            levels[levelNr].unsortedTiles = childObjs;    
        } else levels[levelNr].unsortedTiles = childObjs;

        ReSortTiles(levelNr);
    }

    /// <summary>
    /// Rebuilds each cell's corner wall lists from the objects under the generated container,
    /// creating that container if it is missing. The cell comes from the object's local position
    /// measured against smallestSortedX/Z, so ReSortTiles must have run first. The corner comes
    /// from the digits after the last 'd' in the name, which GenerateTileBorders writes as '.d'
    /// plus the corner index; '3,4ws1.d2' goes to corner 2.
    /// </summary>
    public void RecolectGenereted(int levelNr){
        List<GameObject> cleaner = new List<GameObject>();

        // Uses the same 'Generated.L' plus level-number name as GenerateTileBorders.
        if (!levels[levelNr].generatedContainer)
        {
            // create gathering object
            string containerName = "Generated.L" + levelNr;

            GameObject  genHolder = null;
            if(!levels[levelNr].generatedContainer){
                genHolder = new GameObject(containerName);
                genHolder.transform.position = transform.position;
                genHolder.transform.parent = transform;
                levels[levelNr].generatedContainer = genHolder;

            }
        }

        // A fresh list on each call, so no entries remain from earlier calls.
        levels[levelNr].unsortedGenerated = new List<GameObject>();
        foreach (Transform g in levels[levelNr].generatedContainer.transform)
        {
            levels[levelNr].unsortedGenerated.Add(g.gameObject);
        }

        for (int i = 0; i < levels[levelNr].unsortedGenerated.Count; i++)
        {// clean file after reserialization


            if(levels[levelNr].unsortedGenerated[i]==null) levels[levelNr].unsortedGenerated[i]=cleaner[i];

            // selects generated wall and adds it to sorted position


            float xTemp = Mathf.Abs(levels[levelNr].unsortedGenerated[i].transform.localPosition.x - levels[levelNr].smallestSortedX) / levels[levelNr].tileSize;
            float zTemp = Mathf.Abs(levels[levelNr].unsortedGenerated[i].transform.localPosition.z - levels[levelNr].smallestSortedZ) / levels[levelNr].tileSize;
            // Values are cut to one decimal before rounding, so small float drift still lands on
            // the intended cell: 1.9999 becomes 1.9 and rounds to 2, and 2.0001 becomes 2.0.
            // FillSortedList uses the same step.
            xTemp = Mathf.Floor(xTemp * 10) / 10;
            zTemp = Mathf.Floor(zTemp * 10) / 10;

            int x = Mathf.RoundToInt(xTemp);
            int z = Mathf.RoundToInt(zTemp);

            string cor = levels[levelNr].unsortedGenerated[i].transform.name;
            // A name with no 'd' gives -1 and, like one starting with 'd' or one with no number
            // after its last 'd', is passed over.
            int idx = cor.LastIndexOf("d");
            int orientNr;
            if (idx > 0 && int.TryParse(cor.Substring(idx + 1), out orientNr))
            {

                levels[levelNr].sortedTiles[x, z].corners4[orientNr].walls.Add(levels[levelNr].unsortedGenerated[i]);

            }
            else
            {
                Debug.Log("IDX in gatering is 0! Some unknown objects are in the generated container.");
            }

        }

    }

    /// <summary>
    /// Recomputes the grid bounds from the local positions of unsortedTiles, stores the new minimum
    /// and size on the level, keeps the old grid in oldSortedTiles and allocates a new grid for
    /// FillSortedList to fill. With no tiles it installs an empty 2×2 grid and leaves
    /// smallestSortedX/Z and the counts unchanged.
    /// </summary>
    public void ReSortTiles(int levelNr){
        int tileCount = levels[levelNr].unsortedTiles.Count;
        // if we're starting
        if( tileCount <= 0) {
            levels[levelNr].sortedTiles = new SortedTile[2, 2];
            return; 
        }

        #region Gather smallest and biggest

        float biggestX = float.NegativeInfinity;
        float biggestZ = float.NegativeInfinity;

        float smallestX = float.PositiveInfinity;
        float smallestZ = float.PositiveInfinity;

        float originalSortedLengthX;
        float originalSortedLengthZ;


        // Bounds use local positions, measured in the tile container, which MakeLVLContainer
        // places at zero local offset.
        for (int i = 0; i < tileCount; i++)
        {
            if (levels[levelNr].unsortedTiles[i].transform.localPosition.x < smallestX) smallestX = levels[levelNr].unsortedTiles[i].transform.localPosition.x;
            if (levels[levelNr].unsortedTiles[i].transform.localPosition.z < smallestZ) smallestZ = levels[levelNr].unsortedTiles[i].transform.localPosition.z;
            if (levels[levelNr].unsortedTiles[i].transform.localPosition.z > biggestZ) biggestZ = levels[levelNr].unsortedTiles[i].transform.localPosition.z;
            if (levels[levelNr].unsortedTiles[i].transform.localPosition.x > biggestX) biggestX = levels[levelNr].unsortedTiles[i].transform.localPosition.x;
        }
        // we use this to determine the cardonality of the sortedTiles array
        if (smallestX > 0) originalSortedLengthX = Mathf.Abs(smallestX - biggestX) / levels[levelNr].tileSize + 1;
        else originalSortedLengthX = Mathf.Abs(((Mathf.Abs(smallestX) + biggestX) / levels[levelNr].tileSize)) + 1;

        // On both axes the two branches give (biggest − smallest) / tileSize + 1, the cell count
        // including both ends: tiles at x = −4, 0 and 6 with tileSize 2 give (4 + 6) / 2 + 1 = 6
        // columns.
        if (smallestZ > 0) originalSortedLengthZ = Mathf.Abs(smallestZ - biggestZ) / levels[levelNr].tileSize + 1;
        else originalSortedLengthZ = Mathf.Abs(((Mathf.Abs(smallestZ) + biggestZ) / levels[levelNr].tileSize)) + 1;
        originalSortedLengthX=Mathf.Floor(originalSortedLengthX * 10) / 10;
        originalSortedLengthZ=Mathf.Floor(originalSortedLengthZ * 10) / 10;

        int sortedLengthX = Mathf.RoundToInt(originalSortedLengthX);
        int sortedLengthZ = Mathf.RoundToInt(originalSortedLengthZ);
        // Applies only when the minimum rises. An old smallestSortedX of −4, a new smallest of 0
        // and tileSize 2 give 4 / 2 = 2 by integer division, so new cell 0 matches old cell 2. A
        // falling minimum is handled through sortedOffsetX set by AddATile.
        if(levels[levelNr].smallestSortedX < smallestX) smallestFluctChangeX = (int)Mathf.Abs(levels[levelNr].smallestSortedX - Mathf.RoundToInt(smallestX)) / levels[levelNr].tileSize;
        if( levels[levelNr].smallestSortedZ < smallestZ)smallestFluctChangeZ = (int)Mathf.Abs(levels[levelNr].smallestSortedZ - Mathf.RoundToInt(smallestZ)) / levels[levelNr].tileSize;


        #endregion

        // Stored before FillSortedList and every later cell lookup, since they all measure cells
        // from this minimum.
        levels[levelNr].smallestSortedX = Mathf.RoundToInt(smallestX);
        levels[levelNr].smallestSortedZ = Mathf.RoundToInt(smallestZ);

        levels[levelNr].sortedCountX = sortedLengthX;
        levels[levelNr].sortedCountZ = sortedLengthZ;


        #region Copy old data if SortedTiles exists
        // Clone copies the array only, so the SortedTile objects and their wall lists are shared
        // with the snapshot.
        oldSortedTiles = new SortedTile[2, 2];
        if (levels[levelNr].sortedTiles != null) oldSortedTiles = (SortedTile[,])levels[levelNr].sortedTiles.Clone();
        #endregion

        levels[levelNr].sortedTiles = new SortedTile[sortedLengthX, sortedLengthZ];
    

         FillSortedList(tileCount, (int)smallestX, (int)smallestZ, levelNr);

    }

    /// <summary>
    /// Puts a fresh SortedTile with four empty corner lists in the cell of every unsorted tile and
    /// records sortedOrigin from the first occupied cell. It then overwrites cells with the
    /// matching entries from oldSortedTiles, so tiles keep the wall lists built earlier. The shift
    /// values are reset at the end, so each one affects only the next rebuild.
    /// </summary>
    public void FillSortedList(int unsortedTilesCount, int _smallestX, int _smallestZ, int levelNr)
    {
        #region Fill new sortedTiles with data
        for (int i = 0; i < unsortedTilesCount; i++)
        {
            float xTemp = Mathf.Abs(levels[levelNr].unsortedTiles[i].transform.localPosition.x - _smallestX) / levels[levelNr].tileSize;
            float zTemp = Mathf.Abs(levels[levelNr].unsortedTiles[i].transform.localPosition.z - _smallestZ) / levels[levelNr].tileSize;
            xTemp=Mathf.Floor(xTemp * 10) / 10;
            zTemp=Mathf.Floor(zTemp * 10) / 10;

            int x = Mathf.RoundToInt(xTemp);
            int z = Mathf.RoundToInt(zTemp);
            
            if (x<0 || x >= levels[levelNr].sortedTiles.GetLength(0))
            Debug.Log("ReSortTiles::::::ERROR! iX:"+x+"(xx:"+levels[levelNr].sortedCountX+")");
            if (z < 0 || z >= levels[levelNr].sortedTiles.GetLength(1))Debug.Log("ReSortTiles::::::ERROR! iZ:"+z+"(xx:"+levels[levelNr].sortedCountZ+")");


            // The new entry holds only the tile; if a matching old entry exists, the copy step
            // below replaces it.
            SortedTile sortedTile = new SortedTile();
            sortedTile.tile = levels[levelNr].unsortedTiles[i];
            Corners[] corners = new Corners[4];
            // create 4 corners
            for(int f=0;f<4;f++){
                Corners newCorner =new Corners();
                
                newCorner.walls = new List<GameObject>();
                 newCorner.whatWallSet = new List<bool>();
                corners[f]= newCorner;
            }
            sortedTile.corners4 =corners;
            levels[levelNr].sortedTiles[x, z] = sortedTile;
        }

        // Scans x-major and takes the first occupied cell; sortedOrigin is that tile's position
        // minus tileSize times its indices, which is the local position of cell (0, 0).
        bool foundOrigin=false;
         //define sorted origin
        for (int x=0;x<levels[levelNr].sortedTiles.GetLength(0); x++) {
          for (int z=0;z<levels[levelNr].sortedTiles.GetLength(1); z++) {
            if(foundOrigin==false ){
                if(levels[levelNr].sortedTiles[x,z] !=default(SortedTile)){
                    levels[levelNr].sortedOrigin.x=levels[levelNr].sortedTiles[x,z].tile.transform.localPosition.x-(levels[levelNr].tileSize*(x));
                    levels[levelNr].sortedOrigin.z=levels[levelNr].sortedTiles[x,z].tile.transform.localPosition.z-(levels[levelNr].tileSize*(z));
                    foundOrigin=true;
                    
                }
            }
              
            }
             
          }
        #endregion
        #region Copy old data from oldSorted  SortedTile var
       
             // A negative sortedOffsetX means the new tile lay below the old minimum, so new cell
             // x matches old cell x + offX. For example, a tile placed at cell −1 shifts
             // everything by one, and new cell 1 reads old cell 0. Positive offsets leave indices
             // unchanged.
             int offX=sortedOffsetX;
             int offZ=sortedOffsetZ;

             if(sortedOffsetX > 0)offX=0;
             if(sortedOffsetZ > 0)offZ=0;

             // A risen minimum from ReSortTiles takes precedence and shifts the other way: new
             // cell x reads old cell x + smallestFluctChangeX.
             if(smallestFluctChangeX>0)offX=smallestFluctChangeX;
            if(smallestFluctChangeZ>0)offZ=smallestFluctChangeZ;

        for (int x = 0; x < levels[levelNr].sortedTiles.GetLength(0); x++) {
            for (int z = 0; z < levels[levelNr].sortedTiles.GetLength(1); z++) {

                // Skips source cells outside the old grid; old entries whose tile no longer exists
                // are not copied.
                if(x+offX<0 || z+offZ<0 || x+offX>oldSortedTiles.GetLength(0)-1 || z+offZ>oldSortedTiles.GetLength(1)-1) {
                   continue;}
                 if (oldSortedTiles[x+offX, z+offZ] != null) if (oldSortedTiles[x+offX, z+offZ].tile != null)
                        {
                            levels[levelNr].sortedTiles[x, z] = oldSortedTiles[x+offX, z+offZ];

                        }

            }

        }
        // clean
        sortedOffsetX = 0;
        sortedOffsetZ = 0;

        // Cleared so a later rebuild, such as one from DeleteATile, does not reuse these shifts.
        smallestFluctChangeX = 0;
        smallestFluctChangeZ = 0;
        #endregion

    }

    // True if a tile occupies the sorted position
    public bool  CheckSortedIfEmpty(int px, int pz){
        // Returns true only when the cell lies inside sortedCountX/Z, holds an entry, and that
        // entry's tile still exists; a destroyed Unity object tests false.
        if(levels[activeLevel].sortedTiles==null) return false;
        float originalSortedLengthX = Mathf.Floor(levels[activeLevel].sortedCountX * 10) / 10;
        float originalSortedLengthZ = Mathf.Floor(levels[activeLevel].sortedCountZ * 10) / 10;

        int sortedLengthX = Mathf.RoundToInt(originalSortedLengthX);
        int sortedLengthZ = Mathf.RoundToInt(originalSortedLengthZ);
    

       	if (px < 0 || px > sortedLengthX - 1 || pz < 0 || pz > sortedLengthZ - 1 ) return false;
        // Any exception from the lookup, such as an index beyond an array smaller than the
        // recorded counts, yields false.
        try
        {// if never initalized
         
            if (levels[activeLevel].sortedTiles[px, pz] != null) if (levels[activeLevel].sortedTiles[px, pz].tile) return true;

        }catch{}
        return false;

    }

    /// <summary>
    /// Paints one tile from the active brush set at placementPoint. It checks that a set and a tile
    /// are available, finds the target cell and returns if a tile is already there. Otherwise it
    /// instantiates the prefab under the tile container, rebuilds the grid and generates the tile's
    /// corner walls.
    /// </summary>
    public void  AddATile(){
        if (activeBrushSet == 900)
        {
            Debug.LogWarning("InfiniTile: No active tile Set. Please select one (err:01.0)");
            return;
        }
        if (levels[activeLevel].brushSetList.Count == 0)
        {
            Debug.LogWarning("InfiniTile: Can't paint a tile: Add a tileSet first (err:01.1) ");
            return;

        }
        if (levels[activeLevel].brushSetList[levels[activeLevel].activeBrushSet] == null)
        {
            Debug.LogWarning("InfiniTile: Can't paint a tile: Add a tileSet first (err:01.2)");
            return;
        }

        if (levels[activeLevel].brushSetList[levels[activeLevel].activeBrushSet].tilesGOs.Count == 0)
        {
            Debug.LogWarning("InfiniTile: No tile in this set.Add a tile in brush editor (err:01.3)");
            return;
        }






        // Cells are counted from smallestSortedX using integer division, which truncates toward
        // zero; placementPoint is snapped to tile multiples, so the result is exact. With tileSize
        // 2 and minimum 0, x = −2 gives cell −1 and x = 6 gives cell 3.
        int cellX;
        if(levels[activeLevel].smallestSortedX > placementPoint.x) cellX = (int)(placementPoint.x - levels[activeLevel].smallestSortedX) / levels[activeLevel].tileSize;
        else cellX = (int)Mathf.Abs(placementPoint.x - levels[activeLevel].smallestSortedX) / levels[activeLevel].tileSize;

        int cellZ;
        if(levels[activeLevel].smallestSortedZ > placementPoint.z) cellZ = (int)(placementPoint.z - levels[activeLevel].smallestSortedZ) / levels[activeLevel].tileSize;
        else cellZ = (int)Mathf.Abs(placementPoint.z - levels[activeLevel].smallestSortedZ) / levels[activeLevel].tileSize;

        // check if not added
        if (CheckSortedIfEmpty(cellX, cellZ) == true) return;
        
        // placementPoint is local, so it is converted to world space for Instantiate.
        Vector3 placePos = transform.TransformPoint(placementPoint);

        int tileNr=0;
        if(levels[activeLevel].brushSetList.Count <=0) return;
        // A random set picks any of its tiles; otherwise the level's activeTile is used.
        if(levels[activeLevel].brushSetList[levels[activeLevel].activeBrushSet].random ==true) tileNr = Random.Range(0, levels[activeLevel].brushSetList[levels[activeLevel].activeBrushSet].tilesGOs.Count);
        else tileNr = levels[activeLevel].activeTile;
       
        if (levels[activeLevel].brushSetList[levels[activeLevel].activeBrushSet].tilesGOs[tileNr] != null)
        {
            
            GameObject temp = (GameObject)Instantiate(levels[activeLevel].brushSetList[levels[activeLevel].activeBrushSet].tilesGOs[tileNr], placePos, transform.rotation);
            temp.transform.parent = levels[activeLevel].unsortedContainer.transform;
            // DeleteATile parses this 'brush,tile:Tile' name to regenerate neighbours with the
            // same brush and tile numbers.
            temp.transform.name = levels[activeLevel].activeBrushSet + "," + tileNr + ":Tile";
            // Uses this component's activeBrushSet rather than the level's; ChangeBrushSet sets
            // both to the same index.
            if (levels[activeLevel].brushSetList[activeBrushSet].randomTileRot == true)
            {
                // Random.Range with int bounds excludes 4, so 0, 90, 180 or 270 degrees occur.
                int xRot = Random.Range(0, 4);
                temp.transform.Rotate(0, 90 * xRot, 0);
            }

            // A negative cell tells FillSortedList to shift the old entries; a cell inside the
            // grid leaves them in place.
            sortedOffsetX = cellX;
            sortedOffsetZ = cellZ;
            bool newOrNot = false;
            // Checked before ReGetTiles, because that call always creates a grid; when no grid
            // existed, wall lists are recovered from the generated container afterwards.
            if (levels[activeLevel].sortedTiles == null) newOrNot = true;

            ReGetTiles(activeLevel);
            if (newOrNot == true)
            {
                RecolectGenereted(activeLevel);
            }// if a new tile
            
             GenerateTileBorders(cellX, cellZ, false, levels[activeLevel].activeBrushSet, tileNr);
        }
       
        
    }

    /// <summary>
    /// Removes the tile at placementPoint together with its corner walls and rebuilds the grid. It
    /// then clears and regenerates the walls of every occupied cell in the 3×3 block around the
    /// removed one.
    /// </summary>
    public void  DeleteATile(){

        float tx;
        float tz;
        // Cell coordinates relative to smallestSortedX, kept as floats and truncated only when
        // indexing; with a snapped placementPoint they are whole numbers.
        if(levels[activeLevel].smallestSortedX >= placementPoint.x) tx = (placementPoint.x - levels[activeLevel].smallestSortedX) / levels[activeLevel].tileSize;
        else tx = Mathf.Abs(placementPoint.x - levels[activeLevel].smallestSortedX) / levels[activeLevel].tileSize;
       
         
        if( levels[activeLevel].smallestSortedZ >= placementPoint.z)  tz = (placementPoint.z - levels[activeLevel].smallestSortedZ) / levels[activeLevel].tileSize;
        else tz = Mathf.Abs(placementPoint.z - levels[activeLevel].smallestSortedZ) / levels[activeLevel].tileSize;
        
        // Without a grid, the grid is built from the container and its wall lists are recovered
        // before the lookup.
        if(levels[activeLevel].sortedTiles==null){
            ReGetTiles(activeLevel);
            RecolectGenereted(activeLevel);
        }
       


        if ( CheckSortedIfEmpty((int)tx, (int)tz))
        {
            DestroyImmediate(levels[activeLevel].sortedTiles[(int)tx, (int)tz].tile);

            // kasuje walls - for
            for (int x = 0; x < 4; x++)
            {
                for (int y = 0; y < levels[activeLevel].sortedTiles[(int)tx, (int)tz].corners4[x].walls.Count; y++) if (levels[activeLevel].sortedTiles[(int)tx, (int)tz].corners4[x] != null) DestroyImmediate(levels[activeLevel].sortedTiles[(int)tx, (int)tz].corners4[x].walls[y]);
            }
            
            // Re-sorting may shift the grid origin, so tx and tz are moved by the same number of
            // cells before the neighbour loop below.
            float oldSmallestX = levels[activeLevel].smallestSortedX;
            float oldSmallestZ = levels[activeLevel].smallestSortedZ;
            ReGetTiles(activeLevel);
            tx -= (levels[activeLevel].smallestSortedX - oldSmallestX) / levels[activeLevel].tileSize;
            tz -= (levels[activeLevel].smallestSortedZ - oldSmallestZ) / levels[activeLevel].tileSize;

            // tx and tz now refer to the rebuilt grid. Example: with tiles at x = 0, 2 and 4,
            // tileSize 2, deleting x = 0 raises the minimum to 2, tx goes from 0 to −1, and only
            // offset +1 (cell 0, the tile at x = 2) is in range.
            for (int x3 = -1; x3 < 2; x3++) {
                for (int y3 = -1; y3 < 2; y3++) { // -1 to +1 for just in case the 
                    if(tx + x3 < 0 || tz + y3 <0 || tx + x3 > levels[activeLevel].sortedTiles.GetLength(0)-1 || tz + y3 > levels[activeLevel].sortedTiles.GetLength(1)-1) continue; // if in sortedTiles
                    	Debug.Log("Deleting:TX("+tx+x3+") YZ("+tz+y3+") LE("+activeLevel+")");
                        if (levels[activeLevel].sortedTiles[(int)(tx + x3), (int)(tz + y3)] != null){
                        	int brushNr;
		                	int tileNr;
		                    // Recovers the brush and tile numbers from the name AddATile wrote:
		                    // '3,12:Tile' gives brush 3 and tile 12.
		                    string tileName =  levels[activeLevel].sortedTiles[(int)(tx + x3), (int)(tz + y3)].tile.transform.name;
		                    brushNr = int.Parse(tileName.Substring(0,tileName.LastIndexOf(",")));
		                    tileNr = int.Parse(tileName.Substring(tileName.LastIndexOf(",")+1,tileName.LastIndexOf(":")-(tileName.LastIndexOf(",")+1)));
		                    
		                     for (int x2 = 0; x2 < 4; x2++)
		                    {
		                        for (int y2 = 0; y2 < levels[activeLevel].sortedTiles[(int)(tx + x3), (int)(tz + y3)].corners4[x2].walls.Count; y2++) if (levels[activeLevel].sortedTiles[(int)(tx + x3), (int)(tz + y3)].corners4[x2] != null) DestroyImmediate(levels[activeLevel].sortedTiles[(int)(tx + x3), (int)(tz + y3)].corners4[x2].walls[y2]);
		                    }
                    	 	  // Uses the neighbour's own brush and tile numbers, so the
                    	 	  // special-wall settings follow that tile.
                    	 	  GenerateTileBorders((int)(tx + x3), (int)(tz + y3),true,brushNr,tileNr);
                        }
                }
            }
           
        }
    }

    public void  UpdateTilePosition(){
    }

  
    /// <summary>
    /// Toggles set x of the active level. Turning it on selects it in both the level and this
    /// component; turning it off writes the 900 sentinel. Every other set is deactivated, so after
    /// the call only x can be active.
    /// </summary>
    public void ChangeBrushSet(int x)
    {
        if (levels[activeLevel].brushSetList.Count <=0 )
        {
            Debug.Log("No brush. Add one");
            return;
        }

        if (levels[activeLevel].brushSetList[x].tilesGOs.Count <= 0)
        {
            Debug.Log("No Tiles in brush. Add one");
            return;

        }
		levels[activeLevel].brushSetList[x].isActive = !levels[activeLevel].brushSetList[x].isActive;
        // The chained assignment keeps this component's field equal to the level's.
        if (levels[activeLevel].brushSetList[x].isActive == true) activeBrushSet = levels[activeLevel].activeBrushSet = x;
        else activeBrushSet = 900; // nothing
        for (int i = 0; i < levels[activeLevel].brushSetList.Count; i++) if (i != x) levels[activeLevel].brushSetList[i].isActive = false;

    }

    /// <summary>
    /// Resets every level: destroys its tile and generated containers, clears the tiles, grid,
    /// counts and minimum, and creates a new empty tile container. The generated container is
    /// recreated on demand later by RecolectGenereted or GenerateTileBorders.
    /// </summary>
    public void CleanLevels(){
        for(int x=0;x<levels.Count;x++){
            DestroyImmediate(levels[x].unsortedContainer);
            levels[x].unsortedTiles = new List<GameObject>();
            levels[x].sortedTiles = new SortedTile[2, 2]; // clean sortedtiles so that he can clean unsorted below
                                                         // when delete full
            levels[x].sortedCountX =0 ;
            levels[x].sortedCountZ =0 ;
            levels[x].smallestSortedX =0 ;
            levels[x].smallestSortedZ =0 ;

            DestroyImmediate(levels[x].generatedContainer);
            MakeLVLContainer(x,x);
        }
    }

    /// <summary>
    /// Applies the CleanLevels reset to level ln only, and also clears the pending AddATile
    /// offsets.
    /// </summary>
    public void CleanOneLevel(int ln){
            DestroyImmediate(levels[ln].unsortedContainer);
            levels[ln].unsortedTiles = new List<GameObject>();
            levels[ln].sortedTiles = new SortedTile[2, 2]; // clean sortedtiles so that he can clean unsorted below
                                                         // when delete full
            levels[ln].sortedCountX =0 ;
            levels[ln].sortedCountZ =0 ;
            levels[ln].smallestSortedX =0 ;
            levels[ln].smallestSortedZ =0 ;

            DestroyImmediate(levels[ln].generatedContainer);
            MakeLVLContainer(ln,ln);
            sortedOffsetX=0;
            sortedOffsetZ=0;
    }

    /// <summary>
    /// Flips the set's isActive and records setNr in lastActiveWallSet whichever way the flag
    /// flipped.
    /// </summary>
    public void ChangeWallSet(int setNr)
    {
        levels[activeLevel].wallsSetList[setNr].isActive = !levels[activeLevel].wallsSetList[setNr].isActive;

        lastActiveWallSet = setNr; // here we set the now active walls to be generated


    }

    /// <summary>
    /// Only logs its arguments.
    /// </summary>
    public void AutoFillWalls(int ind, GameObject go1, GameObject go2, GameObject go3)
    {
        Debug.Log("Autofill : "+ind+"["+go1+","+go2+","+go3+"]");
        if(go1==null||go2==null||go3==null)Debug.Log("Nothing inside");
    }

    /// <summary>
    /// Stores the list reference itself, so later changes to t show up in the wall set.
    /// </summary>
    public void AddsWallSet(int ind, List<GameObject> t)
    {
        levels[activeLevel].wallsSetList[ind].tilesGOs = t;
    }

    // the main algorithm
    public void GenerateTileBorders(int posX, int posZ, bool withClean, int brushNr, int tileNr)
    {
        // Stays true here; a wall set's special flag for the brush and tile must equal it for
        // walls to be placed.
        bool toAddWalls = true;

        int c = activeLevel;

        if (levels[c].sortedTiles.GetLength(0) == 0 || levels[c].sortedTiles.GetLength(1) == 0)
        {
            Debug.Log("No sortedTiles!");
            return;
        }

        // In a 1×1 grid the only tile is at (0, 0).
        if(levels[c].sortedTiles.GetLength(0) ==1 && levels[c].sortedTiles.GetLength(1) ==1){
            posX = 0;
            posZ = 0;
        }
        // Negative cells from AddATile belong to a tile that became the new grid minimum on that
        // axis, which sits at index 0 after the rebuild.
        if( posX < 0 ) posX =0;
        if( posZ <0 ) posZ=0;

        // Makes sure the level has shuffle bags before tokens are drawn below.
        ShuffleBagFill();

        string containerName = null;
        GameObject genHolder = null;

        if (!levels[c].generatedContainer)
        {
            // create gathering object
            containerName = "Generated.L" + c.ToString();
            genHolder = new GameObject(containerName);
            genHolder.transform.position = transform.position;
            genHolder.transform.parent = transform;
            levels[c].generatedContainer = genHolder;
        }

        // orient starts at (−1, 0) and turns a quarter on each pass; the sums below give the
        // diagonal for corner i: 0 → (−1, −1), 1 → (−1, 1), 2 → (1, 1), 3 → (1, −1).
        int orientX = -1;
        int orientZ = 0;
        int oldX = 0;

        int newVecX;
        int newVecZ;
        int tempZ;

        // Corner indices of the neighbour tiles that touch this corner, advanced by one per pass:
        // pass 0 uses 2 and 3, pass 1 uses 3 and 0, pass 2 uses 0 and 1, and pass 3 uses 1 and 2.
        int xModFi = 2;
        int zModFi = 3;
        for (int i = 0; i < 4; i++)
        {
            // Starting side direction for this corner; it turns a quarter after each neighbour
            // check.
            int edgeX = orientX;
            int edgeZ = orientZ;

            newVecX = (orientX) + (oldX);
            oldX = orientX;
            newVecZ = (orientZ) + (oldX);

            tempZ = orientX;
            orientX = orientZ;
            orientZ = -tempZ;

            // Bitmask of missing neighbours around corner i: 1 for the diagonal, 2 for the first
            // side and 4 for the second. 0 means all three are present and 7 means an isolated
            // corner; the value selects tilesGOs[0..7] of the wall set.
            int index4Tiles = 0;
            int scLInc = 1;


            int xRTemp = newVecX;
            int zRTemp = newVecZ;

            // Checks the diagonal first, then the two sides; for corner 0 these are (−1, −1), (−1,
            // 0) and (0, −1).
            for (int sc = 0; sc < 3; sc++)
            {
                // A neighbour counts as missing when it lies outside the grid or its cell is
                // empty.
                if (posX + xRTemp < 0 || posX + xRTemp > levels[c].sortedTiles.GetLength(0) - 1 || posZ + zRTemp < 0 || posZ + zRTemp > levels[c].sortedTiles.GetLength(1) - 1)
                {// if result will be in not exisiting sorted;
                    index4Tiles += scLInc;
                }
                else if (levels[c].sortedTiles[posX + xRTemp, posZ + zRTemp] == null)
                {
                    index4Tiles += scLInc;
                }
                else if (levels[c].sortedTiles[posX + xRTemp, posZ + zRTemp].tile){

                    // The diagonal neighbour loses the walls in its corner that touches this one;
                    // for corner 0 that is corner 2 of the tile at (−1, −1).
                    if (sc == 0)
                    {
                        for (int xClean = 0; xClean < levels[c].sortedTiles[posX + xRTemp, posZ + zRTemp].corners4[xModFi].walls.Count; xClean++) // must clean the wide corner
                            DestroyImmediate(levels[c].sortedTiles[posX + xRTemp, posZ + zRTemp].corners4[xModFi].walls[xClean]);
                    }

                    // The first side neighbour loses both corners on its side facing this tile.
                    // Across the four passes the first sides are (−1, 0), (0, 1), (1, 0) and (0,
                    // −1), so each edge neighbour is handled once; the second side is not cleaned
                    // here.
                    if (sc == 1)
                    {
                        for (int xClean = 0; xClean < levels[c].sortedTiles[posX + xRTemp, posZ + zRTemp].corners4[xModFi].walls.Count; xClean++) // must clean the wide corner
                        {
                            DestroyImmediate(levels[c].sortedTiles[posX + xRTemp, posZ + zRTemp].corners4[xModFi].walls[xClean]);
                        }
                        for (int xClean = 0; xClean < levels[c].sortedTiles[posX + xRTemp, posZ + zRTemp].corners4[zModFi].walls.Count; xClean++) // must clean the wide corner
                            DestroyImmediate(levels[c].sortedTiles[posX + xRTemp, posZ + zRTemp].corners4[zModFi].walls[xClean]);
                    }


                }
                // scLInc doubles 1 → 2 → 4, giving each checked neighbour its own bit.
                scLInc = scLInc +scLInc;
                xRTemp = edgeX;
                zRTemp = edgeZ;
                int tempo = edgeX;
                edgeX = -edgeZ;
                edgeZ = tempo;


            }

            
            // CLEANING PREVIOUS GENERATED CORNERS (WIDE ONES)
            xModFi++;
            // Both indices wrap to 0 after 3.
            zModFi++;
            if (xModFi > 3) xModFi = 0;
            if (zModFi > 3) zModFi = 0;
            // %%%%%%%%%% Generation of whole Tile %%%%%%%%%%%%%

            if (levels[c].sortedTiles[posX, posZ] != null)
            {
                // Walls are instantiated at the tile's world position and rotated into place.
                Vector3 wallPos = levels[c].sortedTiles[posX, posZ].tile.transform.position;

                // Generating full size corner(s)
                for (int bag = 0; bag < levels[activeLevel].shuffleBags.Count; bag++)
                {
                    // A bag is refilled when one token or none remains, before the next token is
                    // read from its end.
                    if (levels[activeLevel].shuffleBags[bag].tokenBag.Count <= 1) levels[activeLevel].repopulateOneBag(bag);

                    // The last token names the wall set to use and is removed below once this
                    // corner is handled. If the brush/tile range check fails, no wall is placed
                    // and the token stays in the bag.
                    int wallSetNr = levels[activeLevel].shuffleBags[bag].tokenBag[levels[activeLevel].shuffleBags[bag].tokenBag.Count - 1];

                    // Check if in range && if Special on or off
                    // this is for special walls generation/removal. witout spec tiles make  brushNr= -1

                    if(brushNr >= 0 && tileNr >= 0 && tileNr < levels[activeLevel].wallsSetList[wallSetNr].specialsList[brushNr].sPlist.Count)
                    if(levels[activeLevel].wallsSetList[wallSetNr].specialsList[brushNr].sPlist[tileNr] == toAddWalls){

                    // A null entry in the wall set means there is no piece for this neighbour
                    // pattern; the token is still consumed.
                    if (levels[c].wallsSetList[wallSetNr].tilesGOs[index4Tiles] != null)
                    {
                        GameObject temp = (GameObject)Instantiate(levels[c].wallsSetList[wallSetNr].tilesGOs[index4Tiles], wallPos, transform.rotation);
                         
                        levels[activeLevel].shuffleBags[bag].tokenBag.RemoveAt(levels[activeLevel].shuffleBags[bag].tokenBag.Count - 1);
                        temp.transform.parent = levels[c].generatedContainer.transform;

                        // A positive Y rotation in Unity turns clockwise seen from above, so i ×
                        // 90 maps corner 0's direction (−1, −1) onto corner i's; 90 gives (−1, 1).
                        temp.transform.Rotate(Vector3.up * (i * 90));

                        levels[c].sortedTiles[posX, posZ].corners4[i].walls.Add(temp);
                        // The '.d' plus corner suffix lets RecolectGenereted put the piece back
                        // into corners4[i].
                        temp.transform.name = posX + "," + posZ + "ws" + wallSetNr + ".d" + i;

                        // build + shape
                        intBag whatWalls =levels[c].checkForCorner(i, index4Tiles, wallSetNr, posX , posZ,levels[c]);

                        float rX = 0f;
                        float rZ = 0f;

                        int tileSize = levels[activeLevel].tileSize;

                        // new to be rotated
                        int[] orientations = new int[2];

                        // checkForCorner returns up to two connector choices: 0 means none, and
                        // any other value selects prefab tilesGOs[7 + value]. The offsets and yaw
                        // below are written for corner 0 and rotated later. A case not listed
                        // keeps the previous offset, zero at first, and yaw 0.
                        for (int bx = 0; bx < 2; bx++)
                        {
                            // skip if no connector wanted or its wall is missing
                            if (whatWalls.tokenBag[bx] == 0 || levels[c].wallsSetList[wallSetNr].tilesGOs[7 + whatWalls.tokenBag[bx]] == null) continue;
                            if (index4Tiles == 1)
                            {
                                if (bx == 0)
                                {
                                    rX = (-.5f) *tileSize;
                                    rZ = (-1f)*tileSize;
                                    orientations[0] = -180;
                                }
                                if (bx == 1)
                                {
                                    rX = (-1f)*tileSize;
                                    rZ = (-.5f) *tileSize;
                                    orientations[1] = -90;

                                }
                                
                            }
               
                            if(index4Tiles == 6)
                            {// found a mid wall for multishape
                                if (bx == 1)
                                {
                                    rX = (-1f)*tileSize;
                                    rZ = (-.5f) * tileSize;
                                    orientations[1] = -90;
                                }
                                if(bx==0)
                                {
                                    rX = (-.5f) * tileSize;
                                    rZ = (-1f)*tileSize;
                                    orientations[0] = -180;
                                }
                            }

                            if (index4Tiles == 2)
                            {
                               if(bx==0)
                               {
                                    rX = (-1f)*tileSize;
                                    rZ = (-0.5f)*tileSize;
                                    orientations[0] = -90;
                                }

                            }


                            if (index4Tiles == 3)
                            {
                                if(bx==0)
                                {
                                    rX = (-.5f) * tileSize;
                                    rZ = (-1f)*tileSize;
                                    orientations[0] = -180;
                                }
                                  
                            }

                            if(index4Tiles == 4)
                            {
                                if(bx==0)
                                {
                                    rX = (-.5f)*tileSize;
                                    rZ = (-1f)*tileSize;
                                    orientations[0] = -180;
                                }
                               

                            }

                            if(index4Tiles == 5)
                            {
                                if(bx==0)
                                {
                                    rX = (-1f)*tileSize;
                                    rZ = (-.5f)*tileSize;
                                    orientations[0] = -90;
                                }
                                
                               
                            }

                            // holder object keeps the anchor point so the wall can be rotated around the tile
                            Vector3 furtherMod = wallPos;
                            // Position of the connector before rotation, offset from the tile by
                            // rX and rZ.
                            furtherMod.x += rX;
                            furtherMod.z += rZ;

    
                            // The holder sits at the tile position and is the object stored in the
                            // corner list, so destroying that entry also removes its child
                            // connector.
                            GameObject wholder = new GameObject();
                            wholder.transform.localPosition = wallPos;
                            wholder.transform.parent = levels[c].generatedContainer.transform;
                            

                            GameObject temp2 = (GameObject)Instantiate(levels[c].wallsSetList[wallSetNr].tilesGOs[7+whatWalls.tokenBag[bx]], furtherMod, transform.rotation);
                            // rotation
                            temp2.transform.Rotate(Vector3.up*orientations[bx]);
                            // After its own yaw, the connector is turned around the tile centre by
                            // the corner's quarter turns, so the corner-0 offset ends up at corner
                            // i.
                            temp2.transform.RotateAround(wallPos,Vector3.up,(i*90));
                            temp2.transform.parent=wholder.transform;
                            levels[c].sortedTiles[posX, posZ].corners4[i].walls.Add(wholder);
                        
                            // Ends in '.d' plus i, so RecolectGenereted files the holder under the
                            // same corner.
                            wholder.transform.name = "connector:t:" + bx+"pv:"+index4Tiles+","+wallSetNr+".d"+i;
                        }

                    }// if not walls
                    else levels[activeLevel].shuffleBags[bag].tokenBag.RemoveAt(levels[activeLevel].shuffleBags[bag].tokenBag.Count - 1);
                    }
                    else levels[activeLevel].shuffleBags[bag].tokenBag.RemoveAt(levels[activeLevel].shuffleBags[bag].tokenBag.Count - 1);

                }// choosing wall shuffle bag

            }// if not empty
        }// tile generation

    }

	 /// <summary>
	 /// Creates the level's bag list if it is null and fills it through populateShuffleBag when it
	 /// is empty; bags already present are left as they are.
	 /// </summary>
	 public void ShuffleBagFill(){
	    if(levels[activeLevel].shuffleBags == null) levels[activeLevel].shuffleBags = new List<intBag>();
	    if (levels[activeLevel].shuffleBags.Count == 0) levels[activeLevel].populateShuffleBag(); 
	}

	public void FillBagWithTokens()
	{
	}
    //#------------------------------------ Gizmos

    public void OnDrawGizmos(){
    }

    /// <summary>
    /// Draws the ghost tile and updates placementPoint, so painting and deleting act on the last
    /// position drawn here.
    /// </summary>
    public void OnDrawGizmosSelected(){
        if(levels.Count<=0){
            Debug.Log("DRAW GIZMOS: error! No levels!");
            return;
        }
      
        // From here on, gizmos draw in the generator's local space.
        Gizmos.matrix = transform.localToWorldMatrix;
    
        zxc = transform.InverseTransformPoint(ghostTilePos);

        // Snaps x and z to the nearest multiple of tileSize and keeps ghostTilePos's own y. With
        // tileSize 2, local x 3.2 gives round(1.6) = 2, so 4. RoundToInt rounds halves to the even
        // integer, so x = 1 gives 0.
        nPos = new Vector3(Mathf.RoundToInt(zxc.x / levels[activeLevel].tileSize) * levels[activeLevel].tileSize, ghostTilePos.y, Mathf.RoundToInt(zxc.z / levels[activeLevel].tileSize) * levels[activeLevel].tileSize);

        Vector3 ss = nPos;
        // The cube is lowered by half the level height so its top face sits at the snapped height.
        nPos.y = nPos.y - levels[activeLevel].lvlHeight / 2;

        
        Gizmos.DrawWireCube(nPos, new Vector3(levels[activeLevel].tileSize, levels[activeLevel].lvlHeight, levels[activeLevel].tileSize));
		
		// Stores the snapped point before the lowering, so placementPoint keeps the ghost's y.
		placementPoint = ss;
    }

   
}
