/*
 * Keeps the level's tile grid and answers movement and range queries over it. MapSetup indexes
 * each child of the TilesCont object, copies its transform position into its tile data and finds
 * up to six neighbours by probing fixed offsets with a physics capsule. MapLoadData overwrites
 * tile data from saved records and moves the tiles. The search methods walk these neighbour lists:
 * GetUnitPathTo is limited by a unit's move and climb values, GetAbsPathTo counts plain steps, and
 * the others grow outward from a tile by weighted cost or step count. A weighted step costs 1 plus
 * the height difference between the two tiles.
 */
using UnityEngine;
using System.Collections.Generic;
using Priority_Queue;

public class MapManager : MonoBehaviour {

	/// <summary>
	/// Set by the first Awake; later instances destroy themselves, so Map keeps returning the first
	/// one.
	/// </summary>
	private static MapManager _map;
	/// <summary>
	/// Scale from a height value to world units, used by GetYWorldCoord.
	/// </summary>
	public float tileStep = 0.5f;

	// map tiles
	public List<Tile> mapTiles;
	public GameObject tilePrefab;
	public List<GameObject> reachableTiles;
	List<GameObject> reachableTilesOld;
	public List<GameObject> convertableTiles;
	public List<GameObject> movableTiles;
	public List<GameObject> attackableTiles;

	// cont
	public GameObject tilesCont;

	public static MapManager Map {
		get {
			return _map;
		}
	}	

	// unity events
	void Awake () {
		if (_map != null && _map != this) {
			Destroy (gameObject);
			return;
		}
		else
		{
			_map = this;
		}
	}

	/// <summary>
	/// Applies saved tile records to the tiles already in the scene, matched by tileId. A matched
	/// tile takes a clone of its record, redraws its door path when the record says so, and moves
	/// to the saved X, Y, Z. Tiles with no matching record keep their current data and position.
	/// </summary>
	public void MapLoadData (List<TileDatas> levelTilesdatas) {
		tilesCont = GameObject.Find ("TilesCont");
		Tile tile;
		foreach (Transform tileTransform in tilesCont.transform) {
			tile = tileTransform.GetComponent<Tile> ();
			foreach (TileDatas levelTileData in levelTilesdatas) {
				if (tile.tileDatas.tileId == levelTileData.tileId) {
					tile.tileDatas = levelTileData.Clone ();
					if (tile.tileDatas.doorPathActive) {
						tile.DisplayDoorPath(0);
					}
					// MapSetup reads tile positions back from the transforms, so it picks up these
					// saved positions only when it runs after this method.
					tileTransform.position = new Vector3 (tile.tileDatas.X, tile.tileDatas.Y, tile.tileDatas.Z);
					break;
				}
			}
		}
	}

	/// <summary>
	/// Rebuilds mapTiles from the TilesCont children and links each tile to its neighbours.
	/// tileIndex follows child order, so it matches the tile's place in mapTiles. Neighbour lookup
	/// goes through physics, so every tile collider must already be in place. InitTile runs as soon
	/// as a tile's own neighbours are found, before the later tiles are processed.
	/// </summary>
	public void MapSetup () {		

		Debug.Log ("MapSetup");
		if (tilesCont == null) {
			tilesCont = GameObject.Find ("TilesCont");
		}
		// A fresh list on each call, so repeated setups do not duplicate tiles.
		mapTiles = new List<Tile> ();

		// get and stock every tiles
		Transform tileTransform;
		for (int i = 0; i < tilesCont.transform.childCount; i++) {
			tileTransform = tilesCont.transform.GetChild (i);
			Tile tile = tileTransform.gameObject.GetComponent<Tile> ();
			mapTiles.Add (tile);
			tile.tileIndex = i;
			// The tile data takes its coordinates from the scene, replacing any stored X, Y, Z.
			tile.tileDatas.X = tileTransform.position.x;
			tile.tileDatas.Z = tileTransform.position.z;
			tile.tileDatas.Y = tileTransform.position.y;
			tile.neighbours = new List<Tile> ();

			// load neighbors
			float xsc = 1.5f;
			float zsc = 0.9f * 2.0f;
			// Six probe points around the tile. For a tile at (0, 0) they are (-1.5, -0.9), (-1.5,
			// 0.9), (0, 1.8), (1.5, 0.9), (1.5, -0.9) and (0, -1.8): side columns are shifted half
			// a row, and the tiles straight ahead and behind are a full row away.
			float[,] offsets = { 
				{ tile.tileDatas.X - xsc, tile.tileDatas.Z - zsc / 2 },
				{ tile.tileDatas.X - xsc, tile.tileDatas.Z + zsc / 2 },
				{ tile.tileDatas.X       , tile.tileDatas.Z + zsc },
				{ tile.tileDatas.X + xsc, tile.tileDatas.Z + zsc / 2 },
				{ tile.tileDatas.X + xsc, tile.tileDatas.Z - zsc / 2 },
				{ tile.tileDatas.X       , tile.tileDatas.Z - zsc }
			};
			for (int j = 0; j < 6; j++) {
				float x = offsets[j,0];
				float z = offsets[j,1];
				// Only points where a tile exists are added, so edge tiles end up with fewer than
				// six neighbours.
				if (GetTileAt (x, z) != null) {
					tile.neighbours.Add (GetTileAt (x, z));
				}
			}
			tile.InitTile ();
		}
	}

