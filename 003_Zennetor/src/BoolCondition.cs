using Microsoft.Xna.Framework;

namespace Zennetor
{
  /// <summary>
  /// A boolean has no state, it is either true or false
  /// A condition may store state, e.g. if a key is pressed or not
  /// A boolean is one thing that can control a condition.
  /// </summary>
  public class BoolCondition : ICondition, IParametrizable
  {
    /// <summary>
    /// Null until set by the constructor or AddParameter; CheckCondition throws if neither ran.
    /// </summary>
    BoolProperty boolProperty;
    public BoolCondition(Property property)
    {
      boolProperty = (BoolProperty)property;
    }

    public BoolCondition()
    { }

    /// <summary>
    /// The parameter value must itself be a BoolProperty, not a bool.
    /// </summary>
    public void AddParameter(InstanceParameter par)
    {
      boolProperty = (BoolProperty)par.value;
    }

    public bool CheckCondition()
    {
      return boolProperty.Value;
    }
  }
}
