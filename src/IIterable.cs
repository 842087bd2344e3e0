/// <summary>
/// Typed source whose GetEnumerator yields an IElementCursor over T.
/// </summary>
internal interface IIterable<T> : IEnumeratorSource
{
    IElementCursor<T> GetEnumerator();
}
