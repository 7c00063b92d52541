/*
 * Stored by name in each row's Category column to group rows per control.
 */
namespace SearchTableWorks
{
    public enum SearchCategories
    {
        None,
        NrLampsAndPower,
        NrLampsAndNameAndPower
    }
}
