// Stand-in for the host program's API (database access): a configured database, its driver and
// its connections.
using System.Data;
using System.Threading;
using System.Threading.Tasks;

namespace BosMon.DBManagement
{
    public interface IBosMonDBConfiguration
    {
        IBosMonDbDriver Driver { get; }
        IBosMonDbConnection GetConnection();
    }

    public interface IBosMonDbDriver
    {
        string Name { get; }
    }

    public interface IBosMonDbConnection : IDbConnection
    {
        Task OpenAsync(CancellationToken token);
    }
}
