namespace SelvaVio.Background
{
    /// <summary>
    /// Which button of a message, if any, is the default one.
    /// </summary>
    public enum MessageModelButtonDefault
    {
        BUTTON_DEFAULT_NONE
    }
}
