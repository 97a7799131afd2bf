using System;
using System.Collections.Generic;

namespace OneLineConfig.Business
{
  /// <summary>
  /// Creator to produce the standard Genies for One Line Export.
  /// </summary>
  public static class GenieCreator
  {
    #region Private Properties

    /// <summary>
    /// The default error conditions associated with Breaker Genies.
    /// </summary>
    private static List<GenieCondition> BreakerDefaultErrorConditions = new List<GenieCondition>() { GenieCondition.DuplicateBreaker, GenieCondition.InvalidBreaker, GenieCondition.InvalidDestinationBus, GenieCondition.InvalidEquipment, GenieCondition.InvalidSourceBus, GenieCondition.NoSourceOrDestinationBus, GenieCondition.SameSourceAndDestinationBus };

    /// <summary>
    /// Backing store for the default Breaker validators.
    /// </summary>
    private static List<GenieValidator<Breaker>> _breakerDefaultValidators = new List<GenieValidator<Breaker>>();

    /// <summary>
    /// Backing store for the default Breaker one line creators.
    /// </summary>
    private static Dictionary<Func<Breaker, bool>, List<OneLineObjectCreator<Breaker>>> _breakerDefaultOLCreators = new Dictionary<Func<Breaker, bool>, List<OneLineObjectCreator<Breaker>>>();

    /// <summary>
    /// The default validators associated with Breaker Genies.
    /// </summary>
    private static List<GenieValidator<Breaker>> BreakerDefaultValidators
    {
      get
      {
        // The list is filled on first read and then reused. Every breaker defined with default
        // validators receives this same list instance. Each entry pairs a check that is true for
        // an out-of-range value with the condition it raises.
        if (_breakerDefaultValidators.Count == 0)
        {
          _breakerDefaultValidators.Add(new GenieValidator<Breaker>((x) => x.BreakerNum < 1, GenieCondition.InvalidBreaker));
          _breakerDefaultValidators.Add(new GenieValidator<Breaker>((x) => x.SourceBus < 1, GenieCondition.InvalidSourceBus));
          _breakerDefaultValidators.Add(new GenieValidator<Breaker>((x) => x.DestinationBus < 1, GenieCondition.InvalidDestinationBus));
          _breakerDefaultValidators.Add(new GenieValidator<Breaker>((x) => string.IsNullOrEmpty(x.Equipment), GenieCondition.InvalidEquipment));
          _breakerDefaultValidators.Add(new GenieValidator<Breaker>((x) => x.SourceBus == x.DestinationBus, GenieCondition.SameSourceAndDestinationBus));
        }

        return _breakerDefaultValidators;
      }
    }

    /// <summary>
    /// The default one line creator associated with Breaker Genies.
    /// </summary>
    private static Dictionary<Func<Breaker, bool>, List<OneLineObjectCreator<Breaker>>> BreakerDefaultOLCreators
    {
      get
      {
        // Built once on first read. The single `(x) => true` key means every breaker gets exactly
        // one Breaker row.
        if (_breakerDefaultOLCreators.Count == 0)
        {
          List<OneLineObjectCreator<Breaker>> oLCreators = new List<OneLineObjectCreator<Breaker>>();

          OneLineObjectCreator<Breaker> breakerCreator = new OneLineObjectCreator<Breaker>()
          {
            TypeOfGenieToExport = GenieType.Breaker,
            GetActive = new StringGenerator<Breaker>((x) => x.Active),
            GetBus1 = new StringGenerator<Breaker>((x) => x.SourceBus.ToString()),
            GetBus2 = new StringGenerator<Breaker>((x) => x.DestinationBus.ToString()),
            GetID = new StringGenerator<Breaker>((x) => x.BreakerNum.ToString())
          };

          oLCreators.Add(breakerCreator);

          // The key is a delegate, and delegates compare by reference. A second lambda with the
          // same body would therefore be a separate key rather than a duplicate.
          _breakerDefaultOLCreators.Add((x) => true, oLCreators);
        }

        return _breakerDefaultOLCreators;
      }
    }

    /// <summary>
    /// The default error conditions associated with ATS Genies.
    /// </summary>
    private static List<GenieCondition> ATSDefaultErrorConditions = new List<GenieCondition>() { GenieCondition.DuplicateBreaker, GenieCondition.InvalidBreaker, GenieCondition.InvalidDestinationBus, GenieCondition.InvalidSourceBus, GenieCondition.NoSourceOrDestinationBus, GenieCondition.SameSourceAndDestinationBus, GenieCondition.NoLineActive };

    /// <summary>
    /// Backing store for the default ATS validators.
    /// </summary>
    private static List<GenieValidator<ATS>> _atsDefaultValidators = new List<GenieValidator<ATS>>();

    /// <summary>
    /// Backing store for the default ATS one line creators.
    /// </summary>
    private static Dictionary<Func<ATS, bool>, List<OneLineObjectCreator<ATS>>> _atsDefaultOLCreators = new Dictionary<Func<ATS, bool>, List<OneLineObjectCreator<ATS>>>();

    /// <summary>
    /// The default validators associated with ATS Genies.
    /// </summary>
    private static List<GenieValidator<ATS>> ATSDefaultValidators
    {
      get
      {
        // Filled once on first read. Each check fails when either of the two breakers, buses or
        // actives is out of range.
        if (_atsDefaultValidators.Count == 0)
        {
          _atsDefaultValidators.Add(new GenieValidator<ATS>((x) => x.BreakerNum1 < 1 || x.BreakerNum2 < 1, GenieCondition.InvalidBreaker));
          _atsDefaultValidators.Add(new GenieValidator<ATS>((x) => x.SourceBus1 < 1 || x.SourceBus2 < 1, GenieCondition.InvalidSourceBus));
          _atsDefaultValidators.Add(new GenieValidator<ATS>((x) => x.DestinationBus < 1, GenieCondition.InvalidDestinationBus));
          // This fails if either source bus equals the shared destination bus.
          _atsDefaultValidators.Add(new GenieValidator<ATS>((x) => x.SourceBus1 == x.DestinationBus || x.SourceBus2 == x.DestinationBus, GenieCondition.SameSourceAndDestinationBus));
          _atsDefaultValidators.Add(new GenieValidator<ATS>((x) => string.IsNullOrEmpty(x.Active1) || string.IsNullOrEmpty(x.Active2), GenieCondition.NoLineActive));
        }

        return _atsDefaultValidators;
      }
    }

