// Stand-in for Crosstales.BWF.Model.ManagerMask (Bad Word Filter package): which filters a call uses (only the bad-word one exists here).
namespace Crosstales.BWF.Model
{
    [System.Flags]
    public enum ManagerMask
    {
        BadWord = 1,
        All = 0xFF
    }
}
