namespace GUI
{
    public enum GUIValueTypes { BeforeStart, AfterStart, BeforeCenter, Center, AfterCenter, BeforeEnd, AfterEnd }
    public enum GUIValueUnits { Percent, Pixel }
    public delegate void UpdateEvent();
}
