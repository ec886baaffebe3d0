/*
 * Builds the two playable levels in code as grids of tiles, then places spawn points, triggers,
 * items, towers and units on tiles by column and row. Grid must run first for each level: it
 * creates the containers and fills levelTiles, which every helper reads through T. The static
 * fields are replaced on each Grid call, so the helpers always act on the level built last. Items
 * and level units copy their tile's position when created and mark that tile spawnFree.
 */
using System.Collections.Generic;
using UnityEngine;
using static Wire;

// The two levels: small hand-made patches of hex tiles with what the game's jobs need.
public static partial class Scenes
{
    /// <summary>
    /// Parents for the level's objects, replaced by each Grid call.
    /// </summary>
    static Transform tilesCont, itemsCont, unitsCont, triggerCont, spawnCont;
    /// <summary>
    /// Tiles of the current level keyed by "tile_c_r"; T throws for a cell outside the grid.
    /// </summary>
    static Dictionary<string, Tile> levelTiles;

    // Columns 1.5 apart in X, tiles 1.8 apart in Z, odd columns shifted 0.9; heights in steps of 0.5.
    static void Grid(int cols, int rows)
    {
        tilesCont = Go("TilesCont").transform;
        itemsCont = Go("ItemsCont").transform;
        unitsCont = Go("UnitsCont").transform;
        triggerCont = Go("TriggerCont").transform;
        spawnCont = Go("SpawnCont").transform;
        // FxCont is created but not kept in a field.
        Go("FxCont");
        levelTiles = new Dictionary<string, Tile>();
        for (int c = 0; c < cols; c++)
            for (int r = 0; r < rows; r++)
            {
                string id = "tile_" + c + "_" + r;
                // Column 3, row 2 lands at x 4.5 and z 3.6 + 0.9 = 4.5, because odd columns shift
                // by 0.9.
                GameObject go = Go(id, tilesCont, 1.5f * c, 0f, 1.8f * r + (c % 2 == 1 ? 0.9f : 0f));
                // All tiles start on layer 11, below the 29 to 31 range that Look reports as
                // hidden.
                go.layer = 11;
                go.Add<BoxCollider>().size = new Vector3(1.7f, 0.4f, 1.7f);
                Tile t = go.Add<Tile>();
                // X and Z are copied from the position; Y stays at its default until Step sets it.
                t.tileDatas = new TileDatas { tileId = id, X = go.transform.position.x, Z = go.transform.position.z, tileType = Tile.TileType.WHITE };
                t.Art();
                ((GameObject)Get(t, "doorPath")).SetActive(false);
                // Each tile also gets a TileInteract; Look leaves these out of the clickable list.
                TileInteract ti = go.Add<TileInteract>().Art();
                ((GameObject)Get(ti, "reachableMarker")).SetActive(false);
                levelTiles[id] = t;
            }
    }

    static Tile T(int c, int r)
    {
        return levelTiles["tile_" + c + "_" + r];
    }

    // A tile's height in steps and its type.
    static Tile Step(int c, int r, int level, bool blue = false)
    {
        Tile t = T(c, r);
        Vector3 p = t.transform.position;
        // The transform and TileDatas.Y are set together so they agree: level 4 gives a height of
        // 2.
        t.transform.position = new Vector3(p.x, level * 0.5f, p.z);
        t.tileDatas.Y = level * 0.5f;
        // A call without blue resets the tile to WHITE, so it also clears an earlier BLUE.
        t.tileDatas.tileType = blue ? Tile.TileType.BLUE : Tile.TileType.WHITE;
        return t;
    }

    static void Wall(int c, int r)
    {
        // A wall is a tile raised four steps, marked blocking and spawnFree.
        Tile t = Step(c, r, 4);
        t.blocking = true;
        t.spawnFree = true;
    }

    static Item Item(string id, ItemDatas.ItemType type, int c, int r, bool blocking = false)
    {
        Tile t = T(c, r);
        GameObject go = Go(id, itemsCont);
        // The item copies the tile's position at call time, so a Step on the same tile must come
        // first, as Level00B does before its memory paths.
        go.transform.position = t.transform.position;
        Item item = go.Add<Item>();
        item.itemDatas = new ItemDatas { itemId = id, itemType = type };
        item.Set("blocking", blocking).Art(1);
        // The tile under an item is marked spawnFree.
        t.spawnFree = true;
        return item;
    }

