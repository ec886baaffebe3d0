/// <summary>
/// Plain class holding a single type string, set in the constructor.
/// </summary>
public class UnitPlugin {
    public string type;

    public UnitPlugin(string _type) {
        type = _type;
    }
}
