/*
 * Drives the desktop program's MainForm on the single UI thread that Ui keeps, with an app built
 * on a config in a fresh temporary folder. Each test shows the window through ShowMainForm, then
 * works on private controls found by field name. Message boxes and dialogs are answered through
 * Ui.Answering. The tests check what the window shows and what reaches the config, the profiles,
 * the log or the sc command. TMPDIR points at the test folder for the whole test, so the sc
 * command keeps its state there. Dispose closes the window, resets the language flag and the
 * culture, deletes the service entry and restores TMPDIR.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using CM_PDF2CADDYTIFF;
using NETCommon.UI.Controls;
using NETCommon.UI.Quick;
using TestConversionPDF2CADDYTIFF.UI.Controls;
using TestConversionPDF2CADDYTIFF.UI.Forms;
using Xunit;

namespace PDF2CADDYTIFF.Tests
{
    /// <summary>
    /// The desktop program's jobs, through MainForm and its pages as Program joins them, in a
    /// window under Xvfb. The sc stand-in keeps its state in the test folder.
    /// </summary>
    public class UiJobTests : IDisposable
    {
        readonly string root = TestFiles.NewFolder();
        /// <summary>
        /// TMPDIR as it was before the test, restored in Dispose. If it was unset this is null, and
        /// setting null removes the variable again.
        /// </summary>
        readonly string oldTemp = Environment.GetEnvironmentVariable("TMPDIR");
        CM_PDF2CADDYTIFFApp app;
        MainForm form;

        public UiJobTests()
        {
            // Set in the constructor, before any test body runs, so every sc call in the test
            // reads and writes its state under root.
            Environment.SetEnvironmentVariable("TMPDIR", root);
        }

        /// <summary>
        /// Shows the main window as Program does and waits until its pages are built.
        /// </summary>
        MainForm ShowMainForm()
        {
            // Tests that need a config of their own build app before calling this method. The
            // others get the default one from TestFiles.CreateApp.
            if (app == null)
                app = TestFiles.CreateApp(root);
            Ui.Run(() =>
            {
                // The language test leaves this static flag true after switching, so it is cleared
                // before a new window is built.
                MainForm.isLanguageChanging = false;
                form = new MainForm(app, new CommonAboutControl("PDF2CADDYTIFF", "1.0.0.0"));
                form.Show();
                // The pages appear only after the splash, so the message loop is pumped on the UI
                // thread until the navigation holds all six entries.
                Ui.PumpUntil(() => Nav.Items.Count == 6, "six pages");
            });
            return form;
        }

        /// <summary>
        /// Read anew on each use, because a language switch builds a new form with a navigation of
        /// its own.
        /// </summary>
        NavigationControl Nav { get { return Ui.Field<NavigationControl>(form, "navigationControl"); } }

        /// <summary>
        /// Chooses a page in the navigation, as a click on its entry does.
        /// </summary>
        void Open(string page)
        {
            // Finds the entry by its visible text in the navigation's inner ToolStrip, named list.
            // The texts follow the current language, and Single throws unless exactly one entry
            // matches.
            Ui.Field<ToolStrip>(Nav, "list").Items.Cast<ToolStripItem>().Single(i => i.Text == page).PerformClick();
        }

        /// <summary>
        /// The field name is the type name with its first letter in lower case: FoldersControl
        /// gives foldersControl. Pages held under other names, such as processingControl, are read
        /// with Ui.Field directly.
        /// </summary>
        T Page<T>() { return Ui.Field<T>(form, typeof(T).Name.Substring(0, 1).ToLower() + typeof(T).Name.Substring(1)); }

        ToolStripButton Button(string name) { return Ui.Field<ToolStripButton>(form, name); }

        public void Dispose()
        {
            // The flag is set before Close and cleared afterwards, and the culture goes back to
            // en-US, so the next test starts in English with the flag off.
            Ui.Run(() =>
            {
                if (form != null && !form.IsDisposed)
                {
                    MainForm.isLanguageChanging = true;
                    form.Close();
                    form.Dispose();
                }
                MainForm.isLanguageChanging = false;
                Thread.CurrentThread.CurrentCulture = Thread.CurrentThread.CurrentUICulture = new CultureInfo("en-US");
            });
            // Removes the service entry that some tests create. The call is made whether or not
            // one was created.
            TestFiles.Sc("delete", "CMPDF2TIFF");
            Environment.SetEnvironmentVariable("TMPDIR", oldTemp);
        }

        [Fact]
        public void ProgramShowsTheSplashThenToolbarNavigationAndStatus()
        {
            // The window is built here rather than through ShowMainForm, so the splash can be
            // checked before the pages appear.
            app = TestFiles.CreateApp(root);
            Ui.Run(() =>
            {
                form = new MainForm(app, new CommonAboutControl("PDF2CADDYTIFF", "1.0.0.0"));
                form.Show();
                // A single pass of the message queue: at this point the splash must still be
                // showing and the split container must still be hidden.
                Application.DoEvents();
                Assert.True(Ui.Field<SplashControl>(form, "splashControl").Visible);
                Assert.False(Ui.Field<SplitContainer>(form, "splitContainer").Visible);

                Ui.PumpUntil(() => Nav.Items.Count == 6, "six pages");
                Assert.True(Ui.Field<SplitContainer>(form, "splitContainer").Visible);
                Assert.True(Ui.Field<ToolStrip>(form, "mainToolStrip").Visible);
                // The six pages in their navigation order, followed by the status panel's English
                // header.
                Assert.Equal(new[] { "Folders", "Profiles", "Application options", "Processing options", "Log", "Info" }, Nav.Items.Select(i => i.Text).ToArray());
                Assert.Equal("Processing status", Ui.Field<NETCommon.UI.Controls.Panel>(form, "panelStatus").HeaderText);
            });
        }

        [Fact]
        public void StartAndStopAskFirstAndDriveTheInstalledService()
        {
            // Registers CMPDF2TIFF with the service executable from the build output, so Start and
            // Stop drive a real service process.
            TestFiles.Sc("create", "CMPDF2TIFF", "binPath=", TestFiles.RepoPath("CM_PDF2CADDYTIFFSVC/bin/Debug/net48/CM_PDF2CADDYTIFFSVC.exe"));
            // Built on the program's own config path, from GetConfigFolderPath and GetAppName,
            // rather than on the test folder's config.
            app = new CM_PDF2CADDYTIFFApp(Path.Combine(CM_PDF2CADDYTIFFApp.GetConfigFolderPath(), CM_PDF2CADDYTIFFApp.GetAppName() + ".xml"));
            ShowMainForm();
            Ui.Run(() =>
            {
                // With the service installed but stopped, only Start may be enabled.
                Ui.PumpUntil(() => Button("btnStart").Enabled && !Button("btnStop").Enabled, "only Start enabled");

                // Answering No to the start question must leave the service stopped, as the query
                // shows.
                Ui.Answering(() => Button("btnStart").PerformClick(), new[] { DialogResult.No });
                Assert.Equal("Do you want to start the service?", Ui.Messages.Single());
                Assert.Contains("STOPPED", TestFiles.Sc("query", "CMPDF2TIFF"));

                Ui.Answering(() => Button("btnStart").PerformClick(), new[] { DialogResult.Yes });
                // After Yes, only Stop is enabled; Save settings is disabled as well while the
                // service runs.
                Ui.PumpUntil(() => Button("btnStop").Enabled && !Button("btnStart").Enabled && !Button("btnSaveSettings").Enabled, "only Stop enabled");
                Assert.Equal("PDF2CADDYTIFF(Started / waiting)", Ui.Field<NotifyIcon>(form, "notifyIcon").Text);

                // A PDF placed in the configured input folder must be converted, and the status
                // page must then show 1 processed file.
                TestFiles.WritePdf(Path.Combine(app.Config.InputFolder, "ui-job.pdf"), 1);
                Label processed = Ui.Field<Label>(Ui.Field<StatusControl>(form, "statusControl"), "lblProcessedValue");
                Ui.PumpUntil(() => processed.Text == "1", "one processed file");

                // Stop asks its own question. After Yes, Start comes back and the tray text reads
                // Stopped.
                Ui.Answering(() => Button("btnStop").PerformClick(), new[] { DialogResult.Yes });
                Assert.Equal("Do you want to stop the service?", Ui.Messages.Single());
                Ui.PumpUntil(() => Button("btnStart").Enabled, "Start enabled");
                Assert.Equal("PDF2CADDYTIFF(Stopped)", Ui.Field<NotifyIcon>(form, "notifyIcon").Text);
            });
        }

        [Fact]
        public void SaveSettingsRefusesAMissingInputFolderAndOtherwiseWritesTheConfig()
        {
            ShowMainForm();
            Ui.Run(() =>
            {
                FoldersControl folders = Page<FoldersControl>();
                TextBox input = Ui.Field<TextBox>(folders, "txtInputFolder");
                TextBox output = Ui.Field<TextBox>(folders, "txtOutputFolder");
                string otherOutput = Path.Combine(root, "Other");
                Directory.CreateDirectory(otherOutput);

                // An empty input folder and one that does not exist are each refused with a
                // message of their own.
                input.Text = "";
                Ui.Answering(() => Ui.Call(form, "SaveSettings"), new DialogResult[0]);
                Assert.Equal("Please type the input folder.", Ui.Messages.Single());
                input.Text = Path.Combine(root, "missing");
                Ui.Answering(() => Ui.Call(form, "SaveSettings"), new DialogResult[0]);
                Assert.Equal("The input folder path is wrong.", Ui.Messages.Single());

                input.Text = Path.Combine(root, "Input");
                output.Text = otherOutput;
                // A maximum log size of 64 KB with the Disabled box unchecked. The saved config
                // below is expected to hold MaxLogSizeKB 64 and EnableLog false.
                Ui.Field<NumericUpDown>(Page<LogControl>(), "updMaxLogSize").Value = 64;
                Ui.Field<CheckBox>(Page<LogControl>(), "chkDisabled").Checked = false;
                Ui.Answering(() => Ui.Call(form, "SaveSettings"), new DialogResult[0]);
                // With valid folders the save raises no message at all.
                Assert.Empty(Ui.Messages);
            });
            CM_PDF2CADDYTIFFConfig saved = new CM_PDF2CADDYTIFFConfig();
            saved.Load(TestFiles.ConfigPath(root));
            Assert.Equal(Path.Combine(root, "Other"), saved.OutputFolder);
            // DefaultProfile stays Default, because the Profiles page was not touched.
            Assert.Equal("Default", saved.DefaultProfile);
            Assert.Equal(64, saved.MaxLogSizeKB);
            Assert.False(saved.EnableLog);

            // A config that cannot be written is reported.
            File.Delete(TestFiles.ConfigPath(root));
            // A directory at the config path makes writing the file fail. The same form is saved
            // again and must report the failure in a message starting "Cannot save the settings".
            Directory.CreateDirectory(TestFiles.ConfigPath(root));
            Ui.Run(() =>
            {
                Ui.Answering(() => Ui.Call(form, "SaveSettings"), new DialogResult[0]);
                Assert.StartsWith("Cannot save the settings", Ui.Messages.Single());
            });
        }

        [Fact]
        public void FoldersPageShowsTheConfiguredFoldersAndACancelledBrowseKeepsThem()
        {
            ShowMainForm();
            Ui.Run(() =>
            {
                FoldersControl folders = Page<FoldersControl>();
                Assert.Equal(Path.Combine(root, "Input"), folders.InputFolder);
                Assert.Equal(Path.Combine(root, "Output"), folders.OutputFolder);
                // Browse opens a folder dialog. With no handler given, Answering cancels it, and
                // the input folder stays as configured.
                Ui.Answering(() => Ui.Call(folders, "btnBrowseInput_Click", null, EventArgs.Empty), new DialogResult[0]);
                Assert.Equal(Path.Combine(root, "Input"), folders.InputFolder);
            });
        }

        [Fact]
        public void ProfilesPageCreatesCopiesDeletesAndMovesTheDefault()
        {
            ShowMainForm();
            Ui.Run(() =>
            {
                ProfilesControl profiles = Page<ProfilesControl>();
                DataGridView grid = Ui.Field<DataGridView>(profiles, "gridProfiles");
                // Reads the profile names from the grid's NameColumn in row order. It is called
                // again after each change because rows come and go.
                Func<string[]> names = () => grid.Rows.Cast<DataGridViewRow>().Select(r => (string)r.Cells["NameColumn"].Value).ToArray();
                Assert.Equal(new[] { "Default" }, names());
                // The rows the grid is told to redraw (-1 names none, and the grid refuses it).
                List<int> redrawn = new List<int>();
                ((BindingSource)grid.DataSource).ListChanged += (s, e) => { if (e.ListChangedType == ListChangedType.ItemChanged) redrawn.Add(e.NewIndex); };

                // New: the dialog proposes "New profile" and saves it on OK; Cancel adds nothing.
                Ui.Answering(() => Ui.Call(profiles, "buttonNewProfile_Click", null, EventArgs.Empty), new DialogResult[0]);
                // The New dialog was cancelled, as Answering does when no handler is given, so no
                // row was added and none redrawn.
                Assert.Equal(new[] { "Default" }, names());
                Assert.Empty(redrawn);
                // This time the dialog's btnOK is pressed, which accepts the proposed name. That
                // must save New profile.xml and add a row.
                Ui.Answering(() => Ui.Call(profiles, "buttonNewProfile_Click", null, EventArgs.Empty), new DialogResult[0],
                    dialog => ((Button)dialog.Controls.Find("btnOK", true).Single()).PerformClick());
                Assert.Empty(Ui.Messages);
                Assert.True(File.Exists(Path.Combine(root, "Profiles", "New profile.xml")));
                Assert.Contains("New profile", names());
                // Exactly one ItemChanged is expected, and it must name the new row's index.
                Assert.Equal(new[] { Array.IndexOf(names(), "New profile") }, redrawn);

                grid.ClearSelection();
                // Copy works on the selected row. Row 0 is Default here, so the copy is named
                // "Copy of Default" and saved as its own file.
                grid.Rows[0].Selected = true;
                Ui.Answering(() => Ui.Call(profiles, "btnCopyProfile_Click", null, EventArgs.Empty), new DialogResult[0]);
                Assert.Empty(Ui.Messages);
                Assert.True(File.Exists(Path.Combine(root, "Profiles", "Copy of Default.xml")));
                Assert.Equal(Array.IndexOf(names(), "Copy of Default"), redrawn.Last());

                // Default is still selected, so the delete is refused with a message and no
                // question is asked.
                Ui.Answering(() => Ui.Call(profiles, "buttonDeleteProfile_Click", null, EventArgs.Empty), new DialogResult[0]);
                Assert.Equal("The Default profile cannot be deleted.", Ui.Messages.Single());

                int copyRow = Array.IndexOf(names(), "Copy of Default");
                grid.ClearSelection();
                grid.Rows[copyRow].Selected = true;
                // No keeps the file. Yes, after the question, removes both the file and its row.
                Ui.Answering(() => Ui.Call(profiles, "buttonDeleteProfile_Click", null, EventArgs.Empty), new[] { DialogResult.No });
                Assert.True(File.Exists(Path.Combine(root, "Profiles", "Copy of Default.xml")));
                Ui.Answering(() => Ui.Call(profiles, "buttonDeleteProfile_Click", null, EventArgs.Empty), new[] { DialogResult.Yes });
                Assert.Equal("Do you really want to delete the profile Copy of Default", Ui.Messages.Single());
                Assert.False(File.Exists(Path.Combine(root, "Profiles", "Copy of Default.xml")));
                Assert.DoesNotContain("Copy of Default", names());

                // Checking another row's box makes it the one default, in the grid and on disk.
                int newRow = Array.IndexOf(names(), "New profile");
                // The check box is column 0. The cell is made current and put into edit mode, and
                // its edited value is set to true, so the click handler reads the state that a
                // real click would leave.
                grid.CurrentCell = grid[0, newRow];
                grid.BeginEdit(false);
                ((DataGridViewCheckBoxCell)grid[0, newRow]).EditingCellFormattedValue = true;
                Ui.Call(profiles, "gridProfiles_CellContentClick", grid, new DataGridViewCellEventArgs(0, newRow));
                Assert.Equal("New profile", profiles.GetCurrentDefaultProfile());
                ConverterProfile oldDefault = new ConverterProfile();
                // The old default is loaded again from its file, to show that the change reached
                // the disk.
                oldDefault.FromFile("Default");
                Assert.False(oldDefault.IsDefault);

                // Deleting a profile that is not the default still leaves one default, in the grid and on disk.
                grid.EndEdit();
                grid.ClearSelection();
                // A fresh copy of row 0 is made and then deleted. Afterwards exactly one row must
                // show a checked box, and exactly one profile on disk must be the default.
                grid.Rows[0].Selected = true;
                Ui.Answering(() => Ui.Call(profiles, "btnCopyProfile_Click", null, EventArgs.Empty), new DialogResult[0]);
                grid.ClearSelection();
                grid.Rows[Array.IndexOf(names(), "Copy of Default")].Selected = true;
                Ui.Answering(() => Ui.Call(profiles, "buttonDeleteProfile_Click", null, EventArgs.Empty), new[] { DialogResult.Yes });
                Assert.Single(grid.Rows.Cast<DataGridViewRow>(), r => (bool)r.Cells[0].Value);
                Assert.Single(ConverterProfile.GetProfiles(), p => p.IsDefault);

                // A profile file removed outside the program disappears from the grid on Refresh,
                // leaving only Default.
                File.Delete(Path.Combine(root, "Profiles", "New profile.xml"));
                Ui.Call(profiles, "btnRefresh_Click", null, EventArgs.Empty);
                Assert.Equal(new[] { "Default" }, names());
            });
        }

        [Fact]
        public void AppOptionsKeepTrayChoicesSwitchLanguageAndConfigureTheServiceAccount()
        {
            // A service entry for CMPDF2TIFF with a binary that does nothing, which is enough for
            // the account dialog to configure.
            TestFiles.Sc("create", "CMPDF2TIFF", "binPath=", "/bin/true");
            ShowMainForm();
            Ui.Run(() =>
            {
                Open("Application options");
                AppOptionsControl options = Page<AppOptionsControl>();
                CheckBox hide = Ui.Field<CheckBox>(options, "chkHideWhenMinimized");
                // Hide when minimized is enabled only while the tray icon box is checked.
                Assert.False(hide.Enabled);
                Ui.Field<CheckBox>(options, "chkTrayIcon").Checked = true;
                Assert.True(hide.Enabled);
                hide.Checked = true;
                // Checking the boxes updates app.Config and the form's TrayIcon straight away,
                // without a save.
                Assert.True(app.Config.TrayIcon);
                Assert.True(app.Config.HideWhenMinimize);
                Assert.True(form.TrayIcon);

                // The dialog's first two text boxes, in control order, take the user and the
                // password, and AcceptButton submits them.
                Ui.Answering(() => Ui.Field<Button>(options, "btnServiceConfig").PerformClick(), new DialogResult[0], dialog =>
                {
                    TextBox[] boxes = dialog.Controls.OfType<TextBox>().ToArray();
                    boxes[0].Text = "svcuser";
                    boxes[1].Text = "secret";
                    dialog.AcceptButton.PerformClick();
                });
                Assert.StartsWith("The service \"CMPDF2TIFF\" now logs on as \"svcuser\".", Ui.Messages.Single());
                // The account must be recorded under root, because TMPDIR points there for the sc
                // command.
                Assert.Equal("svcuser", File.ReadAllText(Path.Combine(root, "sc-stand-in", "CMPDF2TIFF", "account")).Trim());

                LanguageComboBox languages = Ui.Field<LanguageComboBox>(options, "cmbLang");
                // Choosing German must close the main window, set isLanguageChanging and store
                // de-DE in the config, all without a save.
                languages.SelectedItem = languages.Items.Cast<CultureInfo>().Single(c => c.Name == "de-DE");
                Ui.PumpUntil(() => form.IsDisposed || !form.Visible, "main window closed");
                Assert.True(MainForm.isLanguageChanging);
                Assert.Equal("de-DE", app.Config.Lang);
            });
            // Program opens the main window again, now in German.
            ShowMainForm();
            // The window built anew shows its status header in German.
            Ui.Run(() => Assert.Equal("Verarbeitungs-Status", Ui.Field<NETCommon.UI.Controls.Panel>(form, "panelStatus").HeaderText));
        }

        [Fact]
        public void ProcessingOptionsAreKeptInTheConfig()
        {
            app = TestFiles.CreateApp(root);
            // ParallelProcessing is turned off before the window reads the config, so the box must
            // show it unchecked with the thread group disabled.
            app.Config.ParallelProcessing = false;
            ShowMainForm();
            Ui.Run(() =>
            {
                ProcessingOptionsControl processing = Ui.Field<ProcessingOptionsControl>(form, "processingControl");
                // Parallel processing shows as stored, and its box turns the thread options on and off.
                CheckBox parallel = Ui.Field<CheckBox>(processing, "chkParallelProcessing");
                GroupBox threads = Ui.Field<GroupBox>(processing, "groupParallelProcessing");
                Assert.False(parallel.Checked);
                Assert.False(threads.Enabled);
                parallel.Checked = true;
                Assert.True(threads.Enabled);
                parallel.Checked = false;
                Assert.False(parallel.Checked);
                Assert.False(threads.Enabled);
                // The monitoring mode box is set by index, and index 1 must be stored as
                // MonitoringMode 1.
                Ui.Field<ComboBox>(processing, "cmbMonitoringMode").SelectedIndex = 1;
                Ui.Field<NumericUpDown>(processing, "updMaxFilesToRead").Value = 20;
                Ui.Field<NumericUpDown>(processing, "updFolders").Value = 3;
                Ui.Answering(() => Ui.Call(form, "SaveSettings"), new DialogResult[0]);
            });
            CM_PDF2CADDYTIFFConfig saved = new CM_PDF2CADDYTIFFConfig();
            saved.Load(TestFiles.ConfigPath(root));
            Assert.Equal(1, saved.MonitoringMode);
            Assert.Equal(20, saved.MaxFilesToRead);
            Assert.Equal(3, saved.NrFolderThreads);
            // ParallelProcessing stays false, because the box was left unchecked before the save.
            Assert.False(saved.ParallelProcessing);
        }

        [Fact]
        public void LogPageShowsRefreshesAndClearsTheLog()
        {
            app = TestFiles.CreateApp(root);
            // With Multithread off, the line is expected in the file straight away, so the page
            // must show it when it opens.
            app.Log.Multithread = false;
            app.Log.WriteLine("a line written before the window opened");
            ShowMainForm();
            Ui.Run(() =>
            {
                Open("Log");
                LogControl log = Page<LogControl>();
                TextBox text = Ui.Field<TextBox>(log, "txtLog");
                // The page shows the path of the app's own log file.
                Assert.Equal(app.LogFilePath, Ui.Field<TextBox>(log, "txtFileLog").Text);
                // Empty lines are skipped, since the text box can end with one.
                Assert.EndsWith("a line written before the window opened", text.Lines.Last(l => l != ""));
                app.Log.WriteLine("a line for the log page");
                // Refresh reloads the file and picks up the line written after the page opened.
                Ui.Field<Button>(log, "btnRefresh").PerformClick();
                Assert.EndsWith("a line for the log page", text.Lines.Last(l => l != ""));
                // Clear must empty both the text box and the log file.
                Ui.Field<Button>(log, "btnClear").PerformClick();
                Assert.Empty(text.Lines.Where(l => l != ""));
                Assert.Empty(app.Log.ReadAllLines());
            });
        }

        [Fact]
        public void InfoPageShowsNameAndVersionAndExitAsksFirst()
        {
            ShowMainForm();
            Ui.Run(() =>
            {
                Open("Info");
                CommonAboutControl about = Ui.Field<CommonAboutControl>(form, "aboutControl");
                Assert.True(about.Visible);
                // Joins the texts of the about control's child controls, so name and version are
                // found wherever they are shown.
                string shown = string.Join(" ", about.Controls.Cast<Control>().Select(c => c.Text));
                Assert.Contains("PDF2CADDYTIFF", shown);
                Assert.Contains("1.0.0.0", shown);

                // Exit asks first, and No keeps the window. Close asks the same question, and
                // there Yes closes the window.
                Ui.Answering(() => Ui.Field<ToolStripMenuItem>(form, "mnuExit").PerformClick(), new[] { DialogResult.No });
                Assert.Equal("Do you really want to exit?", Ui.Messages.Single());
                Assert.False(form.IsDisposed);
                Ui.Answering(() => form.Close(), new[] { DialogResult.Yes });
                // A window that is disposed or hidden both count as closed.
                Assert.True(form.IsDisposed || !form.Visible);
            });
        }
    }
}
