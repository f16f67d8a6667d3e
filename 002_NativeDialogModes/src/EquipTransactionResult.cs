/// <summary>
/// Callback type that takes one EquipTransactionResult, the five-value enum declared below.
/// </summary>
public delegate void EquipTransactionDelegate(EquipTransactionResult result);
public enum EquipTransactionResult
{
	ItemSuccesfullEquiped,
	LevelRequirementMismatch,
	ItemNotBuyed,
	NetworkError,
	ItemNotExist
}
