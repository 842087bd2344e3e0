using BosMon.Data;
using BosMon.Data.Telegrams;
using BosMon.Prefs;

/// <summary>
/// Channel settings template that stores its label as the channel name.
/// </summary>
internal sealed class ConfigTemplate:ChannelBase, IBosMonConfigurationTemplate {

	public ConfigTemplate() : base( ChannelBase.AlarmState.WEBSERVER ) {
	}

	/// <summary>
	/// Loads the channel from its storage section; missing keys take the template defaults first.
	/// </summary>
	public ConfigTemplate( IBosMonConfigurationStorage storage ) : base( storage, ChannelBase.AlarmState.WEBSERVER ) {
		storage.ApplyTemplate( this );
		LoadSettings();
	}

	public void CopyFrom( ConfigTemplate source ) {
		base.CopyFrom( source );
	}

	public string GetLabel() {
		return base.GetLabel();
	}

	public void SetLabel( string val ) {
		base.SetLabel( val );
	}
}
