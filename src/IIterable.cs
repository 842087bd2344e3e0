/// <summary>
/// Source that hands out typed cursors for its elements.
/// </summary>
internal interface IIterable<T0> : IEnumeratorSource
{
    IElementCursor<T0> GetEnumerator();
}
