using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace IOPUpdater
{
    public partial class IOPUpdater : Form
    {
        private IContainer components;
        private MenuStrip menuStrip1;
        private ToolStripMenuItem updateToolStripMenuItem;
        private ToolStripMenuItem allActionsToolStripMenuItem;
        private ToolStripMenuItem formatToolStripMenuItem;
        private ToolStripMenuItem programFirmwareToolStripMenuItem;
        private ToolStripMenuItem loadLanguagesToolStripMenuItem;
        private ToolStripMenuItem addWizardsToolStripMenuItem;
        private ToolStripMenuItem updateBootloaderToolStripMenuItem;
        private ToolStripMenuItem changeToNonChineseToolStripMenuItem;
        private ToolStripMenuItem changeToChineseToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator7;
        private ToolStripMenuItem programChineseIOPToolStripMenuItem;
        private ToolStripMenuItem programSimsun17ToolStripMenuItem;
        private ToolStripMenuItem programSimsun20ToolStripMenuItem;
        private ToolStripMenuItem programSimsun20BToolStripMenuItem;
        private ToolStripMenuItem programChineseFirmwareToolStripMenuItem;
        private ToolStripMenuItem toolsToolStripMenuItem;
        private ToolStripMenuItem installDriverToolStripMenuItem;
        private ToolStripMenuItem getSystemInformationToolStripMenuItem;
        private ToolStripMenuItem toolStripMenuItem2;
        private ToolStripMenuItem toolbarToolStripMenuItem;
        private ToolStripMenuItem iconOnlyToolStripMenuItem;
        private ToolStripMenuItem iconAndTextToolStripMenuItem;
        private ToolStripMenuItem textOnlyToolStripMenuItem;
        private ToolStripMenuItem helpToolStripMenuItem;
        private ToolStripMenuItem gettingStartedEnglishToolStripMenuItem;
        private ToolStripMenuItem gettingStartedGermanToolStripMenuItem;
        private ToolStripMenuItem aboutSiemensIOPUpdaterToolStripMenuItem;
        private ToolStrip toolStrip1;
        private ToolStripButton toolStripButton1;
        private ToolStripButton AllActionsWesternButton;
        private ToolStripButton toolStripButton3;
        private ToolStripButton toolStripButton4;
        private ToolStripButton AllActionsCNButton;
        private Button button1;
        private Button button2;
        private Button button3;
        private Button button4;
        private LinkLabel linkLabel1;
        private Button WhatIsThis3;
        private Button WhatIsThis4;
        private PictureBox pictureBox1;
        private CheckBox Basic_Wiz_Box;
        private CheckBox ExtendedSafetyBox;
        private CheckBox OpenLoopBox;
        private CheckBox ClosedLoopBox;
        private CheckBox RollerConveyorBox;
        private CheckBox StagingBox;
        private CheckBox BoostBox;
        private CheckBox PIDBox;
        private Label Basic_Wiz_label;
        private Label ExtendedSafetylabel;
        private Label OpenLooplabel;
        private Label ClosedLooplabel;
        private Label RollerConveyorlabel;
        private Label Staginglabel;
        private Label Boostlabel;
        private Label PIDlabel;
        private Label WizPanelInfo;
        private LinkLabel DownloadLink;
        private BackgroundWorker backgroundAddWizards;
        private BackgroundWorker backgroundWizClick;
        private BackgroundWorker backgroundFormat;
        private BackgroundWorker backgroundEuroFW;
        private BackgroundWorker backgroundChineseBootloader;
        private BackgroundWorker backgroundChineseAllActions;
        private BackgroundWorker backgroundEuroBootloader;
        private BackgroundWorker backgroundAllEuroActions;
        private BackgroundWorker backgroundChineseStep;

        public IOPUpdater()
        {
            InitializeComponent();
        }

        // Disposes the timers and workers with the window
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new Container();
            this.SuspendLayout();

            // Update menu
            this.allActionsToolStripMenuItem = NewMenuItem("allActionsToolStripMenuItem", "All Actions", this.allActionsToolStripMenuItem_Click);
            this.formatToolStripMenuItem = NewMenuItem("formatToolStripMenuItem", "Format IOP", this.formatToolStripMenuItem_Click);
            this.programFirmwareToolStripMenuItem = NewMenuItem("programFirmwareToolStripMenuItem", "Program Firmware", this.programFirmwareToolStripMenuItem_Click);
            this.loadLanguagesToolStripMenuItem = NewMenuItem("loadLanguagesToolStripMenuItem", "Load Languages", this.loadLanguagesToolStripMenuItem_Click);
            this.addWizardsToolStripMenuItem = NewMenuItem("addWizardsToolStripMenuItem", "Add Wizards", this.addWizardsToolStripMenuItem_Click);
            this.changeToNonChineseToolStripMenuItem = NewMenuItem("changeToNonChineseToolStripMenuItem", "Western Bootloader", this.changeToNonChineseToolStripMenuItem_Click);
            this.changeToChineseToolStripMenuItem = NewMenuItem("changeToChineseToolStripMenuItem", "Chinese Bootloader", this.changeToChineseToolStripMenuItem_Click);
            this.updateBootloaderToolStripMenuItem = NewMenuItem("updateBootloaderToolStripMenuItem", "Update Bootloader", null);
            this.updateBootloaderToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] { this.changeToNonChineseToolStripMenuItem, this.changeToChineseToolStripMenuItem });
            this.toolStripSeparator7 = new ToolStripSeparator();
            this.toolStripSeparator7.Name = "toolStripSeparator7";
            this.programChineseIOPToolStripMenuItem = NewMenuItem("programChineseIOPToolStripMenuItem", "Program Chinese IOP (All Actions)", this.chineseAll_Click);
            this.programSimsun17ToolStripMenuItem = NewMenuItem("programSimsun17ToolStripMenuItem", "Program SimSun17 Font", this.programSimsun17ToolStripMenuItem_Click);
            this.programSimsun20ToolStripMenuItem = NewMenuItem("programSimsun20ToolStripMenuItem", "Program SimSun20 Font", this.programSimsun20ToolStripMenuItem_Click);
            this.programSimsun20BToolStripMenuItem = NewMenuItem("programSimsun20BToolStripMenuItem", "Program SimSun20B Font", this.programSimsun20BToolStripMenuItem_Click);
            this.programChineseFirmwareToolStripMenuItem = NewMenuItem("programChineseFirmwareToolStripMenuItem", "Program Chinese Firmware", this.programChineseFirmwareToolStripMenuItem_Click);
            this.updateToolStripMenuItem = NewMenuItem("updateToolStripMenuItem", "Update", null);
            this.updateToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] {
                this.allActionsToolStripMenuItem, this.formatToolStripMenuItem, this.programFirmwareToolStripMenuItem,
                this.loadLanguagesToolStripMenuItem, this.addWizardsToolStripMenuItem, this.updateBootloaderToolStripMenuItem,
                this.toolStripSeparator7, this.programChineseIOPToolStripMenuItem, this.programSimsun17ToolStripMenuItem,
                this.programSimsun20ToolStripMenuItem, this.programSimsun20BToolStripMenuItem, this.programChineseFirmwareToolStripMenuItem });
            this.updateToolStripMenuItem.DropDownOpening += new EventHandler(this.ShowUpdates);

            // Tools menu
            this.installDriverToolStripMenuItem = NewMenuItem("installDriverToolStripMenuItem", "Install Driver", this.button2_Click);
            this.getSystemInformationToolStripMenuItem = NewMenuItem("getSystemInformationToolStripMenuItem", "Get System Information", this.getSystemInformationToolStripMenuItem_Click);
            this.toolStripMenuItem2 = NewMenuItem("toolStripMenuItem2", "Add Wizards", this.toolStripMenuItem2_Click);
            this.iconOnlyToolStripMenuItem = NewMenuItem("iconOnlyToolStripMenuItem", "Icon Only", this.iconOnlyToolStripMenuItem_Click);
            this.iconAndTextToolStripMenuItem = NewMenuItem("iconAndTextToolStripMenuItem", "Icon and Text", this.iconAndTextToolStripMenuItem_Click);
            this.textOnlyToolStripMenuItem = NewMenuItem("textOnlyToolStripMenuItem", "Text Only", this.textOnlyToolStripMenuItem_Click);
            this.toolbarToolStripMenuItem = NewMenuItem("toolbarToolStripMenuItem", "Toolbar", null);
            this.toolbarToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] { this.iconOnlyToolStripMenuItem, this.iconAndTextToolStripMenuItem, this.textOnlyToolStripMenuItem });
            this.toolsToolStripMenuItem = NewMenuItem("toolsToolStripMenuItem", "Tools", null);
            this.toolsToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] {
                this.installDriverToolStripMenuItem, this.getSystemInformationToolStripMenuItem, this.toolStripMenuItem2, this.toolbarToolStripMenuItem });

            // Help menu
            this.gettingStartedEnglishToolStripMenuItem = NewMenuItem("gettingStartedEnglishToolStripMenuItem", "Getting Started (English)", this.gettingStartedEnglishToolStripMenuItem_Click);
            this.gettingStartedGermanToolStripMenuItem = NewMenuItem("gettingStartedGermanToolStripMenuItem", "Getting Started (German)", this.gettingStartedGermanToolStripMenuItem_Click);
            this.aboutSiemensIOPUpdaterToolStripMenuItem = NewMenuItem("aboutSiemensIOPUpdaterToolStripMenuItem", "About IOP Updater", this.aboutSiemensIOPUpdaterToolStripMenuItem_Click);
            this.helpToolStripMenuItem = NewMenuItem("helpToolStripMenuItem", "Help", null);
            this.helpToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] {
                this.gettingStartedEnglishToolStripMenuItem, this.gettingStartedGermanToolStripMenuItem, this.aboutSiemensIOPUpdaterToolStripMenuItem });

            this.menuStrip1 = new MenuStrip();
            this.menuStrip1.Name = "menuStrip1";
            this.menuStrip1.Items.AddRange(new ToolStripItem[] { this.updateToolStripMenuItem, this.toolsToolStripMenuItem, this.helpToolStripMenuItem });

            // Toolbar (buttons keep their text, no art)
            this.toolStripButton1 = NewToolButton("toolStripButton1", "Install IOP Driver", this.button2_Click);
            this.AllActionsWesternButton = NewToolButton("AllActionsWesternButton", "All Actions", this.toolStripButton2_Click);
            this.toolStripButton3 = NewToolButton("toolStripButton3", "System Information", this.toolStripButton3_Click);
            this.toolStripButton4 = NewToolButton("toolStripButton4", "Add Wizards", this.toolStripButton4_Click);
            this.AllActionsCNButton = NewToolButton("AllActionsCNButton", "All Actions (Chinese)", this.chineseAll_Click);
            this.toolStrip1 = new ToolStrip();
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.Items.AddRange(new ToolStripItem[] { this.toolStripButton1, this.AllActionsWesternButton, this.toolStripButton3, this.toolStripButton4, this.AllActionsCNButton });

            // Log, progress and main buttons
            this.textBox2 = new TextBox();
            this.textBox2.Name = "textBox2";
            this.textBox2.Location = new Point(12, 60);
            this.textBox2.Size = new Size(616, 290);
            this.textBox2.Multiline = true;
            this.textBox2.ReadOnly = true;
            this.textBox2.ScrollBars = ScrollBars.Vertical;
            this.textBox2.Font = new Font(FontFamily.GenericMonospace, 9F);
            this.label1 = NewLabel("label1", "Step", 12, 358, 60);
            this.progressBar1 = new ProgressBar();
            this.progressBar1.Name = "progressBar1";
            this.progressBar1.Location = new Point(110, 356);
            this.progressBar1.Size = new Size(470, 20);
            this.progressBar1.Maximum = 120;
            this.label2 = NewLabel("label2", "0%", 78, 358, 30);
            this.label3 = NewLabel("label3", "100%", 586, 358, 42);
            this.label4 = NewLabel("label4", "Overall", 12, 386, 60);
            this.progressBar2 = new ProgressBar();
            this.progressBar2.Name = "progressBar2";
            this.progressBar2.Location = new Point(110, 384);
            this.progressBar2.Size = new Size(470, 20);
            this.progressBar2.Maximum = 100;
            this.label5 = NewLabel("label5", "0%", 78, 386, 30);
            this.label6 = NewLabel("label6", "100%", 586, 386, 42);
            this.button2 = NewButton("button2", "Install IOP Driver", 12, 416, 140, this.button2_Click);
            this.checkBox1 = NewCheckBox("checkBox1", "Re-install driver", 160, 418, 130);
            this.checkBox1.CheckedChanged += new EventHandler(this.checkBox1_CheckedChanged);
            this.button4 = NewButton("button4", "System Information", 300, 416, 150, this.button4_Click);
            this.button1 = NewButton("button1", "All Actions", 478, 416, 150, this.toolStripButton2_Click);
            this.button3 = NewButton("button3", "Test", 0, 0, 75, null);
            this.linkLabel1 = new LinkLabel();
            this.linkLabel1.Name = "linkLabel1";
            this.linkLabel1.Text = "IOP operating instructions";
            this.linkLabel1.Location = new Point(12, 452);
            this.linkLabel1.Size = new Size(300, 20);
            this.linkLabel1.LinkClicked += new LinkLabelLinkClickedEventHandler(this.linkLabel1_LinkClicked);

            // Language panel
            this.English_Box = NewLanguageBox("English", 10, 10);
            this.English_Box.Checked = true;
            this.German_Box = NewLanguageBox("German", 10, 36);
            this.French_Box = NewLanguageBox("French", 10, 62);
            this.Italian_Box = NewLanguageBox("Italian", 10, 88);
            this.Spanish_Box = NewLanguageBox("Spanish", 10, 114);
            this.Czech_Box = NewLanguageBox("Czech", 10, 140);
            this.Polish_Box = NewLanguageBox("Polish", 10, 166);
            this.Russian_Box = NewLanguageBox("Russian", 10, 192);
            this.Swedish_Box = NewLanguageBox("Swedish", 230, 10);
            this.Portuguese_Box = NewLanguageBox("Portuguese", 230, 36);
            this.Turkish_Box = NewLanguageBox("Turkish", 230, 62);
            this.Dutch_Box = NewLanguageBox("Dutch", 230, 88);
            this.Chinese_Box = NewLanguageBox("Chinese", 230, 114);
            this.Finnish_Box = NewLanguageBox("Finnish", 230, 140);
            this.Hungarian_Box = NewLanguageBox("Hungarian", 230, 166);
            this.Custom_Box = NewLanguageBox("Custom", 230, 192);
            this.GP_Pool_Box = NewCheckBox("GP_Pool_Box", "V3.X", 450, 10, 120);
            this.Sinamics_Pool_Box = NewCheckBox("Sinamics_Pool_Box", "V4.X", 450, 36, 120);
            this.Sinamics_Pool_Box.Checked = true;
            this.Sinamics_Pool_Box.Tag = new TagClass();
            this.WhatIsThis3 = NewButton("WhatIsThis3", "?", 575, 8, 30, this.WhatIsThis3_Click);
            this.WhatIsThis4 = NewButton("WhatIsThis4", "?", 575, 34, 30, this.WhatIsThis4_Click);
            this.pictureBox1 = new PictureBox();
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Location = new Point(450, 70);
            this.pictureBox1.Size = new Size(155, 100);
            this.pictureBox1.BorderStyle = BorderStyle.FixedSingle;
            this.pictureBox1.DoubleClick += new EventHandler(this.pictureBox1_DoubleClick);
            this.label9 = NewLabel("label9", "", 450, 180, 155);
            this.button5 = NewButton("button5", "Select All", 10, 230, 100, this.Language_Select_All_Click);
            this.button5.Tag = new TagClass();
            this.button6 = NewButton("button6", "Default", 120, 230, 100, this.Language_Default_Click);
            this.button7 = NewButton("button7", "Continue", 420, 340, 90, this.File_Copy_Continue_Click_Full);
            this.Cancel_Lang_Button = NewButton("Cancel_Lang_Button", "Cancel", 515, 340, 90, this.Lang_Cancel_Click);
            this.Cancel_Lang_Button.Tag = new TagClass();
            foreach (CheckBox box in new CheckBox[] { this.German_Box, this.French_Box, this.Italian_Box, this.Spanish_Box, this.Czech_Box,
                this.Polish_Box, this.Russian_Box, this.Swedish_Box, this.Portuguese_Box, this.Turkish_Box, this.Dutch_Box, this.Chinese_Box,
                this.Finnish_Box, this.Hungarian_Box, this.Custom_Box, this.GP_Pool_Box, this.Sinamics_Pool_Box })
            {
                box.CheckedChanged += new EventHandler(this.checkBox_CheckedChanged);
            }
            this.LanguagePanel = new Panel();
            this.LanguagePanel.Name = "LanguagePanel";
            this.LanguagePanel.Location = new Point(12, 60);
            this.LanguagePanel.Size = new Size(616, 380);
            this.LanguagePanel.Visible = false;
            this.LanguagePanel.Controls.AddRange(new Control[] {
                this.English_Box, this.German_Box, this.French_Box, this.Italian_Box, this.Spanish_Box, this.Czech_Box, this.Polish_Box, this.Russian_Box,
                this.Swedish_Box, this.Portuguese_Box, this.Turkish_Box, this.Dutch_Box, this.Chinese_Box, this.Finnish_Box, this.Hungarian_Box, this.Custom_Box,
                this.GP_Pool_Box, this.Sinamics_Pool_Box, this.WhatIsThis3, this.WhatIsThis4, this.pictureBox1, this.label9,
                this.button5, this.button6, this.button7, this.Cancel_Lang_Button });
            this.LanguagePanel.VisibleChanged += new EventHandler(this.LanguagePanel_VisibleChanged);

            // Wizard panel
            this.Basic_Wiz_Box = NewCheckBox("Basic_Wiz_Box", "Basic Commissioning and Safety", 10, 10, 280);
            this.Basic_Wiz_Box.Checked = true;
            this.Basic_Wiz_Box.CheckedChanged += new EventHandler(this.Basic_Wiz_Box_CheckedChanged);
            this.ExtendedSafetyBox = NewCheckBox("ExtendedSafetyBox", "Extended Safety", 10, 40, 280);
            this.OpenLoopBox = NewCheckBox("OpenLoopBox", "Open Loop", 10, 70, 280);
            this.ClosedLoopBox = NewCheckBox("ClosedLoopBox", "Closed Loop", 10, 100, 280);
            this.RollerConveyorBox = NewCheckBox("RollerConveyorBox", "Roller Conveyor", 10, 130, 280);
            this.StagingBox = NewCheckBox("StagingBox", "Staging", 10, 160, 280);
            this.BoostBox = NewCheckBox("BoostBox", "Boost", 10, 190, 280);
            this.PIDBox = NewCheckBox("PIDBox", "PID", 10, 220, 280);
            foreach (CheckBox box in new CheckBox[] { this.ExtendedSafetyBox, this.OpenLoopBox, this.ClosedLoopBox, this.RollerConveyorBox, this.StagingBox, this.BoostBox, this.PIDBox })
            {
                box.MouseLeave += new EventHandler(this.WizBox_MouseLeave);
            }
            this.Basic_Wiz_label = NewWizardLabel("Basic_Wiz_label", 12, this.Basic_Wiz_label_Click);
            this.ExtendedSafetylabel = NewWizardLabel("ExtendedSafetylabel", 42, this.ExtendedSafetylabel_Click);
            this.OpenLooplabel = NewWizardLabel("OpenLooplabel", 72, this.OpenLooplabel_Click);
            this.ClosedLooplabel = NewWizardLabel("ClosedLooplabel", 102, this.ClosedLooplabel_Click);
            this.RollerConveyorlabel = NewWizardLabel("RollerConveyorlabel", 132, this.RollerConveyorlabel_Click);
            this.Staginglabel = NewWizardLabel("Staginglabel", 162, this.Staginglabel_Click);
            this.Boostlabel = NewWizardLabel("Boostlabel", 192, this.Boostlabel_Click);
            this.PIDlabel = NewWizardLabel("PIDlabel", 222, this.PIDlabel_Click);
            this.WizPanelInfo = NewLabel("WizPanelInfo", "", 10, 255, 595);
            this.WizPanelInfo.Height = 45;
            this.DownloadLink = new LinkLabel();
            this.DownloadLink.Name = "DownloadLink";
            this.DownloadLink.Text = "Download more wizards";
            this.DownloadLink.Location = new Point(10, 305);
            this.DownloadLink.Size = new Size(250, 20);
            this.DownloadLink.LinkClicked += new LinkLabelLinkClickedEventHandler(this.DownloadLink_LinkClicked);
            this.DownloadLink.MouseEnter += new EventHandler(this.DownloadLink_MouseEnter);
            this.DownloadLink.MouseLeave += new EventHandler(this.WizBox_MouseLeave);
            this.RefreshButton = NewButton("RefreshButton", "Refresh", 10, 340, 90, this.Refresh_Click);
            this.WizSelAllButton = NewButton("WizSelAllButton", "Select All", 105, 340, 90, this.WizSelAllButton_Click);
            this.WizDefaultButton = NewButton("WizDefaultButton", "Default", 200, 340, 90, this.WizDefaultButton_Click);
            this.WizContinueButton = NewButton("WizContinueButton", "Continue", 420, 340, 90, this.WizContinueButton_Click);
            this.WizCancelbutton = NewButton("WizCancelbutton", "Cancel", 515, 340, 90, this.WizCancelbutton_Click);
            this.WizardPanel = new Panel();
            this.WizardPanel.Name = "WizardPanel";
            this.WizardPanel.Location = new Point(12, 60);
            this.WizardPanel.Size = new Size(616, 380);
            this.WizardPanel.Visible = false;
            this.WizardPanel.Controls.AddRange(new Control[] {
                this.Basic_Wiz_Box, this.ExtendedSafetyBox, this.OpenLoopBox, this.ClosedLoopBox, this.RollerConveyorBox, this.StagingBox, this.BoostBox, this.PIDBox,
                this.Basic_Wiz_label, this.ExtendedSafetylabel, this.OpenLooplabel, this.ClosedLooplabel, this.RollerConveyorlabel, this.Staginglabel, this.Boostlabel, this.PIDlabel,
                this.WizPanelInfo, this.DownloadLink, this.RefreshButton, this.WizSelAllButton, this.WizDefaultButton, this.WizContinueButton, this.WizCancelbutton });

            // Timers and background workers
            this.timer1 = new Timer(this.components);
            this.timer1.Interval = 1000;
            this.timer1.Tick += new EventHandler(this.timer1_Tick);
            this.timer2 = new Timer(this.components);
            this.timer2.Interval = 750;
            this.timer2.Tick += new EventHandler(this.timer2_Tick);
            this.timer3 = new Timer(this.components);
            this.timer3.Interval = 1500;
            this.timer3.Tick += new EventHandler(this.timer3_Tick);
            this.timer4 = new Timer(this.components);
            this.timer4.Interval = 1000;
            this.timer4.Tick += new EventHandler(this.timer4_Tick);
            this.timer5 = new Timer(this.components);
            this.timer5.Interval = 10000;
            this.timer5.Tick += new EventHandler(this.timer5_Tick);
            this.backgroundFileCopy = NewWorker(this.backgroundFileCopy_DoWork);
            this.backgroundAddWizards = NewWorker(this.backgroundAddWizards_DoWork);
            this.backgroundWizClick = NewWorker(this.backgroundWizClick_DoWork);
            this.backgroundFormat = NewWorker(this.backgroundFormatEuro_DoWork);
            this.backgroundEuroFW = NewWorker(this.backgroundEuroFW_DoWork);
            this.backgroundChineseBootloader = NewWorker(this.backgroundChineseBootloader_DoWork);
            this.backgroundChineseAllActions = NewWorker(this.backgroundChineseAllActions_DoWork);
            this.backgroundEuroBootloader = NewWorker(this.backgroundEuroBootloader_DoWork);
            this.backgroundAllEuroActions = NewWorker(this.backgroundAllEuroActions_DoWork);
            this.backgroundChineseStep = NewWorker(this.backgroundChineseStep_DoWork);

            // IOPUpdater
            this.Name = "IOPUpdater";
            this.Text = "IOP Updater";
            this.ClientSize = new Size(640, 480);
            this.MainMenuStrip = this.menuStrip1;
            this.Controls.AddRange(new Control[] {
                this.LanguagePanel, this.WizardPanel, this.textBox2, this.label1, this.label2, this.label3, this.progressBar1,
                this.label4, this.label5, this.label6, this.progressBar2, this.button2, this.checkBox1, this.button4, this.button1,
                this.linkLabel1, this.toolStrip1, this.menuStrip1 });
            this.Load += new EventHandler(this.ShowUpdates);
            this.Shown += new EventHandler(this.IOPUpdater_Shown);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private static ToolStripMenuItem NewMenuItem(string name, string text, EventHandler click)
        {
            ToolStripMenuItem item = new ToolStripMenuItem(text);
            item.Name = name;
            if (click != null)
                item.Click += click;
            return item;
        }

        private static ToolStripButton NewToolButton(string name, string text, EventHandler click)
        {
            ToolStripButton button = new ToolStripButton(text);
            button.Name = name;
            button.ToolTipText = text;
            // the toolbar art is missing: a blank 16x16 placeholder keeps Icon Only usable
            button.Image = new Bitmap(16, 16);
            button.Click += click;
            return button;
        }

        private static Label NewLabel(string name, string text, int x, int y, int width)
        {
            Label label = new Label();
            label.Name = name;
            label.Text = text;
            label.Location = new Point(x, y);
            label.Size = new Size(width, 20);
            return label;
        }

        private static Button NewButton(string name, string text, int x, int y, int width, EventHandler click)
        {
            Button button = new Button();
            button.Name = name;
            button.Text = text;
            button.Location = new Point(x, y);
            button.Size = new Size(width, 25);
            if (click != null)
                button.Click += click;
            return button;
        }

        private static CheckBox NewCheckBox(string name, string text, int x, int y, int width)
        {
            CheckBox box = new CheckBox();
            box.Name = name;
            box.Text = text;
            box.Location = new Point(x, y);
            box.Size = new Size(width, 22);
            return box;
        }

        // A language checkbox "<language>_Box", with its cached sizes
        private static CheckBox NewLanguageBox(string language, int x, int y)
        {
            CheckBox box = NewCheckBox(language + "_Box", language, x, y, 210);
            box.Tag = new TagClass();
            return box;
        }

        // The description label beside a wizard checkbox
        private static Label NewWizardLabel(string name, int y, EventHandler click)
        {
            Label label = NewLabel(name, "Which wizards?", 300, y, 150);
            label.ForeColor = Color.Blue;
            label.Cursor = Cursors.Hand;
            label.Click += click;
            return label;
        }

        private static BackgroundWorker NewWorker(DoWorkEventHandler doWork)
        {
            BackgroundWorker worker = new BackgroundWorker();
            worker.DoWork += doWork;
            return worker;
        }
    }
}
