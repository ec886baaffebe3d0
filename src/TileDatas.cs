// Saved state of a tile: id, position, type and door path display.
[System.Serializable]
public class TileDatas
{
    public string tileId;
    public float X;
    public float Y;
    public float Z;
    public Tile.TileType tileType;
    public bool doorPathActive;

    public TileDatas Clone () {
        return (TileDatas)MemberwiseClone();
    }
}
