/*
 * Stored by name in each row's ProductPart column; None is the only member.
 */
namespace SearchTableWorks
{
    public enum ProductParts
    {
        None
    }
}
