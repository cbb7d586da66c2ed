using System;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class TGLevel { //the Class TGLevel holds all the Levels. Levels can be Higher, Lower and such.

	public int lvlNr;
	public bool isActive;
	public int tileSize = 1;
	public float lvlHeight							= 1;
	public float absoluteLvlHeight;

	public List<GameObject> unsortedTiles				= new List<GameObject>();	// a list of the unsorted tiles
	public List<GameObject> unsortedGenerated;
	
	public GameObject unsortedContainer;				// contains everything unsorted for this level
	
	public SortedTile[,] sortedTiles;					// array of all the sorted tiles with their positions and info	
	public Vector3 sortedOrigin 					= new Vector3(0.0f,0.0f,0.0f);				// origin of the sorted level

	public int sortedCountX;
	public int sortedCountZ;

	public float smallestSortedX					= 999;
	public float smallestSortedZ					= 999;
	public GameObject generatedContainer;				// container for the walls
	public List<BrushSet> brushSetList				= new List<BrushSet>();
	public List<BrushSetWall> wallsSetList			= new List<BrushSetWall>();
	public List<intBag> shuffleBags					= new List<intBag>();

	public SHModules modules						= new SHModules();

	public List<Material> poceduralTextures			= new List<Material>();

	public Dictionary<string, Material> procTexDictionary;

	public int activeBrushSet; // holds the active brushSet From the Palette
	public int activeTile; // holds the active Tile From the brushSet

	/// <summary>
	/// w selects the mode: "0" appends the base level, while "lower" and "higher" insert next to
	/// index l. Any other string adds nothing to z but still creates a container.
	/// </summary>
	public virtual void AddLevel (  int l ,   List<TGLevel> z,   Transform mother ,    string  w) {
		var newLevel = new TGLevel();
		newLevel.tileSize  = 1;
		newLevel.lvlHeight  = 1;
		
		string changeName 							= null;
		var newContainer 							= new GameObject();
		
		
		 var i = 0;
		if (w == "0") {
			changeName = "TileContainerL:" + l;
			newContainer.transform.name = changeName;
			z.Add(newLevel);
			newLevel.absoluteLvlHeight = setAbsoluteHeight(l,i,z);
		}

		if (w == "lower") { // lower DECREMENT LEVEL
			i = z[l].lvlNr;
			rechangeLowerLevels(l, z , i); // i is for referiance
			
			newLevel.lvlNr = z[l].lvlNr -1;
			
			changeName = "TileContainerL:" + (z[l].lvlNr -1);
			newContainer.transform.name = changeName;
			moveLevels(l, z, "add");
			z.Insert(l, newLevel);
			
		}
		if (w == "higher") { // higher INCREMENT LEVEL
			i = z[l].lvlNr;
			rechangeHigherLevels(l, z , i); // i is for referiance
			
			newLevel.lvlNr = z[l].lvlNr +1;
			
			changeName = "TileContainerL:" + (z[l].lvlNr +1);
			newContainer.transform.name = changeName;
			if (l < z.Count) { // in the middle of a list
				z.Insert(l+1, newLevel);
				moveLevels(l+1, z, "add");
			} else {
				moveLevels(l , z, "add"); // add vertical separation between all the levels
				z.Add(newLevel); // add a new level
				newLevel.absoluteLvlHeight = setAbsoluteHeight(l,i,z);
			}
			
		}

		setAbsoluteHeights(z);

		newContainer.transform.position = mother.position;
		newContainer.transform.parent = mother;
		newLevel.unsortedContainer = newContainer;
	}
	/// <summary>
	/// Container names are rewritten so they stay equal to "TileContainerL:" plus the new lvlNr.
	/// </summary>
	public virtual void rechangeLowerLevels ( int l , List<TGLevel> z,  int al){
		if (al <= 0) { // then all the indexes bellow l must be decremented
			for (var i=0; i<l; i++) {
				z[i].lvlNr--;
				z[i].unsortedContainer.transform.name = "TileContainerL:" + z[i].lvlNr;
			}
		} else { // all indexes above l must be incremented
			for (var i=l; i<z.Count; i++) {
				z[i].lvlNr++;
				z[i].unsortedContainer.transform.name = "TileContainerL:" + z[i].lvlNr;
			}
		}
	}
	public virtual void rechangeHigherLevels ( int l, List<TGLevel> z,   int al){
		
		
		if (al >= 0) { // then all the indexes above l must be incremented
			for (var i=l+1; i<z.Count; i++) {
				z[i].lvlNr++;
				z[i].unsortedContainer.transform.name = "TileContainerL:" + z[i].lvlNr;
			}
		} else { // all indexes below l must be decremented
			for (var i=0; i<(l+1); i++) {
				z[i].lvlNr--;
				z[i].unsortedContainer.transform.name = "TileContainerL:" + z[i].lvlNr;
			}
		}

		
	}
	public virtual void DeleteLevel ( int l,   int al,    List<TGLevel> z , InfiniTileGenerator x  ){
		//CHANGES HEIGHTS AND STUFF//
		moveLevels(l , z , "delete");
		
		// Level number 0 is kept. Negative levels shift the ones below them, and positive levels
		// shift the ones above them.
		if (al != 0) { // if it is not level 0
			if (al < 0) { // all the levels before it increase by 1
				for (var i=0; i<l; i++) {
					z[i].lvlNr = z[i].lvlNr + 1; // INCREASE since you want them higher beacuse the lower one has been deleted
				}
			} else if (al > 0) { // all the levels after it decrease by 1
				for (var e=l; e<z.Count; e++) {
					z[e].lvlNr = z[e].lvlNr - 1; //DECREASE since you want them lower beacause the higher one has been deleted
				}
			}
			
			if(z[l].unsortedContainer != null && z[l].unsortedContainer != null){
				GameObject.DestroyImmediate(z[l].unsortedContainer); // remove the container with unsorted tiles
			}
			if(z[l].generatedContainer != null){
				GameObject.DestroyImmediate(z[l].generatedContainer); // remove the container with generated tiles
			}

			
			// The containers are destroyed before the entry is removed, while z[l] still points at
			// them.
			z.RemoveAt(l); // remove the actual level
			try {
				// The next level at the same index becomes active, or the previous one when the
				// last level was deleted.
				if (l < z.Count) {
					setActiveLevel(l , z);
					x.activeLevel = l;
				} else {
					setActiveLevel(l-1 , z);
					x.activeLevel = l-1;
				}
			} catch (Exception e){
				Debug.Log(e);
			}
			
			setAbsoluteHeights(z);
		} else
			Debug.Log ("Level 0 cannot be deleted!");
	}
	/// <summary>
	/// "delete" shifts children by the deleted level's lvlHeight, "add" by one unit, and "change"
	/// sets each child's y to its level's absoluteLvlHeight. The mode is picked by exact string.
	/// </summary>
	public virtual void moveLevels ( int l ,  List<TGLevel> z  ,  string t ){
		var start = 0  ;
		var end = 0;
		var direction = 0;
		if (t == "delete") { // if you delete a level, you need to move all the above or bellow levels UP or DOWN

			if (z[l].lvlNr < 0) {
				start = 0;
				end = l;
				direction = -1;
			} else if (z[l].lvlNr > 0) {
				start = l;
				end = z.Count;
				direction = 1;
			}
			
			for (var index2=start; index2<end; index2++) {
				try {
					if(direction == -1) { // smaller than 0, so all levels bellow must move UP
						if(z[index2].generatedContainer) {
							foreach (Transform generated in z[index2].generatedContainer.transform) {
							generated.localPosition = new Vector3(generated.localPosition.x, generated.localPosition.y - z[l].lvlHeight, generated.localPosition.z); // move generated tile (the actual geometry)    UP
								 
							}
						}
						if(z[index2].unsortedContainer) {
							foreach (Transform unsorted in z[index2].unsortedContainer.transform) {
								unsorted.localPosition = new Vector3(unsorted.localPosition.x, unsorted.localPosition.y - z[l].lvlHeight, unsorted.localPosition.z); // move generated child tile  UP
								 
							}
						}
					} else if (direction == 1) { // bigger than 0, so all levels above must move DOWN
						if(z[index2].generatedContainer) {
							foreach (Transform generated1 in z[index2].generatedContainer.transform) {
							        generated1.localPosition = new Vector3(generated1.localPosition.x, generated1.localPosition.y + z[l].lvlHeight, generated1.localPosition.z); // move generated tile (the actual geometry) DOWN
								
							}
						}
						if(z[index2].unsortedContainer) {
							foreach (Transform unsorted1 in z[index2].unsortedContainer.transform) {
								unsorted1.localPosition = new Vector3(unsorted1.localPosition.x, unsorted1.localPosition.y + z[l].lvlHeight, unsorted1.localPosition.z); // move generated child tile  DOWN
								 
							}
						}
					}
				} catch (Exception e){
					Debug.Log(e);
				}
				
			}
		}

		// Levels at or below 0 move the lower indexes up by one unit, and higher levels move the
		// upper indexes down by one.
		if (t == "add") {
			if (z[l].lvlNr <= 0) { // move levels bellow or equal to 0, down
				start = 0;
				end = l;
				direction = -1; // SMALLER then '0'
			} else if (z[l].lvlNr > 0) { // move levels above 0, up
				start = l;
				end = z.Count;
				direction = 1; // larger then '0'
			}
			
			for (var index3=start; index3<end; index3++) {
				if(direction == -1) { // smaller than 0
					if(z[index3].generatedContainer) {
						foreach (Transform generated2 in z[index3].generatedContainer.transform) {
						generated2.localPosition = new Vector3(generated2.localPosition.x, generated2.localPosition.y + 1, generated2.localPosition.z); // move generated tile (the actual geometry)    UP
							
						}
					}
					if(z[index3].unsortedContainer) {
						foreach (Transform unsorted2 in z[index3].unsortedContainer.transform) {
						unsorted2.localPosition = new Vector3(unsorted2.localPosition.x, unsorted2.localPosition.y + 1, unsorted2.localPosition.z); // move generated child tile  UP
					
						}
					}
				} else if (direction == 1) { // bigger than 0
					if(z[index3].generatedContainer) {
						foreach (Transform generated3 in z[index3].generatedContainer.transform) {
						generated3.localPosition = new Vector3(generated3.localPosition.x, generated3.localPosition.y - 1, generated3.localPosition.z); // move generated tile (the actual geometry) DOWN
							
						}
					}
					if(z[index3].unsortedContainer) {
						foreach (Transform unsorted3 in z[index3].unsortedContainer.transform) {
						unsorted3.localPosition = new Vector3(unsorted3.localPosition.x, unsorted3.localPosition.y - 1, unsorted3.localPosition.z); // move generated child tile  DOWN
						
						}
					}
				}
				
				
			}
		}

		if (t == "change") {
			if (z[l].lvlNr <= 0) {
				start = 0;
				end = l;
			} else if (z[l].lvlNr > 0) {
				start = l;
				end = z.Count - 1;
			}

			for (var index4=start; index4<(end+1); index4++) {
				if(z[index4].generatedContainer) {
					foreach (Transform generated4 in z[index4].generatedContainer.transform) {
						generated4.localPosition = new Vector3(generated4.localPosition.x, z[index4].absoluteLvlHeight, generated4.localPosition.z);
					}
				}
				if(z[index4].unsortedContainer) {
					foreach (Transform unsorted4 in z[index4].unsortedContainer.transform) {
						unsorted4.localPosition = new Vector3(unsorted4.localPosition.x, z[index4].absoluteLvlHeight, unsorted4.localPosition.z);
					}
				}
			}
		}


	}

	/// <summary>
	/// For al&lt;0 this adds the heights of indices l through l-al; for example, l 0 and al -2 sum
	/// z[0], z[1] and z[2]. For al&gt;0 it subtracts indices l-al+1 through l-1; for example, l 3
	/// and al 2 subtract z[2]. For al 0 it is the level's own height.
	/// </summary>
	public virtual float setAbsoluteHeight ( int l ,   int al ,   List<TGLevel> z  ){
		float aH =  new float();
		var i = al * -1 + l;
		
		if (al < 0) {
			for (var index5=i; index5>=l; index5--) {
				aH += z[index5].lvlHeight;

			}
		}else if (al > 0) {
			
			for (var index6=i+1; index6<l; index6++) {
				aH -= z[index6].lvlHeight;
			
			}
		} else if(al == 0) {
			aH = z[l].lvlHeight;
		}
		
		return aH;
	}
	
	/// <summary>
	/// Heights are recomputed for every level after any insert or removal, because each one depends
	/// on the others' lvlHeight.
	/// </summary>
	public virtual void setAbsoluteHeights (  List<TGLevel> z ){
		
		for (var i=0; i < z.Count; i++) {
			z[i].absoluteLvlHeight = setAbsoluteHeight(i,z[i].lvlNr,z);
		}
	}
	public virtual void setActiveLevel( int  l , List<TGLevel> z){
		for (var i=0; i<z.Count; i++) {
			if (i != l) {
				z[i].isActive = false;
			}
		}
		z[l].isActive = true;
		z[l].absoluteLvlHeight = setAbsoluteHeight(l,z[l].lvlNr,z);
	}
	public virtual void regenerateLevel ( TGLevel  z , GameObject scrG ){

		var sc = (InfiniTileGenerator)scrG.GetComponent(typeof(InfiniTileGenerator));
		var tempI = 0;
		var tempJ = 0;
		var noTile = false;
		string tempN = null;

		if (z.sortedTiles == null) {
			sc.ReGetTiles(sc.activeLevel);
			sc.RecolectGenereted(sc.activeLevel);
		}
		try {
			for (var i=0; i<z.sortedTiles.GetLength(0); i++) {
				for (var j=0; j<z.sortedTiles.GetLength(1); j++) {
					if(z.sortedTiles[i,j] != null){

						if(z.sortedTiles[i,j].tile != null){

							for (var l=0; l<4; l++) {
								for (var u=0; u<z.sortedTiles[i,j].corners4[l].walls.Count; u++) { 
									if(z.sortedTiles[i,j].corners4[l].walls[u] != null){
										GameObject.DestroyImmediate(z.sortedTiles[i,j].corners4[l].walls[u]);
									}
								}
							}
							// Tile names are read as "set,tile:...", so "2,5:Tile" gives set 2 and
							// tile 5. Out-of-range values fall back to set 0 and tile 0.
							noTile = false;
							tempN = z.sortedTiles[i,j].tile.transform.name;
							tempI =  int.Parse(tempN.Substring(0,tempN.LastIndexOf(",")) );
							tempJ =  int.Parse(tempN.Substring(tempN.LastIndexOf(",")+1,(tempN.LastIndexOf(":") -(tempN.LastIndexOf(",")+1)) ) );
							if (tempI >= z.brushSetList.Count) {
								if(z.brushSetList[0] != null){
									tempI = 0;
									if(z.brushSetList[0].tilesGOs[0] != null){
										tempJ = 0;
									} else {
										Debug.Log("SHAZAM: Could not regenerate. There was no tile to use!");
										noTile = true;
									}

								} else {
									Debug.Log("SHAZAM: Could not regenerate. There was no brush set to use!");
									noTile = true;
								}

							}
							if (tempJ >= z.brushSetList[tempI].tilesGOs.Count) {
								if(z.brushSetList[tempI].tilesGOs[0] != null){
									tempJ = 0;
								} else {
									Debug.Log("SHAZAM: Could not regenerate. There was no tile to use!");
									noTile = true;
								}
							}

							if(!noTile){

								var instance1 =   (GameObject)GameObject.Instantiate(z.brushSetList[tempI].tilesGOs[tempJ] , z.sortedTiles[i,j].tile.transform.position , z.sortedTiles[i,j].tile.transform.rotation);
								instance1.transform.parent = z.unsortedContainer.transform;
								// The new tile gets a name in the same format, so it can be parsed
								// again on the next regeneration.
								instance1.transform.name = tempI + "," + tempJ + ":Tile";
								GameObject.DestroyImmediate(z.sortedTiles[i,j].tile);
								z.sortedTiles[i,j].tile = instance1;
								sc.GenerateTileBorders(i,j,false,tempI,tempJ);
							}
						}
					}

				}
			}

		} catch (Exception e) {
			Debug.Log("SHAZAM: Could not do level regeneration :" + e);
		}
	}
	public virtual void cleanLevel ( TGLevel z ){
	}
	/// <summary>
	/// activeTile is reset to 0 when the new brush set has fewer tiles than the current index.
	/// </summary>
	public virtual void changeActiveBrushSet  (   int l,int a , InfiniTileGenerator  x){
		if (x.levels[a].brushSetList.Count <= 0)
			return;

		if (x.levels[a].brushSetList[l].tilesGOs.Count <= 0) 
			Debug.Log("No Tiles in brush. Add one");

		else {
			for (var i=0; i<x.levels[a].brushSetList.Count; i++) {
				x.levels[a].brushSetList[i].isActive = false;
			}
			
			x.levels[a].brushSetList[l].isActive = true;
			x.activeBrushSet = l;
			x.levels[a].activeBrushSet = l; // probably important for editor mode

			if(x.levels[a].activeTile >= x.levels[a].brushSetList[l].tilesGOs.Count){  // make sure the tile really exists
				x.levels[a].activeTile = 0; // if not set it to the first tile
			}


		}

	}
	public virtual void changeActiveTile  (   int  x ,    int  y  ,    TGLevel z ){
		z.activeTile = y;
	}
	public virtual void CheckModules (){
		var i = true;
		try {
			// Module 1 counts as present when Sh_modTexMerge has a public method named
			// "boughtCheck".
			System.Type type = typeof(Sh_modTexMerge);
			System.Reflection.MethodInfo[] methodInfos = type.GetMethods();
			var exists = false;
			for (var index7=0; index7<methodInfos.Length; index7++) {
				if(methodInfos[index7].Name == "boughtCheck")
					exists = true;
			}
			
			if(exists == i)
				modules.mod1.exist = true;
			else
				modules.mod1.exist = false;
		} catch (Exception e){
			Debug.Log("Error while trying to make modules. " + e);
		}
	}

	public virtual void createBrushSet (){ // create a brush set in the Editor

		try {
			BrushSet brushsetobject = new BrushSet();

			if (brushsetobject.tilesGOs == null) {
				var lister = new List<GameObject>();
				brushsetobject.tilesGOs = lister;
				brushsetobject.name = string.Empty;
			}

			brushSetList.Add(brushsetobject);

			
			// Every wall keeps one specials entry per brush set, so specialsList indexes line up
			// with brushSetList.
			for (var i=0; i<wallsSetList.Count; i++) {
				var newSpecialsSet = new specials();
				newSpecialsSet.sPlist = new List<bool>();
				wallsSetList[i].specialsList.Add(newSpecialsSet);
			}
			
		} catch (Exception e){
			Debug.Log("SHAZAM ERROR: x_xx : Problem when creating a brushSet: ( " + e + " )");
		}
	}
	/// <summary>
	/// sPlist in each wall stays parallel to tilesGOs. Every add or remove on a tile slot is
	/// repeated there at the same index.
	/// </summary>
	public virtual void changeBrushSetContents ( int x , int y , GameObject g ){
		if (g != null) {
			try {
				if(y >= brushSetList[x].tilesGOs.Count){
					brushSetList[x].tilesGOs.Add(g);
					
					for (var i=0; i<wallsSetList.Count; i++) {
						wallsSetList[i].specialsList[x].sPlist.Insert(y,true);
					}
				}else {
					brushSetList[x].tilesGOs.RemoveAt(y);
					
					try {
										
						for (var i2=0; i2<wallsSetList.Count; i2++) {
							wallsSetList[i2].specialsList[x].sPlist.RemoveAt(y);
						}
						
					} catch (Exception e){
						Debug.Log("SHAZAM ERROR: x_xx : can't remove from specials: ( " + e + " )");
					}

				}
				
			} catch (Exception e){
				Debug.Log("SHAZAM ERROR: x_xx : Problem when recreating walls specials: ( " + e + " )");
			}
		}
		
		if (g == null) {
			try {
				if(brushSetList[x].tilesGOs[y] == null ){
					
					// An empty slot is removed unless it is the last one, so one trailing empty
					// slot remains.
					if(y < (brushSetList[x].tilesGOs.Count - 1) ){
						brushSetList[x].tilesGOs.RemoveAt(y);
						
						try {
												
							for (var i3=0; i3<wallsSetList.Count; i3++) {
								wallsSetList[i3].specialsList[x].sPlist.RemoveAt(y);
							}
							
						} catch (Exception e){
							Debug.Log("SHAZAM ERROR: x_xx : can't remove from specials: ( " + e + " )");
						}
					}
					
				} else {
					// A new empty slot is added only when the last slot is filled.
					if(brushSetList[x].tilesGOs[(brushSetList[x].tilesGOs.Count - 1) ] != null)
					{
						var gameObj = new GameObject[1];
						brushSetList[x].tilesGOs.AddRange(gameObj);
						for (var i4=0; i4<wallsSetList.Count; i4++) {
							wallsSetList[i4].specialsList[x].sPlist.Insert(y,true);
						}
					}
				}
				
			} catch (Exception e){
				Debug.Log("SHAZAM ERROR: x_xx : Problem when recreating walls specials: ( " + e + " )");
			}
		}

	}

	public virtual void deleteBrushSet ( int n ){
		try{
			brushSetList.RemoveAt(n);
			
			for (var i=0; i<wallsSetList.Count; i++) {
				wallsSetList[i].specialsList.RemoveAt(n);
			}
			
		} catch (Exception e){
			Debug.Log("SHAZAM ERROR: x_xx : Problem when deleting a brushSet: ( " + e + " )");
		}
	}

	public virtual void createWall (){
		
		try{
			
			BrushSetWall wallset = new BrushSetWall();

			var  lister = new List<GameObject>();
			// A new wall set starts with 10 empty slots.
			var  moarGOs = new GameObject[10];
			lister.AddRange(moarGOs);
			
			wallset.tilesGOs = lister;

			wallset.strength = 1;
			
			wallsSetList.Add(wallset);
			
			if(wallsSetList[(wallsSetList.Count -1)].specialsList == null){
				wallsSetList[(wallsSetList.Count -1)].specialsList = new List<specials>();
			}
			
			for (var  i=0; i < brushSetList.Count; i++) {
				var changeSpecials = new specials();
				
				if(changeSpecials.sPlist == null){
					changeSpecials.sPlist = new List<bool>();
				}
				
				if(brushSetList[i].tilesGOs != null){
					
					for (var j=0; j < brushSetList[i].tilesGOs.Count ; j++) {
										
						changeSpecials.sPlist.Add(true);
										
					}
					
					
				}
				
				wallsSetList[(wallsSetList.Count -1)].specialsList.Add(changeSpecials);
			}

			
			// conBools forms a square table, with one entry per wall on each wall. The new wall
			// gets Count entries, and each older wall gets one false entry appended.
			var changeBools = new bool[wallsSetList.Count];


	
			
			if(wallsSetList[(wallsSetList.Count -1)].conBools == null){
				wallsSetList[(wallsSetList.Count -1)].conBools = new List<bool>();
				
				wallsSetList[(wallsSetList.Count -1)].conBools.AddRange(changeBools);
			}else if(wallsSetList[(wallsSetList.Count -1)].conBools.Count != (wallsSetList.Count - 1)){
				wallsSetList[(wallsSetList.Count -1)].conBools = new List<bool>();
				
				wallsSetList[(wallsSetList.Count -1)].conBools.AddRange(changeBools);
			}
			

			for (var i3=0; i3 < (wallsSetList.Count -1); i3++) {

				

				wallsSetList[i3].conBools.Add(false);
				
				
			}


			
			repopulateShuffleBags();
			
		} catch (Exception e){
			Debug.Log("SHAZAM ERROR: x_xx : Problem when creating a wall: ( " + e + " )");
		}

	}
	public virtual void deleteWall ( int n){
		try{
			wallsSetList.RemoveAt(n);
			
			for (var i=0; i<wallsSetList.Count; i++) {
				// The deleted wall's own column is dropped from each remaining wall, so the table
				// stays square.
				wallsSetList[i].conBools.RemoveAt(n);
			}
			
			
			repopulateShuffleBags();
		} catch (Exception e){
			Debug.Log("SHAZAM ERROR: x_xx : Problem when deleting wall: ( " + e + " )");
		}
	}
	
	public virtual void createShuffleBags (){
		try{
			var thebag = new intBag();
			if(thebag.tokenBag == null){
				var tempList = new List<int>();
				thebag.tokenBag = tempList;
			}
			
			shuffleBags.Add(thebag);
		} catch (Exception e){
			Debug.Log("SHAZAM ERROR: x_xx : Problem when creating a shuffleBag: ( " + e + " )");
		}
	}
	
	/// <summary>
	/// Each wall adds strength*10 copies of its index to the bag of its grNr group, so strength 2
	/// gives 20 tokens against 10 for strength 1. Bags are numbered in the order each group is
	/// first seen.
	/// </summary>
	public virtual void populateShuffleBag (){
		var grNrCheck = new List<int>();
		
		for (var i=0; i<wallsSetList.Count; i++) {
			var tempIndex = (0);
			
			if(grNrCheck.Contains(wallsSetList[i].grNr)){
				tempIndex = grNrCheck.IndexOf(wallsSetList[i].grNr);
				for (var j=0; j<((wallsSetList[i].strength)*10) ; j++) {
					// adds the wall j times, depending on it's strength
					shuffleBags[tempIndex].tokenBag.Add(i);
				}
			} else {				
				grNrCheck.Add(wallsSetList[i].grNr);
				tempIndex = grNrCheck.IndexOf(wallsSetList[i].grNr);
				
				if(tempIndex < shuffleBags.Count){
					for (var j2=0; j2<((wallsSetList[i].strength)*10) ; j2++) {
						// adds the wall j times, depending on it's strength
						shuffleBags[tempIndex].tokenBag.Add(i);
					}
				} else {
					createShuffleBags();
					for (var j3=0; j3<((wallsSetList[i].strength)*10) ; j3++) {
					// adds the wall j times, depending on it's strength
						shuffleBags[tempIndex].tokenBag.Add(i);
					}
				}
				
			}
		}
		
		
		
		
		// fisher yates shuffle algorithm
		for (var i2=0; i2<shuffleBags.Count; i2++) {
			
			var index = shuffleBags[i2].tokenBag.Count - 1;
			
			// An empty bag is dropped from the list, and index 0 skips the shuffle for it.
			if(index < 0){
				shuffleBags.RemoveAt(i2--);
				index = 0;
			}
			
			
			
			for (;index != 0 ; index--) {
				// The int overload of Random.Range excludes the max, so tempI falls in 0..index
				// and a slot may keep its token.
				var tempI = UnityEngine.Random.Range(0,index + 1);
				
				var tempSB = shuffleBags[i2].tokenBag[index];
				shuffleBags[i2].tokenBag[index] = shuffleBags[i2].tokenBag[tempI];
				shuffleBags[i2].tokenBag[tempI] = tempSB;
			}
		}
	}
	public virtual void repopulateShuffleBags ( ){
		shuffleBags = new List<intBag>();
		populateShuffleBag();
	}
	/// <summary>
	/// The group is taken from the wall index held in the first token, so an empty bag is left as
	/// it is.
	/// </summary>
	public virtual void repopulateOneBag ( int x ){
		//// repopulates just one bag. looks first in the first vsegemnt of the bag and gives the groupNR back
		//// or more to the point, the segment strength (but this is taken out my the first loop this way)
		if(shuffleBags[x].tokenBag.Count > 0){
			
			var tempGr = wallsSetList[shuffleBags[x].tokenBag[0]].grNr;
			var tempL = new List<int>();
			
			for (var i=0; i<wallsSetList.Count; i++) {
				if(wallsSetList[i].grNr == tempGr){
					for (var j=0; j<((wallsSetList[i].strength)*10) ; j++) {
						// adds the wall j times, depending on it's strength
						tempL.Add(i);
					}
				}
			}			
			
			shuffleBags[x].tokenBag = tempL;
			// This uses the same in-place shuffle as populateShuffleBag.
			for (var  index = (shuffleBags[x].tokenBag.Count - 1); index != 0 ; index--) {
				var changeI = UnityEngine.Random.Range(0,index + 1);
				var tempS = shuffleBags[x].tokenBag[index];
				shuffleBags[x].tokenBag[index] = shuffleBags[x].tokenBag[changeI];
				shuffleBags[x].tokenBag[changeI] = tempS;
				
			}
		}
	}

	public virtual intBag checkForCorner ( int d ,  int p , int c , int xx ,int zz , TGLevel z ){
		// d is direction
		// p is tileKind
		// c is wallConnectionNr.
		var foundOne = false;
		
		// The returned bag always has two slots, and 0 means no change on that side. p 0 and 7
		// return it untouched.
		int[] dArr = new int[2] ;
		var obag = new intBag();
		obag.tokenBag = new List<int>(dArr);
		obag.tokenBag[0] = 0;
		obag.tokenBag[1] = 0;

		// This table is rebuilt on every call, because the loop below adds to its entries.
		var cornerCheck = new int[4,4];


		// [direction,walldirection in direction]
		////// [west][facingWest,faccingNorth,facingEast,facingSouth]
		cornerCheck[0,0] = -1; // TESTED
		cornerCheck[0,1] = -2; // TESTED
		cornerCheck[0,2] = -2; // TESTED
		cornerCheck[0,3] = -1; // TESTED
		
		////// up [north][facingWest,faccingNorth,facingEast,facingSouth]
		cornerCheck[1,0] = -2; 
		cornerCheck[1,1] = 0; 
		cornerCheck[1,2] = -1; // TESTED
		cornerCheck[1,3] = 1; // TESTED
		
		////// right [east][facingWest,faccingNorth,facingEast,facingSouth]
		cornerCheck[2,0] = 0; 
		cornerCheck[2,1] = 1; 
		cornerCheck[2,2] = 1; // TESTED
		cornerCheck[2,3] = 0; 
		
		////// down [south][facingWest,faccingNorth,facingEast,facingSouth]
		cornerCheck[3,0] = 1; 
		cornerCheck[3,1] = -1; 
		cornerCheck[3,2] = 0; 
		cornerCheck[3,3] = -2; 
		
		var dirSign = new int[4] ;
		// new index compared to "wallConnectionNr" and the direciton you want to check for walls	///// index is your current index, value is the one you want to check and switch
		dirSign[0] = 2; // west WEST   - the facing is converted after the switch. so to keep it consequent (assuming north is the base) you need a < 0 values  (here -1)
		dirSign[1] = 3; // north  NORTH - the facing is converted after the switch. so to keep it consequent (assuming north is the base) you need a > 0 values  (here 1)
		dirSign[2] = 0; // east EAST
		dirSign[3] = 1; // south SOUTH
		
		// directions X and Z and amount to do the loop
		var x = 1;
		var mX = new int();
		var nZ = new int();
		if (p == 1) { //Chceck north and left
			mX = 0;
			nZ = 1;
			x = 2;
		} else if (p == 2) { // chceck south and right
			mX = 2;
			nZ = 3;
		} else if (p == 3) { //check north and right
			mX = 0;
			nZ = 1;
		} else if (p == 4) {
			mX = 0;
			nZ = 1;
		} else if (p == 5) {
			mX = 2;
			nZ = 3;
		} else if (p == 6) {
			mX = 0;
			nZ = 1;
			x = 2;
		} else if (p == 0 || p == 7) {
			return obag;
		}
		
		string wallName = null;
		var sIndex = new int();
		var dotIndex = new int();
		var wallNr = new int();
		
		var sX = 0;
		var sZ = 1;
		for (var i=0; i<x; i++) {
			for(var j=0; j<4 ;j++){
				// The probed neighbour must lie inside the sortedTiles grid and be non-null.
				// Otherwise this direction is skipped without reading any walls.
				if(((xx + cornerCheck[d,mX]) >= 0) && ((xx + cornerCheck[d,mX]) < z.sortedTiles.GetLength(0)) &&  ((zz + cornerCheck[d,nZ]) >= 0) && ((zz + cornerCheck[d,nZ]) < z.sortedTiles.GetLength(1)) && (z.sortedTiles[(xx + cornerCheck[d,mX]) ,(zz + cornerCheck[d,nZ]) ] != null)){
					
					var cLength = z.sortedTiles[(xx + cornerCheck[d,mX]),(zz + cornerCheck[d,nZ])].corners4[dirSign[j]].walls.Count;


					for (var s=0; s<cLength; s++) { // loop though all walls in corner i
						if(z.sortedTiles[(xx + cornerCheck[d,mX]),(zz + cornerCheck[d,nZ])].corners4[dirSign[j]].walls[s] != null){
						
							wallName = z.sortedTiles[(xx + cornerCheck[d,mX]),(zz + cornerCheck[d,nZ])].corners4[dirSign[j]].walls[s].transform.name;

							// The wall number is the text between the last "s" and the last "." in
							// the wall name. If either is missing or sits at index 0, wallNr is -1 and
							// the wall never matches c.
							sIndex = wallName.LastIndexOf("s");
							dotIndex = wallName.LastIndexOf(".");
							if(sIndex > 0 && dotIndex > 0){
								wallName = wallName.Substring(sIndex + 1, dotIndex - (sIndex + 1));
								wallNr = int.Parse(wallName);
							}else{
								wallNr = -1;
							}
							
							if(wallNr == c){ // if found though out loop, then delete it
								s = cLength;
								foundOne = true; // found the perfect one	
									string assumeID = null;
									var x3 = 0;
									var y1 = 0;
								
									for (var l=0; l<cLength; l++) {
										if(z.sortedTiles[(xx + cornerCheck[d,mX]),(zz + cornerCheck[d,nZ])] != null){
											if(z.sortedTiles[(xx + cornerCheck[d,mX]),(zz + cornerCheck[d,nZ])].corners4[dirSign[j]].walls[l] != null){
												
												assumeID = z.sortedTiles[(xx + cornerCheck[d,mX]),(zz + cornerCheck[d,nZ])].corners4[dirSign[j]].walls[l].transform.name;
												
												if(assumeID.Substring(0,1) == "c"){
													
													// Only the single characters at positions 12 and 16
													// are read, so a name shorter than 17 characters, or
													// a non-digit there, throws.
													x3 = int.Parse(assumeID.Substring(12,1));
													y1 = int.Parse(assumeID.Substring(16,1));
													
													var checkPosition = z.sortedTiles[xx,zz].tile.transform.localPosition;
													
													// Extended distance
													var checkWPosition = default(Vector3);
													if (d == 0) {
														checkPosition.x -= ((z.tileSize)/2f) ;
														checkPosition.z -= ((z.tileSize)/2f) ;
													} else if (d == 1) {
														checkPosition.x -= ((z.tileSize)/2f);
														checkPosition.z += ((z.tileSize)/2f);
													} else if (d == 2) {
														checkPosition.x += ((z.tileSize)/2f);
														checkPosition.z += ((z.tileSize)/2f);
													} else if (d == 3) {
														checkPosition.x += ((z.tileSize)/2f);
														checkPosition.z -= ((z.tileSize)/2f);
													}
													
													foreach (Transform subChild in   z.sortedTiles[(xx + cornerCheck[d,mX]),(zz + cornerCheck[d,nZ])].corners4[dirSign[j]].walls[l].transform) {
														checkWPosition = (z.sortedTiles[(xx + cornerCheck[d,mX]),(zz + cornerCheck[d,nZ])].corners4[dirSign[j]].walls[l].transform.localPosition + subChild.transform.localPosition);
													}
													
													// check to see if the distance between the extended corner is about the same as the tile width
													var checkDistance = Vector3.Distance(checkPosition,checkWPosition);
													
														
													// The corner wall is removed only when its end is
													// within 1.1 tile widths of the checked tile corner.
													// With tileSize 1 that limit is 1.1.
													if (checkDistance < (z.tileSize) + (0.1f * z.tileSize)) {
													GameObject.DestroyImmediate(z.sortedTiles[(xx + cornerCheck[d,mX]),(zz + cornerCheck[d,nZ])].corners4[dirSign[j]].walls[l]);
													
													// Removing shifts the later walls down by one index,
													// so the loop goes on with slot l and a shorter list.
													z.sortedTiles[(xx + cornerCheck[d,mX]),(zz + cornerCheck[d,nZ])].corners4[dirSign[j]].walls.RemoveAt(l);
													l--; cLength--;
													}
												}
											}
										}
									}
							}
							
							// A different wall number opens a side: slot 0 for the first pass and
							// slot 1 for the second. A false conBools entry between the two walls
							// clears both slots again.
							if ((wallNr != c) && wallNr >= 0  && !foundOne) {
								if (i == 0 && (p==6 || p==4 || p ==5)) {
									obag.tokenBag[0] = 1; // open wall outside of tile
								} else if (i==0) {
									obag.tokenBag[0] = 2;	// end of array
								}
								
								if (i == 1 && p==6) {
									obag.tokenBag[1] = 2; // opens wall on the south side
								} else if (i==1 && p==1) {
									obag.tokenBag[1] = 1;	// open wall on the north side
								}
								
								if (z.wallsSetList[c].conBools[wallNr] == false) {
									obag.tokenBag[0] = 0; //stops having to create the tile twice
									obag.tokenBag[1] = 0;
								}

								
							}
							
						}
					}
				}
				
				
				// Increase the checking varibles to check the next direction
				cornerCheck[d,mX] += sX;
				cornerCheck[d,nZ] += sZ;
				var temper = sX;
				sX = sZ;
				sZ = -temper;
				
			}
			// default
			sX =0;
			sZ =1;
			mX = 2;
			nZ = 3;
		}
		
		// Once a matching duplicate has been found, both slots go back to 0, so nothing extra is
		// opened.
		if(foundOne == true){
			
			obag.tokenBag[0] = 0;
			obag.tokenBag[1] = 0;

		}
		
		return obag;
	}
	
	

	public virtual void basicTextureMerge ( int  pX ,    int  pZ , TGLevel z , Texture2D t ){



		if (pX < 0)
			pX =0;
		if (pZ < 0)
			pZ =0;

		if(z.sortedTiles.GetLength(0) == 1 && z.sortedTiles.GetLength(1) == 1){
			pX = 0;
			pZ = 0;
		}

		var dirX = new int();
		var dirZ = new int();
		
		// The walk starts at the lower-left neighbour and turns after steps 2, 4 and 6: (0,1),
		// (1,0), (0,-1), (-1,0). It visits the eight tiles clockwise around (pX,pZ).
		dirX = (pX) - 1;
		dirZ = (pZ) - 1;
		var dirA = (0);
		var dirB = (1);
		var key = "";
		var neighbourMaterials = new Material[8];

		for (var i=0; i<8; i++) {


			if(dirX >= 0 && dirZ >= 0 && dirX < z.sortedTiles.GetLength(0) && dirZ < z.sortedTiles.GetLength(1) && z.sortedTiles[dirX ,dirZ] != null){


				var neighbourName = z.sortedTiles[dirX ,dirZ].tile.transform.name;	
				var nr = neighbourName.LastIndexOf(":");
				// The tile name text before the last ":" is added to the key for each neighbour
				// that exists.
				key += neighbourName.Substring(0, nr);


				neighbourMaterials[i] = z.sortedTiles[dirX ,dirZ].tile.renderer.sharedMaterial;


			}
			// One "I" is added per step, so "IIIIIIII" means no neighbour tile was found.
			key += "I";


			if((i%2) == 0 && i != 0){

				var tempSave = dirA;
				dirA = dirB;
				dirB = -tempSave;
			}

			dirX += dirA;
			dirZ += dirB;

		}



		if(key == "IIIIIIII")
			return;

		// The key is the tile's own "set,tile" text followed by the neighbours' key.
		var own = z.sortedTiles[pX ,pZ].tile;
		key = own.transform.name.Substring(0, own.transform.name.LastIndexOf(":")) + key;
		if(procTexDictionaryCheck(key, z)){
			own.renderer.sharedMaterial = procTexDictionaryGet(key, z, own.renderer.sharedMaterial);
			return;
		}

		// The merged texture starts as a copy of the tile's own.
		var ownTex = own.renderer.sharedMaterial.mainTexture as Texture2D;
		var merged = new Texture2D(ownTex.width, ownTex.height);
		merged.SetPixels(ownTex.GetPixels());
		merged.Apply(false);
		merged = generateTexture(own.renderer.sharedMaterial, neighbourMaterials, t, z, merged);
		if(merged == null)
			return; // the tile's material is a merged one already

		var mat = new Material(own.renderer.sharedMaterial);
		mat.name = key;
		mat.mainTexture = merged;
		z.poceduralTextures.Add(mat);
		z.procTexDictionary.Add(key, mat);
		own.renderer.sharedMaterial = mat;
	}

	/// <summary>
	/// When t is not in the dictionary, the tex passed in is returned unchanged.
	/// </summary>
	public virtual Material procTexDictionaryGet(  string t  ,  TGLevel z  ,  Material tex  ){
		if(z.procTexDictionary == null)
			z.procTexDictionary = new Dictionary<string, Material>();
		
		if(z.procTexDictionary.ContainsKey(t)){

			tex = z.procTexDictionary[t];
		}
		return tex;
	}
	
	public virtual bool procTexDictionaryCheck ( string  t  ,  TGLevel z  ){
		var r = new bool();
		
		if(z.procTexDictionary == null)
			z.procTexDictionary = new Dictionary<string, Material>();
		
		if(z.procTexDictionary.ContainsKey(t)){
			
			Debug.Log("Dictionary contains the same texture as that needed to be made here (" + t + ")");
			r = true;

		}
		return r;
	}

	public virtual Texture2D generateTexture ( Material  t , Material[]  t2  ,  Texture2D  t3  ,  TGLevel z, Texture2D textureToChange) { 
		
		var tC = new bool();
		var dL = new bool();
		for (var i=0; i<z.poceduralTextures.Count; i++) {
			
			if(z.poceduralTextures[i].name == t.name){
				
				// it already exists in the PoceduralTexture List for this level.
				
				if(!dL)
					textureToChange = null;
				
				tC = true;
				break;
			}
		}
			
			for (var l=0; l<t2.Length; l++) {
				if(t2[l] != null && !tC){
					
					Texture2D tempTexture = null;
					// GET TEXTURE
					for (var j=0; j<z.brushSetList.Count; j++) {
						for (var k=0; k<z.brushSetList[j].tilesGOs.Count; k++) {
							// walk trough all buildingSets/tiles
							
							if(z.brushSetList[j].tilesGOs[k] != null 
							   && z.brushSetList[j].tilesGOs[k].renderer != null 
							   && z.brushSetList[j].tilesGOs[k].renderer.sharedMaterial != null
							   && z.brushSetList[j].tilesGOs[k].renderer.sharedMaterial.name == t2[l].name){
								
								tempTexture = (z.brushSetList[j].tilesGOs[k].renderer.sharedMaterial.mainTexture as Texture2D);

							}
						}
					}

					if(tempTexture != null){


						textureToChange = algoTextures(l,(t.mainTexture as Texture2D),tempTexture,t3, textureToChange);
						
						dL = true;
					}
				}
			}

		return textureToChange;
	}



	public virtual Texture2D algoTextures (  int  nr  , Texture2D  t  ,  Texture2D  t2  ,  Texture2D  t3  ,  Texture2D  textureToChange) { 

		if (t3 == null){

			Debug.Log("No alpha texture.Aborting merge.");
			return textureToChange;

		}
		
		var topCornerX = new int();
		var topCornerZ = new int();
		var botCornerX = new int();
		var botCornerZ = new int();
		var widthT = new int();
		var heightT = new int();
		var widthF = new int();
		var heightF = new int();
		var widthC = new int();
		var heightC = new int();
		
		Color[] colorT  = null;
		Color[] colorF  = null;
		Color[] colorA  = null;
		var scaleMulti = 1;
		
		// The pixel regions below assume textures of at least 512x512 and are cut in 128-pixel
		// bands. A smaller texture makes GetPixels throw.
		var allCols = t.GetPixels();

		
		// DEPENDING ON THE TILE PLACEMENT, YOU APPLY THE DIFFRENT PROCESSING!
		switch(nr) {
		
		// nr is the neighbour slot from the eight-step ring walk. Each case takes the matching
		// edge or corner band from TOP, FLAT and ALPHA. Any other nr leaves colorF null and fails
		// at the flip below.
		case 0:

			colorT = t.GetPixels(0,384,128,128,0); // TOP
			colorF = t2.GetPixels(384,0,128,128,0); // FLAT
			colorA = t3.GetPixels(0,384,128,128,0); // ALPHA
			topCornerX = 0;
			botCornerZ = 0;
			botCornerX = 384;
			topCornerZ = 384;
			widthC = 384;
			widthT = 128;
			heightT = 128;
			heightF = 128;
			widthF = 128;
			heightC = 128;
			Array.Reverse(colorF);
			break;
		case 1:

			colorT = t.GetPixels(0,384,512,128,0); // TOP
			colorF = t2.GetPixels(0,0,512,128,0); // FLAT
			colorA = t3.GetPixels(128,384,256,128,0); // ALPHA
			
			topCornerX = 0;
			botCornerZ = 0;
			botCornerX = 384;
			topCornerZ = 384;
			widthC = 256;
			widthT = 512;
			heightT = 128;
			heightF = 128;
			widthF = 512;
			heightC = 128;
			
			
			
			scaleMulti = 2;
			break;
		case 2:
			
			colorT = t.GetPixels(384,384,128,128,0); // TOP
			colorF = t2.GetPixels(0,0,128,128,0); // FLAT
			colorA = t3.GetPixels(384,384,128,128,0); // ALPHA
			
			topCornerX = 384;
			botCornerZ = 384;
			botCornerX = 384;
			topCornerZ = 384;
			widthC = 128;
			widthT = 128;
			heightT = 128;
			heightF = 128;
			widthF = 128;
			heightC = 128;
			
			
			Array.Reverse(colorF);
			break;
		case 3:
			
			colorT = t.GetPixels(384,0,128,512,0); // TOP
			colorF = t2.GetPixels(0,0,128,512,0); // FLAT
			colorA = t3.GetPixels(384,128,128,256,0); // ALPHA
			
			topCornerX = 384;
			botCornerZ = 128;
			botCornerX = 384;
			topCornerZ = 0;
			widthC = 128;
			widthT = 128;
			heightT = 512;
			heightF = 512;
			widthF = 128;
			heightC = 256;
			
			scaleMulti = 2;
			
			Array.Reverse(colorF);
			
			break;
			
		case 4:
			
			colorT = t.GetPixels(384,0,128,128,0); // TOP
			colorF = t2.GetPixels(0,384,128,128,0); // FLAT
			colorA = t3.GetPixels(384,0,128,128,0); // ALPHA
			
			topCornerX = 384;
			botCornerZ = 0;
			botCornerX = 384;
			topCornerZ = 0;
			widthC = 128;
			widthT = 128;
			heightT = 128;
			heightF = 128;
			widthF = 128;
			heightC = 128;
			
			Array.Reverse(colorF);
			
			break;
			
		case 5:

			colorT = t.GetPixels(0,0,512,128,0); // TOP
			colorF = t2.GetPixels(0,384,512,128,0); // FLAT
			colorA = t3.GetPixels(128,0,256,128,0); // ALPHA

			topCornerX = 0;
			botCornerZ = 0;
			botCornerX = 128;
			topCornerZ = 0;
			widthC = 256;
			widthT = 512;
			heightT = 128;
			heightF = 128;
			widthF = 512;
			heightC = 128;

			scaleMulti = 2;
			

			break;
		case 6:
			

			colorT = t.GetPixels(0,0,128,128,0); // TOP
			colorF = t2.GetPixels(384,384,128,128,0); // FLAT
			colorA = t3.GetPixels(0,0,128,128,0); // ALPHA 
			
			topCornerX = 0;
			botCornerZ = 0;
			botCornerX = 0;
			topCornerZ = 0;
			widthC = 128;
			widthT = 128;
			heightT = 128;
			heightF = 128;
			widthF = 128;
			heightC = 128;
			
			Array.Reverse(colorF);
			
			break;
		case 7:
			
			colorT = t.GetPixels(0,0,128,512,0); // TOP
			colorF = t2.GetPixels(384,0,128,512,0); // FLAT
			colorA = t3.GetPixels(0,128,128,256,0); // ALPHA
			

			topCornerX = 0;
			botCornerZ = 128;
			botCornerX = 0;
			topCornerZ = 0;
			widthC = 128;
			widthT = 128;
			heightT = 512;
			heightF = 512;
			widthF = 128;
			heightC = 256;

			scaleMulti = 2;

			Array.Reverse(colorF);
			break;
			
		default:

			
			break;
			
		}
		
		// ///NORMAL DETAIL, UP DETAIL, DOWN DETAIL
		Color[] colorFTemp = new Color[colorF.Length];
		for (var f=0; f<heightF; f++) {
			// This flips colorF top to bottom: row f goes to row heightF-1-f, so with heightF 128
			// row 0 lands on row 127. The cases that already reversed the whole array end up
			// mirrored left to right only, because the full reverse flipped both axes. Cases 1 and
			// 5 skip the reverse and end up flipped vertically only.
			System.Array.Copy(colorF,(f*widthF), colorFTemp, (((heightF - 1) * widthF) - (widthF*f)), widthF);
		}
		colorF = colorFTemp;
		
		// Each alpha row is copied twice, so a 256x128 alpha strip becomes 256*128*2 = 65536
		// entries. That equals the 512x128 TOP and FLAT strips, so all three arrays can be indexed
		// together in the lerp below.
		if (scaleMulti == 2) {
			// make up for uneven location ////
			Color[] colorTemp = new Color[colorA.Length*2];

			for (var i=0; i<heightC; i++) {
				System.Array.Copy(colorA,i*widthC, colorTemp, i*2*widthC, widthC);
				System.Array.Copy(colorA,i*widthC, colorTemp, ((i*2)+1)*widthC, widthC);
			}
			colorA = colorTemp;
		}

		// Each pixel blends TOP toward FLAT by the alpha of the mask: 0 keeps TOP and 1 gives
		// FLAT. colorT, colorF and colorA must have the same length, or this indexing throws.
		for (var i2=0; i2<colorA.Length; i2++) {
			
			ref Color r = ref allCols[i2];
			r = Color.Lerp(colorT[i2], colorF[i2], colorA[i2].a);
		}
		
		// The blended block is written back from allCols, whose first colorA.Length entries now
		// hold the result. SetPixels with a block size reads only widthT*heightT of them, so the
		// strip size and colorA.Length must stay equal.
		textureToChange.SetPixels(topCornerX,topCornerZ,widthT,heightT,allCols,0);  // fit first texture into second texture
		
		textureToChange.Apply(false);
		return textureToChange;
	}


}
