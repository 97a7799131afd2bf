/*
 * Builds one export record from a typed object by running configured string generators for the
 * component identifier, active condition and bus nodes. SetProperty fills the generators by name.
 * CreateOneLineObject then reads TypeOfGenieToExport to choose a component prefix and which bus
 * fields to fill, calling FormatString on the same object for each field. The generators must be
 * set before CreateOneLineObject runs: a null object, a missing generator it needs, or an
 * unhandled genie type makes it return null instead of throwing.
 */
using System;

namespace OneLineConfig.Business
{
    /// <summary>
    /// Class that enables the user to create new OneLine objects that can be used in the program. 
    /// </summary>
    public class OneLineObjectCreator<T> where T : ABasicProperties
    {
        /// <summary>
        /// The type of genie to export.
        /// </summary>
        public GenieType TypeOfGenieToExport
        {
            get;
            set;
        }

        /// <summary>
        /// Its output is appended after a three-letter prefix. For example, an ID generator
        /// yielding "12" gives a breaker the Component "BKR12" and a meter "MTR12".
        /// </summary>
        public StringGenerator<T> GetID
        {
            get;
            set;
        }

        /// <summary>
        /// Used by every handled genie type to fill Bus1, and set through the "NODE1" property
        /// name.
        /// </summary>
        public StringGenerator<T> GetBus1
        {
            get;
            set;
        }

        /// <summary>
        /// Read only for Breaker and Xformer, so it may stay null when exporting meters or sources.
        /// </summary>
        public StringGenerator<T> GetBus2
        {
            get;
            set;
        }

        /// <summary>
        /// Set through the "CONDITION" property name, not "ACTIVE". Its output has each "&lt;&gt;"
        /// rewritten to "!=" before it is stored as the record's Condition.
        /// </summary>
        public StringGenerator<T> GetActive
        {
            get;
            set;
        }

        /// <summary>
        /// Returns the OneLine CSV Object.
        /// </summary>
        /// <param name="oneLineObject"></param>
        /// <returns></returns>
        public OneLineCSVObject CreateOneLineObject(T oneLineObject, GenieType geniePerformingExport)
        {
            // These three generators are required for all types, so they are checked once up
            // front. GetBus2 is checked later, only in the cases that use it.
            if (oneLineObject == null || GetID == null || GetBus1 == null || GetActive == null)
            {
                return null;
            }

            OneLineCSVObject returnObject;

            // The record kind comes from TypeOfGenieToExport, while geniePerformingExport is only
            // copied into TypeOfGenie.
            switch (TypeOfGenieToExport)
            {
                case GenieType.Breaker:
                    if (GetBus2 == null)
                    {
                        return null;
                    }

                    // As a worked example of the Condition rewrite, an active generator yielding
                    // "A <> 1" stores "A != 1".
                    returnObject = new OneLineCSVObject()
                    {
                        TypeOfGenie = geniePerformingExport,
                        Component = string.Format("{0}{1}", "BKR", GetID.FormatString(oneLineObject)),
                        Condition = GetActive.FormatString(oneLineObject).Replace("<>", "!="),
                        Bus1 = GetBus1.FormatString(oneLineObject),
                        Bus2 = GetBus2.FormatString(oneLineObject),
                        PageName = oneLineObject.PageName,
                        Comment = oneLineObject.Comment
                    };
                    break;

                case GenieType.Meter:
                    // A meter record sets only Bus1 and leaves Bus2 at its default.
                    returnObject = new OneLineCSVObject()
                    {
                        TypeOfGenie = geniePerformingExport,
                        Component = string.Format("{0}{1}", "MTR", GetID.FormatString(oneLineObject)),
                        Condition = GetActive.FormatString(oneLineObject).Replace("<>", "!="),
                        Bus1 = GetBus1.FormatString(oneLineObject),
                        PageName = oneLineObject.PageName,
                        Comment = oneLineObject.Comment
                    };
                    break;

                case GenieType.Source:
                    returnObject = new OneLineCSVObject()
                    {
                        TypeOfGenie = geniePerformingExport,
                        Component = string.Format("{0}{1}", "SRC", GetID.FormatString(oneLineObject)),
                        Condition = GetActive.FormatString(oneLineObject).Replace("<>", "!="),
                        Bus1 = GetBus1.FormatString(oneLineObject),
                        PageName = oneLineObject.PageName,
                        Comment = oneLineObject.Comment
                    };
                    break;

                case GenieType.Xformer:
                    if (GetBus2 == null)
                    {
                        return null;
                    }

                    returnObject = new OneLineCSVObject()
                    {
                        TypeOfGenie = geniePerformingExport,
                        Component = string.Format("{0}{1}", "XFR", GetID.FormatString(oneLineObject)),
                        Condition = GetActive.FormatString(oneLineObject).Replace("<>", "!="),
                        Bus1 = GetBus1.FormatString(oneLineObject),
                        Bus2 = GetBus2.FormatString(oneLineObject),
                        PageName = oneLineObject.PageName,
                        Comment = oneLineObject.Comment
                    };
                    break;
                // Any GenieType value other than the four handled here produces no record.
                default:
                    return null;
            }

            return returnObject;
        }

        /// <summary>
        /// Sets the specified property in the OneLine object creator.
        /// </summary>
        /// <param name="propertyID">String name of the property ("ID", "Condition", "Node1", or "Node2").</param>
        /// <param name="value">String Generator object.</param>
        public void SetProperty(string propertyID, StringGenerator<T> value)
        {
            if (string.IsNullOrEmpty(propertyID))
            {
                return;
            }

            // Name matching ignores case, and unknown names are ignored without error. Passing a
            // null value clears a generator, which makes later CreateOneLineObject calls return
            // null.
            switch (propertyID.ToUpperInvariant())
            {
                case "ID":
                    GetID = value;
                    break;
                case "CONDITION":
                    GetActive = value;
                    break;
                case "NODE1":
                    GetBus1 = value;
                    break;
                case "NODE2":
                    GetBus2 = value;
                    break;
            }
        }
    }
}
