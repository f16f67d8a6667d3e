/// <summary>
/// Callback type that takes an UpgradeTransactionResult plus two ints: the gold left and the new
/// item level.
/// </summary>
public delegate void UpgradeTransactionDelegate(UpgradeTransactionResult result, int goldLeft, int newItemLevel);

public enum UpgradeTransactionResult
{
    ItemSuccessfulUpgraded,
    ItemNotExist,
    ItemNotBought,
    NotEnoughGold,
    MaximalUpgrade,
    NetworkError
}
