using System.Threading;
using System.Threading.Tasks;

/// <summary>
/// Asynchronous include-or-skip test on an fx item.
/// </summary>
internal delegate Task<bool> AsyncFilter(fq.fx item, CancellationToken cancellationToken);
