/*
 * Models a transformer item with a source and a destination busbar number plus two source numbers,
 * each read from a setting named by a configurable key. SetProperty keeps every raw value through
 * the base class and parses the four numbers. Validate refills Conditions from the registered
 * validators, and CreateOneLineObjects produces output only while IsValid is not Error.
 * GetPropertiesToSet writes back only the positive numbers. GetPropertiesToDisplay lists the
 * parsed texts ahead of any remaining raw settings. Clone resets all values but shares the
 * configuration objects with its source.
 */
using System;
using System.Collections.Generic;
using System.Linq;
namespace OneLineConfig.Business
{
  public class Transformer : ABasicProperties
  {
    /// <summary>
    /// These default key names are overwritten by the constructor, which assigns all four from its
    /// arguments.
    /// </summary>
    public readonly string SourceNumber1Key = "SimSrcNum";
    public readonly string SourceNumber2Key = "SimSrcNum2";
    public readonly string SourceBusbarNumberKey = "SrcBusbarNum";
    public readonly string DestinationBusbarNumberKey = "DestBusbarNum";
    private StringGenerator<Transformer> CommentGenerator { get; set; }
    private List<GenieValidator<Transformer>> validators = new List<GenieValidator<Transformer>>();
    /// <summary>
    /// Maps a predicate to the creators that run when it matches. An equal delegate passed again to
    /// AddOneLineCreator extends its existing list.
    /// </summary>
    private Dictionary<Func<Transformer, bool>, List<OneLineObjectCreator<Transformer>>> oneLineCreators = new Dictionary<Func<Transformer, bool>, List<OneLineObjectCreator<Transformer>>>();
    /// <summary>
    /// id and id2 become the keys for the two source numbers, and node1 and node2 become the source
    /// and destination busbar keys. Every parsed number starts at -1, meaning unset.
    /// </summary>
    public Transformer(string id, string id2, string node1, string node2, GenieState defaultGenieState, StringGenerator<Transformer> commentGenerator)
    {
      this.SourceBus = -1;
      this.DestinationBus = -1;
      this.SourceNum1 = -1;
      this.SourceNum2 = -1;
      this.SourceNum1String = string.Empty;
      this.SourceNum2String = string.Empty;
      this.SourceBusString = string.Empty;
      this.DestinationBusString = string.Empty;
      this.SourceNumber1Key = id;
      this.SourceNumber2Key = id2;
      this.SourceBusbarNumberKey = node1;
      this.DestinationBusbarNumberKey = node2;
      this.DefaultGenieState = defaultGenieState;
      if (commentGenerator == null)
      {
        CommentGenerator = new StringGenerator<Transformer>(x => string.Empty);
      }
      else
      {
        CommentGenerator = commentGenerator;
      }
    }
    /// <summary>
    /// Numbers and texts are reset rather than copied. The validators, creator groups, condition
    /// sets and comment generator are shared instances, so later additions to either object affect
    /// both.
    /// </summary>
    private Transformer(Transformer source)
      : base(source)
    {
      this.SourceBus = -1;
      this.DestinationBus = -1;
      this.SourceNum1 = -1;
      this.SourceNum2 = -1;
      this.SourceNum1String = string.Empty;
      this.SourceNum2String = string.Empty;
      this.SourceBusString = string.Empty;
      this.DestinationBusString = string.Empty;
      this.SourceNumber1Key = source.SourceNumber1Key;
      this.SourceNumber2Key = source.SourceNumber2Key;
      this.SourceBusbarNumberKey = source.SourceBusbarNumberKey;
      this.DestinationBusbarNumberKey = source.DestinationBusbarNumberKey;
      this.DefaultGenieState = source.DefaultGenieState;
      this.lstErrorConditions = source.lstErrorConditions;
      this.lstWarningConditions = source.lstWarningConditions;
      this.validators = source.validators;
      this.oneLineCreators = source.oneLineCreators;
      this.CommentGenerator = source.CommentGenerator;
    }
    public override ABasicProperties Clone()
    {
      return new Transformer(this);
    }
    internal void AddValidator(GenieValidator<Transformer> validator)
    {
      validators.Add(validator);
    }
    internal void AddOneLineCreator(Func<Transformer, bool> cond, List<OneLineObjectCreator<Transformer>> creators)
    {
      if(!oneLineCreators.ContainsKey(cond))
      {
        oneLineCreators.Add(cond, new List<OneLineObjectCreator<Transformer>>());
      }
      oneLineCreators[cond].AddRange(creators);
    }
    /// <summary>
    /// A value of -1 means unset or unparsable. GetPropertiesToSet skips anything not greater than
    /// zero.
    /// </summary>
    public int SourceNum1 { get; set; }
    public int SourceNum2 { get; set; }
    public int SourceBus { get; set; }
    public int DestinationBus { get; set; }
    /// <summary>
    /// These hold the trimmed raw text even when parsing fails, so the display shows what was
    /// entered.
    /// </summary>
    public string SourceNum1String { get; set; }
    public string SourceNum2String { get; set; }
    public string SourceBusString { get; set; }
    public string DestinationBusString { get; set; }
    public override GenieType TypeOfGenie
    {
      get { return GenieType.Xformer; }
    }
    public override string Comment
    {
      get { return CommentGenerator.FormatString(this); }
    }
    /// <summary>
    /// The two source-number keys treat an empty value as success. The two busbar keys do not,
    /// because int.TryParse fails on an empty string, which sets the number to -1 and returns
    /// false. Any other key returns false, though the base call has already stored it.
    /// </summary>
    public override bool SetProperty(string name, string value)
    {
      base.SetProperty(name, value);
      if (string.IsNullOrEmpty(value)) { value = string.Empty; }
      value = value.Trim();
      int parsed;
      if (name == SourceNumber1Key)
      {        
        SourceNum1String = value;
        // An empty value returns true and leaves SourceNum1 untouched. After an earlier "5",
        // setting "" keeps SourceNum1 at 5 while SourceNum1String becomes empty.
        if (string.IsNullOrEmpty(value))
          return true;
        if (int.TryParse(value, out parsed))
        {
          SourceNum1 = parsed;
          return true;
        }
        else
        {
          // Unparsable text such as "x" resets the number to -1 and reports failure, but the text
          // is still kept for display.
          SourceNum1 = -1;
          return false;
        }
      }
      else if (name == SourceNumber2Key)
      {        
        SourceNum2String = value;
        // This follows the same empty-value rule as the first source number, so SourceNum2 keeps
        // its earlier value when the text is blank.
        if (string.IsNullOrEmpty(value))
          return true;
        if (int.TryParse(value, out parsed))
        {
          SourceNum2 = parsed;
          return true;
        }
        else
        {
          SourceNum2 = -1;
          return false;
        }
      }
      else if (name == SourceBusbarNumberKey)
      {        
        SourceBusString = value;
        // There is no empty-value shortcut here, so a blank source busbar resets SourceBus to -1
        // and returns false.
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
        // The destination busbar follows the same rule as the source busbar. For example, " 7 "
        // gives DestinationBus 7, and "" gives -1 with false.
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
      else
        return false;
    }
    public override List<OneLineCSVObject> CreateOneLineObjects()
    {
      List<OneLineCSVObject> createdObjects = new List<OneLineCSVObject>();
      // When the state is Error no creators run and the list comes back empty. Warning and Good
      // both let creation proceed.
      if(this.IsValid != GenieState.Error)
      {
        foreach (var creators in oneLineCreators)
        {
          if(creators.Key(this))
          {
            creators.Value.ForEach(x =>
            {
              // Each creator is given this item and the Xformer type. A null result is skipped
              // rather than added.
              OneLineCSVObject createdObject = x.CreateOneLineObject(this, this.TypeOfGenie);
              if(createdObject != null)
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
      // Entries are added in the order source bus, destination bus, first source number, second
      // source number. Two keys configured with the same name would make the second Add throw when
      // both values are positive.
      if (this.SourceBus > 0)
      {
        props.Add(this.SourceBusbarNumberKey, this.SourceBus.ToString());
      }
      if (this.DestinationBus > 0)
      {
        props.Add(this.DestinationBusbarNumberKey, this.DestinationBus.ToString());
      }
      if (this.SourceNum1 > 0)
      {
        props.Add(this.SourceNumber1Key, this.SourceNum1.ToString());
      }
      if (this.SourceNum2 > 0)
      {
        props.Add(this.SourceNumber2Key, this.SourceNum2.ToString());
      }
      return props;
    }
    public override List<DisplayProperties> GetPropertiesToDisplay()
    {
      var result = new List<DisplayProperties>();
      // The ID row joins the two busbar texts with a pipe, for example "3|7", and is "|" when
      // neither is set. The four named rows follow, so their raw AllProperties entries are skipped
      // later.
      result.Add(new DisplayProperties { Key = "ID", Value = this.SourceBusString + "|" + this.DestinationBusString, Advanced = false });
      result.Add(new DisplayProperties { Key = this.SourceBusbarNumberKey, Value = this.SourceBusString, Advanced = false });
      result.Add(new DisplayProperties { Key = this.DestinationBusbarNumberKey, Value = this.DestinationBusString, Advanced = false });
      result.Add(new DisplayProperties { Key = this.SourceNumber1Key, Value = this.SourceNum1String, Advanced = false });
      result.Add(new DisplayProperties { Key = this.SourceNumber2Key, Value = this.SourceNum2String, Advanced = false });
      result.Add(new DisplayProperties { Key = "GenieName", Value = this.GenieName, Advanced = true });
      result.Add(new DisplayProperties { Key = "ANNum", Value = AN_Number.ToString(), Advanced = true });
      //add all properties
      var toRemove = result.Select(x => x.Key);
      // Only the leftover raw settings are added here, each marked as advanced.
      foreach (var prop in this.AllProperties.Where(x => !toRemove.Contains(x.Key)))
        result.Add(new DisplayProperties { Key = prop.Key, Value = prop.Value, Advanced = true });
      return result;
    }
    public override void Validate()
    {
      // Clearing first keeps stale conditions from affecting IsValid. The validators run in the
      // order they were added.
      this.Conditions.Clear();
      this.validators.ForEach(x =>
       {
         if (x.FailCondition(this))
           Conditions.Add(x.Result);
       });
    }
  }
}
