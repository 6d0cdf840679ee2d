// Stand-in for Crosstales Bad Word Filter (BWF) Crosstales.BWF.Model: which managers a call uses.
namespace Crosstales.BWF.Model
{
    [System.Flags]
    public enum ManagerMask
    {
        None = 0,
        BadWord = 1,
        Domain = 2,
        Capitals = 4,
        Punctuation = 8,
        All = BadWord | Domain | Capitals | Punctuation
    }
}
