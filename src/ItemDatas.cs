// Saved state of an item: id, type, used and operational flags.
[System.Serializable]
public class ItemDatas
{
    public enum ItemType { key, door, portal, ressource, blueprint, energysource, entropysource, respawnTerminal, respawnCapsule, cell, decoy, flower, pluginCircle, memoryPath, memoryTower, entropyTower, transmutationPortal }

    public string itemId;
    public ItemType itemType;
    public bool isUsed;
    public bool isOperational;

    public ItemDatas Clone () {
        return (ItemDatas)MemberwiseClone();
    }
}
