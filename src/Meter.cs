/*
 * Holds one meter read from a CSV row. SetProperty matches column names against the key strings
 * given to the constructor and fills the meter number, equipment, monitored busbar number and
 * Active text. Validate records the results of failed validators in Conditions.
 * CreateOneLineObjects turns the creators of matching conditions into output objects unless the
 * state is Error. GetPropertiesToSet and GetPropertiesToDisplay read the values back for writing
 * and for display. Clones reuse the key names, generators, validators and creators but start with
 * no parsed values.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace OneLineConfig.Business
{
    public class Meter : ABasicProperties
    {
        #region Properties

        private StringGenerator<Meter> ActiveStateGenerator { get; set; }

        private StringGenerator<Meter> CommentGenerator { get; set; }

        /// <summary>
        /// Parsed meter number. -1 means unset or unparsable, and it is written back only when
        /// above zero.
        /// </summary>
        public int MeterNum { get; set; }

        public int MonitoredBus { get; set; }

        public string Equipment { get; set; }

        /// <summary>
        /// Plain text taken directly from the Active column by SetProperty. Unlike Breaker's
        /// Active, it is not produced by a generator.
        /// </summary>
        public string Active { get; set; }

        public string MeterNumString { get; set; }

        public string MonitoredBusString { get; set; }

        /// <summary>
        /// These initializers are only defaults. Both constructors replace all four keys with the
        /// names passed in or copied from the source.
        /// </summary>
        public readonly string MeterNumberKey = "MtrNum";

        public readonly string EquipmentKey = "Equip";

        /// <summary>
        /// The column named by this key is parsed into MonitoredBus and MonitoredBusString.
        /// </summary>
        public readonly string SourceBusbarNumberKey = "SrcBusbarNum";

        public readonly string ActiveKey = "Active";

        public override GenieType TypeOfGenie { get { return GenieType.Meter; } }

        public override string Comment => CommentGenerator.FormatString(this);

        /// <summary>
        /// Shared by reference with every clone, so a validator added through one meter applies to
        /// all of its clones.
        /// </summary>
        private List<GenieValidator<Meter>> validators = new List<GenieValidator<Meter>>();

        /// <summary>
        /// Keys compare by delegate equality, so only a delegate equal to an existing key extends
        /// that key's creator list. The dictionary is shared with clones.
        /// </summary>
        private Dictionary<Func<Meter, bool>, List<OneLineObjectCreator<Meter>>> oneLineCreators = new Dictionary<Func<Meter, bool>, List<OneLineObjectCreator<Meter>>>();

        #endregion Properties

        #region CTORs

        /// <summary>
        /// A null commentGenerator is replaced by one that returns Equipment, so Comment can always
        /// be read. activeStateGenerator is stored as given.
        /// </summary>
        public Meter(string id, string equip, string node1, string active, GenieState defaultGenieState, StringGenerator<Meter> activeStateGenerator, StringGenerator<Meter> commentGenerator)
        {
            MeterNum = -1;
            MonitoredBus = -1;
            Equipment = string.Empty;
            Active = string.Empty;
            MeterNumString = string.Empty;
            MonitoredBusString = string.Empty;
            MeterNumberKey = id;
            EquipmentKey = equip;
            SourceBusbarNumberKey = node1;
            ActiveKey = active;
            DefaultGenieState = defaultGenieState;
            ActiveStateGenerator = activeStateGenerator;
            CommentGenerator = commentGenerator == null ? new StringGenerator<Meter>(x => x.Equipment) : commentGenerator;
        }

        /// <summary>
        /// No base copy constructor is called here, so base state other than the fields assigned
        /// below comes from the parameterless base constructor. The parsed values start again at -1
        /// or empty.
        /// </summary>
        private Meter(Meter source)
        {
            this.MeterNum = -1;
            this.MonitoredBus = -1;
            this.Equipment = string.Empty;
            this.Active = string.Empty;
            this.MeterNumString = string.Empty;
            this.MonitoredBusString = string.Empty;
            this.MeterNumberKey = source.MeterNumberKey;
            this.EquipmentKey = source.EquipmentKey;
            this.SourceBusbarNumberKey = source.SourceBusbarNumberKey;
            this.ActiveKey = source.ActiveKey;
            this.DefaultGenieState = source.DefaultGenieState;
            this.ActiveStateGenerator = source.ActiveStateGenerator;
            // The condition lists, validators and creators are the source's own instances, so a
            // change made through one meter shows in all of its clones.
            this.lstErrorConditions = source.lstErrorConditions;
            this.lstWarningConditions = source.lstWarningConditions;
            this.validators = source.validators;
            this.oneLineCreators = source.oneLineCreators;
            this.CommentGenerator = source.CommentGenerator;
        }

        public override ABasicProperties Clone()
        {
            return new Meter(this);
        }

        #endregion CTORs

        #region Methods

        internal void AddValidator(GenieValidator<Meter> validator)
        {
            validators.Add(validator);
        }

        /// <summary>
        /// Creates the list for a new condition, then appends. Repeating a registration under an
        /// equal delegate makes those creators run twice.
        /// </summary>
        internal void AddOneLineCreator(Func<Meter, bool> cond, List<OneLineObjectCreator<Meter>> creators)
        {
            if (!oneLineCreators.ContainsKey(cond))
                oneLineCreators.Add(cond, new List<OneLineObjectCreator<Meter>>());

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
            // The base class receives the raw, untrimmed value first. Its return value does not
            // affect the result of this method.
            base.SetProperty(name, value);

            // Null is turned into empty before Trim, so a missing value is treated like a blank
            // one.
            if (string.IsNullOrEmpty(value))
                value = string.Empty;

            value = value.Trim();

            int parsed;
            // The first key that matches wins, so the branch order decides which field is set if
            // two keys share a name.
            if (name == EquipmentKey)
            {
                // Blank equipment is refused, and the previous Equipment value stays.
                if (string.IsNullOrEmpty(value))
                    return false;

                Equipment = value;
                return true;
            }
            else if (name == MeterNumberKey)
            {
                // The trimmed text is kept whether or not it parses. For example, "7" sets
                // MeterNum to 7 and returns true, while "x7" keeps "x7" as the text and sets
                // MeterNum to -1.
                MeterNumString = value;
                if (int.TryParse(value, out parsed))
                {
                    MeterNum = parsed;
                    return true;
                }
                else
                {
                    MeterNum = -1;
                    return false;
                }
            }
            else if (name == SourceBusbarNumberKey)
            {
                // An unparsable busbar such as "B1" keeps "B1" as MonitoredBusString, sets
                // MonitoredBus to -1 and returns false.
                MonitoredBusString = value;
                if (int.TryParse(value, out parsed))
                {
                    MonitoredBus = parsed;
                    return true;
                }
                else
                {
                    MonitoredBus = -1;
                    return false;
                }
            }
            else if (name == ActiveKey)
            {
                // Any text, including empty, is accepted as Active, and this branch always reports
                // true.
                Active = value;
                return true;
            }

            return false;
        }
        /// <summary>
        /// Generate a List of csv objects that are needed to copy back to the csv file, depending on the conditions tested during validation.
        /// </summary>
        /// <returns></returns>
        public override List<OneLineCSVObject> CreateOneLineObjects()
        {
            List<OneLineCSVObject> toReturn = new List<OneLineCSVObject>();

            // Nothing is created while the state is Error. Otherwise each condition is tested
            // against this meter, and null results from creators are skipped.
            if (IsValid != GenieState.Error)
            {
                foreach (var creator in oneLineCreators)
                {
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

            // Numbers are written only when above zero, so failed parses, zero and negative values
            // leave their columns out.
            if (this.MeterNum > 0)
                toReturn.Add(this.MeterNumberKey, this.MeterNum.ToString());

            if (this.MonitoredBus > 0)
                toReturn.Add(this.SourceBusbarNumberKey, MonitoredBus.ToString());

            // Active is always written, as empty when unset, so this column is present in the
            // output even if SetProperty never received it.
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

            // The meter number is shown under the fixed key "ID". The first four entries are the
            // ones marked as not advanced.
            toReturn.Add(new DisplayProperties() { Key = "ID", Value = this.MeterNumString, Advanced = false });
            toReturn.Add(new DisplayProperties() { Key = this.EquipmentKey, Value = this.Equipment, Advanced = false });
            toReturn.Add(new DisplayProperties() { Key = this.SourceBusbarNumberKey, Value = this.MonitoredBusString, Advanced = false });
            toReturn.Add(new DisplayProperties() { Key = this.ActiveKey, Value = this.Active, Advanced = false });
            toReturn.Add(new DisplayProperties() { Key = "GenieName", Value = this.GenieName, Advanced = true });
            toReturn.Add(new DisplayProperties() { Key = "ANNum", Value = this.AN_Number.ToString(), Advanced = true });

            // Each AllProperties entry whose key is not already listed is appended as advanced,
            // which includes an entry keyed by MeterNumberKey because the number is listed as
            // "ID".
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
            // Cleared first so that each call reports only the current failures.
            Conditions.Clear();

            validators.ForEach(x =>
            {
                // Validators run in the order they were added, and each one whose FailCondition is
                // true adds its Result.
                if (x.FailCondition(this))
                    Conditions.Add(x.Result);
            });
        }

        #endregion Methods
    }


}