	/// <summary>
	/// With the default step of 0.5, a height value of 3 gives a world Y of 1.5.
	/// </summary>
	public float GetYWorldCoord (float y) {
		return (y * tileStep);
	}
		

	/// <summary>
	/// Finds a tile by horizontal position only. A vertical capsule of radius 0.5, spanning y -100
	/// to 100, is tested against layers 11 and 29. The first hit collider that carries a Tile is
	/// returned, and null when none does.
	/// </summary>
	public Tile GetTileAt (float X, float Z) {
		float maxY = 100.0f;
		float minY = -100.0f;

		int layer_mask = (1 << 11) | (1 << 29);
		
		Collider[] hitCollider = Physics.OverlapCapsule (new Vector3 (X, maxY, Z), new Vector3 (X, minY, Z), 0.5f, layer_mask );
		foreach (Collider c in hitCollider) {
			
			Tile hitTile = c.gameObject.GetComponent<Tile> ();
			if (hitTile != null) {						
				return hitTile;
			}
		}
		return null;
	}

	/// <summary>
	/// Example: a straight-line distance of 4.0 gives floor(4.0 / 1.8) = 2.
	/// </summary>
	int TileDistHeuristic (Vector3 a, Vector3 b) {
		return (int) Mathf.Floor(Vector3.Distance (a, b) / 1.8f);
	}

	/// <summary>
	/// Moving from Y 0 to Y 1.5 costs 2.5 in either direction.
	/// </summary>
	public float StepCheck (Tile a, Tile b) {
		return (1f + Mathf.Abs (b.tileDatas.Y - a.tileDatas.Y));
	}	
	/// <summary>
	/// Same cost as StepCheck, except that a climb or drop larger than the unit's MoveStrength
	/// costs Infinity. A step from Y 1 to Y 2.5 costs 2.5 with MoveStrength 2 but Infinity with
	/// MoveStrength 1. An Infinity cost never lowers a stored distance in GetUnitPathTo, so that
	/// neighbour is not reached from this tile.
	/// </summary>
	public float UnitStepCheck (Tile a, Tile b, Unit unit) {
		float res = 1f;
		if (Mathf.Abs (b.tileDatas.Y - a.tileDatas.Y) <= unit.MoveStrength) {
			res += Mathf.Abs (b.tileDatas.Y - a.tileDatas.Y);
		}
		else {
			res = Mathf.Infinity;
		}
		return res;
	}

	/// <summary>
	/// Numbers each step from the key's tile toward its door's tile. GetAbsPathTo leaves out the
	/// start tile, and the loop leaves out the last entry, which is the door tile itself.
	/// </summary>
	public void HlPathKeyDoor (ItemKey k) {
		List<Tile> path = GetAbsPathTo (k.thisItem.tile, k.door.thisItem.tile);
		for (int i = 0; i < path.Count - 1; i++) {
			path[i].DisplayDoorPath (i);
		}
	}

	[System.Serializable]
	public class GraphItem {
		public Tile tile;
		public float dist;
		public float distAbs;

