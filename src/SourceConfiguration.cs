/*
 * Holds one source entry: a label, a numeric id, a list of channel ids and a filter list,
 * optionally bound to a storage subsection. Built without storage, it only keeps values in fields.
 * Built from a subsection, or attached later through SetStorage, it also writes each setter's
 * value through, and the filter list is bound to a nested subsection of its own. Loading tidies
 * the stored data and writes it back when it had to change anything.
 */
using BosMon.Data.Telegrams;
using BosMon.Data.Variables;
using BosMon.Prefs;
using BosMon.Utils;

internal sealed class SourceConfiguration : IBosMonConfigurationTemplate
{
    private IBosMonConfigurationStorage storage;
    private string label;
    private int uid;
    private int[] channelIds;
    private TelegramFilter.Filter.FilterList filters = new TelegramFilter.Filter.FilterList();

    public SourceConfiguration(int uid)
    {
        this.uid = uid;
    }

    public SourceConfiguration()
    {
        uid = Misc.CreateUID();
    }

    /// <summary>
    /// Throws when no subsection is given. Applies the template before reading any value.
    /// </summary>
    public SourceConfiguration(IBosMonConfigurationStorage settings)
    {
        if (settings == null)
            throw new BosMon.Exceptions.BosMonArgumentNullException();
        storage = settings;
        storage.ApplyTemplate(this);
        LoadFromStorage();
    }

    public IBosMonConfigurationStorage GetStorage()
    {
        return storage;
    }

    /// <summary>
    /// Attaching creates the nested filter subsection if it is missing, then writes all current
    /// fields into the new subsection. Passing null only detaches the entry and leaves the stored
    /// data in place.
    /// </summary>
    public void SetStorage(IBosMonConfigurationStorage settings)
    {
        if (settings == null)
        {
            filters.Storage = null;
            storage = null;
        }
        else
        {
            storage = settings;
            if (!storage.SectionExists(StringTable.Get(-1719609150)))
                storage.AddSection(StringTable.Get(-1719609150));
            filters.Storage = storage.GetSection(StringTable.Get(-1719609150));
            SaveToStorage();
        }
    }

    public string GetLabel()
    {
        return label;
    }

    public void SetLabel(string value)
    {
        label = value;
        if (storage != null)
            storage.Write(StringTable.Get(-1719599820), value);
    }

    public int[] GetChannelIds()
    {
        return channelIds;
    }

    /// <summary>
    /// A null array writes a count of 0. Otherwise each id goes under its indexed key, then the
    /// count follows. The template is applied again because IntVariables lists one key per stored
    /// id.
    /// </summary>
    public void SetChannelIds(int[] ids)
    {
        channelIds = ids;
        if (storage != null)
        {
            int n = 0;
            if (channelIds != null)
            {
                for (; n < ids.Length; n++)
                    storage.Write(StringTable.Get(-1719609123) + n.ToString(), ids[n]);
            }
            storage.Write(StringTable.Get(-1719609042), n);
            storage.ApplyTemplate(this);
        }
    }

    public int GetUid()
    {
        return uid;
    }

    public TelegramFilter.Filter.FilterList GetFilters()
    {
        return filters;
    }

    private void LoadFromStorage()
    {
        filters = new TelegramFilter.Filter.FilterList(storage.GetSection(StringTable.Get(-1719609150)));
        label = storage.ReadString(StringTable.Get(-1719599820));
        uid = storage.ReadInteger(StringTable.Get(-1719602147));
        // A stored uid of zero or below, such as the template's 0 for a fresh subsection, is
        // replaced by a new one and written back at once.
        if (uid <= 0)
        {
            uid = Misc.CreateUID();
            storage.Write(StringTable.Get(-1719602147), uid);
        }
        System.Collections.Generic.List<int> ids = new System.Collections.Generic.List<int>();
        int n = storage.ReadInteger(StringTable.Get(-1719609042));
        // Ids of zero or below and repeated ids are dropped, and if that shortens the list, the
        // compact list is written back. Example: a count of 3 with ids 5, 0, 5 loads as [5] and
        // stores a count of 1.
        for (int i = 0; i < n; i++)
        {
            int id = storage.ReadInteger(StringTable.Get(-1719609123) + i.ToString());
            if (id > 0 && !ids.Contains(id))
                ids.Add(id);
        }
        channelIds = ids.ToArray();
        if (channelIds.Length != n)
            SaveToStorage();
    }

    private void SaveToStorage()
    {
        int i = 0;
        storage.Write(StringTable.Get(-1719599820), label);
        storage.Write(StringTable.Get(-1719602147), uid);
        if (channelIds != null)
        {
            for (; i < channelIds.Length; i++)
                storage.Write(StringTable.Get(-1719609123) + i.ToString(), channelIds[i]);
        }
        storage.Write(StringTable.Get(-1719609042), i);
        storage.ApplyTemplate(this);
    }

    public TKeyVal<bool>[] BoolVariables
    {
        get
        {
            return null;
        }
    }

    /// <summary>
    /// Reads the stored channel id count and lists the count key, the uid key and one indexed key
    /// per id, all with 0.
    /// </summary>
    public TKeyVal<int>[] IntVariables
    {
        get
        {
            int n = storage.ReadInteger(StringTable.Get(-1719609042), 0);
            System.Collections.Generic.List<TKeyVal<int>> variables = new System.Collections.Generic.List<TKeyVal<int>>(n + 1);
            variables.Add(new TKeyVal<int>(StringTable.Get(-1719609042), 0));
            variables.Add(new TKeyVal<int>(StringTable.Get(-1719602147), 0));
            for (int i = 0; i < n; i++)
                variables.Add(new TKeyVal<int>(StringTable.Get(-1719609123) + i.ToString(), 0));
            return variables.ToArray();
        }
    }

    public TKeyVal<long>[] LongVariables
    {
        get
        {
            return null;
        }
    }

    public TKeyVal<string>[] StringVariables
    {
        get
        {
            return new TKeyVal<string>[] { new TKeyVal<string>(StringTable.Get(-1719599820), string.Empty), };
        }
    }

    public TKeyVal<bool>[] Sections
    {
        get
        {
            return new TKeyVal<bool>[] { new TKeyVal<bool>(StringTable.Get(-1719609150), true), };
        }
    }
}
