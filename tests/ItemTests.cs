using System.Collections.Generic;
using UnityEngine;
using Xunit;

// Issue 7: what a unit meets on or next to an item's tile, energy gathering, respawn, triggers, scan cards, item reload.
public class ItemTests : GameTest
{
    static Tile T(string id) { return MapManager.Map.mapTiles.Find(t => t.name == id); }
    static Item I(string id) { return GameManager.Gm.itemList[id]; }
    static Unit Node { get { return TeamManager.Tm.unitDictPlayer["unit_node"]; } }
    static bool Shown(Item i) { return ((List<GameObject>)Wire.Get(i, "renderObjs")).TrueForAll(g => g.activeSelf); }

    void Move(string tile) { Play("down " + tile, "enter Option_Move", "up", "wait 2.5"); }

    // Reads every message box through, returning what they showed.
    string Read()
    {
        string s = "";
        for (int i = 0; i < 40 && DialogboxManager.Dm.messageBoxIsOn; i++) s += Play("look", "key space", "wait 0.2");
        return s;
    }

    [Fact]
    public void KeyOpensDoorAndLightsThePath()
    {
        NewGame();
        Assert.True(T("tile_5_2").blocking);
        Move("tile_2_2");
        string seen = Read();
        Assert.Contains("key picked up", seen);
        Assert.True(I("A_key").itemDatas.isUsed);
        Assert.False(Shown(I("A_key")));
        Assert.True(I("A_door").itemDatas.isUsed);
        Assert.False(T("tile_5_2").blocking);
        Assert.Equal(new[] { "tile_3_2", "tile_4_2" }, MapManager.Map.mapTiles.FindAll(t => t.tileDatas.doorPathActive).ConvertAll(t => t.name));
    }
}
