/// <summary>
/// Typed cursor that must be released after use.
/// </summary>
internal interface IElementCursor<T0> : IEnumeratorBase, IReleasable
{
    [System.Runtime.CompilerServices.SpecialName]
    T0 Current();
}
