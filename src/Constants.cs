/// <summary>Storage keys of ExtendedConfiguration.</summary>
internal static class Constants
{
    /// <summary>
    /// Each key is the string itself, not the constant's name, so a constant can be renamed freely.
    /// Editing a string no longer finds the values saved under the old key.
    /// </summary>
    public const string DataOutChannelHost = "DataOutChannel.Host";
    public const string DataOutChannelBosMonV2Port = "DataOutChannel.V2Port";
    public const string DataOutChannelBosMonV2Host = "DataOutChannel.V2Host";
    public const string DataOutChannelInMemoryId = "DataOutChannel.InMemoryId";
    public const string DataOutChannelToFileName = "DataOutChannel.ToFileName";
    /// <summary>
    /// The three EndpointType, EndpointInfo and EndpointPort keys must stay distinct from one
    /// another, because two settings sharing one key would read and overwrite the same stored
    /// value.
    /// </summary>
    public const string DataOutChannelEmbeddedServerHttpEndpointType = "DataOutChannel.EndpointType";
    public const string DataOutChannelEmbeddedServerHttpEndpointInfo = "DataOutChannel.EndpointInfo";
    public const string DataOutChannelEmbeddedServerHttpEndpointPort = "DataOutChannel.EndpointPort";
    public const string OutChannelFlag = "OutChannel.Flag";
    public const string IsShowChannelTeal = "Show.ChannelTeal";
    public const string IsShowDescrDTMF = "Show.DescrDTMF";
    public const string IsShowDescrTONE = "Show.DescrTONE";
}
