using FC.State;

/// <summary>
/// The state registered by start.cs as "inventoryeffect"; no code enters it.
/// </summary>
public class InventoryEffectState : GameState
{
    public override string id
    {
        get { return "inventoryeffect"; }
    }
}