    /// <summary>
    /// The default one line creator associated with ATS Genies.
    /// </summary>
    private static Dictionary<Func<ATS, bool>, List<OneLineObjectCreator<ATS>>> ATSDefaultOLCreators
    {
      get
      {
        if (_atsDefaultOLCreators.Count == 0)
        {
          List<OneLineObjectCreator<ATS>> oLCreators = new List<OneLineObjectCreator<ATS>>();

          // An ATS is exported as two ordinary Breaker rows, not as a row of its own kind. The
          // first row uses BreakerNum1, SourceBus1 and Active1, and the second row uses the
          // matching "2" members.
          OneLineObjectCreator<ATS> breakerCreator = new OneLineObjectCreator<ATS>()
          {
            TypeOfGenieToExport = GenieType.Breaker,
            GetActive = new StringGenerator<ATS>((x) => x.Active1),
            GetBus1 = new StringGenerator<ATS>((x) => x.SourceBus1.ToString()),
            GetBus2 = new StringGenerator<ATS>((x) => x.DestinationBus.ToString()),
            GetID = new StringGenerator<ATS>((x) => x.BreakerNum1.ToString())
          };

          OneLineObjectCreator<ATS> breaker2Creator = new OneLineObjectCreator<ATS>()
          {
            TypeOfGenieToExport = GenieType.Breaker,
            GetActive = new StringGenerator<ATS>((x) => x.Active2),
            GetBus1 = new StringGenerator<ATS>((x) => x.SourceBus2.ToString()),
            GetBus2 = new StringGenerator<ATS>((x) => x.DestinationBus.ToString()),
            GetID = new StringGenerator<ATS>((x) => x.BreakerNum2.ToString())
          };

          oLCreators.Add(breakerCreator);
          oLCreators.Add(breaker2Creator);

          // Both breaker rows hang off the single `(x) => true` key, so every ATS always exports
          // two Breaker rows. The rows have different IDs and source buses and share
          // DestinationBus.
          _atsDefaultOLCreators.Add((x) => true, oLCreators);
        }

        return _atsDefaultOLCreators;
      }
    }

    /// <summary>
    /// The default error conditions associated with Busbar Genies.
    /// </summary>
    private static List<GenieCondition> BusbarDefaultErrorConditions = new List<GenieCondition>() { GenieCondition.InvalidBusbar };

    /// <summary>
    /// The default validators associated with Busbar Genies.
    /// </summary>
    private static List<GenieValidator<Busbar>> BusbarDefaultValidators = new List<GenieValidator<Busbar>>() { new GenieValidator<Busbar>((x) => x.BusbarNum < 1, GenieCondition.InvalidBusbar) };

    /// <summary>
    /// The default error conditions associated with Meter Genies.
    /// </summary>
    private static List<GenieCondition> MeterDefaultErrorConditions = new List<GenieCondition>() { GenieCondition.DuplicateMeter, GenieCondition.InvalidBusbar, GenieCondition.InvalidEquipment, GenieCondition.InvalidMeter, GenieCondition.NoBusbar };

    /// <summary>
    /// The default warning conditions associated with Meter Genies.
    /// </summary>
    private static List<GenieCondition> MeterDefaultWarningConditions = new List<GenieCondition>() { GenieCondition.DuplicateBusbar, GenieCondition.NoLineActive, GenieCondition.Other };

    /// <summary>
    /// Backing store for the default Meter validators.
    /// </summary>
    private static List<GenieValidator<Meter>> _meterDefaultValidators = new List<GenieValidator<Meter>>();

    /// <summary>
    /// Backing store for the default Meter one line creators.
    /// </summary>
    private static Dictionary<Func<Meter, bool>, List<OneLineObjectCreator<Meter>>> _meterDefaultOLCreators = new Dictionary<Func<Meter, bool>, List<OneLineObjectCreator<Meter>>>();

    /// <summary>
    /// The default validators associated with Meter Genies.
    /// </summary>
    private static List<GenieValidator<Meter>> MeterDefaultValidators
    {
      get
      {
        // Filled once on first read and shared by every meter that uses the defaults.
        if (_meterDefaultValidators.Count == 0)
        {
          _meterDefaultValidators.Add(new GenieValidator<Meter>((x) => x.MeterNum < 1, GenieCondition.InvalidMeter));
          _meterDefaultValidators.Add(new GenieValidator<Meter>((x) => x.MonitoredBus < 1, GenieCondition.InvalidBusbar));
          _meterDefaultValidators.Add(new GenieValidator<Meter>((x) => string.IsNullOrEmpty(x.Equipment), GenieCondition.InvalidEquipment));
          _meterDefaultValidators.Add(new GenieValidator<Meter>((x) => string.IsNullOrEmpty(x.Active), GenieCondition.NoLineActive));
        }

        return _meterDefaultValidators;
      }
    }

    /// <summary>
    /// The default one line creator associated with Meter Genies.
    /// </summary>
    private static Dictionary<Func<Meter, bool>, List<OneLineObjectCreator<Meter>>> MeterDefaultOLCreators
    {
      get
      {
        if (_meterDefaultOLCreators.Count == 0)
        {
          List<OneLineObjectCreator<Meter>> oLCreators = new List<OneLineObjectCreator<Meter>>();

          OneLineObjectCreator<Meter> meterCreator = new OneLineObjectCreator<Meter>()
          {
            TypeOfGenieToExport = GenieType.Meter,
            GetActive = new StringGenerator<Meter>((x) => x.Active),
            GetBus1 = new StringGenerator<Meter>((x) => x.MonitoredBus.ToString()),
            GetID = new StringGenerator<Meter>((x) => x.MeterNum.ToString())
          };

          oLCreators.Add(meterCreator);

          // A Meter row is produced only when Active is non-empty. A meter whose Active is empty
          // raises NoLineActive through the validators and gets no row from these creators.
          _meterDefaultOLCreators.Add((x) => !string.IsNullOrEmpty(x.Active), oLCreators);
        }

        return _meterDefaultOLCreators;
      }
    }

    /// <summary>
    /// The default error conditions associated with Source Genies.
    /// </summary>
    private static List<GenieCondition> SourceDefaultErrorConditions = new List<GenieCondition>() { GenieCondition.DuplicateBusbar, GenieCondition.DuplicateSource, GenieCondition.InvalidBusbar, GenieCondition.InvalidSource, GenieCondition.NoBusbar };

    /// <summary>
    /// The default warning conditions associated with Source Genies.
    /// </summary>
    private static List<GenieCondition> SourceDefaultWarningConditions = new List<GenieCondition>() { GenieCondition.NoLineActive, GenieCondition.Other };

    /// <summary>
    /// Backing store for the default Source validators.
    /// </summary>
    private static List<GenieValidator<Source>> _sourceDefaultValidators = new List<GenieValidator<Source>>();

