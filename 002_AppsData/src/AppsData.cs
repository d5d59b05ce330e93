/*
 * Declares two enums: one lists value kinds, the other work states.
 */
namespace Apps.Data
{
    public enum ValueTypeEnum
    {
        INT,
        STRING,
        FLOAT,
        SHAPE,
    }

    public enum WORKSTATUS
    {
        FREE,
        BUSY,
        STOP,
    }
}
