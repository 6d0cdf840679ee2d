namespace BusSimulator.Core
{
    /// <summary>
    /// Outcome of a paid request to the back end.
    /// </summary>
    public enum TransactionResult
    {
        Success,
        OutOfMoney,
        Error
    }
}