    static T Item<T>(string id, ItemDatas.ItemType type, int c, int r, bool blocking = false) where T : Component
    {
        // Adds component T on the item's object, so it sits beside the Item component.
        return Item(id, type, c, r, blocking).gameObject.Add<T>();
    }

    static ItemBlueprint Blueprint(string id, ItemBlueprint.BlueprintType type, int c, int r)
    {
        ItemBlueprint b = Item<ItemBlueprint>(id, ItemDatas.ItemType.blueprint, c, r);
        b.blueprintType = type;
        // Each blueprint gets a child "PluginCircle" whose "item" field points back at its Item.
        Add<ItemPluginCircle>("PluginCircle", b.transform).Set("item", b.GetComponent<Item>());
        return b;
    }

    static void Ressource(string id, int c, int r)
    {
        ItemRessources res = Item<ItemRessources>(id, ItemDatas.ItemType.ressource, c, r).Art();
        res.Set("thisItem", res.GetComponent<Item>());
        // Each resource point holds 20 energy.
        res.energyAmount = 20f;
    }

    static ItemPortal Portal(string id, string toLevel, int c, int r, bool last, bool end, params string[] conditions)
    {
        ItemPortal p = Item<ItemPortal>(id, ItemDatas.ItemType.portal, c, r).Art();
        p.portalId = id;
        p.toLevel = toLevel;
        p.isLastPortal = last;
        p.isEndOfGame = end;
        // The portal's condition names are stored as a new list; an empty list is stored when none
        // are given.
        p.Set("conditionalGlobalDatas", new List<string>(conditions));
        ((GameObject)Get(p, "portalEffect")).SetActive(false);
        return p;
    }

    static void Spawn(string fromLevel, int c, int r)
    {
        // The spawn point with no origin level is named "SpawnPoint"; one for arrivals from
        // level_00B becomes "SpawnPoint_level_00B".
        SpawnPoint s = Add<SpawnPoint>("SpawnPoint" + (fromLevel == "" ? "" : "_" + fromLevel), spawnCont);
        s.fromLevelID = fromLevel;
        s.transform.position = T(c, r).transform.position;
    }

    static void Trigger(string label, int c, int r)
    {
        // The object is named after its label, e.g. "Trigger_step0".
        EventTrigger e = Add<EventTrigger>("Trigger_" + label, triggerCont);
        e.transform.position = T(c, r).transform.position;
        e.label = label;
    }

    static Unit LevelUnit(string id, string name, Unit.UnitFaction faction, Unit.UnitType type, int c, int r)
    {
        GameObject go = Go(id, unitsCont);
        go.transform.position = T(c, r).transform.position;
        Unit u = UnitBody(go, name, faction, type);
        // UnitBody sets unitId to the shared name; it is replaced here so each level unit has its
        // own id.
        u.unitDatas.unitId = id;
        T(c, r).spawnFree = true;
        return u;
    }

    static List<Tile> Path(params int[] cr)
    {
        List<Tile> l = new List<Tile>();
        // Reads the numbers in column/row pairs: Path(2, 1, 2, 0) gives tile_2_1 then tile_2_0.
        for (int i = 0; i < cr.Length; i += 2) l.Add(T(cr[i], cr[i + 1]));
        return l;
    }