    /// <summary>
    /// Backing store for the default Source one line creators.
    /// </summary>
    private static Dictionary<Func<Source, bool>, List<OneLineObjectCreator<Source>>> _sourceDefaultOLCreators = new Dictionary<Func<Source, bool>, List<OneLineObjectCreator<Source>>>();

    /// <summary>
    /// The default validators associated with Source Genies.
    /// </summary>
    private static List<GenieValidator<Source>> SourceDefaultValidators
    {
      get
      {
        // Filled once on first read and shared by every source that uses the defaults.
        if (_sourceDefaultValidators.Count == 0)
        {
          _sourceDefaultValidators.Add(new GenieValidator<Source>((x) => x.SourceNum < 1, GenieCondition.InvalidSource));
          _sourceDefaultValidators.Add(new GenieValidator<Source>((x) => x.BusbarNum < 1, GenieCondition.InvalidBusbar));
          _sourceDefaultValidators.Add(new GenieValidator<Source>((x) => string.IsNullOrEmpty(x.Active), GenieCondition.NoLineActive));
        }

        return _sourceDefaultValidators;
      }
    }

    /// <summary>
    /// The default one line creator associated with Source Genies.
    /// </summary>
    private static Dictionary<Func<Source, bool>, List<OneLineObjectCreator<Source>>> SourceDefaultOLCreators
    {
      get
      {
        if (_sourceDefaultOLCreators.Count == 0)
        {
          List<OneLineObjectCreator<Source>> oLCreators = new List<OneLineObjectCreator<Source>>();

          OneLineObjectCreator<Source> sourceCreator = new OneLineObjectCreator<Source>()
          {
            TypeOfGenieToExport = GenieType.Source,
            GetActive = new StringGenerator<Source>((x) => x.Active),
            GetBus1 = new StringGenerator<Source>((x) => x.BusbarNum.ToString()),
            GetID = new StringGenerator<Source>((x) => x.SourceNum.ToString())
          };

          oLCreators.Add(sourceCreator);

          // A Source row is produced only when Active is non-empty, which mirrors the NoLineActive
          // validator.
          _sourceDefaultOLCreators.Add((x) => !string.IsNullOrEmpty(x.Active), oLCreators);
        }

        return _sourceDefaultOLCreators;
      }
    }

    /// <summary>
    /// The default error conditions associated with Transformer Genies.
    /// </summary>
    private static List<GenieCondition> TransformerDefaultErrorConditions = new List<GenieCondition>() { GenieCondition.InvalidDestinationBus, GenieCondition.InvalidSource, GenieCondition.InvalidSourceBus, GenieCondition.NoSourceOrDestinationBus, GenieCondition.SameSourceAndDestinationBus };

    /// <summary>
    /// Backing store for the default Transformer validators.
    /// </summary>
    private static List<GenieValidator<Transformer>> _transformerDefaultValidators = new List<GenieValidator<Transformer>>();

    /// <summary>
    /// Backing store for the default Transformer one line creators.
    /// </summary>
    private static Dictionary<Func<Transformer, bool>, List<OneLineObjectCreator<Transformer>>> _transformerDefaultOLCreators = new Dictionary<Func<Transformer, bool>, List<OneLineObjectCreator<Transformer>>>();

    /// <summary>
    /// The default validators associated with Transformer Genies.
    /// </summary>
    private static List<GenieValidator<Transformer>> TransformerDefaultValidators
    {
      get
      {
        // Filled once on first read and shared by every transformer that uses the defaults. Unlike
        // Breaker, there is no number check on the transformer itself, only checks on buses and
        // sources.
        if (_transformerDefaultValidators.Count == 0)
        {
          _transformerDefaultValidators.Add(new GenieValidator<Transformer>((x) => x.SourceBus < 1, GenieCondition.InvalidSourceBus));
          _transformerDefaultValidators.Add(new GenieValidator<Transformer>((x) => x.DestinationBus < 1, GenieCondition.InvalidDestinationBus));
          _transformerDefaultValidators.Add(new GenieValidator<Transformer>((x) => x.SourceBus == x.DestinationBus, GenieCondition.SameSourceAndDestinationBus));
          // A source number below 1 only counts as an error when its source text was actually
          // given. Leaving both sources blank is allowed.
          _transformerDefaultValidators.Add(new GenieValidator<Transformer>((x) => x.SourceNum1 < 1 && !string.IsNullOrEmpty(x.SourceNum1String), GenieCondition.InvalidSource));
          _transformerDefaultValidators.Add(new GenieValidator<Transformer>((x) => x.SourceNum2 < 1 && !string.IsNullOrEmpty(x.SourceNum2String), GenieCondition.InvalidSource));
          // Setting exactly one of the two source numbers is an error. Sources count as valid only
          // when both are set or both are unset.
          _transformerDefaultValidators.Add(new GenieValidator<Transformer>((x) => x.SourceNum1 < 1 && x.SourceNum2 > 0, GenieCondition.InvalidSource));
          _transformerDefaultValidators.Add(new GenieValidator<Transformer>((x) => x.SourceNum2 < 1 && x.SourceNum1 > 0, GenieCondition.InvalidSource));
        }

        return _transformerDefaultValidators;
      }
    }

    /// <summary>
    /// The default one line creator associated with Transformer Genies.
    /// </summary>
    private static Dictionary<Func<Transformer, bool>, List<OneLineObjectCreator<Transformer>>> TransformerDefaultOLCreators
    {
      get
      {
        // Built once on first read and shared. Choosing between the two keys depends only on
        // SourceNum1 and SourceNum2.
        if (_transformerDefaultOLCreators.Count == 0)
        {
          List<OneLineObjectCreator<Transformer>> xFormerCreator = new List<OneLineObjectCreator<Transformer>>();

          OneLineObjectCreator<Transformer> xFormerXfrm = new OneLineObjectCreator<Transformer>()
          {
            TypeOfGenieToExport = GenieType.Xformer,
            GetActive = new StringGenerator<Transformer>((x) => String.Format("{0}|{1}", x.SourceNum1, x.SourceNum2)),
            GetBus1 = new StringGenerator<Transformer>((x) => x.SourceBus.ToString()),
            GetBus2 = new StringGenerator<Transformer>((x) => x.DestinationBus.ToString()),
            GetID = new StringGenerator<Transformer>((x) => String.Format("{0}|{1}", x.SourceBus, x.DestinationBus))
          };

          xFormerCreator.Add(xFormerXfrm);

          List<OneLineObjectCreator<Transformer>> xFormerNoActive = new List<OneLineObjectCreator<Transformer>>();

          OneLineObjectCreator<Transformer> xFormerNoActiveXfrm = new OneLineObjectCreator<Transformer>()
          {
            TypeOfGenieToExport = GenieType.Xformer,
            GetActive = new StringGenerator<Transformer>((x) => "0|0"),
            GetBus1 = new StringGenerator<Transformer>((x) => x.SourceBus.ToString()),
            GetBus2 = new StringGenerator<Transformer>((x) => x.DestinationBus.ToString()),
            GetID = new StringGenerator<Transformer>((x) => String.Format("{0}|{1}", x.SourceBus, x.DestinationBus))
          };

          xFormerNoActive.Add(xFormerNoActiveXfrm);

          // These two predicates are exact opposites, so every transformer matches exactly one
          // entry and gets one Xformer row. With SourceNum1 = 3, SourceNum2 = 5, SourceBus = 12
          // and DestinationBus = 14, the first entry applies and the row has Active "3|5" and ID
          // "12|14". If either source number is 0 or below, the second entry applies and the row
          // has Active "0|0" and the same ID.
          _transformerDefaultOLCreators.Add((x) => x.SourceNum1 > 0 && x.SourceNum2 > 0, xFormerCreator);
          _transformerDefaultOLCreators.Add((x) => x.SourceNum1 <= 0 || x.SourceNum2 <= 0, xFormerNoActive);
        }

        return _transformerDefaultOLCreators;
      }
    }

