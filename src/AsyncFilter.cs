using System.Threading;
using System.Threading.Tasks;

/// <summary>
/// Asynchronous include-or-skip test on a TelegramMessage item.
/// </summary>
internal delegate Task<bool> AsyncFilter(ChunkedTelegramPage.TelegramMessage item, CancellationToken cancellationToken);