    // level_00A: spawn in the west, the node's upgrades and five plugins around tile_1_4, an errand vessel to bind,
    // a resource point, a wall with a locked door (key in the west), a sentry off the way to the portal to
    // level_00B in the east, and a resource point within its reach, gathered from tile_6_3 out of its view.
    static void Level00A()
    {
        // A 10 by 6 grid, so columns 0 to 9 and rows 0 to 5.
        Grid(10, 6);
        Spawn("", 0, 2);
        // Arrivals from level_00B start at tile_8_2, beside the portal back at tile_9_1.
        Spawn("level_00B", 8, 2);
        Trigger("step0", 1, 2);
        Step(4, 0, 1, true);
        Step(4, 1, 0, true);
        // Column 5 is walled on every row but 2, where the locked door stands.
        Wall(5, 0); Wall(5, 1); Wall(5, 3); Wall(5, 4); Wall(5, 5);

        Blueprint("A_upgrade_convert", ItemBlueprint.BlueprintType.convert, 1, 3);
        Blueprint("A_upgrade_movetile", ItemBlueprint.BlueprintType.movetile, 3, 4);
        Blueprint("A_plugin_attack", ItemBlueprint.BlueprintType.attack, 2, 0);
        Blueprint("A_plugin_scout", ItemBlueprint.BlueprintType.scout, 0, 4);
        Blueprint("A_plugin_protect", ItemBlueprint.BlueprintType.protect, 0, 5);
        Blueprint("A_plugin_gather", ItemBlueprint.BlueprintType.gather, 1, 5);
        Blueprint("A_plugin_hack", ItemBlueprint.BlueprintType.hack, 2, 5);
        Blueprint("A_plugin_decoy", ItemBlueprint.BlueprintType.decoy, 2, 4);
        Item("A_cell", ItemDatas.ItemType.cell, 4, 3);
        Ressource("A_ressource", 2, 3);
        Ressource("A_ressource_east", 6, 4);

        // The door and key are both blocking items, and the key is tied to this door.
        ItemDoor door = Item<ItemDoor>("A_door", ItemDatas.ItemType.door, 5, 2, true).Art();
        ItemKey key = Item<ItemKey>("A_key", ItemDatas.ItemType.key, 3, 2, true).Art();
        key.keyId = "A_key";
        key.door = door;

        ItemRespawnCapsule capsule = Item<ItemRespawnCapsule>("A_respawn_capsule", ItemDatas.ItemType.respawnCapsule, 1, 0);
        // The terminal is tied to the capsule placed at tile_1_0.
        ItemRespawnTerminal terminal = Item<ItemRespawnTerminal>("A_respawn_terminal", ItemDatas.ItemType.respawnTerminal, 0, 0, true);
        terminal.itemRespawnCapsule = capsule;

        // Neither the last portal nor the end of the game.
        Portal("A_portal_to_B", "level_00B", 9, 1, false, false);

        LevelUnit("unit_errand_A1", "errand", Unit.UnitFaction.neutral, Unit.UnitType.errand, 3, 1);
        LevelUnit("unit_sentry_A1", "sentry", Unit.UnitFaction.enemy, Unit.UnitType.sentry, 9, 5);
    }