		public GraphItem (Tile tile, float dist, float distAbs) {
			this.tile = tile;
			this.dist = dist;
			this.distAbs = distAbs;
		}
	}

	[System.Serializable]
	public class GraphTileItem {
        public Tile tile;
		public float dist;
		public float cost;
		public GraphTileItem prevGraphTileItem;
        public List<GraphTileItem> neighbours = new List<GraphTileItem>();
        public GraphTileItem(Tile _tile, float _dist = Mathf.Infinity, GraphTileItem _prevGraphTileItem = null, float _cost = 0){
            tile = _tile;
            dist = _dist;
            prevGraphTileItem = _prevGraphTileItem;
            cost = _cost;
        }		
	}

	/// <summary>
	/// Resets each tile's virtual occupant to its real one, so searches that read virtual positions
	/// start from the actual placement.
	/// </summary>
	public void ClearVirtualUnits () {
		foreach (Tile tile in mapTiles) {
			tile.unitIdVirtual = tile.UnitId;
		}
	}

	/// <summary>
	/// Finds a route for unit toward targetTile and returns each tile from the unit's own tile to
	/// the last tile accepted, with its weighted cost and step count. Unless fullPath is set, the
	/// search stops at the first dequeued tile whose cost exceeds the floored MoveDistance, so the
	/// route can end short of the target. virtualPositions reads occupancy from unitIdVirtual
	/// instead of UnitId.
	/// </summary>
	public List<GraphItem> GetUnitPathTo (Unit unit, Tile targetTile, bool fullPath = false, bool virtualPositions = false, bool IsMoving = false) {
        
        Tile sourceTile = unit.Tile;
		List<GraphItem> path = new List<GraphItem> ();
		Tile curTile;
		// A MoveDistance of 4.7 becomes 4, so a dequeued cost of 4.5 ends the search.
		int distMax = Mathf.FloorToInt (unit.MoveDistance);

		// pq
		SimplePriorityQueue<Tile> pQueue = new SimplePriorityQueue<Tile> ();
		pQueue.Enqueue (sourceTile, 0f);

		// dist map
        Tile endTile = null;
		Dictionary<Tile, float> tileDist = new Dictionary<Tile, float> ();
        Dictionary<Tile, float> tileDistAbs = new Dictionary<Tile, float> ();
		Dictionary<Tile, Tile> tilePrev = new Dictionary<Tile, Tile> ();
		// Every map tile gets a starting cost, so the lookups below need no presence checks; the
		// source starts at 0 and all others at Infinity.
		foreach (Tile tile in mapTiles) {
			if (tile == sourceTile) {
				tileDist.Add (tile, 0f);
				tileDistAbs.Add (tile, 0f);
			} else {
				tileDist.Add (tile, Mathf.Infinity);
				tileDistAbs.Add (tile, Mathf.Infinity);
			}
		}

		// loop
		while (pQueue.Count > 0) {
			curTile = pQueue.Dequeue ();

			// if on path too far, stop searching
			if (!fullPath && tileDist [curTile] > distMax) {
				break;
			}
			// The last tile accepted becomes the route's end when the queue runs dry or the cost
			// limit stops the search.
			endTile = curTile;
			if (curTile == targetTile) {
				break;
			}

			// loop over neighbours
			foreach (Tile nb in curTile.neighbours) {
				string unitId = virtualPositions ? nb.unitIdVirtual : nb.UnitId;
				// A neighbour can be entered when it is empty, or when a player-faction unit meets
				// a unit from the player dictionary. The target tile is accepted even when
				// occupied, so a route can end on an occupied tile.
				bool nbIsFree = string.IsNullOrEmpty(unitId) || (unit.unitDatas.unitFaction == Unit.UnitFaction.player && TeamManager.Tm.unitDictPlayer.ContainsKey(unitId));
				if (!nb.blocking && (nb == targetTile || nbIsFree)) {
					float tileDistNew = tileDist [curTile] + UnitStepCheck (curTile, nb, unit);
                    float tileDistAbsNew = tileDistAbs[curTile] + 1f;
					if (tileDistNew < tileDist[nb]) {
						
						tileDist [nb] = tileDistNew;
                        tileDistAbs[nb] = tileDistAbsNew;
						tilePrev [nb] = curTile;

						// The heuristic is the floored straight-line distance in rows (1.8 apart, the
						// farthest a step goes), which does not change the stored dist, only queue order.
						float tileDistHeuristic = tileDistNew + TileDistHeuristic (targetTile.desiredPosition, nb.desiredPosition);
						pQueue.Enqueue (nb, tileDistHeuristic);
					}
				}
			}
		}

		if (endTile != null) {
            path.Add (new GraphItem(endTile, tileDist[endTile], tileDistAbs[endTile]));
			// Walks predecessor links back to the source, then reverses the list so index 0 is the
			// unit's own tile and the last entry is endTile.
			while (endTile != sourceTile && endTile != null) {
				endTile = tilePrev [endTile];
                path.Add (new GraphItem(endTile, tileDist[endTile], tileDistAbs[endTile]));
			}
			path.Reverse ();
		}

		return path;
	}

