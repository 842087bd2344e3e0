/// <summary>
/// Synchronous test on a TelegramMessage item with caller-supplied state.
/// </summary>
internal delegate bool PredicateFilter(ChunkedTelegramPage.TelegramMessage item, object state);
