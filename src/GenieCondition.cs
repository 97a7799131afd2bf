/*
 * Enumerates conditions: duplicate or invalid breakers, busbars, meters, sources and buses, a
 * missing busbar or line, one bus at both ends, and Other.
 */
namespace OneLineConfig.Business
{
    public enum GenieCondition
    {
        DuplicateBreaker,
        DuplicateBusbar,
        DuplicateMeter,
        DuplicateSource,
        InvalidBusbar,
        InvalidBreaker,
        InvalidDestinationBus,
        InvalidEquipment,
        InvalidMeter,
        InvalidSource,
        InvalidSourceBus,
        NoBusbar,
        NoLineActive,
        NoSourceOrDestinationBus,
        SameSourceAndDestinationBus,
        Other
    }
}
