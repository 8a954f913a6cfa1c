#region Header
/**
 * WrapperFactory.cs
 *   Delegate for creating objects that wrap collections.
 **/
#endregion


namespace LitJson
{
    /// <summary>
    /// Creates a fresh wrapper each time a collection is needed.
    /// </summary>
    public delegate IJsonWrapper WrapperFactory ();
}