	/// <summary>
	/// Shortest route by step count, ignoring height and units. A blocking tile gets a cost but
	/// does not pass it on, unless it holds a key item. Returns the tiles after source up to and
	/// including target.
	/// </summary>
	public List<Tile> GetAbsPathTo (Tile source, Tile target) {
     		
		List<Tile>path = new List<Tile>();
        
        Dictionary<Tile, float> tileDist = new Dictionary<Tile, float>();
        Dictionary<Tile, Tile> tilePrev = new Dictionary<Tile, Tile>();
        List<Tile> unvisited = new List<Tile>();
        tileDist[source] = 0;
        tilePrev[source] = null;
        Tile u;
        bool sourceNotFound = true;

		foreach (Tile tile in mapTiles) {
            if (tile != source)
            {             
                tileDist[tile] = Mathf.Infinity;
                tilePrev[tile] = null;
            }
            unvisited.Add(tile);
		}
		
        while (unvisited.Count > 0)
        {
            u = null;
            // Linear scan for the cheapest unvisited tile; on ties, the earlier tile in mapTiles
            // order wins.
            foreach (Tile possibleU in unvisited)
            {
                if (u == null || tileDist[possibleU] < tileDist[u])
                {
                    u = possibleU;
                }
            }
            // Target's cost is final once it is the cheapest unvisited tile. An unreachable target
            // is picked once only unreachable tiles remain, which ends the loop in the same way.
            if (u == target)
            {
                break;
            }

            unvisited.Remove(u);
			// A blocking tile with no item or a non-key item leaves the search without spreading
			// to its neighbours, so it can end a route but not sit inside one.
			if (u.blocking && (u.GetTileItem() == null || u.GetTileItem().itemDatas.itemType != ItemDatas.ItemType.key)) {
				continue;
			}

			if (sourceNotFound) {
				sourceNotFound = false;
			}
			foreach (Tile v in u.neighbours)
            {
                float alt = tileDist[u] + 1;
                if (alt < tileDist[v])
                {
                    tileDist[v] = alt;
                    tilePrev[v] = u;
                }
            }

        }

        Tile targetResult = target;
        while (targetResult != null)
        {
            path.Add(targetResult);
            targetResult = tilePrev[targetResult];
        }
        path.Reverse();
        
        // Removes the first entry. That is the source when target was reached, or target itself
        // when it has no predecessor, which leaves an empty list.
        path.RemoveAt(0);
        return path;

	}

	/// <summary>
	/// Picks a tile on the unit's route from which target is within ViewDistance steps and which
	/// costs at most MoveDistance to reach. From index i, path.Count - 1 - i steps remain. By
	/// default the earliest such tile wins, and null comes back once the route cost passes
	/// MoveDistance first. With closestToTarget, the scan runs backward from the tile before
	/// target. Example: a flat route of 6 tiles with costs 0 to 5, ViewDistance 2 and MoveDistance
	/// 4 returns path[3] by default and path[4] with closestToTarget.
	/// </summary>
	public Tile GetTileOnPath (Unit unit, Tile source, Tile target, bool closestToTarget = false) {
        // fullPath is set so the search is not cut at MoveDistance; index 0 of the result is the
        // unit's own tile.
        List<GraphItem> path = GetUnitPathTo (unit, target, true, false);
        if (path.Count <= 1)
        {
            return source; // No route between our source and target
        }
		// The source is returned when the route's tile count, source included, is at most
		// ViewDistance.
		if (path.Count <= unit.ViewDistance && !closestToTarget) {
            return source; // already attackable from source
        }
		if (closestToTarget)
        {
            for (int i = path.Count - 2; i >= 0; i--)
            {

                if (path[i].dist <= unit.MoveDistance && (path.Count - 1 - i) <= unit.ViewDistance)
                {
                    return path[i].tile;
                }
            }
        }
        else
        {
            for (int i = 0; i < path.Count - 1; i++)
            {
				if ((path.Count - 1 - i) <= unit.ViewDistance && path[i].dist <= unit.MoveDistance)
                {
					return path[i].tile;
                }
				if (path[i].dist > unit.MoveDistance)
                {
                    return null; // can't be attackable and is not reachable
                }
            }
        }
        return null;
	}

