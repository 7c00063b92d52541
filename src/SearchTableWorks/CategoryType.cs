/*
 * In the tests, Text, Numeric and Id make a box list Value, NumericValue or ID.
 */
namespace SearchTableWorks
{
    public enum CategoryType
    {
        Text,
        Numeric,
        Id
    }
}
