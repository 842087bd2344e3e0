/*
 * A small Windows form with two Start buttons and one Stop button, driving one WebSocketInChannel
 * at a time. Each Start handler builds a RangeAlarmPrefs and first calls the Stop handler to drop
 * any running listener. It then creates a new listener from the plug-in context and those prefs,
 * registers it and starts it. Stop unregisters and stops the listener, then clears the field. So
 * m_listener is the only shared state, and it is null whenever nothing runs.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

internal sealed class MainForm : Form
{
    private WebSocketInChannel m_listener;
    /// <summary>
    /// Set once by the constructor and handed to every listener the Start buttons create.
    /// </summary>
    private AppContext m_plugin;

    public MainForm (AppContext p)
    {
        m_plugin = p;
        InitializeComponent ();
    }

    private void button1_Click(object sender, EventArgs e)
    {
        // These prefs differ from the second Start button's prefs only in the host; port, path,
        // login and enabled authentication are the same.
        RangeAlarmPrefs prefs = new RangeAlarmPrefs();
        prefs.SetHost("e:\\hcd");
        prefs.SetPort(8080);
        prefs.SetPath("init.txt");
        prefs.SetUserName("command.pe");
        prefs.SetPassword("command.pe");
        prefs.SetAuthenticationEnabled(true);

        // Starting again stops the previous listener first.
        button2_Click(sender, e);
        m_listener = new WebSocketInChannel(m_plugin, prefs);
        // The source is registered before StartCore. Stop reverses this order, unregistering first
        // and then stopping.
        m_listener.RegisterSource();
        m_listener.StartCore();
    }

    private void button2_Click(object sender, EventArgs e)
    {
        // Nothing to stop before either Start button, or after a Stop.
        if (m_listener == null)
            return;
        m_listener.UnregisterSource();
        m_listener.StopCore();
        // Clearing the field makes a repeated Stop, or the Stop call inside each Start, return at
        // once.
        m_listener = null;
    }

    private void button3_Click(object sender, EventArgs e)
    {
        RangeAlarmPrefs prefs = new RangeAlarmPrefs();
        prefs.SetHost("0.0.0.0");
        prefs.SetPort(8080);
        prefs.SetPath("init.txt");
        prefs.SetUserName("command.pe");
        prefs.SetPassword("command.pe");
        prefs.SetAuthenticationEnabled(true);

        button2_Click(sender, e);
        m_listener = new WebSocketInChannel(m_plugin, prefs);
        m_listener.RegisterSource();
        m_listener.StartCore();
    }

    /// <summary>
    /// The controls are built between SuspendLayout and ResumeLayout, so layout runs once after all
    /// three are added. button1 and button3, both labelled Start, sit side by side at the same
    /// height, with button2 below button1.
    /// </summary>
    private void InitializeComponent ()
    {
        this.button1 = new System.Windows.Forms.Button();
        this.button2 = new System.Windows.Forms.Button();
        this.button3 = new System.Windows.Forms.Button();
        this.SuspendLayout();
        // 
        // button1
        // 
        this.button1.Location = new System.Drawing.Point(189, 107);
        this.button1.Name = "button1";
        this.button1.Size = new System.Drawing.Size(177, 23);
        this.button1.TabIndex = 0;
        this.button1.Text = "Start";
        this.button1.UseVisualStyleBackColor = true;
        this.button1.Click += new System.EventHandler(this.button1_Click);
        // 
        // button2
        // 
        this.button2.Location = new System.Drawing.Point(189, 136);
        this.button2.Name = "button2";
        this.button2.Size = new System.Drawing.Size(177, 23);
        this.button2.TabIndex = 1;
        this.button2.Text = "Stop";
        this.button2.UseVisualStyleBackColor = true;
        this.button2.Click += new System.EventHandler(this.button2_Click);
        // 
        // button3
        // 
        this.button3.Location = new System.Drawing.Point(372, 107);
        this.button3.Name = "button3";
        this.button3.Size = new System.Drawing.Size(177, 23);
        this.button3.TabIndex = 2;
        this.button3.Text = "Start";
        this.button3.UseVisualStyleBackColor = true;
        this.button3.Click += new System.EventHandler(this.button3_Click);
        // 
        // MainForm
        // 
        this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.ClientSize = new System.Drawing.Size(800, 450);
        this.Controls.Add(this.button3);
        this.Controls.Add(this.button2);
        this.Controls.Add(this.button1);
        this.Name = "TelegramNetIOForm";
        this.Text = "TelegramNetIOForm";
        this.ResumeLayout(false);

    }

    private IContainer components;
    private Button button1;
    private Button button2;
    private Button button3;

    /// <summary>
    /// The base form is disposed in both cases, but the container is disposed only when disposing
    /// is true, not from a finalizer.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing && this.components != null)
        {
            this.components.Dispose();
        }
        base.Dispose(disposing);
    }
}
