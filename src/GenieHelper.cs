/*
 * Builds functions that read a string from a genie object, chosen by a (type, value) pair.
 * GetValue<T> is the entry point: it picks a per-class builder by comparing T with each known
 * class. That builder maps the type FIELD plus a field name onto a lambda that reads one of the
 * object's properties. Any pair a builder does not recognize goes to GetValueDefault. There,
 * PROPERTY looks the value up in AllProperties and any other type returns the value itself as a
 * constant. The returned functions capture only the two strings, so one function can be evaluated
 * against many objects.
 */
using System;

namespace OneLineConfig.Business
{
    public static class GenieHelper
    {

        /// <summary>
        /// Returns a function that gets the value of the defined field.
        /// </summary>
        private static Func<T, string> GetValueDefault<T>(string type, string value) where T : ABasicProperties
        {
            // Type names are compared in upper case, so "Property" and "property" behave alike.
            // type is non-null here because GetValue checks it before any builder runs.
            switch (type.ToUpperInvariant())
            {
                case "PROPERTY":
                    // The key is looked up on each call, so a property added after the function
                    // was built is still found. A missing key yields an empty string.
                    return (T genie) =>
                    {
                        if (genie.AllProperties.ContainsKey(value))
                        {
                            return genie.AllProperties[value];
                        }
                        else
                        {
                            return string.Empty;
                        }
                        
                    };
                default:
                    // Any other type makes the value a literal, including FIELD with a field name
                    // the class builder did not recognize. Example: ("Text", "N/A") always returns
                    // "N/A".
                    return (T genie) =>
                    {
                        return value;
                    };
            }
        }


        private static Func<ATS, string> GetValueATS(string type, string value)
        {
            switch (type.ToUpperInvariant())
            {
                case "FIELD":
                    // Field names are upper-cased before matching, so "id2" and "ID2" both select
                    // BreakerNum2.
                    switch (value.ToUpperInvariant())
                    {
                        case "ID":
                            return (ATS atsObject) =>
                            {
                                // Numbers are formatted as stored, so an unparsed value shows as
                                // "-1".
                                return atsObject.BreakerNum1.ToString();
                            };
                        case "ID2":
                            return (ATS atsObject) =>
                            {
                                return atsObject.BreakerNum2.ToString();
                            };
                        case "ACTIVE1":
                            return (ATS atsObject) =>
                            {
                                // The property is read on each call, which runs the object's
                                // active-state generator at that moment.
                                return atsObject.Active1;
                            };
                        case "ACTIVE2":
                            return (ATS atsObject) =>
                            {
                                return atsObject.Active2;
                            };
                        // NODE1 and NODE2 read the two source busbars and NODE3 reads the
                        // destination busbar.
                        case "NODE1":
                            return (ATS atsObject) =>
                            {
                                return atsObject.SourceBus1.ToString();
                            };
                        case "NODE2":
                            return (ATS atsObject) =>
                            {
                                return atsObject.SourceBus2.ToString();
                            };
                        case "NODE3":
                            return (ATS atsObject) =>
                            {
                                return atsObject.DestinationBus.ToString();
                            };
                        default:
                            break;
                    }
                    break;
                default:
                    break;
            }
            // Unmatched pairs fall back to the shared default. Example: ("FIELD", "EQUIP") has no
            // ATS case and returns the literal "EQUIP".
            return GetValueDefault<ATS>(type, value);
        }

        private static Func<Breaker, string> GetValueBreaker(string type, string value)
        {
            switch (type.ToUpperInvariant())
            {
                case "FIELD":
                    switch (value.ToUpperInvariant())
                    {
                        case "ID":
                            return (Breaker breakerObject) =>
                            {
                                return breakerObject.BreakerNum.ToString();
                            };
                        // EQUIP returns the Equipment text as is. NODE1 and NODE2 below read
                        // SourceBus and DestinationBus.
                        case "EQUIP":
                            return (Breaker breakerObject) =>
                            {
                                return breakerObject.Equipment;
                            };
                        case "ACTIVE":
                            return (Breaker breakerObject) =>
                            {
                                return breakerObject.Active;
                            };
                        case "NODE1":
                            return (Breaker breakerObject) =>
                            {
                                return breakerObject.SourceBus.ToString();
                            };
                        case "NODE2":
                            return (Breaker breakerObject) =>
                            {
                                return breakerObject.DestinationBus.ToString();
                            };
                        default:
                            break;
                    }
                    break;
                default:
                    break;
            }
            return GetValueDefault<Breaker>(type, value);
        }

