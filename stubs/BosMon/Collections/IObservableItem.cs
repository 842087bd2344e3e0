// Stand-in for the host program's API (items that tell of their changes).
namespace BosMon.Collections
{
    public delegate void ItemModifiedEventHandler<T>(T item);

    public interface IObservableItem
    {
        event ItemModifiedEventHandler<IObservableItem> ObservableItemModifiedEvent;
    }
}
