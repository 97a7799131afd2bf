/*
 * Element kinds; None is 0, the default for an unset value.
 */
namespace OneLineConfig.Business
{
    public enum GenieType
    {
        None,
        Source,
        Breaker,
        Meter,
        Xformer,
        Busbar,
        ATS
    }
}