        private static Func<Transformer, string> GetValueTransformer(string type, string value)
        {
            switch (type.ToUpperInvariant())
            {
                case "FIELD":
                    switch (value.ToUpperInvariant())
                    {
                        case "ID":
                            return (Transformer transformerObject) =>
                            {
                                // ID and ID2 read SourceNum1 and SourceNum2; NODE1 and NODE2 read
                                // the source and destination bus.
                                return transformerObject.SourceNum1.ToString();
                            };
                        case "ID2":
                            return (Transformer transformerObject) =>
                            {
                                return transformerObject.SourceNum2.ToString();
                            };
                        case "NODE1":
                            return (Transformer transformerObject) =>
                            {
                                return transformerObject.SourceBus.ToString();
                            };
                        case "NODE2":
                            return (Transformer transformerObject) =>
                            {
                                return transformerObject.DestinationBus.ToString();
                            };
                        default:
                            break;
                    }
                    break;
                default:
                    break;
            }
            return GetValueDefault<Transformer>(type, value);
        }

        private static Func<Busbar, string> GetValueBusbar(string type, string value)
        {
            switch (type.ToUpperInvariant())
            {
                case "FIELD":
                    switch (value.ToUpperInvariant())
                    {
                        // A busbar recognizes only ID and ACTIVE, so a NODE field name becomes a
                        // literal through the default.
                        case "ID":
                            return (Busbar busbarObject) =>
                            {
                                return busbarObject.BusbarNum.ToString();
                            };
                        case "ACTIVE":
                            return (Busbar busbarObject) =>
                            {
                                return busbarObject.Active;
                            };
                        default:
                            break;
                    }
                    break;
                default:
                    break;
            }
            return GetValueDefault<Busbar>(type, value);
        }

        private static Func<Meter, string> GetValueMeter(string type, string value)
        {
            switch (type.ToUpperInvariant())
            {
                case "FIELD":
                    switch (value.ToUpperInvariant())
                    {
                        case "ID":
                            return (Meter meterObject) =>
                            {
                                return meterObject.MeterNum.ToString();
                            };
                        case "EQUIP":
                            return (Meter meterObject) =>
                            {
                                return meterObject.Equipment;
                            };
                        case "ACTIVE":
                            return (Meter meterObject) =>
                            {
                                return meterObject.Active;
                            };
                        case "NODE1":
                            return (Meter meterObject) =>
                            {
                                // For a meter, NODE1 reads MonitoredBus, its only bus field here.
                                return meterObject.MonitoredBus.ToString();
                            };
                        default:
                            break;
                    }
                    break;
                default:
                    break;
            }
            return GetValueDefault<Meter>(type, value);
        }

        private static Func<Source, string> GetValueSource(string type, string value)
        {
            switch (type.ToUpperInvariant())
            {
                case "FIELD":
                    switch (value.ToUpperInvariant())
                    {
                        case "ID":
                            return (Source sourceObject) =>
                            {
                                return sourceObject.SourceNum.ToString();
                            };
                        case "ACTIVE":
                            return (Source sourceObject) =>
                            {
                                return sourceObject.Active;
                            };
                        case "NODE1":
                            return (Source sourceObject) =>
                            {
                                // For a source, NODE1 reads BusbarNum.
                                return sourceObject.BusbarNum.ToString();
                            };
                        default:
                            break;
                    }
                    break;
                default:
                    break;
            }
            return GetValueDefault<Source>(type, value);
        }




        public static Func<T, string> GetValue<T>(string type, string value) where T : ABasicProperties
        { 

            // A null or empty type or value gives a function that always returns an empty string,
            // so the builders below never receive null.
            if(string.IsNullOrEmpty(type) || string.IsNullOrEmpty(value))
            {
                return (T obj) =>
                {
                    return string.Empty;
                };
            }

            // T is compared for exact equality, so a class derived from one of these falls through
            // to the default builder and gets none of the FIELD accessors.
            if (typeof(T) == typeof(Breaker))
            { 
                // The cast goes through object because the compiler cannot convert Func<Breaker,
                // string> to Func<T, string> directly. The typeof test above guarantees the
                // runtime types agree.
                return (Func<T, string>)(object)GetValueBreaker(type, value);
            }
            else if (typeof(T) == typeof(Busbar))
            {
                return (Func<T, string>)(object)GetValueBusbar(type, value);
            }
            else if (typeof(T) == typeof(Meter))
            {
                return (Func<T, string>)(object)GetValueMeter(type, value);
            }
            else if (typeof(T) == typeof(Source))
            {
                return (Func<T, string>)(object)GetValueSource(type, value);
            }
            else if (typeof(T) == typeof(Transformer))
            {
                return (Func<T, string>)(object)GetValueTransformer(type, value);
            }
            else if (typeof(T) == typeof(ATS))
            {
                return (Func<T, string>)(object)GetValueATS(type, value);
            }

            // Any other class supports only the PROPERTY lookup and the literal form.
            return GetValueDefault<T>(type, value);
        }
    }
}
