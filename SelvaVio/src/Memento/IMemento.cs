namespace SelvaVio.Memento
{
    /// <summary>
    /// A saved state that IManageMemento stores and hands back.
    /// </summary>
    public interface IMemento
    {
    }
}
