/// <summary>
/// Plain class holding a single type string, set in the constructor.
/// </summary>
public class UnitUpgrade {
    public string type;

    public UnitUpgrade(string _type) {
        type = _type;
    }
}
