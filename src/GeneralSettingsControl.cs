using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using BosMon;
using BosMon.Exceptions;
using BosMon.Gui;

/// <summary>
/// Settings panel with no controls. Load and reset do nothing, and save always reports success.
/// </summary>
internal sealed class GeneralSettingsControl : UserControl, IPreferencesUserControl
{
	private AppContext appContext;
	private System.ComponentModel.IContainer components;

	public GeneralSettingsControl(AppContext appContext)
	{
		//
		// The InitializeComponent() call is required for Windows Forms designer support.
		//
		if (appContext == null)
			throw new BosMonArgumentNullException();

		this.appContext = appContext;
		this.InitializeComponent();
	}

	#region IPreferencesUserControl implementation
	public void LoadSettings()
	{
	}

	public bool SaveSettings()
	{
		return true;
	}
	#endregion


	#region IPreferencesUserControl implementation
	public void ResetSettings()
	{}
	#endregion
	/// <summary>
	/// Clean up any resources being used.
	/// </summary>
	protected override void Dispose(bool disposing)
	{
		if (disposing)
		{
			if (components != null)
			{
				components.Dispose();
			}
		}
		base.Dispose(disposing);
	}

	/// <summary>
	/// This method is required for Windows Forms designer support.
	/// Do not change the method contents inside the source code editor. The Forms designer might
	/// not be able to load this method if it was changed manually.
	/// </summary>
	private void InitializeComponent()
	{
		this.SuspendLayout();
		// 
		// GeneralSettingsControl
		// 
		this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
		this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
		this.Name = "PreferencesUserControl";
		this.Size = new System.Drawing.Size(400, 350);
		this.ResumeLayout(false);

	}
}
