/*
 * Declares storing mementos, returning the latest, and checking whether one can be retrieved.
 */
namespace SelvaVio.Memento
{
    public interface IManageMemento
    {
        void CreateMemento(IMemento memento);

        IMemento RetrieveLatestMemento();
        bool CanRetrieveMemento();
    }
}
