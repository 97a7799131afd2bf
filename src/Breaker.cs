/*
 * Represents one breaker read from a CSV row. SetProperty receives column name and value pairs and
 * fills the breaker number, equipment and source and destination busbar numbers, matching each
 * name against the key strings given to the constructor. Validate records the results of failed
 * validators in Conditions, and CreateOneLineObjects runs the registered creators unless the state
 * is Error. GetPropertiesToSet and GetPropertiesToDisplay read the parsed values back out for
 * writing and for display. Validators, creators, generators and keys are configured once and
 * shared by every clone made through Clone, while each clone starts with no parsed values.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace OneLineConfig.Business
{
    public class Breaker : ABasicProperties
    {
        #region Properties

        /// <summary>
        /// Produces the Active text from this breaker. The constructor stores it as given, with no
        /// default like CommentGenerator's, so a generator must be supplied for Active to be
        /// readable.
        /// </summary>
        private StringGenerator<Breaker> ActiveStateGenerator { get; set; }

        /// <summary>
        /// Backs Comment. When the constructor receives null, this becomes a generator that returns
        /// Equipment, so Comment always has a generator.
        /// </summary>
        private StringGenerator<Breaker> CommentGenerator { get; set; }

        /// <summary>
        /// Parsed breaker number. -1 means unset or unparsable, and GetPropertiesToSet writes it
        /// back only when it is above zero.
        /// </summary>
        public int BreakerNum { get; set; }

        public string Equipment { get; set; }

        /// <summary>
        /// Parsed source busbar number, using the same -1 convention as BreakerNum.
        /// </summary>
        public int SourceBus { get; set; }

        /// <summary>
        /// Parsed destination busbar number, using the same -1 convention as BreakerNum.
        /// </summary>
        public int DestinationBus { get; set; }

        /// <summary>
        /// Trimmed raw text of the breaker number column. It is kept even when parsing fails, so
        /// the display shows what the file held.
        /// </summary>
        public string BreakerNumString { get; set; }

        public string SourceBusString { get; set; }

        public string DestinationBusString { get; set; }

        public string Active { get { return ActiveStateGenerator.FormatString(this); } }

        /// <summary>
        /// The key initializers are only defaults. Both constructors overwrite all four, so
        /// SetProperty matches against the names passed in at construction.
        /// </summary>
        public readonly string BreakerNumberKey = "BkrNum";

        public readonly string EquipmentKey = "Equip";

        public readonly string SourceBusbarNumberKey = "SrcBusbarNum";

        public readonly string DestinationBusbarNumberKey = "DestBusbarNum";

        public override GenieType TypeOfGenie { get { return GenieType.Breaker; } }

        public override string Comment => CommentGenerator.FormatString(this);

        /// <summary>
        /// Shared by reference with every clone, so a validator added through any of them applies
        /// to all of them.
        /// </summary>
        private List<GenieValidator<Breaker>> validators = new List<GenieValidator<Breaker>>();

        /// <summary>
        /// Maps a condition to the creators that run when it holds. Keys compare by delegate
        /// equality, so only a delegate equal to one already added extends its list; a separately
        /// written lambda, even with the same body, adds a new entry.
        /// </summary>
        private Dictionary<Func<Breaker, bool>, List<OneLineObjectCreator<Breaker>>> oneLineCreators = new Dictionary<Func<Breaker, bool>, List<OneLineObjectCreator<Breaker>>>();

        #endregion Properties

        #region CTORs

        /// <summary>
        /// Constructor for a new instance of a breaker with the give Keys to search for.
        /// </summary>
        /// <param name="id"></param>
        /// <param name="equip"></param>
        /// <param name="node1"></param>
        /// <param name="node2"></param>
        public Breaker(string id, string equip, string node1, string node2, GenieState defaultGenieState, StringGenerator<Breaker> activeStateGenerator, StringGenerator<Breaker> commentGenerator)
        {
            // Numbers start at -1 and strings at empty, which is the same state SetProperty leaves
            // for an unparsable value.
            Equipment = string.Empty;
            BreakerNum = -1;
            SourceBus = -1;
            DestinationBus = -1;
            BreakerNumString = string.Empty;
            DestinationBusString = string.Empty;
            SourceBusString = string.Empty;
            BreakerNumberKey = id;
            EquipmentKey = equip;
            SourceBusbarNumberKey = node1;
            DestinationBusbarNumberKey = node2;
            DefaultGenieState = defaultGenieState;
            ActiveStateGenerator = activeStateGenerator;
            CommentGenerator = commentGenerator == null ? new StringGenerator<Breaker>(x => x.Equipment) : commentGenerator;
        }

        /// <summary>
        /// Method to clone this breaker object, sharing the keys, validators and generators of the source.
        /// </summary>
        /// <param name="source"></param>
        private Breaker(Breaker source) : base(source)
        {
            // Parsed values are reset rather than copied, so Clone yields a blank breaker that is
            // configured like the source.
            this.Equipment = string.Empty;
            this.BreakerNum = -1;
            this.SourceBus = -1;
            this.DestinationBus = -1;
            this.BreakerNumString = string.Empty;
            this.DestinationBusString = string.Empty;
            this.SourceBusString = string.Empty;
            this.BreakerNumberKey = source.BreakerNumberKey;
            this.EquipmentKey = source.EquipmentKey;
            this.SourceBusbarNumberKey = source.SourceBusbarNumberKey;
            this.DestinationBusbarNumberKey = source.DestinationBusbarNumberKey;
            this.DefaultGenieState = source.DefaultGenieState;
            this.ActiveStateGenerator = source.ActiveStateGenerator;
            // These four assignments share the source's collections instead of copying them, so a
            // change made through one instance is seen by the source and by all of its clones.
            this.lstErrorConditions = source.lstErrorConditions;
            this.lstWarningConditions = source.lstWarningConditions;
            this.validators = source.validators;
            this.oneLineCreators = source.oneLineCreators;
            this.CommentGenerator = source.CommentGenerator;
        }

        public override ABasicProperties Clone()
        {
            return new Breaker(this);
        }

        #endregion CTORs

        #region Methods

        internal void AddValidator(GenieValidator<Breaker> validator)
        {
            validators.Add(validator);
        }

        /// <summary>
        /// Creates the list the first time cond is seen, then appends. Adding the same creators
        /// twice under an equal delegate runs them twice for each matching breaker.
        /// </summary>
        internal void AddOneLineCreator(Func<Breaker, bool> cond, List<OneLineObjectCreator<Breaker>> creators)
        {
            if (!oneLineCreators.ContainsKey(cond))
                oneLineCreators.Add(cond, new List<OneLineObjectCreator<Breaker>>());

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
            // The base class gets the untrimmed and possibly null value first, and its return
            // value is ignored. The result of this method reflects only the mapped keys below.
            base.SetProperty(name, value);

            // Null becomes empty so that Trim cannot throw. An all-space value also ends up empty
            // after trimming.
            if (string.IsNullOrEmpty(value))
                value = string.Empty;

            value = value.Trim();

            int parsed;
            // Keys are tested in this order and the first match wins, so if two keys share a name
            // only the earlier branch is set.
            if (name == EquipmentKey)
            {
                // A blank equipment value is refused and leaves Equipment unchanged. The numeric
                // fields below are reset to -1 instead.
                if (string.IsNullOrEmpty(value))
                    return false;

                Equipment = value;
                return true;
            }
            else if (name == BreakerNumberKey)
            {
                // The trimmed text is stored before parsing. For example, " 12 " gives
                // BreakerNumString "12", BreakerNum 12 and true, while "12a" gives "12a", -1 and
                // false.
                BreakerNumString = value;
                // int.TryParse accepts a leading sign, so "-3" succeeds and sets -3.
                // GetPropertiesToSet then leaves that value out because it is not above zero.
                if (int.TryParse(value, out parsed))
                {
                    BreakerNum = parsed;
                    return true;
                }
                else
                {
                    BreakerNum = -1;
                    return false;
                }
            }
            else if (name == SourceBusbarNumberKey)
            {
                SourceBusString = value;
                if (int.TryParse(value, out parsed))
                {
                    SourceBus = parsed;
                    return true;
                }
                else
                {
                    SourceBus = -1;
                    return false;
                }
            }
            else if (name == DestinationBusbarNumberKey)
            {
                DestinationBusString = value;
                if (int.TryParse(value, out parsed))
                {
                    DestinationBus = parsed;
                    return true;
                }
                else
                {
                    DestinationBus = -1;
                    return false;
                }
            }

            // Any other column name is handled only by the base call and reports false.
            return false;
        }

        /// <summary>
        /// Generate a List of csv objects that are needed to copy back to the csv file, depending on the conditions tested during validation.
        /// </summary>
        /// <returns></returns>
        public override List<OneLineCSVObject> CreateOneLineObjects()
        {
            List<OneLineCSVObject> toReturn = new List<OneLineCSVObject>();

            // An object in the Error state produces an empty list. In any other state every
            // registered condition is tested.
            if (IsValid != GenieState.Error)
            {
                foreach (var creator in oneLineCreators)
                {
                    // Each condition is evaluated against this breaker. Every creator under a true
                    // condition is asked for an object, and null results are dropped, so the list
                    // can be shorter than the number of creators that ran.
                    if (creator.Key(this))
                    {
                        creator.Value.ForEach(x => { var obj = x.CreateOneLineObject(this, this.TypeOfGenie); if (obj != null) toReturn.Add(obj); });
                    }
                }
            }

            return toReturn;
        }

        /// <summary>
        /// Method to create a dictionary of mapped keys and their values to copy back to the csv file.
        /// </summary>
        /// <returns></returns>
        public override Dictionary<string, string> GetPropertiesToSet()
        {
            var toReturn = new Dictionary<string, string>();

            // Only numbers above zero are written back, so -1 from a failed parse, 0 and negatives
            // leave their column out. Equipment is never written. Dictionary.Add throws if two of
            // these keys are the same string and both values are set.
            if (this.BreakerNum > 0)
                toReturn.Add(this.BreakerNumberKey, this.BreakerNum.ToString());

            if (this.SourceBus > 0)
                toReturn.Add(this.SourceBusbarNumberKey, SourceBus.ToString());

            if (this.DestinationBus > 0)
                toReturn.Add(this.DestinationBusbarNumberKey, DestinationBus.ToString());

            return toReturn;
        }

        /// <summary>
        /// Method to retrieve a List of values that need to be displayed with this object.
        /// </summary>
        /// <returns></returns>
        public override List<DisplayProperties> GetPropertiesToDisplay()
        {
            var toReturn = new List<DisplayProperties>();

            // The breaker number is listed under the fixed key "ID" instead of BreakerNumberKey.
            // These first four entries are the ones marked as not advanced.
            toReturn.Add(new DisplayProperties() { Key = "ID", Value = this.BreakerNumString, Advanced = false });
            toReturn.Add(new DisplayProperties() { Key = this.EquipmentKey, Value = this.Equipment, Advanced = false });
            toReturn.Add(new DisplayProperties() { Key = this.SourceBusbarNumberKey, Value = this.SourceBusString, Advanced = false });
            toReturn.Add(new DisplayProperties() { Key = this.DestinationBusbarNumberKey, Value = this.DestinationBusString, Advanced = false });
            toReturn.Add(new DisplayProperties() { Key = "GenieName", Value = this.GenieName, Advanced = true });
            toReturn.Add(new DisplayProperties() { Key = "ANNum", Value = this.AN_Number.ToString(), Advanced = true });

            // Each remaining AllProperties entry whose key is not already listed is appended as
            // advanced. Because the number is listed as "ID", an entry keyed by BreakerNumberKey
            // is not excluded by this filter.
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
            // Cleared first so that repeated calls reflect only the current values instead of
            // adding to earlier results.
            Conditions.Clear();

            validators.ForEach(x =>
            {
                // Validators run in the order they were added. Each validator whose FailCondition
                // is true contributes its Result.
                if (x.FailCondition(this))
                    Conditions.Add(x.Result);
            });
        }

        #endregion Methods
    }


}