    /// <summary>
    /// The default warning conditions.
    /// </summary>
    private static List<GenieCondition> OtherDefaultWarningConditions = new List<GenieCondition>() { GenieCondition.Other };

    /// <summary>
    /// The list of configured Breaker Genies.
    /// </summary>
    private static Dictionary<string, Breaker> _dicBreakers = new Dictionary<string, Breaker>();

    /// <summary>
    /// The list of configured Busbar Genies.
    /// </summary>
    private static Dictionary<string, Busbar> _dicBusbars = new Dictionary<string, Busbar>();

    /// <summary>
    /// The list of configured Meter Genies.
    /// </summary>
    private static Dictionary<string, Meter> _dicMeters = new Dictionary<string, Meter>();

    /// <summary>
    /// The list of configured Source Genies.
    /// </summary>
    private static Dictionary<string, Source> _dicSources = new Dictionary<string, Source>();

    /// <summary>
    /// The list of configured Transformer Genies.
    /// </summary>
    private static Dictionary<string, Transformer> _dicTransformers = new Dictionary<string, Transformer>();

    /// <summary>
    /// The list of configured ATS Genies.
    /// </summary>
    private static Dictionary<string, ATS> _dicATSs = new Dictionary<string, ATS>();

    #endregion Private Properties

    #region Public Methods

    /// <summary>
    /// Clears all known Genie Creations.
    /// </summary>
    public static void Reset()
    {
      // This only removes the defined templates. The lazily built default validators and creators
      // stay cached, and instances already handed out are not affected.
      _dicBreakers.Clear();
      _dicBusbars.Clear();
      _dicMeters.Clear();
      _dicSources.Clear();
      _dicTransformers.Clear();
      _dicATSs.Clear();
    }

    /// <summary>
    /// Retrieves the GenieType based on the name.
    /// </summary>
    /// <param name="identifier">The identifier of the Genie to be retrieved.</param>
    /// <returns>The GenieType that was used in creating this type of Genie.</returns>
    public static GenieType GetGenieType(String identifier)
    {
      // Returns None for a null or empty identifier instead of throwing.
      if (String.IsNullOrEmpty(identifier))
      {
        return GenieType.None;
      }

      // Every Define method stores keys upper-cased, so lookups ignore case. The kinds live in
      // separate dictionaries, so one identifier can be defined as more than one kind. The checks
      // run in this order and the first match wins, which means Breaker is reported before Busbar,
      // Meter, Source, Xformer and ATS.
      identifier = identifier.ToUpperInvariant();

      if (_dicBreakers.ContainsKey(identifier))
      {
        return GenieType.Breaker;
      }

      if (_dicBusbars.ContainsKey(identifier))
      {
        return GenieType.Busbar;
      }

      if (_dicMeters.ContainsKey(identifier))
      {
        return GenieType.Meter;
      }

      if (_dicSources.ContainsKey(identifier))
      {
        return GenieType.Source;
      }

      if (_dicTransformers.ContainsKey(identifier))
      {
        return GenieType.Xformer;
      }

      if (_dicATSs.ContainsKey(identifier))
      {
        return GenieType.ATS;
      }

      return GenieType.None;
    }

