/*
 * Models an ATS genie with two breaker numbers, two source busbar numbers and one destination
 * busbar number, each read from a named property whose key name is supplied at construction.
 * SetProperty parses incoming text into these numbers and keeps the trimmed text beside them.
 * Validate runs the registered validators into Conditions. CreateOneLineObjects turns the object
 * into one-line CSV rows through condition-guarded creators and produces nothing while IsValid is
 * Error. Active and comment strings come from StringGenerator delegates evaluated on demand, and
 * Clone hands out a copy with reset values that shares the validators and creators.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace OneLineConfig.Business
{
    public class ATS : ABasicProperties
    {
        /// <summary>
        /// Default key names; both constructors overwrite all five, so these initializers only hold
        /// until a constructor body runs. SetProperty matches incoming names against them with
        /// case-sensitive equality.
        /// </summary>
        public readonly string BreakerNumber1Key = "BkrNum1";
        public readonly string BreakerNumber2Key = "BkrNum2";
        public readonly string SourceBusbarNumber1Key = "SrcBusbarNum1";
        public readonly string SourceBusbarNumber2Key = "SrcBusbarNum2";
        public readonly string DestinationBusbarNumberKey = "DestBusbarNum";

        /// <summary>
        /// Validators run by Validate. The same list object is handed to every clone made through
        /// Clone.
        /// </summary>
        private List<GenieValidator<ATS>> validators = new List<GenieValidator<ATS>>();
        /// <summary>
        /// Creators grouped under a condition delegate. CreateOneLineObjects runs a group's
        /// creators only when its condition returns true for this object. Keys are matched by
        /// delegate equality, so registering the same delegate again extends its existing list.
        /// </summary>
        private Dictionary<Func<ATS, bool>, List<OneLineObjectCreator<ATS>>> oneLineCreators = new Dictionary<Func<ATS, bool>, List<OneLineObjectCreator<ATS>>>();


        /// <summary>
        /// Builds a template object. Every number starts at -1, meaning not parsed, and every raw
        /// string starts empty; the five lookup keys and the generators then come from the
        /// arguments. A null commentGenerator is replaced by one that yields an empty string, so
        /// Comment always has a generator to call.
        /// </summary>
        public ATS(string id1, string id2, string node1, string node2, string node3, GenieState defaultGenieState, StringGenerator<ATS> activeStateGenerator1, StringGenerator<ATS> activeStateGenerator2, StringGenerator<ATS> commentGenerator)
        {
            BreakerNum1 = -1;
            BreakerNum2 = -1;
            SourceBus1 = -1;
            SourceBus2 = -1;
            DestinationBus = -1;
            BreakerNum1String = string.Empty;
            BreakerNum2String = string.Empty;
            DestinationBusString = string.Empty;
            SourceBus1String = string.Empty;
            SourceBus2String = string.Empty;


            BreakerNumber1Key = id1;
            BreakerNumber2Key = id2;
            SourceBusbarNumber1Key = node1;
            SourceBusbarNumber2Key = node2;
            DestinationBusbarNumberKey = node3;
            DefaultGenieState = defaultGenieState;
            ActiveStateGenerator1 = activeStateGenerator1;
            ActiveStateGenerator2 = activeStateGenerator2;

            if (commentGenerator == null)
            {
                CommentGenerator = new StringGenerator<ATS>(
                   (ATS source) =>
                   {
                       return string.Empty;
                   }
                  );
            }
            else
            {
                CommentGenerator = commentGenerator;
            }
        }

        /// <summary>
        /// Copy used by Clone. Parsed numbers and raw strings are reset rather than copied, so a
        /// clone starts empty and gets its own values through SetProperty. Keys, generators and
        /// condition lists are taken from source, and validators and oneLineCreators are the same
        /// List and Dictionary objects. A validator or creator added to either object is therefore
        /// seen by both.
        /// </summary>
        private ATS(ATS source):base(source)
        {
            BreakerNum1 = -1;
            BreakerNum1String = string.Empty;
            BreakerNum2 = -1;
            BreakerNum2String = string.Empty;

            SourceBus1 = -1;
            SourceBus1String = string.Empty;

            SourceBus2 = -1;
            SourceBus2String = string.Empty;

            DestinationBus = -1;
            DestinationBusString = string.Empty;

            BreakerNumber1Key = source.BreakerNumber1Key;
            BreakerNumber2Key = source.BreakerNumber2Key;
            SourceBusbarNumber1Key = source.SourceBusbarNumber1Key;
            SourceBusbarNumber2Key = source.SourceBusbarNumber2Key;
            DestinationBusbarNumberKey = source.DestinationBusbarNumberKey;

            DefaultGenieState = source.DefaultGenieState;
            ActiveStateGenerator1 = source.ActiveStateGenerator1;
            ActiveStateGenerator2 = source.ActiveStateGenerator2;
            lstErrorConditions = source.lstErrorConditions;
            lstWarningConditions = source.lstWarningConditions;
            validators = source.validators;
            oneLineCreators = source.oneLineCreators;
            CommentGenerator = source.CommentGenerator;
        }


        /// <summary>
        /// This clones a new ATS which is then returned
        /// </summary>
        public override ABasicProperties Clone()
        {
            // Returns an object with the same keys, generators, validators and creators but no
            // property values; see the copy constructor.
            return new ATS(this);
        }

        /// <summary>
        /// StringGenerator for activestate
        /// </summary>
        StringGenerator<ATS> ActiveStateGenerator1 { get; set; }
        /// <summary>
        /// StringGenerator for Activestate
        /// </summary>
        StringGenerator<ATS> ActiveStateGenerator2 { get; set; }

        /// <summary>
        /// Generator behind Comment. Only the constructors set it, and the public one substitutes
        /// an empty-string generator for null.
        /// </summary>
        StringGenerator<ATS> CommentGenerator { get; set; }

        /// <summary>
        /// Number of the Breaker.
        /// </summary>
        public int BreakerNum1 { get; set; }
        public int BreakerNum2 { get; set; }

        /// <summary>
        /// Number of the Source Busbar
        /// </summary>
        public int SourceBus1 { get; set; }
        public int SourceBus2 { get; set; }

        /// <summary>
        /// Number of the Destination Busbar
        /// </summary>
        public int DestinationBus { get; set; }

        /// <summary>
        /// The original value as a string for the BreakerNum1
        /// </summary>
        public string BreakerNum1String { get; set; }

        public string BreakerNum2String { get; set; }

        /// <summary>
        /// The original value as a string for the SourceBus
        /// </summary>
        public string SourceBus1String { get; set; }

        public string SourceBus2String { get; set; }
        /// <summary>
        /// The original value as a string for the DestinationBus
        /// </summary>
        public string DestinationBusString { get; set; }



        /// <summary>
        /// Determines if the component is connected or not
        /// </summary>
        public string Active1
        {
            get
            {
                // Evaluated on every read, so the result follows the current property values
                // rather than anything fixed at construction.
                return ActiveStateGenerator1.FormatString(this);
            }
        }

        public string Active2
        {
            get
            {
                return ActiveStateGenerator2.FormatString(this);
            }
        }

        /// <summary>
        /// Fixed type tag; CreateOneLineObjects passes it to every creator it runs.
        /// </summary>
        public override GenieType TypeOfGenie
        {
            get
            {
                return GenieType.ATS;
            }
        }

        public override string Comment
        {
            get
            {
                return CommentGenerator.FormatString(this);
            }
        }

        /// <summary>
        /// Sets the properties
        /// </summary>
        public override bool SetProperty(string name, string value)
        {
            // The base class sees the name first. Its result is ignored, and the value returned
            // below reflects only this class's five keys.
            base.SetProperty(name, value);


            // Null becomes empty so Trim cannot throw. An empty value then fails to parse and
            // leaves the matching number at -1.
            if (string.IsNullOrEmpty(value))
            {
                value = string.Empty;
            }

            value = value.Trim();

            int num;

            // Keys are checked in this order and only the earliest match is set. Example: name
            // equal to BreakerNumber1Key with value " 12 " stores "12" and 12 and returns true.
            // With value "12a" it stores "12a" and -1 and returns false.
            if (name == BreakerNumber1Key)
            {
                this.BreakerNum1String = value;
                if (int.TryParse(value, out num))
                {
                    this.BreakerNum1 = num;
                    return true;
                }
                else
                {
                    this.BreakerNum1 = -1;
                    return false;
                }
            }
            else if (name == BreakerNumber2Key)
            {
                this.BreakerNum2String = value;
                if (int.TryParse(value, out num))
                {
                    this.BreakerNum2 = num;
                    return true;
                }
                else
                {
                    this.BreakerNum2 = -1;
                    return false;
                }
            }
            else if (name == SourceBusbarNumber1Key)
            {
                this.SourceBus1String = value;
                if (int.TryParse(value, out num))
                {
                    this.SourceBus1 = num;
                    return true;
                }
                else
                {
                    this.SourceBus1 = -1;
                    return false;
                }
            }
            else if (name == SourceBusbarNumber2Key)
            {
                this.SourceBus2String = value;
                if (int.TryParse(value, out num))
                {
                    this.SourceBus2 = num;
                    return true;
                }
                else
                {
                    this.SourceBus2 = -1;
                    return false;
                }
            }
            else if (name == DestinationBusbarNumberKey)
            {
                this.DestinationBusString = value;
                if (int.TryParse(value, out num))
                {
                    this.DestinationBus = num;
                    return true;
                }
                else
                {
                    this.DestinationBus = -1;
                    return false;
                }
            }
            else
            {
                // An unknown name returns false even when the base class accepted it.
                return false;
            }
        }

        /// <summary>
        /// Adds a validator to the list of objects to validate
        /// </summary>
        internal void AddValidator(GenieValidator<ATS> validator)
        {
            validators.Add(validator);
        }

        /// <summary>
        /// Adds a creator to the dictionary list.
        /// </summary>
        internal void AddOneLineCreator(Func<ATS, bool> cond, List<OneLineObjectCreator<ATS>> creators)
        {
            // Creates the list on the first use of a condition so AddRange has something to append
            // to. Later calls append creators and never replace them.
            if (!oneLineCreators.ContainsKey(cond))
            {
                oneLineCreators.Add(cond, new List<OneLineObjectCreator<ATS>>());
            }
            oneLineCreators[cond].AddRange(creators);
        }

        /// <summary>
        /// This creates the one line CSV object
        /// </summary>
        public override List<OneLineCSVObject> CreateOneLineObjects()
        {
            List<OneLineCSVObject> returnValue = new List<OneLineCSVObject>();

            // While IsValid is Error no rows are produced at all; any other state still produces
            // them.
            if (this.IsValid != GenieState.Error)
            {
                foreach (var objCreator in oneLineCreators)
                {
                    // Every group whose condition holds contributes, so one ATS can yield rows
                    // from several groups.
                    if (objCreator.Key.Invoke(this))
                    {
                        objCreator.Value.ForEach(
                          (OneLineObjectCreator<ATS> x) =>
                          {
                              OneLineCSVObject newCSVObj = x.CreateOneLineObject(this, this.TypeOfGenie);
                              // A creator may return null to produce no row, and such results are
                              // dropped.
                              if (newCSVObj != null)
                              {
                                  returnValue.Add(newCSVObj);
                              }
                          });

                    }
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Gets the items to set for proper color generation
        /// </summary>
        public override Dictionary<string, string> GetPropertiesToSet()
        {
            Dictionary<string, string> returnValue = new Dictionary<string, string>();

            // Only positive numbers are emitted, so the -1 of an unparsed value and zero are left
            // out. Example: BreakerNum1 = 5 with all others -1 gives just {BreakerNumber1Key:
            // "5"}. Dictionary.Add throws if two configured keys are equal and both of their
            // values are positive.
            if (BreakerNum1 > 0)
            {
                returnValue.Add(BreakerNumber1Key, BreakerNum1.ToString());
            }
            if (BreakerNum2 > 0)
            {
                returnValue.Add(BreakerNumber2Key, BreakerNum2.ToString());
            }

            if (SourceBus1 > 0)
            {
                returnValue.Add(SourceBusbarNumber1Key, SourceBus1.ToString());
            }

            if (SourceBus2 > 0)
            {
                returnValue.Add(SourceBusbarNumber2Key, SourceBus2.ToString());
            }

            if (DestinationBus > 0)
            {
                returnValue.Add(DestinationBusbarNumberKey, DestinationBus.ToString());
            }

            return returnValue;
        }

        /// <summary>
        /// Gets the items to display
        /// </summary>
        public override List<DisplayProperties> GetPropertiesToDisplay()
        {
            /* Used to show all the properties, even the non-standard ones.
             * 
             */

            var returnValue = new List<DisplayProperties>()
            {
                new DisplayProperties()
                {
                    // The breaker entries use the fixed keys ID and ID2, the same names GetValue
                    // uses for ATS fields. The busbar entries use the configured key names
                    // instead.
                    Key="ID",
                    Value=this.BreakerNum1String,
                    Advanced=false
                },
                new DisplayProperties()
                {
                    Key="ID2",
                    Value=this.BreakerNum2String,
                    Advanced=false
                },
                new DisplayProperties()
                {
                    Key=this.SourceBusbarNumber1Key,
                    Value=this.SourceBus1String,
                    Advanced=false
                },
                new DisplayProperties()
                {
                    Key=this.SourceBusbarNumber2Key,
                    Value=this.SourceBus2String,
                    Advanced=false
                },
                new DisplayProperties()
                {
                    Key=this.DestinationBusbarNumberKey,
                    Value=this.DestinationBusString,
                    Advanced=false
                },
                new DisplayProperties()
                {
                    Key="GenieName",
                    Value=this.GenieName,
                    Advanced=true
                },
                new DisplayProperties()
                {
                    Key="ANNum",
                    Value=this.AN_Number.ToString(),
                    Advanced=true
                }
            };

            // Every other AllProperties entry whose key is not already listed is appended as
            // advanced. The comparison is exact and case-sensitive, so a key that differs only in
            // case appears twice.
            foreach (var item in this.AllProperties.Where(x => !returnValue.Select(y => y.Key).Contains(x.Key)))
            {
                returnValue.Add(new DisplayProperties() { Key = item.Key, Value = item.Value, Advanced = true });
            }


            return returnValue;

        }

        /// <summary>
        /// Invokes all validators
        /// </summary>
        public override void Validate()
        {
            // Cleared first so repeated validation reports only the failures of this run.
            Conditions.Clear();
#pragma warning disable CC0031 // Check for null before calling a delegate
            validators.ForEach(x =>
            {
                // Each validator whose FailCondition returns true contributes its Result.
                // Conditions follow the order in which validators were added.
                if (x.FailCondition(this))
                {
                    Conditions.Add(x.Result);
                }
            }
            );
#pragma warning restore CC0031 // Check for null before calling a delegate

        }
    }
}
