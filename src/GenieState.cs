/*
 * Three levels whose underlying values run 0 Good, 1 Warning, 2 Error.
 */
namespace OneLineConfig.Business
{
    public enum GenieState
    {
        Good,
        Warning,
        Error
    }
}
