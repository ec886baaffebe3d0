using Xunit;
using Xunit.Abstractions;
public class DbgI5 : GameTest
{
    readonly ITestOutputHelper o;
    public DbgI5(ITestOutputHelper o) { this.o = o; }
    static Tile T(string id) { return MapManager.Map.mapTiles.Find(t => t.name == id); }
    [Fact]
    public void D()
    {
        NewGame();
        TeamDatas team = SaveManager.Sm.saveGameData.teamDatas;
        team.companionSlots = 1;
        team.nodeUpgradeConvert = team.nodeUpgradeMoveTile = 1;
        team.unitsDatas.Add(new UnitDatas { unitId = "unit_comp", unitName = "comp", unitFaction = Unit.UnitFaction.player, unitType = Unit.UnitType.companion });
        Play("key escape", "click Restart", "wait 5");
        SkipMessages();
        Play("wait 1");
        o.WriteLine(Play("down tile_1_2", "enter Option_Move", "up", "wait 1", "look"));
        SkipMessages();
        o.WriteLine(Play("wait 1", "look"));
        o.WriteLine("3_1: " + string.Join(",", T("tile_3_1").tileActions));
        o.WriteLine(string.Join("\n", DialogboxManager.Dm.currentLogs));
    }
}
