/// <summary>
/// Untyped cursor contract: advance, read the current object, or reset.
/// </summary>
internal interface IEnumeratorBase
{
    bool MoveNext();

    object Current();

    void Reset();
}
