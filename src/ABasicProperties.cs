/*
 * Defines the shared model for configuration items. Each item keeps its raw name/value settings
 * and derives a state from a set of recorded conditions. Subclasses parse settings in SetProperty,
 * fill Conditions in Validate, and read IsValid before producing output. IsValid checks the
 * recorded conditions against the error and warning sets registered through SetErrorCondition and
 * SetWarningCondition. DisplayProperties is one key/value row for listing an item, and rows
 * compare by key alone.
 */
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
namespace OneLineConfig.Business
{
  public abstract class ABasicProperties
  {
    public abstract GenieType TypeOfGenie { get; }
    public abstract string Comment { get; }
    public string PageName { get; set; }
    public short AN_Number { get; set; }
    public string GenieName { get; set; }
    public abstract ABasicProperties Clone();
    public Dictionary<string, string> AllProperties { get; protected set; }
    /// <summary>
    /// The checks run in priority order. No conditions gives Good. Any condition registered as an
    /// error gives Error, even if warnings are also present. Any registered warning gives Warning.
    /// Conditions that are in neither set fall through to DefaultGenieState. For example,
    /// conditions {A, B} with only B registered as a warning gives Warning.
    /// </summary>
    public GenieState IsValid
    {
      get
      {
        if (Conditions.Count == 0) return GenieState.Good;
        else if (Conditions.Any(x => lstErrorConditions.Contains(x))) return GenieState.Error;
        else if (Conditions.Any(x => lstWarningConditions.Contains(x))) return GenieState.Warning;
        return DefaultGenieState;
      }
    }
    
    protected HashSet<GenieCondition> Conditions { get; set; }
    public ReadOnlyCollection<GenieCondition> GenieConditions
    {
      get
      {
        // Builds a new list on each call, so later changes to Conditions do not show up in a list
        // a caller already holds.
        return Conditions.ToList().AsReadOnly();
      }
    }
    protected HashSet<GenieCondition> lstErrorConditions = new HashSet<GenieCondition>();
    protected HashSet<GenieCondition> lstWarningConditions = new HashSet<GenieCondition>();

    /// <summary>
    /// Used only when conditions exist but none is registered as an error or a warning. Subclass
    /// constructors overwrite it.
    /// </summary>
    protected GenieState DefaultGenieState = GenieState.Warning;
    protected ABasicProperties()
    {
      AllProperties = new Dictionary<string, string>();
      Conditions = new HashSet<GenieCondition>();
    }
    /// <summary>
    /// Copies nothing from source beyond running the parameterless constructor, so the clone gets
    /// empty AllProperties and Conditions. Derived copy constructors copy their own fields.
    /// </summary>
    protected ABasicProperties(ABasicProperties source)
      : this()
    {

    }
    internal void SetErrorCondition(GenieCondition cond)
    {
      lstErrorConditions.Add(cond);
    }
    internal void SetWarningCondition(GenieCondition cond)
    {
      lstWarningConditions.Add(cond);
    }
    /// <summary>
    /// Returns false only for a null or empty name. A null value is stored as an empty string,
    /// every value is trimmed, and an existing key is overwritten rather than duplicated.
    /// </summary>
    public virtual bool SetProperty(string name, string value)
    {
      if (string.IsNullOrEmpty(name))
      {
        return false;
      }
      if (string.IsNullOrEmpty(value)) { value = string.Empty; }
      value = value.Trim();
      if(AllProperties.ContainsKey(name))
      {
        this.AllProperties[name] = value;
      }
      else
      {
        this.AllProperties.Add(name, value);
      }
      return true;
    }
    /// <summary>
    /// Conditions is a HashSet, so adding the same condition twice has no effect.
    /// </summary>
    public void SetCondition(GenieCondition condition)
    {
      this.Conditions.Add(condition);
    }
    public abstract List<OneLineCSVObject> CreateOneLineObjects();
    public abstract Dictionary<string, string> GetPropertiesToSet();
    public abstract List<DisplayProperties> GetPropertiesToDisplay();
    public abstract void Validate();   
 }
  /// <summary>
  /// Equality and the hash code use only Key, so two rows with the same key but different Value or
  /// Advanced compare equal. A null Key makes GetHashCode and Equals throw.
  /// </summary>
  public struct DisplayProperties
  {
    public string Key { get; set; }
    public string Value { get; set; }
    public bool Advanced { get; set; }
    public override int GetHashCode()
    {
      return Key.GetHashCode();
    }
    public override bool Equals(object obj)
    {
      if (!(obj is DisplayProperties))
        return false;
      return Equals((DisplayProperties)obj);
    }
    public bool Equals(DisplayProperties other)
    {
      return Key.Equals(other.Key);
    }
    public static bool operator ==(DisplayProperties dp1, DisplayProperties dp2)
    {
      return dp1.Equals(dp2);
    }
    public static bool operator !=(DisplayProperties dp1, DisplayProperties dp2)
    {
      return !dp1.Equals(dp2);
    }
  }
}
