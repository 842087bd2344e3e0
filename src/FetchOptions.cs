/// <summary>
/// The order in which stored items are handed to a filter: oldest first, newest first, or the
/// exact item asked for.
/// </summary>
internal enum FetchOptions
{
    Ascending = 0,
    FORWARD = 0,
    BACKWARD = 1,
    Exact = 2
}
