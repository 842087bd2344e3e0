using BosMon.Data.Serialization;
using System.Threading;
using System.Threading.Tasks;

/// <summary>
/// Routes TelegramMessage items and sends a user's stored items; the count and since overloads are kept separate.
/// </summary>
internal interface IRequestRouter
{
    void Process(ChunkedTelegramPage.TelegramMessage item);

    Task SendAsync(string userName, long since, FetchOptions options, AsyncFilter filter, CancellationToken cancellationToken);

    Task SendAsync(string userName, int count, FetchOptions options, AsyncFilter filter, CancellationToken cancellationToken);

    int GetCount();
}
