// A named flag of the whole game (e.g. "mainKeyActiveEnergy").
[System.Serializable]
public class GlobalDataItem
{
    public string key;
    public bool isActive;
}
