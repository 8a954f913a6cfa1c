#region Header
/**
 * Condition.cs
 *   Conditions that can be applied while parsing.
 **/
#endregion


namespace LitJson
{
    /// <summary>
    /// Explicit values fix each condition's number.
    /// </summary>
    internal enum Condition
    {
        InArray      = 0,
        InObject     = 1,
        NotAProperty = 2,
        Property     = 3,
        Value        = 4
    }
}
