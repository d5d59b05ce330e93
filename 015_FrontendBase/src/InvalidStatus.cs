/*
 * Kinds of invalid status: module, filter or unknown, with fixed values.
 */
namespace Frontend.Base
{
    public enum InvalidStatus
    {
        Module = 0,
        Filter = 1,
        Unknown = 2,
    }
}
