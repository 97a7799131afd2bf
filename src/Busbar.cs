/*
 * Models a busbar item whose number and active flag are read from settings named by configurable
 * keys. SetProperty records every raw value through the base class and parses the busbar number.
 * Validate runs the registered validators to refill Conditions, and IsValid then decides whether
 * CreateOneLineObjects produces anything. Clone starts with empty values but shares the
 * validators, creator groups, condition sets and comment generator with its source.
 */
using System;
using System.Collections.Generic;
using System.Linq;
namespace OneLineConfig.Business
{
  public class Busbar : ABasicProperties
  {
    /// <summary>
    /// These defaults are replaced by the constructor arguments. Readonly fields can be assigned
    /// only in constructors.
    /// </summary>
    public readonly string BusbarNumberKey = "BusbarNum";
    public readonly string ActiveKey = "Active";
    private StringGenerator<Busbar> CommentGenerator { get; set; }
    private List<GenieValidator<Busbar>> validators = new List<GenieValidator<Busbar>>();
    /// <summary>
    /// Groups are keyed by predicate delegate. Adding creators under an equal delegate extends the
    /// existing group, while a separately written lambda starts a new group.
    /// </summary>
    private Dictionary<Func<Busbar, bool>, List<OneLineObjectCreator<Busbar>>> oneLineCreators = new Dictionary<Func<Busbar, bool>, List<OneLineObjectCreator<Busbar>>>();
    /// <summary>
    /// A BusbarNum of -1 marks it as unset. A null commentGenerator is replaced with one that
    /// yields an empty string, so Comment does not fail.
    /// </summary>
    public Busbar(string id, string active, GenieState defaultGenieState, StringGenerator<Busbar> commentGenerator  )
    {
      BusbarNum = -1;
      Active = string.Empty;
      BusbarNumString = string.Empty;
      this.BusbarNumberKey = id;
      this.ActiveKey = active;
      this.DefaultGenieState = defaultGenieState;
      if (commentGenerator == null)
      {
        this.CommentGenerator = new StringGenerator<Busbar>(x => string.Empty);
      }
      else
      {
        this.CommentGenerator = commentGenerator;
      }
    }
    /// <summary>
    /// The lists, dictionary and condition sets are shared by reference, not copied. A validator or
    /// creator added to either the clone or the source is therefore seen by both.
    /// </summary>
    private Busbar(Busbar source)
      : base(source)
    {
      BusbarNum = -1;
      Active = string.Empty;
      BusbarNumString = string.Empty;
      this.BusbarNumberKey = source.BusbarNumberKey;
      this.ActiveKey = source.ActiveKey;
      this.DefaultGenieState = source.DefaultGenieState;
      this.lstErrorConditions = source.lstErrorConditions;
      this.lstWarningConditions = source.lstWarningConditions;
      this.validators = source.validators;
      this.oneLineCreators = source.oneLineCreators;
      this.CommentGenerator = source.CommentGenerator;
    }
    internal void AddValidator(GenieValidator<Busbar> validator)
    {
      validators.Add(validator);
    }
    internal void AddOneLineCreator(Func<Busbar, bool> cond, List<OneLineObjectCreator<Busbar>> creators)
    {
      if (!oneLineCreators.ContainsKey(cond))
      {
        oneLineCreators.Add(cond, new List<OneLineObjectCreator<Busbar>>());
      }
      oneLineCreators[cond].AddRange(creators);
    }
    public override ABasicProperties Clone()
    {
      return new Busbar(this);
    }
    public int BusbarNum { get; set; }
    public string BusbarNumString { get; set; }
    public string Active { get; set; }
    public override GenieType TypeOfGenie
    {
      get { return GenieType.Busbar; }
    }
    public override string Comment
    {
      get { return CommentGenerator.FormatString(this); }
    }
    /// <summary>
    /// The base call stores the trimmed value for any key, but the return value reports only
    /// whether a known key was accepted. For example, " 12 " sets BusbarNumString to "12", sets
    /// BusbarNum to 12 and returns true. The value "abc" sets BusbarNum to -1 and returns false. An
    /// unrecognised key returns false but is still kept in AllProperties.
    /// </summary>
    public override bool SetProperty(string name, string value)
    {
      base.SetProperty(name, value);
      if (string.IsNullOrEmpty(value)) { value = string.Empty; }
      value = value.Trim();
      if (name == BusbarNumberKey)
      {
        BusbarNumString = value;
        int busnumber;
        if (int.TryParse(value, out busnumber))
        {
          BusbarNum = busnumber;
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
        Active = value;
        return true;
      }
      return false;
    }
    /// <summary>
    /// Returns an empty list when the state is Error. Otherwise every group whose predicate matches
    /// runs all its creators in list order, and any creator that returns null adds nothing.
    /// </summary>
    public override List<OneLineCSVObject> CreateOneLineObjects()
    {
      List<OneLineCSVObject> createdObjects = new List<OneLineCSVObject>();
      if (this.IsValid != GenieState.Error)
      {
        foreach (var creators in oneLineCreators)
        {
          if (creators.Key(this))
          {
            creators.Value.ForEach(x =>
            {
              OneLineCSVObject createdObject = x.CreateOneLineObject(this, this.TypeOfGenie);
              if (createdObject != null)
              {
                createdObjects.Add(createdObject);
              }
            });
          }
        }
      }
      return createdObjects;
    }
    public override Dictionary<string, string> GetPropertiesToSet()
    {
      Dictionary<string, string> props = new Dictionary<string, string>();
      // Only a positive number is written, so a busbar number of 0 or -1 gives an empty
      // dictionary. The active value is never included.
      if (this.BusbarNum > 0)
      {
        props.Add(this.BusbarNumberKey, this.BusbarNum.ToString());
      }
      return props;
    }
    public override List<DisplayProperties> GetPropertiesToDisplay()
    {
      var result = new List<DisplayProperties>();
      // The first three rows are fixed. The rows after them come from AllProperties, skipping any
      // key already listed, and are marked advanced.
      result.Add(new DisplayProperties { Key = "ID", Value = this.BusbarNumString, Advanced = false });
      result.Add(new DisplayProperties { Key = "GenieName", Value = this.GenieName, Advanced = true });
      result.Add(new DisplayProperties { Key = "ANNum", Value = AN_Number.ToString(), Advanced = true });
      //add all properties
      var toRemove = result.Select(x => x.Key);
      foreach (var prop in this.AllProperties.Where(x=> !toRemove.Contains(x.Key)))
        result.Add(new DisplayProperties { Key = prop.Key, Value = prop.Value, Advanced = true });
      return result;
    }
    public override void Validate()
    {
      // Clearing first stops conditions from an earlier run from carrying over. Each validator
      // whose FailCondition holds adds its Result.
      this.Conditions.Clear();
      this.validators.ForEach(x =>
      {
        if (x.FailCondition(this))
          Conditions.Add(x.Result);
      });
    }
  }
}