    /// <summary>
    /// Defines information and functionality to determine which Genies are Automatic Transfer Switches.
    /// </summary>
    /// <param name="genieInfo">Contains identifier information for the ATS Genie being referenced.</param>
    /// <param name="useDefaultConditions">Flags to use the default Genie Conditions.</param>
    /// <param name="errorConditions">The conditions that are considered errors for ATS Genies.</param>
    /// <param name="warningConditions">The conditions that are considered warnings for ATS genies.</param>
    /// <param name="defaultState">No conditions, but rules are broken. Valid options State.Valid and State.Warning</param>
    /// <param name="useDefaultValidators">Flags to use the default validators when creating ATS genies.</param>
    /// <param name="validators">The validators that will determine if ATS genies should be conditions error or warning conditions.</param>
    /// <param name="useDefaultCreators">Flags to use the default creators when creating ATS genies.</param>
    /// <param name="oneLineCreators">Contains information on which conditions to create non-error Genies in One Line Export, pass null for default conditions.</param>
    /// <param name="active1">Delegate to generate information to define the "Active" column in the OneLine file for the first Breaker in the ATS.</param>
    /// <param name="active2">Delegate to generate information to define the "Active" column in the OneLine file for the second Breaker in the ATS.</param>
    /// <param name="commentGenerator">Delegate to generate a comment to create for this ATS if any errors.</param>
    /// <returns>True if the Genie has been generated correctly, false everywhere else.</returns>
    public static Boolean DefineATS(GenericGenieInformation genieInfo, Boolean useDefaultConditions, List<GenieCondition> errorConditions, List<GenieCondition> warningConditions, GenieState defaultState, Boolean useDefaultValidators, List<GenieValidator<ATS>> validators, Boolean useDefaultCreators, Dictionary<Func<ATS, Boolean>, List<OneLineObjectCreator<ATS>>> oneLineCreators, StringGenerator<ATS> active1, StringGenerator<ATS> active2, StringGenerator<ATS> commentGenerator)
    {
      // Any missing required field or delegate returns false without throwing and without
      // registering anything. An ATS needs two IDs, three nodes and both active delegates.
      // commentGenerator is not checked and may be null.
      if (genieInfo == null)
      {
        return false;
      }

      if (String.IsNullOrEmpty(genieInfo.Identifier))
      {
        return false;
      }

      if (String.IsNullOrEmpty(genieInfo.ID))
      {
        return false;
      }

      if (String.IsNullOrEmpty(genieInfo.ID2))
      {
        return false;
      }

      if (String.IsNullOrEmpty(genieInfo.Node1))
      {
        return false;
      }

      if (String.IsNullOrEmpty(genieInfo.Node2))
      {
        return false;
      }

      if (String.IsNullOrEmpty(genieInfo.Node3))
      {
        return false;
      }

      if (active1 == null)
      {
        return false;
      }

      if (active2 == null)
      {
        return false;
      }

      // This upper-cases the caller's GenericGenieInformation in place, before the duplicate
      // check, so "ats1" and "ATS1" collide. The same happens in every Define method.
      genieInfo.Identifier = genieInfo.Identifier.ToUpperInvariant();

      // A repeated identifier is refused and the first definition is kept.
      if (_dicATSs.ContainsKey(genieInfo.Identifier))
      {
        return false;
      }

      // The default flag overrides whatever defaultState and condition lists were passed in, and
      // the state becomes Warning. The null checks below therefore only reject nulls when the
      // defaults are off.
      if (useDefaultConditions)
      {
        defaultState = GenieState.Warning;

        errorConditions = GenieCreator.ATSDefaultErrorConditions;
        warningConditions = GenieCreator.OtherDefaultWarningConditions;
      }

      if (errorConditions == null)
      {
        return false;
      }

      if (warningConditions == null)
      {
        return false;
      }

      // The creator and validator defaults are chosen independently of the condition defaults, so
      // the three flags can be mixed.
      if (useDefaultCreators)
      {
        oneLineCreators = GenieCreator.ATSDefaultOLCreators;
      }

      if (oneLineCreators == null)
      {
        return false;
      }

      if (useDefaultValidators)
      {
        validators = GenieCreator.ATSDefaultValidators;
      }

      if (validators == null)
      {
        return false;
      }

      // Construction happens only after every check has passed. The registration comes last, so a
      // call that returns false never leaves an entry behind.
      ATS genie = new ATS(genieInfo.ID, genieInfo.ID2, genieInfo.Node1, genieInfo.Node2, genieInfo.Node3, defaultState, active1, active2, commentGenerator);

      // The default lists are shared objects. They are read here, and a genie that modified what
      // it was given would affect every genie defined from the defaults.
      errorConditions.ForEach((x) => genie.SetErrorCondition(x));
      warningConditions.ForEach((x) => genie.SetWarningCondition(x));
      validators.ForEach((x) => genie.AddValidator(x));

      // Each predicate key is registered together with its whole creator list. For defaults, this
      // is the same cached dictionary used by every ATS.
      foreach (KeyValuePair<Func<ATS, Boolean>, List<OneLineObjectCreator<ATS>>> thisCreator in oneLineCreators)
      {
        genie.AddOneLineCreator(thisCreator.Key, thisCreator.Value);
      }

      _dicATSs.Add(genieInfo.Identifier, genie);

      return true;
    }

    /// <summary>
    /// Defines information and functionality to determine which Genies are Breakers.
    /// </summary>
    /// <param name="genieInfo">Contains identifier information for the Circuit Breaker Genie being referenced.</param>
    /// <param name="useDefaultConditions">Flags to use the default Genie Conditions.</param>
    /// <param name="errorConditions">The conditions that are considered errors for Circuit Breaker Genies.</param>
    /// <param name="warningConditions">The conditions that are considered warnings for Circuit Breaker genies.</param>
    /// <param name="defaultState">No conditions, but rules are broken. Valid options State.Valid and State.Warning</param>
    /// <param name="useDefaultValidators">Flags to use the default validators when creating Circuit Breaker genies.</param>
    /// <param name="validators">The validators that will determine if Circuit Breaker genies should be conditions error or warning conditions.</param>
    /// <param name="useDefaultCreators">Flags to use the default creators when creating Circuit Breaker genies.</param>
    /// <param name="oneLineCreators">Contains information on which conditions to create non-error Genies in One Line Export, pass null for default conditions.</param>
    /// <param name="active">Delegate to generate information to define the "Active" column in the OneLine file for this Circuit Breaker.</param>
    /// <param name="commentGenerator">Delegate to generate a comment to create for this Circuit Breaker if any errors.</param>
    /// <returns>True if the Genie has been generated correctly, false everywhere else.</returns>
    public static Boolean DefineBreaker(GenericGenieInformation genieInfo, Boolean useDefaultConditions, List<GenieCondition> errorConditions, List<GenieCondition> warningConditions, GenieState defaultState, Boolean useDefaultValidators, List<GenieValidator<Breaker>> validators, Boolean useDefaultCreators, Dictionary<Func<Breaker, Boolean>, List<OneLineObjectCreator<Breaker>>> oneLineCreators, StringGenerator<Breaker> active, StringGenerator<Breaker> commentGenerator)
    {
      // Any missing required field returns false and nothing is registered. A breaker needs an ID,
      // two nodes, Equip and an active delegate. commentGenerator may be null.
      if (genieInfo == null)
      {
        return false;
      }

      if (String.IsNullOrEmpty(genieInfo.Identifier))
      {
        return false;
      }

      if (String.IsNullOrEmpty(genieInfo.ID))
      {
        return false;
      }
      
      if (String.IsNullOrEmpty(genieInfo.Node1))
      {
        return false;
      }
      
      if (String.IsNullOrEmpty(genieInfo.Node2))
      {
        return false;
      }
      
      if (String.IsNullOrEmpty(genieInfo.Equip))
      {
        return false;
      }

      if (active == null)
      {
        return false;
      }

      genieInfo.Identifier = genieInfo.Identifier.ToUpperInvariant();

      if (_dicBreakers.ContainsKey(genieInfo.Identifier))
      {
        return false;
      }

      if (useDefaultConditions)
      {
        defaultState = GenieState.Warning;

        errorConditions = GenieCreator.BreakerDefaultErrorConditions;
        warningConditions = GenieCreator.OtherDefaultWarningConditions;
      }

      if (errorConditions == null)
      {
        return false;
      }

      if (warningConditions == null)
      {
        return false;
      }

      if (useDefaultCreators)
      {
        oneLineCreators = GenieCreator.BreakerDefaultOLCreators;
      }

      if (oneLineCreators == null)
      {
        return false;
      }

      if (useDefaultValidators)
      {
        validators = GenieCreator.BreakerDefaultValidators;
      }

      if (validators == null)
      {
        return false;
      }

      Breaker genie = new Breaker(genieInfo.ID, genieInfo.Equip, genieInfo.Node1, genieInfo.Node2, defaultState, active, commentGenerator);

      errorConditions.ForEach((x) => genie.SetErrorCondition(x));
      warningConditions.ForEach((x) => genie.SetWarningCondition(x));
      validators.ForEach((x) => genie.AddValidator(x));

      foreach (KeyValuePair<Func<Breaker, Boolean>, List<OneLineObjectCreator<Breaker>>> thisCreator in oneLineCreators)
      {
        genie.AddOneLineCreator(thisCreator.Key, thisCreator.Value);
      }

      _dicBreakers.Add(genieInfo.Identifier, genie);

      return true;
    }

