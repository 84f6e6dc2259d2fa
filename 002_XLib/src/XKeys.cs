namespace XLib
{
    /// <summary>
    /// Keys reported in key events.
    /// </summary>
    public enum XKeys
    {
        None = 0,
        Escape,
    }
}
