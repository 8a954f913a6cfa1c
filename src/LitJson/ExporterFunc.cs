#region Header
/**
 * ExporterFunc.cs
 *   Delegate for custom value encoding routines.
 **/
#endregion


using System;


namespace LitJson
{
    /// <summary>
    /// The internal untyped form sits beside the public typed encoder hook.
    /// </summary>
    internal delegate void ExporterFunc (object obj, JsonWriter writer);
    public delegate void ExporterFunc<T> (T obj, JsonWriter writer);
}