    /// <summary>
    /// Recomputes visibility from scratch. Every tile is hidden first. Then each player unit still
    /// in the level reveals the tiles whose horizontal distance from its tile is within
    /// ViewDistance times 1.8, for example 5.4 for a ViewDistance of 3. Height is ignored.
    /// UpdateVisibility runs only after all units are applied, so a tile seen by any unit stays
    /// visible.
    /// </summary>
    public void DisplayVisibleRadius()
    {        
        foreach (Tile tile in mapTiles)
        {
            tile.visible = false;
        }
        foreach (KeyValuePair<string, Unit> unitPair in TeamManager.Tm.unitDictPlayer)
        {
            if (unitPair.Value.isOutOfLevel) {
                continue;
            }

            float maxDist = unitPair.Value.ViewDistance * 1.8f;
            Tile originTile  = unitPair.Value.Tile;

            foreach (Tile tile in mapTiles)
            {
                if (Vector2.Distance(new Vector2(originTile.transform.position.x, originTile.transform.position.z), new Vector2(tile.transform.position.x, tile.transform.position.z)) <= maxDist)
                {
                    tile.visible = true;
                }
            }
        }

        foreach (Tile tile in mapTiles)
        {
            tile.UpdateVisibility();
        }
    }

	/// <summary>
	/// Collects up to limit tiles, cheapest first by StepCheck cost, starting with tile itself.
	/// Under spawnTest, a tile with spawnFree set is left out of the result, but its neighbours are
	/// still explored. Blocking is not checked. A tile's cost is fixed when it is first queued, so
	/// it comes from the first tile that reached it.
	/// </summary>
	public List<Tile> GetNthTilesFromPoints (Tile tile, int limit, bool spawnTest = false) {
		
		List<Tile> tilesToExclude = new List<Tile>();
		List<Tile> res = new List<Tile>();
        List<GraphItem> graph = new List<GraphItem>();
        graph.Add(new GraphItem(tile, 0f, 0f));
        while (graph.Count > 0)
        {
			if (res.Count >= limit) {
                break;
			}

            GraphItem curGraphItem = null;
            foreach (GraphItem gI in graph)
            {
                if (curGraphItem == null || gI.dist < curGraphItem.dist)
                {
                    curGraphItem = gI;
                }
            }

			if (spawnTest && curGraphItem.tile.spawnFree) {
				tilesToExclude.Add (curGraphItem.tile);
            } else {
				res.Add (curGraphItem.tile);
			}
            graph.Remove(curGraphItem);
            foreach (Tile neighbour in curGraphItem.tile.neighbours)
            {
				if (!tilesToExclude.Contains(neighbour) && !res.Contains(neighbour) && !graph.Exists(x => x.tile == neighbour))
                {
                    float dist = curGraphItem.dist + StepCheck (curGraphItem.tile, neighbour);
                    float distAbs = curGraphItem.distAbs + 1f;
                    graph.Add(new GraphItem(neighbour, dist, distAbs));
                }
            }
		}
		return res;
	}

