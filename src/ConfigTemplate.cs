using BosMon.Data;
using BosMon.Data.Telegrams;
using BosMon.Prefs;

/// <summary>
/// Channel settings template that stores its label as the channel name.
/// </summary>
internal sealed class ConfigTemplate:ChannelBase, IBosMonConfigurationTemplate {

	public void CopyFrom( ConfigTemplate source ) {
		base.CopyFrom( source );
	}

	public string GetLabel() {
		return base.GetName();
	}

	public void SetLabel( string val ) {
		base.SetName( val );
	}
}
