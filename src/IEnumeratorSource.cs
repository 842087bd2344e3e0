/// <summary>
/// Produces an untyped IEnumeratorBase cursor through CreateEnumerator.
/// </summary>
internal interface IEnumeratorSource
{
    IEnumeratorBase CreateEnumerator();
}
