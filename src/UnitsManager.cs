/*
 * A scene singleton: Awake keeps the first instance and destroys the GameObject of any other.
 * SetUpUnits rebuilds the team dictionary, then takes the units placed under unitsCont. On a saved
 * level it drops those the save lacks, gives the rest clones of their saved datas and creates the
 * saved units missing from the scene. Every level unit goes through SetUpUnit, then each team
 * member is created on a spawn tile, registered in unitDictPlayer and given a team card.
 */
using System.Collections.Generic;
using UnityEngine;

// Lists every unit of the level and sets them up: the level's own units, then the team at its spawn point.
public class UnitsManager : MonoBehaviour
{
    private static UnitsManager _um;
    public static UnitsManager Um { get { return _um; } }

    public Dictionary<string, Unit> unitListGlobal = new Dictionary<string, Unit>();

    private void Awake()
    {
        if (_um != null && _um != this)
        {
            Destroy(this.gameObject);
            return;
        }

        _um = this;
    }

    public void SetUpUnits()
    {
        TeamManager.Tm.unitDictPlayer = new Dictionary<string, Unit>();

        // 1. the level's own units; a revisited level gives them their saved datas
        List<Unit> levelUnits = new List<Unit>();
        foreach (Transform child in GameManager.Gm.unitsCont.transform)
        {
            levelUnits.Add(child.GetComponent<Unit>());
        }

        if (SaveManager.Sm.IsLevelSaved)
        {
            List<UnitDatas> savedUnits = SaveManager.Sm.curSavedLevel.levelUnits;
            // Iterates backwards, so RemoveAt does not shift an unvisited unit into the index just
            // checked.
            for (int i = levelUnits.Count - 1; i >= 0; i--)
            {
                UnitDatas saved = savedUnits.Find(ud => ud.unitId == levelUnits[i].unitDatas.unitId);
                if (saved == null)
                {
                    Destroy(levelUnits[i].gameObject);
                    levelUnits.RemoveAt(i);
                }
                else
                {
                    // A clone, so the scene unit and the save never share plugin arrays or tile
                    // lists.
                    levelUnits[i].unitDatas = saved.Clone();
                }
            }

            // Units that came in later (a freed companion, a respawned echo) stand on their base tile.
            foreach (UnitDatas saved in savedUnits)
            {
                if (!levelUnits.Exists(u => u.unitDatas.unitId == saved.unitId))
                {
                    levelUnits.Add(NewUnit(saved, MapManager.Map.mapTiles.Find(t => t.tileDatas.tileId == saved.baseTile)));
                }
            }
        }

        foreach (Unit unit in levelUnits)
        {
            SetUpUnit(unit);
        }

        // 2. the team, on the tiles nearest the spawn point of the level it came from
        List<UnitDatas> team = TeamManager.Tm.teamDatas.unitsDatas;
        List<Tile> spawnTiles = GetSpawnTiles(team.Count);
        for (int i = 0; i < team.Count; i++)
        {
            Unit unit = NewUnit(team[i], spawnTiles[i]);
            SetUpUnit(unit);
            TeamManager.Tm.unitDictPlayer.Add(unit.unitDatas.unitId, unit);
            CanvasManager.Can.AddTeamCard(unit.gameObject);
        }

        CanvasManager.Can.UpdateTeamCardEmpty();
        TeamManager.Tm.ResetUnitsNums();
        TeamManager.Tm.UpdateRessourcesDisplay();
    }

    Unit NewUnit(UnitDatas unitDatas, Tile tile)
    {
        GameObject go = Instantiate(GameManager.Gm.prefab_unit, tile.transform.position, Quaternion.identity, GameManager.Gm.unitsCont.transform);
        Unit unit = go.GetComponent<Unit>();
        unit.unitDatas = unitDatas.Clone();
        return unit;
    }

    void SetUpUnit(Unit unit)
    {
        unit.isOutOfLevel = false;
        unit.InitUnit();
        CanvasManager.Can.InitUnitScanCards(unit);
        unit.isLive = true;
    }

    /// <summary>
    /// The search starts at the spawn point whose fromLevelID matches the previous level, else at
    /// the first child. It asks for count plus the number of listed units in nearest tiles and
    /// keeps only free, non-blocking ones, so occupied tiles still leave room: a team of 3 with 5
    /// listed units asks for 8 tiles. Team member i takes the i-th tile kept.
    /// </summary>
    List<Tile> GetSpawnTiles(int count)
    {
        Transform spawnCont = GameManager.Gm.spawnCont.transform;
        Transform spawn = spawnCont.GetChild(0);
        foreach (Transform child in spawnCont)
        {
            if (child.GetComponent<SpawnPoint>().fromLevelID == SaveManager.Sm.saveGameData.previousLevel)
            {
                spawn = child;
                break;
            }
        }

        Tile spawnTile = MapManager.Map.GetTileAt(spawn.position.x, spawn.position.z);
        List<Tile> tiles = MapManager.Map.GetNthTilesFromPoints(spawnTile, count + unitListGlobal.Count, true);
        return tiles.FindAll(t => string.IsNullOrEmpty(t.UnitId) && !t.blocking);
    }
}
