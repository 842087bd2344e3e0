using BosMon.Data.Serialization;
using System.Threading;
using System.Threading.Tasks;

/// <summary>
/// Routes TelegramMessage items and sends path requests; the int and long id overloads are kept separate.
/// </summary>
internal interface IRequestRouter
{
    void Process(ChunkedTelegramPage.TelegramMessage item);

    Task SendAsync(string path, long id, FetchOptions options, AsyncFilter filter, CancellationToken cancellationToken);

    Task SendAsync(string path, int id, FetchOptions options, AsyncFilter filter, CancellationToken cancellationToken);

    int GetRetryCount();
}
