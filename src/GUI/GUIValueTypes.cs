namespace GUI
{
    /// <summary>
    /// Where a GUIValue places the element against its parent: before or after the parent's
    /// start, centre or end (see GUIValue.CalcValuePos).
    /// </summary>
    public enum GUIValueTypes
    {
        BeforeStart,
        AfterStart,
        BeforeCenter,
        Center,
        AfterCenter,
        BeforeEnd,
        AfterEnd
    }

    /// <summary>
    /// A GUIValue is a fraction of the parent's size (Percent) or pixels (Pixel).
    /// </summary>
    public enum GUIValueUnits
    {
        Percent,
        Pixel
    }

    /// <summary>
    /// Raised when an element's rectangle has been recalculated.
    /// </summary>
    public delegate void UpdateEvent();
}
