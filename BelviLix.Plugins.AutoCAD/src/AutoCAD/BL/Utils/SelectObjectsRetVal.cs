namespace BelviLix.Plugins.AutoCAD.BL.Utils
{
    /// <summary>
    /// How a selection of drawing objects ended.
    /// </summary>
    public enum SelectObjectsRetVal
    {
        OK,
        Cancelled,
        Error
    }
}
