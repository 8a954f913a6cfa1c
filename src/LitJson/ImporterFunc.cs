#region Header
/**
 * ImporterFunc.cs
 *   Delegate for custom type conversion routines.
 **/
#endregion


using System;


namespace LitJson
{
    /// <summary>
    /// The internal untyped converter sits beside the public typed TJson-to-TValue form.
    /// </summary>
    internal delegate object ImporterFunc (object input);
    public delegate TValue ImporterFunc<TJson,TValue> (TJson input);
}
