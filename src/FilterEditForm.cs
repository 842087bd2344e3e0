/*
 * A modal dialog that edits one SourceConfiguration: a label, the set of telegram sources it
 * applies to, and a filter list. The constructor seeds the filter editor from the given
 * configuration, or from an empty list. The Load handler fills the label and the checked source
 * list. Edits to any of the three set a modified flag. On OK the label is checked, and
 * PrefsIntoObjects builds a fresh configuration that replaces the held one; callers read it
 * through GetFilterConfig once the dialog closes.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Net.Sockets;
using System.Drawing;
using System.Data.SqlClient;
using BosMon.Data;
using BosMon.Data.Telegrams;
using BosMon.Utils;
using BosMon.Exceptions;
using BosMon.Gui;
using BosMon.Prefs;
using DemodWaveBML.RepeatitionHandling;
using TelegramFilter.Filter;
using TelegramFilter.Gui;

internal sealed class FilterEditForm : Form {

	/// <summary>
	/// Set by text, check and filter edits. Load resets it at the end, because filling the text box
	/// and checking items there also fire those events.
	/// </summary>
	private bool modified;
	private AppContext context;
	private SourceConfiguration configuration;
	private IContainer components;
	private Label label1;
	private TextBox textBox1;
	private Button btn_ok;
	private Button btn_cancel;
	private CheckedListBox checkedListBox1;
	private GroupBox groupBox1;
	private EditFilterListControl editFilterListControl1;
	private Label label2;

	public FilterEditForm( AppContext context, SourceConfiguration configuration ) {
		if ( context == null ) { throw new BosMonArgumentNullException(); }

		this.context=context;
		this.configuration=configuration;

		InitializeComponent();
		// Starts as Cancel, so any close other than the OK path reports Cancel.
		DialogResult=DialogResult.Cancel;

		if ( this.configuration!=null ) {
			// configuration may be null for a new entry, and the editor then starts with an empty
			// list.
			editFilterListControl1.FilterList=new FilterList( this.configuration.GetFilters() );
		} else {
			editFilterListControl1.FilterList=new FilterList();
		}
	}

	public SourceConfiguration GetFilterConfig() {
		return configuration;
	}

	private void FillSources() {

		checkedListBox1.Items.Clear();

		checkedListBox1.BeginUpdate();
		try {
			foreach ( ITelegramSource data in AppContext.GetTelegramSources().Sources ) {
				SourceListItem entry=new SourceListItem( data.SourceName );
				entry.Property=data;

				int index=checkedListBox1.Items.Add( entry );
				if ( configuration==null ) {
					continue;
				}
				// A source is pre-checked when its Id appears in the configuration's channel ids;
				// a null id array leaves every source unchecked.
				if ( configuration.GetChannelIds()!=null && Array.IndexOf( configuration.GetChannelIds(), data.Id )>=0 ) {
					checkedListBox1.SetItemChecked( index, true );
				}
			}
		} finally {
			checkedListBox1.EndUpdate();
		}
	}

	private bool ValidateLabel() {

		if ( !HttpPages.Misc.IsUrlPartValid( textBox1.Text ) ) {
			BosMonMessageBox.Show( "EditNetIOAddresses_UrlFilterInvalid" );
			textBox1.Focus();
			return false;
		}

		return true;

	}

	private bool CheckFilters() {
		return true;
	}

	private void PrefsIntoObjects() {
		SourceConfiguration newConfiguration;

		if ( configuration==null ) {
			newConfiguration=new SourceConfiguration();
		} else {
			// Reusing the uid keeps the edited entry's identity. A null configuration instead gets
			// a SourceConfiguration from the parameterless constructor.
			newConfiguration=new SourceConfiguration( configuration.GetUid() );
		}

		newConfiguration.SetLabel( textBox1.Text );

		// Ids follow the checked-list order; for example, checked sources with Ids 4 and 9 give
		// {4, 9}.
		int[] channelIds=new int[checkedListBox1.CheckedItems.Count];
		int index=0;
		foreach ( SourceListItem item in checkedListBox1.CheckedItems ) {
			channelIds[index++]=( (ITelegramSource)item.Property ).Id;
		}

		newConfiguration.SetChannelIds( channelIds );
		newConfiguration.GetFilters().AddRange( editFilterListControl1.FilterList );

		configuration=newConfiguration;
	}

	private void FilterEditForm_Load( object sender, System.EventArgs e ) {
		try {
			if ( configuration!=null ) {
				textBox1.Text=configuration.GetLabel();
			}

			FillSources();
			modified=false;
		} catch ( Exception ex ) {
			BosMonErrorBox.Show( ex );
		}
	}

	private void btn_ok_Click( object sender, System.EventArgs e ) {
		try {
			// A configuration is always built when none existed; otherwise it is built only after
			// an edit. With no change, the result is None and the held configuration is returned
			// as it was.
			if ( modified || configuration==null ) {
				if (!ValidateLabel()) return;

				if (!CheckFilters()) {
					return;
				}

				PrefsIntoObjects();
				DialogResult=DialogResult.OK;
			} else {
				DialogResult=DialogResult.None;
			}
			base.Close();
		} catch ( Exception ex ) {
			BosMonErrorBox.Show( ex );
		}
	}

	private void btn_cancel_Click( object sender, System.EventArgs e ) {
		try {
			base.Close();
		} catch ( Exception ex ) {
			BosMonErrorBox.Show( ex );
		}
	}

	private void checkedListBox1_ItemCheck( object sender, System.Windows.Forms.ItemCheckEventArgs e ) {
		modified=true;
	}

	private void editFilterListControl1_FilterModified( object sender, System.EventArgs e ) {
		modified=true;
	}

	protected override void Dispose( bool disposing ) {
		if ( disposing && components!=null ) {
			components.Dispose();
		}
		base.Dispose( disposing );
	}

	private void InitializeComponent() {
		label1=new Label();
		textBox1=new TextBox();
		btn_ok=new Button();
		btn_cancel=new Button();
		checkedListBox1=new CheckedListBox();
		groupBox1=new GroupBox();
		editFilterListControl1=new EditFilterListControl();
		label2=new Label();
		groupBox1.SuspendLayout();
		this.SuspendLayout();

		label1.AutoSize=true;
		label1.Location=new Point( 3, 18 );
		label1.Name=StringTable.Get( -1719599314 );
		label1.Size=new Size( 38, 13 );
		label1.TabIndex=0;
		label1.Text=StringTable.Get( -1719599564 );

		textBox1.Location=new Point( 47, 15 );
		textBox1.Name=StringTable.Get( -1719599576 );
		textBox1.Size=new Size( 165, 20 );
		textBox1.TabIndex=1;
		textBox1.TextChanged+=( sender, e ) => { modified=true; };

		btn_ok.Location=new Point( 128, 396 );
		btn_ok.Name=StringTable.Get( -1719600514 );
		btn_ok.Size=new Size( 75, 23 );
		btn_ok.TabIndex=2;
		btn_ok.Text=StringTable.Get( -1719600566 );
		btn_ok.UseVisualStyleBackColor=true;
		btn_ok.Click+=new EventHandler( btn_ok_Click );

		btn_cancel.DialogResult=DialogResult.Cancel;
		btn_cancel.Location=new Point( 209, 396 );
		btn_cancel.Name=StringTable.Get( -1719600610 );
		btn_cancel.Size=new Size( 75, 23 );
		btn_cancel.TabIndex=3;
		btn_cancel.Text=StringTable.Get( -1719600530 );
		btn_cancel.UseVisualStyleBackColor=true;
		btn_cancel.Click+=new EventHandler( btn_cancel_Click );

		checkedListBox1.FormattingEnabled=true;
		checkedListBox1.Location=new Point( 6, 19 );
		checkedListBox1.Name=StringTable.Get( -1719607092 );
		checkedListBox1.Size=new Size( 268, 94 );
		checkedListBox1.TabIndex=4;
		checkedListBox1.ItemCheck+=new ItemCheckEventHandler( checkedListBox1_ItemCheck );

		groupBox1.Controls.Add( checkedListBox1 );
		groupBox1.Location=new Point( 3, 46 );
		groupBox1.Name=StringTable.Get( -1719602870 );
		groupBox1.Size=new Size( 281, 129 );
		groupBox1.TabIndex=5;
		groupBox1.TabStop=false;
		groupBox1.Text=StringTable.Get( -1719607083 );

		editFilterListControl1.FilterList=null;
		editFilterListControl1.GridLines=false;
		editFilterListControl1.Location=new Point( 3, 181 );
		editFilterListControl1.Name=StringTable.Get( -1719607027 );
		editFilterListControl1.Size=new Size( 281, 169 );
		editFilterListControl1.TabIndex=0;
		editFilterListControl1.FilterModified+=new EventHandler( editFilterListControl1_FilterModified );

		label2.Location=new Point( 3, 357 );
		label2.Name=StringTable.Get( -1719602624 );
		label2.Size=new Size( 281, 36 );
		label2.TabIndex=6;
		label2.Text=StringTable.Get( -1719606936 );

		AcceptButton=btn_ok;
		this.AutoScaleDimensions=new SizeF( 6F, 13F );
		this.AutoScaleMode=AutoScaleMode.Font;
		CancelButton=btn_cancel;
		ClientSize=new Size( 285, 421 );
		this.Controls.Add( label2 );
		this.Controls.Add( editFilterListControl1 );
		this.Controls.Add( groupBox1 );
		this.Controls.Add( btn_cancel );
		this.Controls.Add( btn_ok );
		this.Controls.Add( textBox1 );
		this.Controls.Add( label1 );
		FormBorderStyle=FormBorderStyle.FixedSingle;
		MaximizeBox=false;
		MinimizeBox=false;
		this.Name=StringTable.Get( -1719606897 );
		ShowIcon=false;
		ShowInTaskbar=false;
		StartPosition=FormStartPosition.CenterParent;
		this.Text=StringTable.Get( -1719606889 );
		Load+=new EventHandler( FilterEditForm_Load );
		groupBox1.ResumeLayout( false );
		this.ResumeLayout( false );
		this.PerformLayout();
	}

}
