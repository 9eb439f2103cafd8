/// <summary>
/// 1種類のドロップアイテムと個数（ItemDropViewに表示する）
/// </summary>
public class ItemDrop
{
    /// <summary>
    /// Nothing here keeps itemData consistent with id or quantity.
    /// </summary>
    public int id;
    public int quantity;
    public PlayerItemData.ItemData itemData;
}
