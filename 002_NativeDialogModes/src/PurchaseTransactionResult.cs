/// <summary>
/// Callback type that takes a PurchaseTransactionResult, from the six-value enum below, plus an int
/// gold amount.
/// </summary>
public delegate void PurchaseTransactionDelegate(PurchaseTransactionResult result, int goldLeft);

public enum PurchaseTransactionResult
{
    ItemSuccessfullPurchased,
    LevelRequirementMismatch,
    NotEnoughtGold,
    AlreadyHave,
    UnknownId,
    NetworkError
}
