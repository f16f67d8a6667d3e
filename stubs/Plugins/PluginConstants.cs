// Stand-in for the maker's plugin system (PluginConstants): the store names and purchase results the game
// and 001_WinPlugin use. Not the maker's code; written from the callers.
public static class PluginConstants
{
    public enum StoreNames
    {
        GooglePlay,
        SamsungStore,
        AppleStore,
        WindowsStore,
        WindowsPhoneStore,
        FBPayments
    }

    public enum PurchaseTransactionResult
    {
        TransactionSuccess,
        TransactionCanceled,
        TransactionFailed
    }
}
