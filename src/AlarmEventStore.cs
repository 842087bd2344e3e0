/*
 * Stores alarm events as rows in one database table, named by the configured prefix, and reads
 * them back filtered by a key built from a text. Each public operation opens its own connection
 * through OpenConnection and closes it in a finally block through CloseConnection, so no
 * connection is kept between calls. SendEventAsync serializes the content to indented JSON and
 * inserts one row for each text activity. The two SendAsync overloads build a SELECT bounded by
 * timestamp or by row Id plus the Tlg_Res key, and ReadRowsAsync turns each row's Text2 back into
 * an event for the caller's handler. VerifyTablesAsync checks the table's columns against an
 * expected structure.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using AddTelegramDescriptions;
using BosMon.DBManagement;
using BosMon.Exceptions;
using BosMon.Utils;
using BosMon.Data;
using BosMon.Data.Serialization;
using BosMon.Data.Telegrams;
using TelegramsEvents;

/// <summary>
/// Реализация сохранения событий в БД
/// </summary>
internal sealed class AlarmEventStore : IChannelSender
{
    /// <summary>
    /// Holds the reader positions of the four columns so they are resolved once per result set
    /// rather than once per row.
    /// </summary>
    internal sealed class ColumnOrdinals
    {
        public readonly int IdOrdinal;
        public readonly int TimestampOrdinal;
        public readonly int TypeOrdinal;
        public readonly int TelegramOrdinal;

        public ColumnOrdinals(int idOrdinal, int timestampOrdinal, int typeOrdinal, int telegramOrdinal)
        {
            this.IdOrdinal = idOrdinal;
            this.TimestampOrdinal = timestampOrdinal;
            this.TypeOrdinal = typeOrdinal;
            this.TelegramOrdinal = telegramOrdinal;
        }

        /// <summary>
        /// GetOrdinal fails when a column is absent, so a result set missing any of the four
        /// columns stops the read before its first row, even though ReadRowsAsync only reads
        /// TelegramOrdinal.
        /// </summary>
        public ColumnOrdinals(IDataReader r)
        {
            IdOrdinal = r.GetOrdinal("Id");
            TimestampOrdinal = r.GetOrdinal("Tlg_R2");
            TypeOrdinal = r.GetOrdinal("Tlg_Res");
            TelegramOrdinal = r.GetOrdinal("Text2");
        }
    }

    private bool m_Open;

    /// <summary>
    /// Конфигурация подключения к БД
    /// </summary>
    private IBosMonDBConfiguration m_Configuration;

    /// <summary>
    /// Соединение подключения к БД
    /// </summary>
    private IBosMonDbConnection m_Connection;

    /// <summary>
    /// Префикс таблиц телеграмм
    /// </summary>
    private string m_TelegramsPrefix;

    private bool m_DeleteAfterLoad;

    /// <summary>
    /// The expected column list that VerifyTable passes to DBManager.VerifyTableStructure when the
    /// driver is not MsSQL. The insert and the queries below use Id, Tlg_Res, AlarmIds, Tlg_R2 and
    /// Text2 from it.
    /// </summary>
    private string[] TelegramsTableStructure = new string[] { "Id", "RetryCount", "Tlg_Res", "AlarmIds", "Tlg_R2", "Data", "Text2", "Data" };

    /// <summary>
    /// The column list that VerifyTable uses only when the driver name is exactly "MsSQL".
    /// </summary>
    private string[] EventsTableStructure = new string[] { "Id", "RetryCount", "Tlg_Res", "AlarmIds", "Tlg_R2", "Data", "Text2", "Data" };

    /// <summary>
    /// SerializeTelegram creates a fresh serializer from this factory on each call, and that
    /// serializer writes indented JSON.
    /// </summary>
    private IBosMonSerializationWriterFactory m_JSONSerializationWriterFactory = new BosMonJsonSerializationWriterFactory(withIndentation: true);

    private BosMonJsonDeserializationFactory m_JSONSerializationReaderFactory = new BosMonJsonDeserializationFactory();

    /// <summary>
    /// Both arguments are required. The prefix is pasted verbatim into every SQL string as the
    /// table name; it is not bound as a parameter.
    /// </summary>
    public AlarmEventStore(string tablesPrefix, IBosMonDBConfiguration configuration)
    {
        m_TelegramsPrefix = tablesPrefix ?? throw new BosMonArgumentNullException();
        m_Configuration = configuration ?? throw new BosMonArgumentNullException();
    }

    public IBosMonDBConfiguration GetDbConfiguration()
    {
        return m_Configuration;
    }

    /// <summary>
    /// Joins the texts of the TextAlarmActivity items with commas and skips all other activity
    /// types. For example, texts "A" and "B" give "A,B", and an input with no text activities gives
    /// an empty string. SendEventAsync stores this result in AlarmIds.
    /// </summary>
    private static string GetEventIndices(IEnumerable<AlarmEventActivity> activity)
    {
        TextAlarmActivity activityi;
        StringBuilder result = new StringBuilder();

        foreach (AlarmEventActivity a in activity)
        {
            if ((activityi = a as TextAlarmActivity) != null)
            {
                if (result.Length > 0)
                    result.Append(',');
                result.Append(activityi.GetText());
            }
        }

        return result.ToString();
    }


    /// <summary>
    /// Возвращает список индексов расширений телеграмм, кроме указанных в качестве аргумента <paramref name="exceptions"/>
    /// </summary>
    /// <param name="exceptions">Список индексов расширений, которые надо исключить</param>
    /// <returns>Список индексов расширений, кроме указанных в качестве аргумента <paramref name="exceptions"/></returns>
    protected static int[] GetUnusedExtensionIndexes(int[] exceptions)
    {
        // The capacity is only a size hint. If exceptions is longer than ExtCount, the capacity is
        // negative and the List constructor throws. A null array fails at its Length.
        List<int> extlist = new List<int>(TelegramExtensionManager.ExtCount - exceptions.Length);

        // Keeps every index from 0 to ExtCount-1 that is not in exceptions. For example, with
        // ExtCount 5 and exceptions {1,3}, the result is {0,2,4}.
        for (int i = 0; i < TelegramExtensionManager.ExtCount; ++i)
        {
            if (Array.IndexOf(exceptions, i) < 0)
                extlist.Add(i);
        }

        return extlist.ToArray();
    }

    protected string SerializeTelegram(IBosMonSerializable serializable)
    {
        // The resulting list holds every extension index except the two description indices. That
        // list, not the two description indices, is what gets passed to TelegramExtraInfo.
        List<int> exceptions = new List<int>(GetUnusedExtensionIndexes(
            new int[] {
                AddTelegramDescriptionsPlugin.TelegramDescriptionIndex,
                AddTelegramDescriptionsPlugin.TelegramShortDescriptionIndex
            }
        ));
        TelegramExtraInfo serInfo = new TelegramExtraInfo(
            false,
            true,
            true,
            exceptions
        );
        IBosMonSerializer serializator = m_JSONSerializationWriterFactory.CreateInstance();

        // The object name written into the JSON comes from the serializable itself, using the same
        // extra info.
        return serializator.Serialize(
            serializable,
            serializable.GetSerializedObjectName(serInfo),
            serInfo
        );
    }

    /// <summary>
    /// Opens a dedicated connection only for the check and closes it even when the verification
    /// throws.
    /// </summary>
    public async Task VerifyTablesAsync(CancellationToken token)
    {
        IBosMonDbConnection conn = await OpenConnection(token).ConfigureAwait(false);

        try
        {
            VerifyTable(conn, m_TelegramsPrefix);
        }
        finally
        {
            CloseConnection(conn);
        }
    }

    /// <summary>
    /// The four parameters match, in order, Tlg_Res, Tlg_R2, AlarmIds and Text2 in the insert that
    /// SendEventAsync builds.
    /// </summary>
    private static IDbDataParameter[] CreateTelegramCommandParameters(IDbCommand cmd)
    {
        IDbDataParameter[] parameters = new IDbDataParameter[4];

        parameters[0] = cmd.CreateParameter();
        parameters[0].ParameterName = "@p0";
        parameters[1] = cmd.CreateParameter();
        parameters[1].ParameterName = "@p1";
        parameters[2] = cmd.CreateParameter();
        parameters[2].ParameterName = "@p2";
        parameters[3] = cmd.CreateParameter();
        parameters[3].ParameterName = "@p3";

        return parameters;
    }

    private static IDbDataParameter[] CreateEventCommandParameters(IDbCommand cmd)
    {
        IDbDataParameter[] parameters = new IDbDataParameter[2];

        parameters[0] = cmd.CreateParameter();
        parameters[0].ParameterName = "@p0";
        parameters[1] = cmd.CreateParameter();
        parameters[1].ParameterName = "@p1";

        return parameters;
    }

    /// <summary>
    /// Replaces the command text and clears any earlier parameters before adding the new ones. The
    /// cast requires a provider whose parameter collection derives from DbParameterCollection; with
    /// any other provider it throws InvalidCastException.
    /// </summary>
    private static void Finish(IDbCommand cmd, string sqlCommand, IDbDataParameter[] parameters)
    {
        if (sqlCommand == null)
            throw new BosMonArgumentNullException();
        if (cmd == null)
            throw new BosMonArgumentNullException();
        cmd.CommandText = sqlCommand;
        cmd.Parameters.Clear();
        if (parameters != null)
            ((DbParameterCollection)cmd.Parameters).AddRange(parameters);
    }

    /// <summary>
    /// A synchronous counterpart to OpenConnection that returns an already opened connection. It
    /// does not close the connection if Open fails.
    /// </summary>
    private static IBosMonDbConnection GetConnection(IBosMonDBConfiguration configuration)
    {
        if (configuration == null)
            throw new BosMonArgumentNullException();

        IBosMonDbConnection conn = configuration.GetConnection();
        conn.Open();
        return conn;
    }

    /// <summary>
    /// Создает подключение и открывает его.
    /// </summary>
    private async Task<IBosMonDbConnection> OpenConnection(CancellationToken token)
    {
        // If GetConnection or OpenAsync throws, including on cancellation, the half-created
        // connection is closed and disposed before the exception is rethrown. On success, the
        // caller owns the connection and must pass it to CloseConnection.
        IBosMonDbConnection conn = null;

        try
        {
            conn = m_Configuration.GetConnection();
            await conn.OpenAsync(token).ConfigureAwait(false);
        }
        catch
        {
            if (conn != null)
            {
                conn.Close();
                conn.Dispose();
            }

            throw;
        }

        return conn;
    }

    /// <summary>
    /// Закрывает подключение и освобождает ресурсы
    /// </summary>
    private void CloseConnection(IBosMonDbConnection conn)
    {
        if (conn != null)
        {
            conn.Close();
            conn.Dispose();
        }
    }

    /// <summary>
    /// Проверка наличия и доступности таблиц в БД
    /// </summary>
    public void VerifyTable(IBosMonDbConnection conn, string tablename)
    {
        // The driver name is compared case-sensitively, so any other spelling falls through to the
        // telegrams structure. Ignore is the verify mode passed in both branches.
        if (m_Configuration.Driver.Name == "MsSQL")
            DBManager.VerifyTableStructure(conn, tablename, EventsTableStructure, DBManager.VerifyTableMode.Ignore);
        else
            DBManager.VerifyTableStructure(conn, tablename, TelegramsTableStructure, DBManager.VerifyTableMode.Ignore);
    }

    public async Task SendEventAsync(long UtcTime, IEnumerable<AlarmEventActivity> activity, IBosMonSerializable content, CancellationToken token)
    {
        IBosMonDbConnection conn = await OpenConnection(token).ConfigureAwait(false);

        try
        {
            using (IDbCommand cmd = conn.CreateCommand())
            {
                string sqlCommand = "INSERT INTO " + m_TelegramsPrefix + " (Tlg_Res, Tlg_R2, AlarmIds, Text2) VALUES (@p0, @p1, @p2, @p3)";
                // Finish must run before the values are set, because it clears and re-adds this
                // same array to the command.
                IDbDataParameter[] parameters = CreateTelegramCommandParameters(cmd);

                Finish(cmd, sqlCommand, parameters);
                // Tlg_R2, AlarmIds and Text2 are set once and shared by every inserted row; only
                // @p0 changes inside the loop. For two text activities "A" and "B", this writes
                // rows keyed "TA_" and "TB_", both with AlarmIds "A,B" and the same JSON.
                parameters[1].Value = Misc.ConvertToUnixTimestamp(UtcTime, false);
                parameters[2].Value = GetEventIndices(activity);
                // The activity sequence is enumerated twice, here and in the loop below. With no
                // text activities, nothing is inserted, yet the connection is still opened and the
                // content is still serialized.
                parameters[3].Value = SerializeTelegram(content);
                // One row per text activity, its Tlg_Res the "T" + login + "_" that the reads
                // filter on; a failed insert throws to the caller.
                foreach (AlarmEventActivity a in activity)
                {
                    if (a is TextAlarmActivity text)
                    {
                        parameters[0].Value = "T" + text.GetText() + "_";
                        cmd.ExecuteNonQuery();
                    }
                }
            }
        }
        finally
        {
            CloseConnection(conn);
        }
    }

    private async Task ReadRowsAsync(IDbCommand cmd, SerializableFilter readAlarmFromReader, CancellationToken token)
    {
        // The reader is created outside the try block, so a failing query propagates to the
        // caller. Only failures inside individual rows are contained.
        DbDataReader r = await ((DbCommand)cmd).ExecuteReaderAsync(token).ConfigureAwait(false);

        try
        {
            ColumnOrdinals columnIndices = new ColumnOrdinals(r);

            while (await r.ReadAsync(token).ConfigureAwait(false))
            {
                try
                {
                    MobileEvent alarm;

                    // Rows whose Text2 is not a string, or fails to load, are skipped without a
                    // log entry. A loaded event is awaited in the handler before the next row is
                    // read.
                    if (TelegramJsonLoader.TryLoadTelegram(r.GetValue(columnIndices.TelegramOrdinal) as string, null, out alarm))
                        await readAlarmFromReader(alarm, token).ConfigureAwait(false);
                }
                catch (Exception e)
                {
                    // Any exception from loading or from the handler, including a cancellation
                    // thrown by the handler, is logged at Error severity and the loop continues
                    // with the next row.
                    BosMonLog.WriteException(LogSeverity.Error, "TelegramNetIO", nameof(AlarmEventStore), nameof(ReadRowsAsync), e);
                }
            }
        }
        finally
        {
            r?.Dispose();
        }
    }

    /// <summary>
    /// Reads the rows stored by SendEventAsync for the key built from name, bounded by the Tlg_R2
    /// timestamp.
    /// </summary>
    public async Task SendAsync(string name, long timestamp, FetchOptions options, SerializableFilter rowHandler, CancellationToken cancellationToken)
    {
        // A timestamp of zero or below is passed as 0 so the ">=" query matches every Tlg_R2;
        // positive values are converted to a Unix timestamp first, as the insert stores them.
        var unixTime = timestamp <= 0 ? 0 : Misc.ConvertToUnixTimestamp(timestamp, false);

        string text;

        switch (options)
        {
            // Exact returns only rows whose stored timestamp equals the converted value. Every
            // other option returns rows at or after it.
            case FetchOptions.Exact:
                {
                    text = "SELECT * FROM " + m_TelegramsPrefix + " WHERE Tlg_R2 = @p0 AND Tlg_Res = @p1";
                    break;
                }
            default:
                {
                    text = "SELECT * FROM " + m_TelegramsPrefix + " WHERE Tlg_R2 >= @p0 AND Tlg_Res = @p1";
                    break;
                }
        }

        IBosMonDbConnection conn = await OpenConnection(cancellationToken).ConfigureAwait(false);

        try
        {
            using (IDbCommand cmd = conn.CreateCommand())
            {
                IDbDataParameter[] parameters = CreateEventCommandParameters(cmd);
                Finish(cmd, text, parameters);

                parameters[0].Value = unixTime;
                // Builds the same key that SendEventAsync writes into Tlg_Res, so a name of "A"
                // matches rows stored for a text activity "A".
                parameters[1].Value = "T" + name + "_";

                await ReadRowsAsync(cmd, rowHandler, cancellationToken).ConfigureAwait(false);
            }
        }
        finally
        {
            CloseConnection(conn);
        }
    }

    /// <summary>
    /// Same read as the timestamp overload, but bounded by the row Id instead of Tlg_R2.
    /// </summary>
    public async Task SendAsync(string name, int recordId, FetchOptions options, SerializableFilter rowHandler, CancellationToken cancellationToken)
    {
        // Negative record ids are clamped to 0, which with ">=" returns every matching row; the
        // record id is the row's Id.
        if (recordId < 0)
            recordId = 0;

        string text;

        switch (options)
        {
            case FetchOptions.Exact:
                {
                    text = "SELECT * FROM " + m_TelegramsPrefix + " WHERE Id = @p0 AND Tlg_Res = @p1";
                    // The Exact branch wraps the "=" query as a derived table named Rows, so it
                    // returns only the record with that id.
                    text = "SELECT * FROM (" + text + ") AS Rows";
                    break;
                }

            default:
                {
                    // Every option except Exact returns rows whose Id is at or above recordId, for
                    // example Ids 7, 8 and 9 when recordId is 7.
                    text = "SELECT * FROM " + m_TelegramsPrefix + " WHERE Id >= @p0 AND Tlg_Res = @p1";
                    break;
                }
        }

        IBosMonDbConnection conn = await OpenConnection(cancellationToken).ConfigureAwait(false);

        try
        {
            using (IDbCommand cmd = conn.CreateCommand())
            {
                IDbDataParameter[] parameters = CreateEventCommandParameters(cmd);
                Finish(cmd, text, parameters);

                // recordId is bound as an int to @p0, and the name key goes to @p1 in the same "T"
                // + name + "_" form that the insert uses.
                parameters[0].Value = recordId;
                parameters[1].Value = "T" + name + "_";

                await ReadRowsAsync(cmd, rowHandler, cancellationToken).ConfigureAwait(false);
            }
        }
        finally
        {
            CloseConnection(conn);
        }
    }
}
