/// <summary>
/// Typed cursor that moves like IEnumeratorBase and can be released.
/// </summary>
internal interface IElementCursor<T> : IEnumeratorBase, IReleasable
{
    T Current();
}
