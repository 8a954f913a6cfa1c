using UnityEngine;

/// <summary>
/// A floating number over a hero: it rises from nowY to maxY at speed pixels a second.
/// </summary>
public class ShowLabel
{
    public float nowY;
    public float maxY;
    public float speed;
    public string text;
    public Color color;
}
