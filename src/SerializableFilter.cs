/*
 * Asynchronous include-or-skip test on an IBosMonSerializable item, cancellable by token.
 */
using BosMon.Data.Serialization;
using System.Threading;
using System.Threading.Tasks;

internal delegate Task<bool> SerializableFilter(IBosMonSerializable item, CancellationToken cancellationToken);
