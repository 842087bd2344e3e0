// Stand-in for the host program's API (collections): an item that tells when it was modified.
namespace BosMon.Collections
{
    public delegate void ItemModifiedEventHandler<T>(T item);

    public interface IObservableItem
    {
        event ItemModifiedEventHandler<IObservableItem> ObservableItemModifiedEvent;
    }
}