    /// <summary>
    /// Defines information and functionality to determine which Genies are Busbars.
    /// </summary>
    /// <param name="genieInfo">Contains identifier information for the Busbar Genie being referenced.</param>
    /// <param name="useDefaultConditions">Flags to use the default Genie Conditions.</param>
    /// <param name="errorConditions">The conditions that are considered errors for Busbar Genies.</param>
    /// <param name="warningConditions">The conditions that are considered warnings for Busbar Genies.</param>
    /// <param name="defaultState">No conditions, but rules are broken. Valid options State.Valid and State.Warning</param>
    /// <param name="useDefaultValidators">Flags to use the default validators when creating Busbar Genies.</param>
    /// <param name="validators">The validators that will determine if Busbar Genies should be conditions error or warning conditions.</param>
    /// <param name="useDefaultCreators">Flags to use the default creators when creating Busbar genies.</param>
    /// <param name="oneLineCreators">Contains information on which conditions to create non-error Genies in One Line Export, pass null for default conditions.</param>
    /// <param name="commentGenerator">Delegate to generate a comment to create for this Busbar if any errors.</param>
    /// <returns>True if the Genie has been generated correctly, false everywhere else.</returns>
    public static Boolean DefineBusbar(GenericGenieInformation genieInfo, Boolean useDefaultConditions, List<GenieCondition> errorConditions, List<GenieCondition> warningConditions, GenieState defaultState, Boolean useDefaultValidators, List<GenieValidator<Busbar>> validators, Boolean useDefaultCreators, Dictionary<Func<Busbar, Boolean>, List<OneLineObjectCreator<Busbar>>> oneLineCreators, StringGenerator<Busbar> commentGenerator)
    {
      // A busbar needs only Identifier and ID. Active is passed through unchecked, and
      // commentGenerator may be null.
      if (genieInfo == null)
      {
        return false;
      }

      if (String.IsNullOrEmpty(genieInfo.Identifier))
      {
        return false;
      }

      if (String.IsNullOrEmpty(genieInfo.ID))
      {
        return false;
      }

      genieInfo.Identifier = genieInfo.Identifier.ToUpperInvariant();

      if (_dicBusbars.ContainsKey(genieInfo.Identifier))
      {
        return false;
      }

      if (useDefaultConditions)
      {
        defaultState = GenieState.Warning;

        errorConditions = GenieCreator.BusbarDefaultErrorConditions;
        warningConditions = GenieCreator.OtherDefaultWarningConditions;
      }

      if (errorConditions == null)
      {
        return false;
      }

      if (warningConditions == null)
      {
        return false;
      }

      if (useDefaultCreators)
      {
        // There are no built-in Busbar creators. With the defaults, a new empty dictionary is
        // used, so busbars contribute no one line rows unless the caller passes its own creators.
        // This keeps the null check below from rejecting the default case.
        oneLineCreators = new Dictionary<Func<Busbar, Boolean>, List<OneLineObjectCreator<Busbar>>>();
      }

      if (oneLineCreators == null)
      {
        return false;
      }

      if (useDefaultValidators)
      {
        validators = GenieCreator.BusbarDefaultValidators;
      }

      if (validators == null)
      {
        return false;
      }

      Busbar genie = new Busbar(genieInfo.ID, genieInfo.Active, defaultState, commentGenerator);

      errorConditions.ForEach((x) => genie.SetErrorCondition(x));
      warningConditions.ForEach((x) => genie.SetWarningCondition(x));
      validators.ForEach((x) => genie.AddValidator(x));

      foreach (KeyValuePair<Func<Busbar, Boolean>, List<OneLineObjectCreator<Busbar>>> thisCreator in oneLineCreators)
      {
        genie.AddOneLineCreator(thisCreator.Key, thisCreator.Value);
      }

      _dicBusbars.Add(genieInfo.Identifier, genie);

      return true;
    }

    /// <summary>
    /// Defines information and functionality to determine which Genies are Meters.
    /// </summary>
    /// <param name="genieInfo">Contains identifier information for the Meter Genie being referenced.</param>
    /// <param name="useDefaultConditions">Flags to use the default Genie Conditions.</param>
    /// <param name="errorConditions">The conditions that are considered errors for Meter Genies.</param>
    /// <param name="warningConditions">The conditions that are considered warnings for meter genies.</param>
    /// <param name="defaultState">No conditions, but rules are broken. Valid options State.Valid and State.Warning</param>
    /// <param name="useDefaultValidators">Flags to use the default validators when creating meter genies.</param>
    /// <param name="validators">The validators that will determine if meter genies should be conditions error or warning conditions.</param>
    /// <param name="useDefaultCreators">Flags to use the default creators when creating meter genies.</param>
    /// <param name="oneLineCreators">Contains information on which conditions to create non-error Genies in One Line Export, pass null for default conditions.</param>
    /// <param name="active">Delegate to generate information to define the "Active" column in the OneLine file for this Meter.</param>
    /// <param name="commentGenerator">Delegate to generate a comment to create for this Meter if any errors.</param>
    /// <returns>True if the Genie has been generated correctly, false everywhere else.</returns>
    public static Boolean DefineMeter(GenericGenieInformation genieInfo, Boolean useDefaultConditions, List<GenieCondition> errorConditions, List<GenieCondition> warningConditions, GenieState defaultState, Boolean useDefaultValidators, List<GenieValidator<Meter>> validators, Boolean useDefaultCreators, Dictionary<Func<Meter, Boolean>, List<OneLineObjectCreator<Meter>>> oneLineCreators, StringGenerator<Meter> active, StringGenerator<Meter> commentGenerator)
    {
      // A meter also requires a non-empty Active field. This is unlike a busbar, where Active is
      // passed through unchecked.
      if (genieInfo == null)
      {
        return false;
      }

      if (String.IsNullOrEmpty(genieInfo.Identifier))
      {
        return false;
      }

      if (String.IsNullOrEmpty(genieInfo.ID))
      {
        return false;
      }
      
      if (String.IsNullOrEmpty(genieInfo.Node1))
      {
        return false;
      }

      if (String.IsNullOrEmpty(genieInfo.Active))
      {
        return false;
      }

      if (String.IsNullOrEmpty(genieInfo.Equip))
      {
        return false;
      }

      if (active == null)
      {
        return false;
      }

      genieInfo.Identifier = genieInfo.Identifier.ToUpperInvariant();

      if (_dicMeters.ContainsKey(genieInfo.Identifier))
      {
        return false;
      }

      if (useDefaultConditions)
      {
        defaultState = GenieState.Warning;

        errorConditions = GenieCreator.MeterDefaultErrorConditions;
        warningConditions = GenieCreator.MeterDefaultWarningConditions;
      }

      if (errorConditions == null)
      {
        return false;
      }

      if (warningConditions == null)
      {
        return false;
      }

      if (useDefaultCreators)
      {
        oneLineCreators = GenieCreator.MeterDefaultOLCreators;
      }

      if (oneLineCreators == null)
      {
        return false;
      }

      if (useDefaultValidators)
      {
        validators = GenieCreator.MeterDefaultValidators;
      }

      if (validators == null)
      {
        return false;
      }

      Meter genie = new Meter(genieInfo.ID, genieInfo.Equip, genieInfo.Node1, genieInfo.Active, defaultState, active, commentGenerator);

      errorConditions.ForEach((x) => genie.SetErrorCondition(x));
      warningConditions.ForEach((x) => genie.SetWarningCondition(x));
      validators.ForEach((x) => genie.AddValidator(x));

      foreach (KeyValuePair<Func<Meter, Boolean>, List<OneLineObjectCreator<Meter>>> thisCreator in oneLineCreators)
      {
        genie.AddOneLineCreator(thisCreator.Key, thisCreator.Value);
      }

      _dicMeters.Add(genieInfo.Identifier, genie);

      return true;
    }

