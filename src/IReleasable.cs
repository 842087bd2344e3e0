/// <summary>
/// Marks an object that callers finish with by calling Release.
/// </summary>
internal interface IReleasable
{
    void Release();
}
