/*
 * Maps configuration text onto the GenieType, GenieState and GenieCondition enums. Each parser
 * compares the whole string with a fixed set of names, ignoring case under invariant-culture
 * rules. Null, empty or unknown text gets a fallback value: None for types, Error for states and
 * Other for conditions. Nothing is trimmed, so surrounding spaces make a match fail.
 */
namespace OneLineConfig.Business
{

    /// <summary>
    /// This class will parse a string into a Genie Type, State, or Condition
    /// </summary>
    public static class EnumHelper
    {

        /// <summary>
        /// Returns the GenieType if the string can be coverted, otherwise None
        /// </summary>
        public static GenieType ParseGenieType(string type)
        {
            // Null or empty skips every comparison and falls through to None.
            if(!string.IsNullOrEmpty(type))
            {
                // Case is ignored, so "busbar" and "BUSBAR" both give Busbar. Among these names,
                // only the text "Xformer" maps to GenieType.Xformer.
                if (type.Equals("Busbar", System.StringComparison.InvariantCultureIgnoreCase))
                {
                    return GenieType.Busbar;
                }
                if (type.Equals("Breaker", System.StringComparison.InvariantCultureIgnoreCase))
                {
                    return GenieType.Breaker;
                }
                if (type.Equals("Meter", System.StringComparison.InvariantCultureIgnoreCase))
                {
                    return GenieType.Meter;
                }
                if (type.Equals("Source", System.StringComparison.InvariantCultureIgnoreCase))
                {
                    return GenieType.Source;
                }
                if (type.Equals("Xformer", System.StringComparison.InvariantCultureIgnoreCase))
                {
                    return GenieType.Xformer;
                }
                if (type.Equals("ATS", System.StringComparison.InvariantCultureIgnoreCase))
                {
                    return GenieType.ATS;
                }
            }

            // Any other text, including " ATS" with a leading space, gives None.
            return GenieType.None;
            
        }

        /// <summary>
        /// Returns the GenieState, defaults to Error if cannot be converted. 
        /// </summary>
        public static GenieState ParseGenieState(string state)
        {
            // A missing state counts as Error, not Good.
            if (!string.IsNullOrEmpty(state))
            {
                if (state.Equals("Good", System.StringComparison.InvariantCultureIgnoreCase))
                {
                    return GenieState.Good;
                }
                if (state.Equals("Warning", System.StringComparison.InvariantCultureIgnoreCase))
                {
                    return GenieState.Warning;
                }
                if (state.Equals("Error", System.StringComparison.InvariantCultureIgnoreCase))
                {
                    return GenieState.Error;
                }
            }

            // Unrecognized text is also reported as Error, so a misspelt state such as "Warn" maps
            // to Error rather than Warning.
            return GenieState.Error;
               
        }

        /// <summary>
        /// Returns the GenieCondition or Other, if cannot be converted. 
        /// </summary>
        public static GenieCondition ParseCondition(string cond)
        {
            // Only the fifteen names below are recognized, each compared as a whole string without
            // regard to case.
            if (!string.IsNullOrEmpty(cond))
            {
                if (cond.Equals("DuplicateBreaker", System.StringComparison.InvariantCultureIgnoreCase))
                {
                    return GenieCondition.DuplicateBreaker;
                }
                if (cond.Equals("DuplicateBusbar", System.StringComparison.InvariantCultureIgnoreCase))
                {
                    return GenieCondition.DuplicateBusbar;
                }
                if (cond.Equals("DuplicateMeter", System.StringComparison.InvariantCultureIgnoreCase))
                {
                    return GenieCondition.DuplicateMeter;
                }
                if (cond.Equals("DuplicateSource", System.StringComparison.InvariantCultureIgnoreCase))
                {
                    return GenieCondition.DuplicateSource;
                }
                if (cond.Equals("InvalidBusbar", System.StringComparison.InvariantCultureIgnoreCase))
                {
                    return GenieCondition.InvalidBusbar;
                }
                if (cond.Equals("InvalidBreaker", System.StringComparison.InvariantCultureIgnoreCase))
                {
                    return GenieCondition.InvalidBreaker;
                }
                if (cond.Equals("InvalidDestinationBus", System.StringComparison.InvariantCultureIgnoreCase))
                {
                    return GenieCondition.InvalidDestinationBus;
                }
                if (cond.Equals("InvalidEquipment", System.StringComparison.InvariantCultureIgnoreCase))
                {
                    return GenieCondition.InvalidEquipment;
                }
                if (cond.Equals("InvalidMeter", System.StringComparison.InvariantCultureIgnoreCase))
                {
                    return GenieCondition.InvalidMeter;
                }
                if (cond.Equals("InvalidSource", System.StringComparison.InvariantCultureIgnoreCase))
                {
                    return GenieCondition.InvalidSource;
                }
                if (cond.Equals("InvalidSourceBus", System.StringComparison.InvariantCultureIgnoreCase))
                {
                    return GenieCondition.InvalidSourceBus;
                }
                if (cond.Equals("NoBusbar", System.StringComparison.InvariantCultureIgnoreCase))
                {
                    return GenieCondition.NoBusbar;
                }
                if (cond.Equals("NoLineActive", System.StringComparison.InvariantCultureIgnoreCase))
                {
                    return GenieCondition.NoLineActive;
                }
                if (cond.Equals("NoSourceOrDestinationBus", System.StringComparison.InvariantCultureIgnoreCase))
                {
                    return GenieCondition.NoSourceOrDestinationBus;
                }
                if (cond.Equals("SameSourceAndDestinationBus", System.StringComparison.InvariantCultureIgnoreCase))
                {
                    return GenieCondition.SameSourceAndDestinationBus;
                }

            }


            // Null, empty and unknown names all collapse to Other, so different unknown conditions
            // cannot be told apart after parsing.
            return GenieCondition.Other;

        }
    }
}