    /// <summary>
    /// Defines information and functionality to determine which Genies are Sources.
    /// </summary>
    /// <param name="genieInfo">Contains identifier information for the Source Genie being referenced.</param>
    /// <param name="useDefaultConditions">Flags to use the default Genie Conditions.</param>
    /// <param name="errorConditions">The conditions that are considered errors for Source Genies.</param>
    /// <param name="warningConditions">The conditions that are considered warnings for source genies.</param>
    /// <param name="defaultState">No conditions, but rules are broken. Valid options State.Valid and State.Warning</param>
    /// <param name="useDefaultValidators">Flags to use the default validators when creating source genies.</param>
    /// <param name="validators">The validators that will determine if source genies should be conditions error or warning conditions.</param>
    /// <param name="useDefaultCreators">Flags to use the default creators when creating source genies.</param>
    /// <param name="oneLineCreators">Contains information on which conditions to create non-error Genies in One Line Export, pass null for default conditions.</param>
    /// <param name="active">Delegate to generate information to define the "Active" column in the OneLine file for this Source.</param>
    /// <param name="commentGenerator">Delegate to generate a comment to create for this Source if any errors.</param>
    /// <returns>True if the Genie has been generated correctly, false everywhere else.</returns>
    public static Boolean DefineSource(GenericGenieInformation genieInfo,  Boolean useDefaultConditions, List<GenieCondition> errorConditions, List<GenieCondition> warningConditions, GenieState defaultState, Boolean useDefaultValidators, List<GenieValidator<Source>> validators, Boolean useDefaultCreators, Dictionary<Func<Source, Boolean>, List<OneLineObjectCreator<Source>>> oneLineCreators, StringGenerator<Source> active, StringGenerator<Source> commentGenerator)
    {
      // A source needs an ID, Node1, Active and an active delegate. commentGenerator may be null.
      if (genieInfo == null)
      {
        return false;
      }

      if (String.IsNullOrEmpty(genieInfo.Identifier))
      {
        return false;
      }

      if (String.IsNullOrEmpty(genieInfo.ID))
      {
        return false;
      }
      
      if (String.IsNullOrEmpty(genieInfo.Node1))
      {
        return false;
      }
      
      if (String.IsNullOrEmpty(genieInfo.Active))
      {
        return false;
      }

      if (active == null)
      {
        return false;
      }

      genieInfo.Identifier = genieInfo.Identifier.ToUpperInvariant();

      if (_dicSources.ContainsKey(genieInfo.Identifier))
      {
        return false;
      }

      if (useDefaultConditions)
      {
        defaultState = GenieState.Warning;

        errorConditions = GenieCreator.SourceDefaultErrorConditions;
        warningConditions = GenieCreator.SourceDefaultWarningConditions;
      }

      if (errorConditions == null)
      {
        return false;
      }

      if (warningConditions == null)
      {
        return false;
      }

      if (useDefaultCreators)
      {
        oneLineCreators = GenieCreator.SourceDefaultOLCreators;
      }

      if (oneLineCreators == null)
      {
        return false;
      }

      if (useDefaultValidators)
      {
        validators = GenieCreator.SourceDefaultValidators;
      }

      if (validators == null)
      {
        return false;
      }

      Source genie = new Source(genieInfo.ID, genieInfo.Node1, genieInfo.Active, defaultState, active, commentGenerator);

      errorConditions.ForEach((x) => genie.SetErrorCondition(x));
      warningConditions.ForEach((x) => genie.SetWarningCondition(x));
      validators.ForEach((x) => genie.AddValidator(x));

      foreach (KeyValuePair<Func<Source, Boolean>, List<OneLineObjectCreator<Source>>> thisCreator in oneLineCreators)
      {
        genie.AddOneLineCreator(thisCreator.Key, thisCreator.Value);
      }

      _dicSources.Add(genieInfo.Identifier, genie);

      return true;
    }

