/*
 * Holds one source read from a CSV row. SetProperty matches column names against the constructor's
 * keys to fill the source number, busbar number and Active text. Validate collects the results of
 * failed validators in Conditions, and CreateOneLineObjects runs the creators of matching
 * conditions unless the state is Error. GetPropertiesToSet and GetPropertiesToDisplay read the
 * values back out. Clones share the keys, generators, validators and creators, and their parsed
 * values start empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace OneLineConfig.Business
{
    public class Source : ABasicProperties
    {
        #region Properties

        private StringGenerator<Source> ActiveStateGenerator { get; set; }

        private StringGenerator<Source> CommentGenerator { get; set; }

        /// <summary>
        /// -1 means unset or unparsable, and only values above zero are written back.
        /// </summary>
        public int SourceNum { get; set; }

        public int BusbarNum { get; set; }

        public string SourceNumString { get; set; }

        public string BusbarNumString { get; set; }

        /// <summary>
        /// Raw trimmed text of the Active column, accepted as is and always written back.
        /// </summary>
        public string Active { get; set; }

        /// <summary>
        /// These initializers are only defaults. Both constructors overwrite all three keys.
        /// </summary>
        public readonly string SourceNumberKey = "SrcNum";

        public readonly string BusbarNumberKey = "BusbarNum";

        public readonly string ActiveKey = "Active";

        public override GenieType TypeOfGenie { get { return GenieType.Source; } }

        /// <summary>
        /// With no commentGenerator supplied, the constructor installs one that returns an empty
        /// string, so Comment is empty by default.
        /// </summary>
        public override string Comment => CommentGenerator.FormatString(this);

        private List<GenieValidator<Source>> validators = new List<GenieValidator<Source>>();

        private Dictionary<Func<Source, bool>, List<OneLineObjectCreator<Source>>> oneLineCreators = new Dictionary<Func<Source, bool>, List<OneLineObjectCreator<Source>>>();

        #endregion Properties

        #region CTORs

        /// <summary>
        /// SourceNumString and BusbarNumString are not assigned here or in the clone constructor.
        /// They stay null until SetProperty fills them, and until then the display shows null
        /// values for them.
        /// </summary>
        public Source(string id, string node1, string active, GenieState defaultGenieState, StringGenerator<Source> activeStateGenerator, StringGenerator<Source> commentGenerator)
        {
            SourceNum = -1;
            BusbarNum = -1;
            Active = string.Empty;
            SourceNumberKey = id;
            BusbarNumberKey = node1;
            ActiveKey = active;
            DefaultGenieState = defaultGenieState;
            ActiveStateGenerator = activeStateGenerator;
            CommentGenerator = commentGenerator == null ? new StringGenerator<Source>(x => string.Empty) : commentGenerator;
        }

        /// <summary>
        /// No base copy constructor is called, so base state other than the fields below comes from
        /// the parameterless base constructor.
        /// </summary>
        private Source(Source source)
        {
            this.SourceNum = -1;
            this.BusbarNum = -1;
            this.Active = string.Empty;
            this.SourceNumberKey = source.SourceNumberKey;
            this.BusbarNumberKey = source.BusbarNumberKey;
            this.ActiveKey = source.ActiveKey;
            this.DefaultGenieState = source.DefaultGenieState;
            this.ActiveStateGenerator = source.ActiveStateGenerator;
            // The condition lists, validators and creators are shared with the source rather than
            // copied, so changes made through any clone reach all of them.
            this.lstErrorConditions = source.lstErrorConditions;
            this.lstWarningConditions = source.lstWarningConditions;
            this.validators = source.validators;
            this.oneLineCreators = source.oneLineCreators;
            this.CommentGenerator = source.CommentGenerator;
        }

        public override ABasicProperties Clone()
        {
            return new Source(this);
        }

        #endregion CTORs

        #region Methods

        internal void AddValidator(GenieValidator<Source> validator)
        {
            validators.Add(validator);
        }

        /// <summary>
        /// Adds a list on first use of cond and then appends. Only a delegate equal to an existing
        /// key extends that key's list.
        /// </summary>
        internal void AddOneLineCreator(Func<Source, bool> cond, List<OneLineObjectCreator<Source>> creators)
        {
            if (!oneLineCreators.ContainsKey(cond))
                oneLineCreators.Add(cond, new List<OneLineObjectCreator<Source>>());

            oneLineCreators[cond].AddRange(creators);
        }

        /// <summary>
        /// Standard method to set a mapped CSV property on to this object type.
        /// </summary>
        /// <param name="name"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public override bool SetProperty(string name, string value)
        {
            // The base class sees the raw value first, and its result is ignored.
            base.SetProperty(name, value);

            // Null becomes empty so that Trim is always safe to call.
            if (string.IsNullOrEmpty(value))
                value = string.Empty;

            value = value.Trim();

            int parsed;
            // Keys are checked in this order, and the first match wins if two keys share a name.
            if (name == SourceNumberKey)
            {
                // The trimmed text is stored first. For example, " 4 " gives "4", SourceNum 4 and
                // true, while "S4" gives "S4", -1 and false.
                SourceNumString = value;
                if (int.TryParse(value, out parsed))
                {
                    SourceNum = parsed;
                    return true;
                }
                else
                {
                    SourceNum = -1;
                    return false;
                }
            }
            else if (name == BusbarNumberKey)
            {
                // A busbar value that cannot be parsed, such as "B2", keeps its text but sets
                // BusbarNum to -1 and returns false.
                BusbarNumString = value;
                if (int.TryParse(value, out parsed))
                {
                    BusbarNum = parsed;
                    return true;
                }
                else
                {
                    BusbarNum = -1;
                    return false;
                }
            }
            else if (name == ActiveKey)
            {
                // Any value, including empty, is accepted, and this branch always reports true.
                Active = value;
                return true;
            }

            // Column names that match no key are handled only by the base call.
            return false;
        }

        /// <summary>
        /// Generate a List of csv objects that are needed to copy back to the csv file, depending on the conditions tested during validation.
        /// </summary>
        /// <returns></returns>
        public override List<OneLineCSVObject> CreateOneLineObjects()
        {
            List<OneLineCSVObject> toReturn = new List<OneLineCSVObject>();

            // An object in the Error state yields an empty list.
            if (IsValid != GenieState.Error)
            {
                foreach (var creator in oneLineCreators)
                {
                    // Every creator under a true condition is asked for an object, and null
                    // results are left out.
                    if (creator.Key(this))
                    {
                        creator.Value.ForEach(x => { var obj = x.CreateOneLineObject(this, this.TypeOfGenie); if (obj != null) toReturn.Add(obj); });
                    }
                }
            }

            return toReturn;
        }

        public override Dictionary<string, string> GetPropertiesToSet()
        {
            var toReturn = new Dictionary<string, string>();

            // Zero, negative and -1 numbers are left out of the output.
            if (this.SourceNum > 0)
                toReturn.Add(this.SourceNumberKey, this.SourceNum.ToString());

            if (this.BusbarNum > 0)
                toReturn.Add(this.BusbarNumberKey, BusbarNum.ToString());

            // Active is always included, as empty when unset.
            toReturn.Add(this.ActiveKey, string.IsNullOrEmpty(Active) ? string.Empty : Active);

            return toReturn;
        }

        /// <summary>
        /// Method to retrieve a List of values that need to be displayed with this object.
        /// </summary>
        /// <returns></returns>
        public override List<DisplayProperties> GetPropertiesToDisplay()
        {
            var toReturn = new List<DisplayProperties>();

            // The source number is shown under the fixed key "ID". The first three entries are the
            // ones marked as not advanced.
            toReturn.Add(new DisplayProperties() { Key = "ID", Value = this.SourceNumString, Advanced = false });
            toReturn.Add(new DisplayProperties() { Key = this.BusbarNumberKey, Value = this.BusbarNumString, Advanced = false });
            toReturn.Add(new DisplayProperties() { Key = this.ActiveKey, Value = this.Active, Advanced = false });
            toReturn.Add(new DisplayProperties() { Key = "GenieName", Value = this.GenieName, Advanced = true });
            toReturn.Add(new DisplayProperties() { Key = "ANNum", Value = this.AN_Number.ToString(), Advanced = true });

            // The remaining AllProperties entries not already listed are appended as advanced,
            // which includes any entry keyed by SourceNumberKey.
            foreach (var item in AllProperties.Where(x => !toReturn.Select(y => y.Key).Contains(x.Key)))
            {
                toReturn.Add(new DisplayProperties() { Key = item.Key, Value = item.Value, Advanced = true });
            }

            return toReturn;
        }

        /// <summary>
        /// Method that loops through all checks to validate this object.
        /// </summary>
        public override void Validate()
        {
            // Cleared first so that results do not build up across calls.
            Conditions.Clear();

            validators.ForEach(x =>
            {
                // Each validator whose FailCondition holds adds its Result, in the order the
                // validators were added.
                if (x.FailCondition(this))
                    Conditions.Add(x.Result);
            });
        }

        #endregion Methods
    }

}