	/// <summary>
	/// Lists the tiles within limit steps of tile, with their step counts, in step order. A
	/// blocking tile is listed, but the search does not pass through it. Steps grow by one per
	/// tile, so the first pending tile beyond limit ends the loop. With limit 1 and a non-blocking
	/// start, the result is tile at 0 and its neighbours at 1.
	/// </summary>
	public List<DistTileItem> GetTilesFromPointsByDistance (Tile tile, float limit) {
		List<DistTileItem> res = new List<DistTileItem>();
        List<GraphItem> graph = new List<GraphItem>();
        graph.Add(new GraphItem(tile, 0f, 0f));
        while (graph.Count > 0)
        {

            GraphItem curGraphItem = null;
            foreach (GraphItem gI in graph)
            {
                if (curGraphItem == null || gI.distAbs < curGraphItem.distAbs)
                {
                    curGraphItem = gI;
                }
            }

            if (curGraphItem.distAbs > limit) {
                break;
			}

            res.Add (new DistTileItem(curGraphItem.tile, curGraphItem.distAbs));
            graph.Remove(curGraphItem);
            foreach (Tile neighbour in curGraphItem.tile.neighbours)
            {
				// if not include in exclusion & not in graph
				if (!curGraphItem.tile.blocking && !res.Exists(x => x.tile == neighbour) && !graph.Exists(x => x.tile == neighbour))
                {
                    float dist = curGraphItem.dist + StepCheck (curGraphItem.tile, neighbour);
                    float distAbs = curGraphItem.distAbs + 1f;
                    graph.Add(new GraphItem(neighbour, dist, distAbs));
                }
            }
		}
		return res;
	}

	/// <summary>
	/// Returns the cost from sourceTile to targetTile, or -1 when the cheapest pending tile already
	/// costs more than distMax or the target is never reached. absolutePath counts one per step;
	/// otherwise each step costs StepCheck. Example: three flat steps give 3, and if one of them
	/// climbs 0.5 the weighted result is 3.5, which gives -1 when distMax is 3.
	/// </summary>
	public float GetTilesDistance (Tile sourceTile, int distMax, Tile targetTile, bool absolutePath = false) {

		float distAlt = 0;
		float distCur = 0;

		List<GraphTileItem> unvisited = new List<GraphTileItem>();
		List<GraphTileItem> visited = new List<GraphTileItem>();
		unvisited.Add(new GraphTileItem(sourceTile, 0, null, 0));

		while (unvisited.Count > 0)
        {
			GraphTileItem u = null;
            foreach (GraphTileItem possibleU in unvisited)
            {
                if (u == null || possibleU.dist < u.dist)
                {
                    u = possibleU;
                }
            }
            // Costs only grow along a route, so once the cheapest pending tile passes distMax, no
            // remaining tile can reach the target within it.
            if (u == null || u.dist > distMax)
            {
                distCur = -1f; // to far from target
                break;
            }
			visited.Add (u);
			unvisited.Remove(u);
			distCur = u.dist;
			if (u.tile == targetTile) {
				break;
			}

			foreach (Tile neighbour in u.tile.neighbours)
            {
				// A queued tile's weighted cost is lowered when a later tile reaches it cheaper.
				if (!GraphTileItemIsInList(visited, neighbour) && !GraphTileItemIsInList(unvisited, neighbour))
				{
					if (absolutePath) {
						distAlt = distCur + 1f;
					}
					else {
						distAlt = distCur + StepCheck (u.tile, neighbour);
					}
					unvisited.Add (new GraphTileItem (neighbour, distAlt));
				}
				else if (!absolutePath) {
					GraphTileItem queued = unvisited.Find (g => g.tile == neighbour);
					if (queued != null) {
						queued.dist = Mathf.Min (queued.dist, distCur + StepCheck (u.tile, neighbour));
					}
				}
			}
		}

		// The search can run out of tiles before it meets the target: then it is out of reach.
		return GraphTileItemIsInList(visited, targetTile) ? distCur : -1f;
	}

	/// <summary>
	/// Linear scan by tile, so each neighbour check walks every recorded entry.
	/// </summary>
	private bool GraphTileItemIsInList (List<GraphTileItem> l, Tile t) {
		foreach (GraphTileItem grI in l) {
			if (grI.tile == t) {
				return true;
			}
		}
		return false;
	}

	[System.Serializable]
	public class DistTileItem {	
		public Tile tile;
		/// <summary>
		/// Holds the step count when filled by GetTilesFromPointsByDistance.
		/// </summary>
		public float dist;
        public DistTileItem(Tile _tile, float _dist)
        {
            tile = _tile;
            dist = _dist;
        }
	}

}