    /// <summary>
    /// Defines information and functionality to determine which Genies are transformers.
    /// </summary>
    /// <param name="genieInfo">Contains identifier information for the Transformer Genie being referenced.</param>
    /// <param name="useDefaultConditions">Flags to use the default Genie Conditions.</param>
    /// <param name="errorConditions">The conditions that are considered errors for Transformer Genies.</param>
    /// <param name="warningConditions">The conditions that are considered warnings for transformer genies.</param>
    /// <param name="defaultState">No conditions, but rules are broken. Valid options State.Valid and State.Warning</param>
    /// <param name="useDefaultValidators">Flags to use the default validators when creating transformer genies.</param>
    /// <param name="validators">The validators that will determine if transformer genies should be conditions error or warning conditions.</param>
    /// <param name="useDefaultCreators">Flags to use the default creators when creating transformer genies.</param>
    /// <param name="oneLineCreators">Contains information on which conditions to create non-error Genies in One Line Export, pass null for default conditions.</param>
    /// <param name="commentGenerator">Delegate to generate a comment to create for this Transformer if any errors.</param>
    /// <returns>True if the Genie has been generated correctly, false everywhere else.</returns>
    public static Boolean DefineTransformer(GenericGenieInformation genieInfo, Boolean useDefaultConditions, List<GenieCondition> errorConditions, List<GenieCondition> warningConditions, GenieState defaultState, Boolean useDefaultValidators, List<GenieValidator<Transformer>> validators, Boolean useDefaultCreators, Dictionary<Func<Transformer, Boolean>, List<OneLineObjectCreator<Transformer>>> oneLineCreators, StringGenerator<Transformer> commentGenerator)
    {
      // A transformer takes no active delegate. Its Active column comes only from the creators,
      // for example "3|5" or "0|0".
      if (genieInfo == null)
      {
        return false;
      }

      if (String.IsNullOrEmpty(genieInfo.Identifier))
      {
        return false;
      }

      if (String.IsNullOrEmpty(genieInfo.ID))
      {
        return false;
      }

      if (String.IsNullOrEmpty(genieInfo.ID2))
      {
        return false;
      }

      if (String.IsNullOrEmpty(genieInfo.Node1))
      {
        return false;
      }

      if (String.IsNullOrEmpty(genieInfo.Node2))
      {
        return false;
      }

      genieInfo.Identifier = genieInfo.Identifier.ToUpperInvariant();

      if (_dicTransformers.ContainsKey(genieInfo.Identifier))
      {
        return false;
      }

      if (useDefaultConditions)
      {
        defaultState = GenieState.Warning;

        errorConditions = GenieCreator.TransformerDefaultErrorConditions;
        warningConditions = GenieCreator.OtherDefaultWarningConditions;
      }

      if (errorConditions == null)
      {
        return false;
      }

      if (warningConditions == null)
      {
        return false;
      }

      if (useDefaultCreators)
      {
        oneLineCreators = GenieCreator.TransformerDefaultOLCreators;
      }

      if (oneLineCreators == null)
      {
        return false;
      }

      if (useDefaultValidators)
      {
        validators = GenieCreator.TransformerDefaultValidators;
      }

      if (validators == null)
      {
        return false;
      }

      // Construction and registration happen only after every check has passed, so a false result
      // leaves the registry unchanged.
      Transformer genie = new Transformer(genieInfo.ID, genieInfo.ID2, genieInfo.Node1, genieInfo.Node2, defaultState, commentGenerator);

      errorConditions.ForEach((x) => genie.SetErrorCondition(x));
      warningConditions.ForEach((x) => genie.SetWarningCondition(x));
      validators.ForEach((x) => genie.AddValidator(x));

      foreach (KeyValuePair<Func<Transformer, Boolean>, List<OneLineObjectCreator<Transformer>>> thisCreator in oneLineCreators)
      {
        genie.AddOneLineCreator(thisCreator.Key, thisCreator.Value);
      }

      _dicTransformers.Add(genieInfo.Identifier, genie);

      return true;
    }

    /// <summary>
    /// Creates an ATS interface based on a defined configuration.
    /// </summary>
    /// <param name="id">The ID of the ATS being created.</param>
    /// <returns>The created ATS interface.</returns>
    public static ATS CreateATSInstance(String id)
    {
      // Returns null rather than throwing when the id is empty or has not been defined. Callers
      // must check for null.
      if (String.IsNullOrEmpty(id))
      {
        return null;
      }

      id = id.ToUpperInvariant();

      if (!_dicATSs.ContainsKey(id))
      {
        return null;
      }

      // Each call hands out a clone of the registered template, so the template stays as it was
      // defined and can be handed out again. The identifier is upper-cased first, matching the key
      // stored by DefineATS.
      return (ATS) _dicATSs[id].Clone();
    }

    /// <summary>
    /// Creates a Circuit Breaker interface based on a defined configuration.
    /// </summary>
    /// <param name="id">The ID of the Circuit Breaker being created.</param>
    /// <returns>The created Circuit Breaker interface.</returns>
    public static Breaker CreateBreakerInstance(String id)
    {
      if (String.IsNullOrEmpty(id))
      {
        return null;
      }

      id = id.ToUpperInvariant();

      if (!_dicBreakers.ContainsKey(id))
      {
        return null;
      }

      // Each call returns a new clone, and the registered template itself is never returned.
      return (Breaker) _dicBreakers[id].Clone();
    }

    /// <summary>
    /// Creates a Busbar interface based on a defined configuration.
    /// </summary>
    /// <param name="id">The ID of the Busbar being created.</param>
    /// <returns>The created Busbar Interface.</returns>
    public static Busbar CreateBusbarInstance(String id)
    {
      if (String.IsNullOrEmpty(id))
      {
        return null;
      }

      id = id.ToUpperInvariant();

      if (!_dicBusbars.ContainsKey(id))
      {
        return null;
      }

      return (Busbar) _dicBusbars[id].Clone();
    }

    /// <summary>
    /// Creates a Meter interface based on a defined configuration.
    /// </summary>
    /// <param name="id">The ID of the Meter being created.</param>
    /// <returns>The created Meter Interface.</returns>
    public static Meter CreateMeterInstance(String id)
    {
      if (String.IsNullOrEmpty(id))
      {
        return null;
      }

      id = id.ToUpperInvariant();

      if (!_dicMeters.ContainsKey(id))
      {
        return null;
      }

      return (Meter) _dicMeters[id].Clone();
    }

    /// <summary>
    /// Creates a Source interface based on a defined configuration.
    /// </summary>
    /// <param name="id">The ID of the Source being created.</param>
    /// <returns>The created Source Interface.</returns>
    public static Source CreateSourceInstance(String id)
    {
      if (String.IsNullOrEmpty(id))
      {
        return null;
      }

      id = id.ToUpperInvariant();

      if (!_dicSources.ContainsKey(id))
      {
        return null;
      }

      return (Source) _dicSources[id].Clone();
    }

    /// <summary>
    /// Creates a Transformer interface based on a defined configuration.
    /// </summary>
    /// <param name="id">The ID of the Transformer being created.</param>
    /// <returns>The created Transformer Interface.</returns>
    public static Transformer CreateTransformerInstance(String id)
    {
      if (String.IsNullOrEmpty(id))
      {
        return null;
      }

      id = id.ToUpperInvariant();

      if (!_dicTransformers.ContainsKey(id))
      {
        return null;
      }

      return (Transformer) _dicTransformers[id].Clone();
    }

    #endregion Public Methods
  }
}