    // level_00B: the way back, the memory tower with a pair of paths, the entropy tower with its two
    // sources, the energy source, and the transmutation portal; the end-of-game portal needs all three main keys.
    // Each path holds one BLUE tile a step off: moving it puts the path right. The swaptile and leveltiles plugins
    // lie beside tile_1_2.
    static void Level00B()
    {
        // An 8 by 6 grid, so columns 0 to 7 and rows 0 to 5.
        Grid(8, 6);
        Spawn("level_00A", 0, 2);
        Trigger("step1", 1, 2);
        Portal("B_portal_to_A", "level_00A", 0, 0, false, false);
        // The end portal at tile_7_2 is both last and end of game, and holds three condition
        // names.
        ItemPortal end = Portal("B_portal_end", "", 7, 2, true, true, "mainKeyActiveMemory", "mainKeyActiveEntropy", "mainKeyActiveEnergy");

        ItemEntropyTower entropy = Item<ItemEntropyTower>("B_entropy_tower", ItemDatas.ItemType.entropyTower, 3, 0, true).Art(4);
        ((Cinemachine.CinemachineVirtualCamera)Get(entropy, "vCam")).Priority = 0;
        Unlit(entropy, "pathLight");
        // pathActive holds one false entry for each of the two entropy sources, indexed by the
        // pathId set in EntropySource.
        entropy.Set("pathActive", new List<bool> { false, false }).Set("entropyColumn", entropy.GetComponent<Item>()).Set("exitPortal", end);
        // Both path tiles are raised before the sources whose paths use them are created.
        Step(2, 1, 1, true);
        Step(4, 1, 1, true);
        // Source 0 at tile_1_1 uses the path tile_2_1 then tile_2_0; source 1 at tile_5_1 uses
        // tile_4_1 then tile_4_0.
        EntropySource("B_entropy_source_0", 0, 1, 1, Path(2, 1, 2, 0), entropy);
        EntropySource("B_entropy_source_1", 1, 5, 1, Path(4, 1, 4, 0), entropy);

        ItemMemoryTower memory = Item<ItemMemoryTower>("B_memory_tower", ItemDatas.ItemType.memoryTower, 3, 5, true).Art();
        // Both memory path tiles are stepped before MemoryPath places items on them, so the items
        // take those heights.
        Step(2, 4, 0, true);
        Step(4, 4, 1, true);
        // The two memory paths are kept together as one pair in the tower's siblingList.
        PairSibling pair = new PairSibling();
        pair.siblingArr[0] = MemoryPath("B_memory_path_0", 2, 4, memory);
        pair.siblingArr[1] = MemoryPath("B_memory_path_1", 4, 4, memory);
        ((Cinemachine.CinemachineVirtualCamera)Get(memory, "vCam")).Priority = 0;
        memory.Set("siblingList", new List<PairSibling> { pair }).Set("exitPortal", end);
        Unlit(memory, "lights", "pathLight");

        Step(7, 4, 1, true);
        ItemEnergySource energy = Item<ItemEnergySource>("B_energy_source", ItemDatas.ItemType.energysource, 7, 5, true);
        // The energy source's path runs from tile_7_4, raised a step above, to tile_7_3.
        energy.pathTiles = Path(7, 4, 7, 3);
        energy.Set("exitPortal", end);

        Item<ItemTransmutationPortal>("B_transmutation_portal", ItemDatas.ItemType.transmutationPortal, 6, 0).Art();
        Item("B_cell", ItemDatas.ItemType.cell, 1, 4);
        Blueprint("B_plugin_repair", ItemBlueprint.BlueprintType.repair, 5, 3);
        // The swaptile and leveltiles blueprints sit at tile_0_3 and tile_1_3.
        Blueprint("B_plugin_swaptile", ItemBlueprint.BlueprintType.swaptile, 0, 3);
        Blueprint("B_plugin_leveltiles", ItemBlueprint.BlueprintType.leveltiles, 1, 3);
        Blueprint("B_upgrade_energy", ItemBlueprint.BlueprintType.energy, 0, 5);
        Blueprint("B_upgrade_slot", ItemBlueprint.BlueprintType.slot, 5, 5);
        Blueprint("B_upgrade_structure", ItemBlueprint.BlueprintType.structure, 6, 5);
        LevelUnit("unit_errand_B1", "errand", Unit.UnitFaction.neutral, Unit.UnitType.errand, 2, 2);
    }

    // A tower starts unlit: its lights off but the rotating "off" light.
    static void Unlit(Component tower, params string[] lists)
    {
        ((GameObject)Get(tower, "topLight")).SetActive(false);
        ((GameObject)Get(tower, "rotatingLightOn")).SetActive(false);
        // Every GameObject in each named list field is deactivated.
        foreach (string l in lists) ((List<GameObject>)Get(tower, l)).ForEach(g => g.SetActive(false));
    }

    static void EntropySource(string id, int pathId, int c, int r, List<Tile> path, ItemEntropyTower tower)
    {
        ItemEntropySource s = Item<ItemEntropySource>(id, ItemDatas.ItemType.entropysource, c, r, true);
        s.pathTiles = path;
        // pathId picks this source's entry in the tower's pathActive list.
        s.Set("pathId", pathId).Set("entropyTower", tower);
    }

    static ItemMemoryPath MemoryPath(string id, int c, int r, ItemMemoryTower tower)
    {
        ItemMemoryPath p = Item<ItemMemoryPath>(id, ItemDatas.ItemType.memoryPath, c, r).Art();
        // Each memory path points back to its tower.
        p.memoryTower = tower;
        return p;
    }
}
