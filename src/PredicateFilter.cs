using fq;

/// <summary>
/// Synchronous test on an fx item with caller-supplied state.
/// </summary>
internal delegate bool PredicateFilter(fx item, object state);
