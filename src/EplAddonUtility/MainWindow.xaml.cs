/*
 * Drives a WPF form that edits one add-on description, writes it as install.xml plus optional
 * <Name>_API, _SCRIPT and _TOOLBAR XML files, and reads such files back. One Addon object serves
 * as both DataContext and m_currentAddon. Product and masterdata choices live only in check boxes,
 * which generateXML reads and importXML sets. importXML starts with clear(), which refuses if the
 * user keeps unsaved changes. m_dataChanged, shown as " *" in the title, drives the discard
 * prompts, and m_bXmlImported lets a save right after an import overwrite without asking. Batch
 * tools walk a folder tree for install.xml files to rename dotted names, rewrite settings or
 * append an allowed version.
 */
using Microsoft.Win32;
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Xml;
using MsgBox = System.Windows.Forms.MessageBox;
using MessageBoxButtons = System.Windows.Forms.MessageBoxButtons;

namespace EplAddonUtility
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// The one Addon instance the window edits, also set as DataContext by createStructure.
        /// clear() and importXML reset and refill its properties and collections in place, so the
        /// same object stays bound for the window's whole life.
        /// </summary>
        private Addon m_currentAddon;
        /// <summary>
        /// Start folder for the dialog generateXML shows when it doesn't build the addon folder
        /// tree. It is null until the first such save and is overwritten with each dialog result,
        /// so a cancelled dialog sets it to empty and the next dialog starts without a remembered
        /// folder.
        /// </summary>
        private string m_sXMLCreationPath;
        /// <summary>
        /// True only from the end of importXML until the name or path is edited, the form is
        /// cleared, or another import starts. While it is true, generateXML overwrites existing
        /// output files without asking.
        /// </summary>
        private bool m_bXmlImported;
        private bool m_dataChangedInternal;

        /// <summary>
        /// Folder of the last opened install.xml, seeded from user settings and saved back by
        /// saveEnvironment. importXML uses it as the file dialog's start folder and, in a normal
        /// import, compares the file's stored XMLPath against it.
        /// </summary>
        private string m_sOpenInstallXMLPath = Properties.Settings.Default.OpenInstallXMLPath;
        /// <summary>
        /// Last folder picked with the path button, seeded from settings and saved back on exit.
        /// When it is set, it takes priority over the public folder as the start of that dialog.
        /// </summary>
        private string m_sOpenAddonDirectoryPath = Properties.Settings.Default.OpenDirectoryPath;

        /// <summary>
        /// Dirty flag backed by m_dataChangedInternal. The setter acts only when the value really
        /// changes: true appends " *" to the title and false removes every " *". So setting true
        /// twice still leaves a single marker, e.g. a title "Editor" becomes "Editor *" and then
        /// "Editor" again.
        /// </summary>
        public bool m_dataChanged
        {
            get { return m_dataChangedInternal; }
            set
            {
                if (value != m_dataChangedInternal)
                {
                    m_dataChangedInternal = value;
                    if (m_dataChangedInternal == true)
                    {
                        this.Title = this.Title + " *";
                    }
                    else
                    {
                        this.Title = this.Title.Replace(" *", "");
                    }
                }
            }
        }

        #region constructor, destructor
        /// <summary>
        /// Builds the empty Addon and applies the saved size, position and window state. The steps
        /// that touch named menus must come after InitializeComponent, because that call creates
        /// them.
        /// </summary>
        public MainWindow()
        {
            createStructure();

            this.Height = Properties.Settings.Default.WindowHeight;
            this.Width = Properties.Settings.Default.WindowWidth;
            this.Top = Properties.Settings.Default.WindowTop;
            this.Left = Properties.Settings.Default.WindowLeft;
            this.WindowState = Properties.Settings.Default.WindowState;

            InitializeComponent();


            // App.Args switches are matched exactly and with case: "SupportLanguages" shows the
            // language menu and "SupportTools" shows the tools menu. Both may be given, repeats
            // are harmless and any other argument is ignored. With no arguments, both menus keep
            // the visibility they were created with.
            var args = App.Args;
            if ((null != args) && (args.Length > 0))
            {
                foreach (string arg in args)
                {
                    if (arg == "SupportLanguages")
                    {
                        this.menuItemLanguages.Visibility = Visibility.Visible;
                    }
                    if (arg == "SupportTools")
                    {
                        this.menuItemTools.Visibility = Visibility.Visible;
                    }                    
                }
            }

            // check the selected language
            foreach (MenuItem menuItem in this.menuItemLanguages.Items)
            {
                // Each language item's Tag holds a culture name, and the item whose Tag equals
                // App.Culture.Name exactly is checked. If no Tag matches, nothing is checked. An
                // item without a Tag would make ToString throw here.
                if (menuItem.Tag.ToString().Equals(App.Culture.Name))
                {
                    menuItem.IsChecked = true;
                }
            }

        }

        /// <summary>
        /// Runs when the window is about to close. With unsaved changes, any answer but Yes sets
        /// e.Cancel and keeps the window open. saveEnvironment runs either way, so placement and
        /// folders are stored even when the close is cancelled.
        /// </summary>
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            // check for save
            if (m_dataChanged == true)
            {
                string msg = string.Empty;
                string title = string.Empty;
                // Prompt texts are looked up as resources by key, and FindResource throws for a
                // key it cannot find.
                msg = (string)this.FindResource("Exit_LoseChanges");
                title = (string)this.FindResource("Exit_LoseChangesTitle");
                if (MsgBox.Show(msg, title, MessageBoxButtons.YesNo) != System.Windows.Forms.DialogResult.Yes)
                {
                    e.Cancel = true;

                }
            }

            saveEnvironment();

            // base.OnClosing raises the Closing event with the same e, so Closing handlers see the
            // Cancel value set above.
            base.OnClosing(e);
        }
        #endregion

        /// <summary>
        /// Pushes the current text of the path, name and version boxes into their bound properties,
        /// which also runs their validation rules, so invalid start values show at once. The
        /// TextChanged handlers are attached only after this, so text set during start-up never
        /// marks the form changed.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            textBoxPath.GetBindingExpression(TextBox.TextProperty).UpdateSource();
            textBoxName.GetBindingExpression(TextBox.TextProperty).UpdateSource();
            textBoxVersion.GetBindingExpression(TextBox.TextProperty).UpdateSource();

            textBoxPath.TextChanged += TextBox_TextChanged;
            textBoxName.TextChanged += TextBox_TextChanged;
            textBoxVersion.TextChanged += TextBox_TextChanged;

            // The versions list starts empty, and a red border marks that. Adding a row turns the
            // border silver; removing the last row, clearing or importing no versions turns it red
            // again.
            borderVersions.BorderBrush = new SolidColorBrush(Colors.Red);
        }

        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            m_dataChanged = true;
        }

        /// <summary>
        /// Creates the bound Addon with a blank path and name, version "1.0.0", empty version,
        /// add-in, script and toolbar collections, and all four error counters at zero. clear()
        /// later restores these same defaults one property at a time instead of calling this again.
        /// </summary>
        private void createStructure()
        {
            this.DataContext = new Addon()
            {
                Path = "",
                Name = "",
                Version = "1.0.0",
                AllowedVersions = new AllowedVersions(),
                InvalidVersions = 0,
                InvalidAddins = 0,
                InvalidScripts = 0,
                InvalidToolbars = 0,
                Addins = new Addins(),
                Scripts = new Scripts(),
                Toolbars = new Toolbars()
            };
            m_currentAddon = (Addon)this.DataContext;
        }

        #region open addon
        /// <summary>
        /// Shows the folder dialog at sInitialPath and returns the chosen folder, or string.Empty
        /// when the dialog ends with anything but OK; every caller treats empty as cancel. An empty
        /// sTitle selects the OpenFolder_Title resource as the caption. sTitle must not be null,
        /// because its Length is read.
        /// </summary>
        private string getOpenFolder(string sInitialPath, string sTitle)
        {
            OpenFolderDialog openFolderDialog = new OpenFolderDialog();
            openFolderDialog.InitialFolder = sInitialPath;
            if (sTitle.Length > 0)
            {
                openFolderDialog.Title = sTitle;
            }
            else
            {
                openFolderDialog.Title = (string)this.FindResource("OpenFolder_Title");
            }

            System.Windows.Forms.DialogResult result = openFolderDialog.ShowDialog(this);
            if (result == System.Windows.Forms.DialogResult.OK)
            {
                return openFolderDialog.Folder;
            }
            else
            {
                return string.Empty;
            }
        }
        #endregion

        #region Eplan addon payh
        /// <summary>
        /// Takes the parent of the common desktop folder as the public profile folder and returns
        /// the full path of a fixed subfolder inside it. Returns null if the desktop, its parent or
        /// that subfolder doesn't exist. Callers use the result only as a dialog start folder.
        /// </summary>
        private string getPublicEplanPath()
        {
            DirectoryInfo publicDesktopDir = new DirectoryInfo(Environment.GetFolderPath(Environment.SpecialFolder.CommonDesktopDirectory));
            if (publicDesktopDir.Exists)
            {
                DirectoryInfo applicationDataDir = publicDesktopDir.Parent;
                if (applicationDataDir.Exists)
                {
                    DirectoryInfo publicEplanPathInfo = new DirectoryInfo(applicationDataDir.FullName + @"\EPLAN");
                    if (publicEplanPathInfo.Exists)
                    {
                        return publicEplanPathInfo.FullName;
                    }
                }
            }

            return null;
        }
        #endregion

        #region get Current Version
        private string getCurrentVersion()
        {
            string[] ver = System.Diagnostics.FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).FileVersion.Split('.');
            if (ver.Length >= 3)
            {
                return ver[0] + "." + ver[1] + "." + ver[2];
            }
            else
            {
                return getMaxVersion();
            }

        }
        #endregion

        #region get Max Version
        /// <summary>
        /// Returns the highest version listed in the registry, or string.Empty if none is found.
        /// The OS name worked out below only decides whether any registry keys are opened: each
        /// recognised name opens the same two HKLM keys, while any platform or version pair not
        /// listed opens none.
        /// </summary>
        private string getMaxVersion()
        {
            // Get OS version.
            System.OperatingSystem osInfo = System.Environment.OSVersion;
            string osVersion = "";

            // Determine OS version.
            if (osInfo.Platform == System.PlatformID.Win32Windows)
            {
                // This is a pre-NT version of Windows
                switch (osInfo.Version.Minor)
                {
                    case 10:
                        osVersion = "Windows 98";
                        break;

                    case 90:
                        osVersion = "Windows Me";
                        break;
                }
            }
            if (osInfo.Platform == System.PlatformID.Win32NT)
            {
                if (osInfo.Version.Major == 4)
                    osVersion = "Windows NT 4.0";

                if (osInfo.Version.Major == 5)
                    switch (osInfo.Version.Minor)
                    {
                        case 0:
                            osVersion = "Windows 2000";
                            break;

                        case 1:
                            osVersion = "Windows XP";
                            break;

                        case 2:
                            osVersion = "Windows Server 2003";
                            break;
                    }

                if (osInfo.Version.Major == 6)
                {
                    if (osInfo.Version.Minor == 0)
                    {
                        osVersion = "Vista/Win2008";
                    }

                    if (osInfo.Version.Minor == 1)
                    {
                        osVersion = "Windows 7";
                    }

                    if (osInfo.Version.Minor == 2)
                    {
                        osVersion = "Windows 8";
                    }
                }
            }

            // osVersion stays empty for any platform or version pair not matched above. The
            // fallback text is not a case in the switch below, so no keys are opened for it.
            if (osVersion == "")
            {
                osVersion = "unknown windows-version";
            }

            Microsoft.Win32.RegistryKey rkBasic = null;
            Microsoft.Win32.RegistryKey rkBasicPlatform = null;

            switch (osVersion)
            {
                case "Windows 2000":
                    rkBasic =
                        Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Eplan\EPLAN W3");
                    rkBasicPlatform =
                        Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Eplan\EPLAN W3\Platform");
                    break;

                case "Windows XP":
                    rkBasic =
                        Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Eplan\EPLAN W3");
                    rkBasicPlatform =
                        Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Eplan\EPLAN W3\Platform");
                    break;

                case "Windows Server 2003":
                    rkBasic =
                        Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Eplan\EPLAN W3");
                    rkBasicPlatform =
                        Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Eplan\EPLAN W3\Platform");
                    break;

                case "Vista/Win2008":
                    rkBasic =
                        Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Eplan\EPLAN W3");
                    rkBasicPlatform =
                        Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Eplan\EPLAN W3\Platform");
                    break;

                case "Windows 7":
                    rkBasic =
                        Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Eplan\EPLAN W3");
                    rkBasicPlatform =
                        Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Eplan\EPLAN W3\Platform");
                    break;

                case "Windows 8":
                    rkBasic =
                        Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Eplan\EPLAN W3");
                    rkBasicPlatform =
                        Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Eplan\EPLAN W3\Platform");
                    break;

                default:
                    break;
            }
            // Get the values of the sub key.
            if (rkBasic != null)
            {
                // Enumerate the sub key names.
                string[] sSubKeyNames = rkBasic.GetSubKeyNames();
                // Subkey names are upper-cased and compared against a fixed upper-case name, so
                // any casing matches. On a match, every subkey name under the Platform key is
                // parsed with new Version and the largest wins; for example, subkeys 2.6.3 and
                // 2.7.3 give "2.7.3". A subkey name that isn't a version string makes new Version
                // throw.
                foreach (string subkey in sSubKeyNames)
                {
                    if (subkey.ToUpper() == "ELECTRIC P8")
                    {
                        // get available version of Eplan installed
                        string[] programParameter = rkBasicPlatform.GetSubKeyNames();
                        // The comparison starts from 1.0.0, so when no subkey is greater, "1.0.0"
                        // itself is returned. Version.ToString keeps as many parts as were parsed,
                        // so a subkey "3.1" comes back as "3.1".
                        Version maxVersion = new Version("1.0.0");
                        foreach (string param in programParameter)
                        {
                            Version version = new Version(param);
                            if (version > maxVersion)
                            {
                                maxVersion = version;
                            }
                        }
                        return maxVersion.ToString();

                    }
                }
            }

            return string.Empty;

        }
        #endregion

        #region MenuItem Click-Events (toolbar)
        private void MenuItem_Open_Click(object sender, RoutedEventArgs e)
        {
            importXML(string.Empty, string.Empty);
        }

        /// <summary>
        /// The Save command mirrors the Save button's IsEnabled, so the shortcut and the menu entry
        /// are blocked exactly when the button is.
        /// </summary>
        private void MenuItem_Save_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = button_Save.IsEnabled;
        }

        /// <summary>
        /// The flag is the negation of the "don't create folder" option. Unchecked means
        /// generateXML may create the addon folders; checked means it only asks for an output
        /// folder.
        /// </summary>
        private void MenuItem_Save_Click(object sender, RoutedEventArgs e)
        {
            generateXML(!m_currentAddon.isCheckBoxDontCreateFolder);
        }

        private void MenuItem_New_Click(object sender, RoutedEventArgs e)
        {
            clear();
        }

        /// <summary>
        /// Same discard prompt as OnClosing, but here a refusal simply returns. Otherwise the
        /// settings are saved and Environment.Exit(0) ends the process at once.
        /// </summary>
        private void MenuItem_Exit_Click(object sender, RoutedEventArgs e)
        {
            // check for save
            if (m_dataChanged == true)
            {
                string msg = string.Empty;
                string title = string.Empty;
                msg = (string)this.FindResource("Exit_LoseChanges");
                title = (string)this.FindResource("Exit_LoseChangesTitle");
                if (MsgBox.Show(msg, title, MessageBoxButtons.YesNo) != System.Windows.Forms.DialogResult.Yes)
                {
                    return;
                }
            }
            saveEnvironment();

            Environment.Exit(0);
        }
        /// <summary>
        /// Copies the remembered folders and the window's size, position and state into user
        /// settings and saves them; the constructor reads them back at the next start. A negative
        /// Top or Left, as a window partly past the top or left screen edge has, is stored as 0;
        /// for example, Left -8 is saved as 0.
        /// </summary>
        private void saveEnvironment()
        {
            Properties.Settings.Default.OpenInstallXMLPath = m_sOpenInstallXMLPath;
            Properties.Settings.Default.OpenDirectoryPath = m_sOpenAddonDirectoryPath;
            Properties.Settings.Default.WindowHeight = this.Height;
            Properties.Settings.Default.WindowWidth = this.Width;
            Properties.Settings.Default.WindowTop = (this.Top < 0) ? 0 : this.Top;
            Properties.Settings.Default.WindowLeft = (this.Left < 0) ? 0 : this.Left;
            Properties.Settings.Default.WindowState = this.WindowState;
            Properties.Settings.Default.Save();
        }

        /// <summary>
        /// Switches the UI language. Every language item is unchecked, the clicked one is checked,
        /// and App switches to the culture in its Tag. The three text bindings are then pushed
        /// again, so their validation rules run once more after the switch.
        /// </summary>
        private void MenuItem_Language_Click(object sender, RoutedEventArgs e)
        {
            foreach (MenuItem subMenuItem in this.menuItemLanguages.Items)
            {
                subMenuItem.IsChecked = false;
            }

            MenuItem menuItem = sender as MenuItem;

            menuItem.IsChecked = true;

            App.Instance.SwitchLanguage(menuItem.Tag.ToString());


            textBoxPath.GetBindingExpression(TextBox.TextProperty).UpdateSource();
            textBoxName.GetBindingExpression(TextBox.TextProperty).UpdateSource();
            textBoxVersion.GetBindingExpression(TextBox.TextProperty).UpdateSource();
        }

        /// <summary>
        /// These four batch-tool handlers only forward to the methods in the find and replace
        /// region. Each of those tools asks for its own root folder.
        /// </summary>
        private void MenuItem_RemoveDotsFromNames_Click(object sender, EventArgs e)
        {
            removeDotsFromNames();
        }

        private void MenuItem_UpdatePaths_Click(object sender, EventArgs e)
        {
            updatePaths();
        }

        private void MenuItem_IncrementVersionNumbers_Click(object sender, EventArgs e)
        {
            incrementVersionNumbers();
        }

        private void MenuItem_UpgradeAllowedVersions_Click(object sender, EventArgs e)
        {
            upgradeAllowedVersion();
        }

        #endregion

        /// <summary>
        /// Trims the standard ToolBar template: the part named OverflowGrid is collapsed so no
        /// overflow button shows, and MainPanelBorder loses its margin. FindName returns null for a
        /// part the template doesn't define, and that part is then left alone.
        /// </summary>
        private void ToolBar_Loaded(object sender, RoutedEventArgs e)
        {
            ToolBar toolBar = sender as ToolBar;
            var overflowGrid = toolBar.Template.FindName("OverflowGrid", toolBar) as FrameworkElement;
            if (overflowGrid != null)
            {
                overflowGrid.Visibility = Visibility.Collapsed;
            }
            var mainPanelBorder = toolBar.Template.FindName("MainPanelBorder", toolBar) as FrameworkElement;
            if (mainPanelBorder != null)
            {
                mainPanelBorder.Margin = new Thickness(0);
            }
        }


        #region Button Methods
        private void Button_New_Click(object sender, RoutedEventArgs e)
        {
            clear();
        }

        private void Button_Open_Click(object sender, RoutedEventArgs e)
        {
            importXML(string.Empty, string.Empty);
        }

        private void Button_Save_Click(object sender, RoutedEventArgs e)
        {
            generateXML(!m_currentAddon.isCheckBoxDontCreateFolder);
        }
        #endregion

        #region menuItem Evens
        /// <summary>
        /// Opens the folder in Preview through Process.Start, but only when Preview is non-empty
        /// and names an existing directory; otherwise nothing happens. Any exception raised there
        /// is shown in an error box titled with the Error resource.
        /// </summary>
        private void OpenPreviewPath(object sender, RoutedEventArgs e)
        {
            try
            {
                if (m_currentAddon.Preview != null && m_currentAddon.Preview.Length > 0)
                {
                    DirectoryInfo di = new DirectoryInfo(m_currentAddon.Preview);
                    if (di.Exists)
                    {
                        Process proc = new Process();
                        ProcessStartInfo startInfo = new ProcessStartInfo(m_currentAddon.Preview);
                        proc.StartInfo = startInfo;
                        proc.Start();
                    }
                }
            }
            catch (Exception ex)
            {
                MsgBox.Show(ex.Message, (string)this.FindResource("Error"), MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
            }
        }
        #endregion


        #region changed-Events
        /// <summary>
        /// Editing the name or the path ends the imported state, so the next save asks again before
        /// overwriting existing files.
        /// </summary>
        private void OnNameChanged(object sender, TextChangedEventArgs a_textArgs)
        {
            m_bXmlImported = false;
        }

        private void OnPathChanged(object sender, TextChangedEventArgs a_textArgs)
        {
            m_bXmlImported = false;
        }

        /// <summary>
        /// Filters the version box on every change. Characters are checked left to right. A
        /// character is kept only if it is a digit or a dot and the kept text plus that character
        /// still matches a prefix of n.n.n, where each n has one to three digits. The rest are
        /// dropped; for example, "1.2a" gives "1.2" and "1234" gives "123".
        /// </summary>
        private void OnVersionChanged(object sender, TextChangedEventArgs a_textArgs)
        {
            TextBox tb = (TextBox)sender;

            int iCaratPosition = tb.SelectionStart;
            string sVersionText = string.Empty;
            bool bOkInput = true;
            for (int i = 0; i < tb.Text.Length; i++)
            {
                if (Regex.IsMatch(tb.Text[i].ToString(), @"^[0-9.]$"))
                {
                    if (Regex.IsMatch(sVersionText + tb.Text[i].ToString(), @"^(?:[0-9]{1,3}|[0-9]{1,3}\.|[0-9]{1,3}\.[0-9]{1,3}|[0-9]{1,3}\.[0-9]{1,3}\.|[0-9]{1,3}\.[0-9]{1,3}\.[0-9]{1,3})?$"))
                    {
                        sVersionText = sVersionText + tb.Text[i].ToString();
                    }
                    else
                    {
                        bOkInput = false;
                    }
                }
                else
                {
                    bOkInput = false;
                }
            }

            // Writing the filtered text back replaces the box's content, which can move the caret,
            // so the caret position taken before filtering is restored below.
            tb.Text = sVersionText;

            // If anything was dropped, the caret moves back one place, which leaves it after the
            // last kept character when one bad character was typed. For example, typing "a" after
            // "1.2" leaves the caret at 4; the filtered text is "1.2" and the caret is set to 3.
            // At position 0 it stays at 0.
            if (bOkInput)
            {
                tb.SelectionStart = iCaratPosition;
            }
            else
            {
                if (iCaratPosition > 0)
                {
                    tb.SelectionStart = iCaratPosition - 1;
                }
                else
                {
                    tb.SelectionStart = iCaratPosition;
                }
            }
        }

        /// <summary>
        /// Swaps the path box's validation rules for a single new PathValidationRule and pushes the
        /// text again, so the path is checked anew under the changed option. Clearing the rules
        /// first keeps repeated toggles from piling them up. The preview box's binding is pushed
        /// too, so its value is refreshed.
        /// </summary>
        private void checkBoxDontCreateFolderChecked(object sender, RoutedEventArgs e)
        {
            BindingExpression beP = textBoxPath.GetBindingExpression(TextBox.TextProperty);
            Binding bindingP = BindingOperations.GetBinding(textBoxPath, TextBox.TextProperty);
            bindingP.ValidationRules.Clear();
            LocalBindingValidation.PathValidationRule prP = new LocalBindingValidation.PathValidationRule();
            bindingP.ValidationRules.Add(prP);
            beP.UpdateSource();

            textBoxPreview.GetBindingExpression(TextBox.TextProperty).UpdateSource();

        }

        /// <summary>
        /// Acts only for the button named button_OpenPath. The dialog starts at the remembered
        /// addon folder if one is set, else at the folder from getPublicEplanPath, which may be
        /// null. A chosen folder becomes Path and the new remembered folder; cancelling leaves both
        /// as they were.
        /// </summary>
        private void Button_OpenPath_Click(object sender, RoutedEventArgs e)
        {

            if ((sender as System.Windows.Controls.Button).Name == "button_OpenPath")
            {
                string InitialDir = getPublicEplanPath();
                if (m_sOpenAddonDirectoryPath != null && m_sOpenAddonDirectoryPath != string.Empty)
                {
                    InitialDir = m_sOpenAddonDirectoryPath;
                }

                string sPath = getOpenFolder(InitialDir, string.Empty);
                if (sPath != string.Empty)
                {
                    m_currentAddon.Path = sPath;
                    m_sOpenAddonDirectoryPath = m_currentAddon.Path;
                }
            }
        }

        /// <summary>
        /// Every product box change marks the form changed. The border is red while all eleven
        /// product boxes read false and silver once any of them is checked. An indeterminate box,
        /// whose IsChecked is null, counts as checked, because only false is tested.
        /// </summary>
        private void CheckBox_Platform_Changed(object sender, RoutedEventArgs e)
        {
            m_dataChanged = true;
            if (checkBoxElectricP8.IsChecked == false && checkBoxFluid.IsChecked == false && checkBoxViewer.IsChecked == false && checkBoxTrial.IsChecked == false && checkBoxProPanel.IsChecked == false && checkBoxEducation.IsChecked == false && checkBoxPPE.IsChecked == false && checkBoxCPM.IsChecked == false && checkBoxFluidman.IsChecked == false && checkBoxPreplanning.IsChecked == false && checkBoxFluidHoseConfigurator.IsChecked == false)
            {
                borderPlatforms.BorderBrush = new SolidColorBrush(Colors.Red);
            }
            else
            {
                borderPlatforms.BorderBrush = new SolidColorBrush(Colors.Silver);
            }
        }

        private void CheckBox_Masterdata_Changed(object sender, RoutedEventArgs e)
        {
            m_dataChanged = true;
        }

        /// <summary>
        /// Same filter as OnVersionChanged, but "*" is allowed. After a dot, a part may be a single
        /// "*", and after a "*" part only ".*" may follow. The accepted shapes are n, n.n, n.*,
        /// n.n.n, n.n.* and n.*.*, plus their trailing-dot prefixes. So "2.*.*" stays whole, "2*"
        /// loses the star because a star must follow a dot, and "2.*.3" loses the 3.
        /// </summary>
        private void OnVersionWildcardChanged(object sender, TextChangedEventArgs a_textArgs)
        {
            TextBox tb = (TextBox)sender;

            int iCaratPosition = tb.SelectionStart;
            string sVersionText = string.Empty;
            bool bOkInput = true;
            for (int i = 0; i < tb.Text.Length; i++)
            {
                if (Regex.IsMatch(tb.Text[i].ToString(), @"^[0-9.*]$"))
                {
                    if (Regex.IsMatch(sVersionText + tb.Text[i].ToString(), @"^(?:[0-9]{1,3}|[0-9]{1,3}\.|[0-9]{1,3}\.[0-9]{1,3}|[0-9]{1,3}\.\*|[0-9]{1,3}\.[0-9]{1,3}\.|[0-9]{1,3}\.\*\.|[0-9]{1,3}\.[0-9]{1,3}\.[0-9]{1,3}|[0-9]{1,3}\.[0-9]{1,3}\.\*|[0-9]{1,3}\.\*\.\*)?$"))
                    {
                        sVersionText = sVersionText + tb.Text[i].ToString();
                        // Each kept character marks the form changed, so any non-empty text that
                        // passes through this handler sets the dirty flag.
                        m_dataChanged = true;
                    }
                    else
                    {
                        bOkInput = false;
                    }
                }
                else
                {
                    bOkInput = false;
                }
            }

            tb.Text = sVersionText;

            if (bOkInput)
            {
                tb.SelectionStart = iCaratPosition;
            }
            else
            {
                if (iCaratPosition > 0)
                {
                    tb.SelectionStart = iCaratPosition - 1;
                }
                else
                {
                    tb.SelectionStart = iCaratPosition;
                }
            }
        }

        #region DataGrid Versions
        /// <summary>
        /// Counts open validation errors in the versions grid: each Added event adds one to
        /// InvalidVersions and each Removed event subtracts one. The grid's opacity is 0.99 while
        /// the count is above zero and 1.0 once it is back at zero. For example, two errors added
        /// and one removed leave the count at 1 and the opacity at 0.99. clear() resets both
        /// directly.
        /// </summary>
        private void Versions_Error(object sender, ValidationErrorEventArgs e)
        {
            if (e.Action == ValidationErrorEventAction.Added)
            {
                m_currentAddon.InvalidVersions += 1;
                dataGridVersions.Opacity = 0.99;
            }

            if (e.Action == ValidationErrorEventAction.Removed)
            {
                m_currentAddon.InvalidVersions -= 1;
                if (m_currentAddon.InvalidVersions == 0)
                {
                    dataGridVersions.Opacity = 1.0;
                }
            }
        }

        /// <summary>
        /// Appends a row whose value is getCurrentVersion(), which may be empty, and shows the list
        /// as non-empty with a silver border. The grid is focused and the new row's first column is
        /// made current before BeginEdit, because BeginEdit opens the current cell.
        /// </summary>
        private void Button_AddRowVersions(object sender, RoutedEventArgs e)
        {
            m_dataChanged = true;
            m_currentAddon.AllowedVersions.Add(new AllowedVersion(getCurrentVersion()));

            borderVersions.BorderBrush = new SolidColorBrush(Colors.Silver);

            dataGridVersions.Focus();
            // The new row is the collection's last item, because Add appends to it; the grid's
            // own order may differ when it is sorted.
            object item = m_currentAddon.AllowedVersions[m_currentAddon.AllowedVersions.Count - 1];
            DataGridCellInfo cell = new DataGridCellInfo(item, dataGridVersions.Columns[0]);
            dataGridVersions.CurrentCell = cell;
            dataGridVersions.ScrollIntoView(item);
            dataGridVersions.BeginEdit();
        }

        /// <summary>
        /// The dirty flag is set before the selection is checked, so a click with no row selected
        /// still marks the form changed. Removing the last row turns the border red again.
        /// </summary>
        private void Button_RemoveRowVersions(object sender, RoutedEventArgs e)
        {
            m_dataChanged = true;
            if (dataGridVersions.SelectedIndex > -1)
            {
                m_currentAddon.AllowedVersions.Remove((AllowedVersion)dataGridVersions.SelectedItem);
            }

            if (m_currentAddon.AllowedVersions.Count == 0)
            {
                borderVersions.BorderBrush = new SolidColorBrush(Colors.Red);
            }

            m_currentAddon.AllowedVersions.Refresh();
        }
        #endregion

        #region DataGrid Addins
        /// <summary>
        /// Same pattern as the versions grid: an empty-named row is appended and its first cell is
        /// opened for editing. generateXML skips a row that is left empty, so it never reaches the
        /// API file.
        /// </summary>
        private void Button_AddRowAddins(object sender, RoutedEventArgs e)
        {
            m_dataChanged = true;
            m_currentAddon.Addins.Add(new Addin(""));

            dataGridAddins.Focus();
            object item = m_currentAddon.Addins[m_currentAddon.Addins.Count - 1];
            DataGridCellInfo cell = new DataGridCellInfo(item, dataGridAddins.Columns[0]);
            dataGridAddins.CurrentCell = cell;
            dataGridAddins.ScrollIntoView(item);
            dataGridAddins.BeginEdit();
        }

        /// <summary>
        /// Removes the selected add-in, if there is one; the dirty flag is set even when nothing is
        /// selected.
        /// </summary>
        private void Button_RemoveRowAddins(object sender, RoutedEventArgs e)
        {
            m_dataChanged = true;
            if (dataGridAddins.SelectedIndex > -1)
            {
                m_currentAddon.Addins.Remove((Addin)dataGridAddins.SelectedItem);
            }
        }

        private void OnAPIAddinChanged(object sender, TextChangedEventArgs a_textArgs)
        {
            m_dataChanged = true;
        }

        /// <summary>
        /// Same error counting as Versions_Error, for the add-ins grid and InvalidAddins.
        /// </summary>
        private void APIAddons_Error(object sender, ValidationErrorEventArgs e)
        {
            if (e.Action == ValidationErrorEventAction.Added)
            {
                m_currentAddon.InvalidAddins += 1;
                dataGridAddins.Opacity = 0.99;
            }

            if (e.Action == ValidationErrorEventAction.Removed)
            {
                m_currentAddon.InvalidAddins -= 1;
                if (m_currentAddon.InvalidAddins == 0)
                {
                    dataGridAddins.Opacity = 1.0;
                }
            }
        }
        #endregion

        #region DataGrid Scripts
        /// <summary>
        /// Same add pattern for scripts; generateXML later writes each non-empty name with a BIN\
        /// prefix.
        /// </summary>
        private void Button_AddRowScripts(object sender, RoutedEventArgs e)
        {
            m_dataChanged = true;
            m_currentAddon.Scripts.Add(new Script(""));

            dataGridScripts.Focus();
            object item = m_currentAddon.Scripts[m_currentAddon.Scripts.Count - 1];
            DataGridCellInfo cell = new DataGridCellInfo(item, dataGridScripts.Columns[0]);
            dataGridScripts.CurrentCell = cell;
            dataGridScripts.ScrollIntoView(item);
            dataGridScripts.BeginEdit();
        }

        private void Button_RemoveRowScripts(object sender, RoutedEventArgs e)
        {
            m_dataChanged = true;
            if (dataGridScripts.SelectedIndex > -1)
            {
                m_currentAddon.Scripts.Remove((Script)dataGridScripts.SelectedItem);
            }
        }

        private void OnScriptChanged(object sender, TextChangedEventArgs a_textArgs)
        {
            m_dataChanged = true;
        }

        /// <summary>
        /// Same error counting as Versions_Error, for the scripts grid and InvalidScripts.
        /// </summary>
        private void Scripts_Error(object sender, ValidationErrorEventArgs e)
        {
            if (e.Action == ValidationErrorEventAction.Added)
            {
                m_currentAddon.InvalidScripts += 1;
                dataGridScripts.Opacity = 0.99;
            }

            if (e.Action == ValidationErrorEventAction.Removed)
            {
                m_currentAddon.InvalidScripts -= 1;
                if (m_currentAddon.InvalidScripts == 0)
                {
                    dataGridScripts.Opacity = 1.0;
                }
            }
        }
        #endregion

        #region DataGrid Toolbars
        /// <summary>
        /// Same add pattern for toolbars; generateXML later writes each non-empty name with a CFG\
        /// prefix.
        /// </summary>
        private void Button_AddRowToolbars(object sender, RoutedEventArgs e)
        {
            m_dataChanged = true;
            m_currentAddon.Toolbars.Add(new Toolbar(""));

            dataGridToolbars.Focus();
            object item = m_currentAddon.Toolbars[m_currentAddon.Toolbars.Count - 1];
            DataGridCellInfo cell = new DataGridCellInfo(item, dataGridToolbars.Columns[0]);
            dataGridToolbars.CurrentCell = cell;
            dataGridToolbars.ScrollIntoView(item);
            dataGridToolbars.BeginEdit();
        }

        private void Button_RemoveRowToolbars(object sender, RoutedEventArgs e)
        {
            m_dataChanged = true;
            if (dataGridToolbars.SelectedIndex > -1)
            {
                m_currentAddon.Toolbars.Remove((Toolbar)dataGridToolbars.SelectedItem);
            }
        }

        private void OnToolbarChanged(object sender, TextChangedEventArgs a_textArgs)
        {
            m_dataChanged = true;
        }

        /// <summary>
        /// Same error counting as Versions_Error, for the toolbars grid and InvalidToolbars.
        /// </summary>
        private void Toolbars_Error(object sender, ValidationErrorEventArgs e)
        {
            if (e.Action == ValidationErrorEventAction.Added)
            {
                m_currentAddon.InvalidToolbars += 1;
                dataGridToolbars.Opacity = 0.99;
            }

            if (e.Action == ValidationErrorEventAction.Removed)
            {
                m_currentAddon.InvalidToolbars -= 1;
                if (m_currentAddon.InvalidToolbars == 0)
                {
                    dataGridToolbars.Opacity = 1.0;
                }
            }
        }
        #endregion

        #endregion

        #region general Methods
        /// <summary>
        /// Resets the form to the blank state createStructure makes and returns true. With unsaved
        /// changes the user is asked first, and any answer but Yes returns false with nothing
        /// changed; importXML and upgradeAllowedVersion stop when that happens. Without unsaved
        /// changes, no prompt is shown.
        /// </summary>
        private bool clear()
        {
            string msg = string.Empty;
            string title = string.Empty;
            msg = (string)this.FindResource("New_LoseChanges");
            title = (string)this.FindResource("New_LoseChangesTitle");

            if (m_dataChanged)
            {
                if (MsgBox.Show(msg, title, MessageBoxButtons.YesNo) != System.Windows.Forms.DialogResult.Yes)
                {
                    return false;
                }
            }

            // restore to default

            m_currentAddon.Path = "";
            // Path, name and version are reset on the existing Addon rather than by building a new
            // one, so m_currentAddon and the DataContext remain the same object.
            m_currentAddon.Name = "";
            m_currentAddon.Version = "1.0.0";

            // The check boxes are not part of the Addon, so each is reset here in code. The dirty
            // flag is cleared only at the end, after all these resets, so no handler they trigger
            // can leave it set.
            checkBoxElectricP8.IsChecked = false;
            checkBoxFluid.IsChecked = false;
            checkBoxViewer.IsChecked = false;
            checkBoxTrial.IsChecked = false;
            checkBoxProPanel.IsChecked = false;
            checkBoxEducation.IsChecked = false;
            checkBoxPPE.IsChecked = false;
            checkBoxCPM.IsChecked = false;
            checkBoxFluidman.IsChecked = false;
            checkBoxPreplanning.IsChecked = false;
            checkBoxFluidHoseConfigurator.IsChecked = false;

            // Each error counter is zeroed and its grid made fully opaque directly, instead of
            // waiting for Removed validation events, so a cleared form always starts with no
            // recorded errors.
            m_currentAddon.AllowedVersions.Clear();
            m_currentAddon.InvalidVersions = 0;
            dataGridVersions.Opacity = 1.0;

            m_currentAddon.InvalidAddins = 0;
            dataGridAddins.Opacity = 1.0;

            m_currentAddon.InvalidScripts = 0;
            dataGridScripts.Opacity = 1.0;

            m_currentAddon.InvalidToolbars = 0;
            dataGridToolbars.Opacity = 1.0;

            m_currentAddon.Addins.Clear();
            m_currentAddon.Scripts.Clear();
            m_currentAddon.Toolbars.Clear();

            checkBoxProjects.IsChecked = false;
            checkBoxTemplates.IsChecked = false;
            checkBoxSymbols.IsChecked = false;
            checkBoxForms.IsChecked = false;
            checkBoxFrames.IsChecked = false;
            checkBoxFctDefs.IsChecked = false;
            checkBoxMacros.IsChecked = false;
            checkBoxImages.IsChecked = false;
            checkBoxDXFDWG.IsChecked = false;
            checkBoxTranslations.IsChecked = false;
            checkBoxArticles.IsChecked = false;
            checkBoxMechanicalModels.IsChecked = false;
            checkBoxScripts.IsChecked = false;
            checkBoxExternalDocuments.IsChecked = false;
            checkBoxScheme.IsChecked = false;
            checkBoxXML.IsChecked = false;

            checkBoxPPEMasterdata.IsChecked = false;
            checkBoxPPELists.IsChecked = false;
            checkBoxPPEForms.IsChecked = false;
            checkBoxPPEDWG.IsChecked = false;
            checkBoxPPEMacros.IsChecked = false;

            // The three bound text boxes are pushed to their properties, so their validation state
            // matches the reset values.
            textBoxPath.GetBindingExpression(TextBox.TextProperty).UpdateSource();
            textBoxName.GetBindingExpression(TextBox.TextProperty).UpdateSource();
            textBoxVersion.GetBindingExpression(TextBox.TextProperty).UpdateSource();

            borderVersions.BorderBrush = new SolidColorBrush(Colors.Red);

            m_dataChanged = false;
            m_bXmlImported = false;

            return true;
        }

        #region generate XML
        /// <summary>
        /// Writes install.xml into one folder, along with &lt;Name&gt;_API.xml,
        /// &lt;Name&gt;_SCRIPT.xml and &lt;Name&gt;_TOOLBAR.xml for each list that is non-empty,
        /// and deletes a companion file whose list is empty. With addFolder set and a non-empty
        /// Preview, the folder comes from the addon folder structure, which is created as needed;
        /// otherwise the user picks any folder. Cancelling a dialog or declining the overwrite
        /// prompt returns with nothing written.
        /// </summary>
        private void generateXML(bool addFolder)
        {
            string sPath = string.Empty;
            string sOldPath = string.Empty;


            // The addon folder structure is used only when Preview is non-empty and addFolder is
            // set. Otherwise the else branch asks for an output folder.
            if (m_currentAddon.Preview != string.Empty & addFolder)
            {
                // With no existing addon path, the user picks a parent folder, starting in the
                // temp folder, and the files go to <parent>\<Name>\CFG\. Name and Name\CFG are
                // created under that parent, plus Name\BIN if there are any add-ins, scripts or
                // toolbars. CreateSubdirectory does nothing for a folder that already exists.
                if (!m_currentAddon.PathExists)
                {
                    sOldPath = getOpenFolder(Path.GetTempPath(), (string)this.FindResource("OpenFolderAddonSave_Title"));
                    if (sOldPath == string.Empty)
                    {
                        return;
                    }

                    DirectoryInfo diOld = new DirectoryInfo(sOldPath);

                    // The separator is added only when it is missing, so a root such as C:\ with
                    // the name MyAddon gives C:\MyAddon\CFG\ without a doubled backslash.
                    if (sOldPath.EndsWith(@"\"))
                    {
                        sPath = sOldPath + m_currentAddon.Name + @"\CFG\";
                    }
                    else
                    {
                        sPath = sOldPath + @"\" + m_currentAddon.Name + @"\CFG\";
                    }
                    // Folders are created only if the chosen parent exists. sOldPath keeps that
                    // parent as the base for the masterdata folders created later.
                    if (diOld.Exists)
                    {
                        diOld.CreateSubdirectory(m_currentAddon.Name);
                        diOld.CreateSubdirectory(m_currentAddon.Name + "\\CFG");

                        if (m_currentAddon.Addins.Count > 0 || m_currentAddon.Scripts.Count > 0 || m_currentAddon.Toolbars.Count > 0)
                        {
                            diOld.CreateSubdirectory(m_currentAddon.Name + "\\BIN");
                        }
                    }
                }
                else
                {
                    // With an existing addon path, the files go to Preview, and Path is the base
                    // under which Name, Name\CFG and Name\BIN are created. If Preview already
                    // exists, only BIN is added, and only when needed.
                    sPath = m_currentAddon.Preview;
                    sOldPath = m_currentAddon.Path;

                    DirectoryInfo diNew = new DirectoryInfo(m_currentAddon.Preview);
                    DirectoryInfo diOld = new DirectoryInfo(m_currentAddon.Path);
                    if (diNew.Exists)
                    {
                        if (m_currentAddon.Addins.Count > 0 || m_currentAddon.Scripts.Count > 0 || m_currentAddon.Toolbars.Count > 0)
                        {
                            diOld.CreateSubdirectory(m_currentAddon.Name + "\\BIN");
                        }
                    }
                    else
                    {
                        if (diOld.Exists)
                        {
                            diOld.CreateSubdirectory(m_currentAddon.Name);
                            diOld.CreateSubdirectory(m_currentAddon.Name + "\\CFG");

                            if (m_currentAddon.Addins.Count > 0 || m_currentAddon.Scripts.Count > 0 || m_currentAddon.Toolbars.Count > 0)
                            {
                                diOld.CreateSubdirectory(m_currentAddon.Name + "\\BIN");
                            }
                        }
                    }
                }
            }
            else
            {
                // Without the folder tree, the user picks the output folder, starting at the
                // previous such choice. The choice, which is empty on cancel, is stored for next
                // time. sOldPath stays empty on this branch.
                sPath = getOpenFolder(m_sXMLCreationPath, string.Empty);
                m_sXMLCreationPath = sPath;
            }

            if (sPath != string.Empty)
            {
                string sInstallXML = string.Empty;
                string sAPIXML = string.Empty;
                string sScriptXML = string.Empty;
                string sToolbarXML = string.Empty;

                // Output names are built from the folder and the addon name, adding a separator
                // only when the folder lacks one. For example, the folder C:\Root\MyAddon\CFG and
                // the name MyAddon give C:\Root\MyAddon\CFG\install.xml and
                // C:\Root\MyAddon\CFG\MyAddon_API.xml.
                if (sPath.EndsWith(@"\"))
                {
                    sInstallXML = sPath + "install.xml";
                    sAPIXML = sPath + m_currentAddon.Name + "_API.xml";
                    sScriptXML = sPath + m_currentAddon.Name + "_SCRIPT.xml";
                    sToolbarXML = sPath + m_currentAddon.Name + "_TOOLBAR.xml";
                }
                else
                {
                    sInstallXML = sPath + @"\install.xml";
                    sAPIXML = sPath + @"\" + m_currentAddon.Name + "_API.xml";
                    sScriptXML = sPath + @"\" + m_currentAddon.Name + "_SCRIPT.xml";
                    sToolbarXML = sPath + @"\" + m_currentAddon.Name + "_TOOLBAR.xml";
                }

                FileInfo fiInstallXML = new FileInfo(sInstallXML);
                FileInfo fiAPIXML = new FileInfo(sAPIXML);
                FileInfo fiScriptXML = new FileInfo(sScriptXML);
                FileInfo fiToolbarXML = new FileInfo(sToolbarXML);

                // One prompt covers all four files but names only install.xml, and declining it
                // writes nothing. No prompt appears while m_bXmlImported is still true from an
                // import.
                if (fiInstallXML.Exists || fiAPIXML.Exists || fiScriptXML.Exists || fiToolbarXML.Exists)
                {
                    if (!m_bXmlImported)
                    {
                        string msg = string.Empty;
                        string title = string.Empty;
                        msg = ((string)this.FindResource("Save_ReplaceFile")).Replace("$FILENAME", sInstallXML);
                        title = (string)this.FindResource("Save_ReplaceFileTitle");
                        if (MsgBox.Show(msg, title, MessageBoxButtons.YesNo) != System.Windows.Forms.DialogResult.Yes)
                        {
                            return;
                        }
                    }
                }


                // install.xml gets a Settings root with format="2", the format whose values sit
                // directly in Val children; importXML reads both this format and the older
                // Default/Val form. The document holds INSTALL/AF with the ApplicationModifier
                // setting and STATION/SYSTEM/<Name> with XMLPath, Version and MainVersion. When
                // masterdata is chosen, it also holds a Basedata block and a USER category.
                XmlDocument doc = new XmlDocument();
                XmlNode ndSettings, ndCAT, ndMOD, ndLEV1, ndLEV2, ndLEV3, ndSetting1, ndVal1;

                XmlAttribute attrName, attrFormat, attrType, attrInfo;

                ndSettings = doc.CreateElement("Settings");
                attrFormat = doc.CreateAttribute("format");
                attrFormat.InnerText = "2";
                ndSettings.Attributes.Append(attrFormat);
                doc.AppendChild(ndSettings);

                // Every node below is built the same way: create the element, add a name
                // attribute, then append it to its parent.
                ndCAT = doc.CreateElement("CAT");
                attrName = doc.CreateAttribute("name");
                attrName.InnerText = "INSTALL";
                ndCAT.Attributes.Append(attrName);
                ndSettings.AppendChild(ndCAT);

                ndMOD = doc.CreateElement("MOD");
                attrName = doc.CreateAttribute("name");
                attrName.InnerText = "AF";
                ndMOD.Attributes.Append(attrName);
                ndCAT.AppendChild(ndMOD);

                // INSTALL
                // AF
                ndSetting1 = doc.CreateElement("Setting");
                attrName = doc.CreateAttribute("name");
                attrName.InnerText = "ApplicationModifier";
                ndSetting1.Attributes.Append(attrName);
                attrType = doc.CreateAttribute("type");
                attrType.InnerText = "string";
                ndSetting1.Attributes.Append(attrType);
                attrInfo = doc.CreateAttribute("info");
                attrInfo.InnerText = "Name modification for specific application configuration";
                ndSetting1.Attributes.Append(attrInfo);
                ndMOD.AppendChild(ndSetting1);
                ndVal1 = doc.CreateElement("Val");
                ndVal1.InnerText = m_currentAddon.Name;
                ndSetting1.AppendChild(ndVal1);

                // INSTALL
                // STATION
                ndCAT = doc.CreateElement("CAT");
                attrName = doc.CreateAttribute("name");
                attrName.InnerText = "STATION";
                ndCAT.Attributes.Append(attrName);
                ndSettings.AppendChild(ndCAT);

                // STATION/SYSTEM holds a LEV1 named after the addon. It is the first LEV1 in the
                // file, because INSTALL/AF has none, so importXML can find the addon entry with a
                // plain first-match XPath.
                ndMOD = doc.CreateElement("MOD");
                attrName = doc.CreateAttribute("name");
                attrName.InnerText = "SYSTEM";
                ndMOD.Attributes.Append(attrName);
                ndCAT.AppendChild(ndMOD);

                ndLEV1 = doc.CreateElement("LEV1");
                attrName = doc.CreateAttribute("name");
                attrName.InnerText = m_currentAddon.Name;
                ndLEV1.Attributes.Append(attrName);
                ndMOD.AppendChild(ndLEV1);

                ndSetting1 = doc.CreateElement("Setting");
                attrName = doc.CreateAttribute("name");
                attrName.InnerText = "XMLPath";
                ndSetting1.Attributes.Append(attrName);
                attrType = doc.CreateAttribute("type");
                attrType.InnerText = "string";
                ndSetting1.Attributes.Append(attrType);
                attrInfo = doc.CreateAttribute("info");
                attrInfo.InnerText = "patched path to install.xml";
                ndSetting1.Attributes.Append(attrInfo);
                ndLEV1.AppendChild(ndSetting1);
                ndVal1 = doc.CreateElement("Val");
                // XMLPath stores Preview unchanged. importXML derives Path back from it when the
                // value ends in \CFG\install.xml or at a CFG folder, and updatePaths can later set
                // it to the folder the file actually sits in.
                ndVal1.InnerText = m_currentAddon.Preview;
                ndSetting1.AppendChild(ndVal1);

                ndSetting1 = doc.CreateElement("Setting");
                attrName = doc.CreateAttribute("name");
                attrName.InnerText = "Version";
                ndSetting1.Attributes.Append(attrName);
                attrType = doc.CreateAttribute("type");
                attrType.InnerText = "string";
                ndSetting1.Attributes.Append(attrType);
                attrInfo = doc.CreateAttribute("info");
                attrInfo.InnerText = "version nr of this addon";
                ndSetting1.Attributes.Append(attrInfo);
                ndLEV1.AppendChild(ndSetting1);
                ndVal1 = doc.CreateElement("Val");
                ndVal1.InnerText = m_currentAddon.Version;
                ndSetting1.AppendChild(ndVal1);

                // MainVersion gets one LEV3 for each checked product, each holding its fixed
                // licence value and the full allowed-version list. With no product checked,
                // MainVersion stays empty and importXML loads no allowed versions from the file.
                ndLEV2 = doc.CreateElement("LEV2");
                attrName = doc.CreateAttribute("name");
                attrName.InnerText = "MainVersion";
                ndLEV2.Attributes.Append(attrName);
                ndLEV1.AppendChild(ndLEV2);

                // MainVersion (Basic (700, 8614))
                if (checkBoxElectricP8.IsChecked == true)
                {
                    generateXMLValidity("Basic", "700", doc, ndLEV2);
                }

                // Fluid (703, 1591)
                if (checkBoxFluid.IsChecked == true)
                {
                    generateXMLValidity("FLUID", "703", doc, ndLEV2);
                }

                // PPE (704, 1346)
                if (checkBoxPPE.IsChecked == true)
                {
                    generateXMLValidity("PPE", "704", doc, ndLEV2);
                }

                // Viewer (701, 1590)
                if (checkBoxViewer.IsChecked == true)
                {
                    generateXMLValidity("VIEWER", "701", doc, ndLEV2);
                }

                // Education Edition (790)
                if (checkBoxEducation.IsChecked == true)
                {
                    generateXMLValidity("EDUCATION", "790", doc, ndLEV2);
                }

                // Computerized Piping Management (786, 6291)
                if (checkBoxCPM.IsChecked == true)
                {
                    generateXMLValidity("CPM", "786", doc, ndLEV2);
                }

                // Trial (702, 8616)
                if (checkBoxTrial.IsChecked == true)
                {
                    generateXMLValidity("TRIAL", "702", doc, ndLEV2);
                }

                // Fluidman (793)
                if (checkBoxFluidman.IsChecked == true)
                {
                    generateXMLValidity("Fluidman (HAWE)", "793", doc, ndLEV2);
                }

                // Pre-planning (1132)
                if (checkBoxPreplanning.IsChecked == true)
                {
                    generateXMLValidity("Preplanning", "1132", doc, ndLEV2);
                }

                // Fluid Hose Assembly (1192)
                if (checkBoxFluidHoseConfigurator.IsChecked == true)
                {
                    generateXMLValidity("FluidHoseConfigurator", "1192", doc, ndLEV2);
                }

                // Pro Panel (565)
                if (checkBoxProPanel.IsChecked == true)
                {
                    generateXMLValidity("ProPanel", "565", doc, ndLEV2);
                }

                // INSTALL
                // STATION
                // SYSTEM
                // Basedata
                if ((checkBoxProjects.IsChecked == true) || (checkBoxTemplates.IsChecked == true) || (checkBoxSymbols.IsChecked == true) || (checkBoxForms.IsChecked == true) || (checkBoxFrames.IsChecked == true) || (checkBoxFctDefs.IsChecked == true) || (checkBoxMacros.IsChecked == true) || (checkBoxImages.IsChecked == true) || (checkBoxDXFDWG.IsChecked == true) || (checkBoxTranslations.IsChecked == true) || (checkBoxArticles.IsChecked == true) || (checkBoxMechanicalModels.IsChecked == true) || (checkBoxScripts.IsChecked == true) || (checkBoxExternalDocuments.IsChecked == true) || (checkBoxScheme.IsChecked == true) || (checkBoxXML.IsChecked == true) || (checkBoxPPEMasterdata.IsChecked == true) || (checkBoxPPELists.IsChecked == true) || (checkBoxPPEForms.IsChecked == true) || (checkBoxPPEDWG.IsChecked == true) || (checkBoxPPEMacros.IsChecked == true))
                {
                    ndLEV1 = doc.CreateElement("LEV1");
                    attrName = doc.CreateAttribute("name");
                    attrName.InnerText = "Basedata";
                    ndLEV1.Attributes.Append(attrName);
                    ndMOD.AppendChild(ndLEV1);

                    ndLEV2 = doc.CreateElement("LEV2");
                    attrName = doc.CreateAttribute("name");
                    attrName.InnerText = m_currentAddon.Name;
                    ndLEV2.Attributes.Append(attrName);
                    ndLEV1.AppendChild(ndLEV2);

                    ndSetting1 = doc.CreateElement("Setting");
                    attrName = doc.CreateAttribute("name");
                    attrName.InnerText = "CopyFrom";
                    ndSetting1.Attributes.Append(attrName);
                    attrType = doc.CreateAttribute("type");
                    attrType.InnerText = "string";
                    ndSetting1.Attributes.Append(attrType);
                    attrInfo = doc.CreateAttribute("info");
                    attrInfo.InnerText = "copy-from pathes for masterdata";
                    ndSetting1.Attributes.Append(attrInfo);
                    ndLEV2.AppendChild(ndSetting1);
                    if (checkBoxProjects.IsChecked == true)
                    {
                        // CopyFrom values are setting paths that include the addon name. For the
                        // name MyAddon and Projects, the value is
                        // "USER.TrDMProject.Masterdata.Pathnames.MyAddon.Projects", which is the
                        // setting written in the USER block below.
                        generateXMLMasterdataCopyFromCopyTo("USER.TrDMProject.Masterdata.Pathnames." + m_currentAddon.Name + ".Projects", doc, ndSetting1);
                    }
                    if (checkBoxTemplates.IsChecked == true)
                    {
                        generateXMLMasterdataCopyFromCopyTo("USER.TrDMProject.Masterdata.Pathnames." + m_currentAddon.Name + ".Templates", doc, ndSetting1);
                    }
                    if (checkBoxSymbols.IsChecked == true)
                    {
                        generateXMLMasterdataCopyFromCopyTo("USER.TrDMProject.Masterdata.Pathnames." + m_currentAddon.Name + ".Symbols", doc, ndSetting1);
                    }
                    if (checkBoxForms.IsChecked == true)
                    {
                        generateXMLMasterdataCopyFromCopyTo("USER.TrDMProject.Masterdata.Pathnames." + m_currentAddon.Name + ".Forms", doc, ndSetting1);
                    }
                    if (checkBoxFrames.IsChecked == true)
                    {
                        generateXMLMasterdataCopyFromCopyTo("USER.TrDMProject.Masterdata.Pathnames." + m_currentAddon.Name + ".Frames", doc, ndSetting1);
                    }
                    if (checkBoxFctDefs.IsChecked == true)
                    {
                        generateXMLMasterdataCopyFromCopyTo("USER.TrDMProject.Masterdata.Pathnames." + m_currentAddon.Name + ".FctDefs", doc, ndSetting1);
                    }
                    if (checkBoxMacros.IsChecked == true)
                    {
                        generateXMLMasterdataCopyFromCopyTo("USER.TrDMProject.Masterdata.Pathnames." + m_currentAddon.Name + ".Macros", doc, ndSetting1);
                    }
                    if (checkBoxImages.IsChecked == true)
                    {
                        generateXMLMasterdataCopyFromCopyTo("USER.TrDMProject.Masterdata.Pathnames." + m_currentAddon.Name + ".Images", doc, ndSetting1);
                    }
                    if (checkBoxDXFDWG.IsChecked == true)
                    {
                        generateXMLMasterdataCopyFromCopyTo("USER.TrDMProject.Masterdata.Pathnames." + m_currentAddon.Name + ".DXFDWG", doc, ndSetting1);
                    }
                    if (checkBoxTranslations.IsChecked == true)
                    {
                        generateXMLMasterdataCopyFromCopyTo("USER.TrDMProject.Masterdata.Pathnames." + m_currentAddon.Name + ".Translations", doc, ndSetting1);
                    }
                    if (checkBoxArticles.IsChecked == true)
                    {
                        generateXMLMasterdataCopyFromCopyTo("USER.TrDMProject.Masterdata.Pathnames." + m_currentAddon.Name + ".Articles", doc, ndSetting1);
                    }
                    if (checkBoxMechanicalModels.IsChecked == true)
                    {
                        generateXMLMasterdataCopyFromCopyTo("USER.TrDMProject.Masterdata.Pathnames." + m_currentAddon.Name + ".MechanicalModels", doc, ndSetting1);
                    }

                    if (checkBoxScripts.IsChecked == true)
                    {
                        // Scripts, external documents, scheme and XML use
                        // USER.SYSTEM.Pathnames.<Name>.<kind>, which matches the SYSTEM module in
                        // the USER block.
                        generateXMLMasterdataCopyFromCopyTo("USER.SYSTEM.Pathnames." + m_currentAddon.Name + ".Scripts", doc, ndSetting1);
                    }
                    if (checkBoxExternalDocuments.IsChecked == true)
                    {
                        generateXMLMasterdataCopyFromCopyTo("USER.SYSTEM.Pathnames." + m_currentAddon.Name + ".ExternalDocuments", doc, ndSetting1);
                    }
                    if (checkBoxScheme.IsChecked == true)
                    {
                        generateXMLMasterdataCopyFromCopyTo("USER.SYSTEM.Pathnames." + m_currentAddon.Name + ".Scheme", doc, ndSetting1);
                    }
                    if (checkBoxXML.IsChecked == true)
                    {
                        generateXMLMasterdataCopyFromCopyTo("USER.SYSTEM.Pathnames." + m_currentAddon.Name + ".XML", doc, ndSetting1);
                    }

                    // PPE Masterdata
                    if (checkBoxPPEMasterdata.IsChecked == true)
                    {
                        generateXMLMasterdataCopyFromCopyTo("USER.PPEDb." + m_currentAddon.Name + ".FolderMD", doc, ndSetting1);
                    }
                    if (checkBoxPPELists.IsChecked == true)
                    {
                        generateXMLMasterdataCopyFromCopyTo("USER.PPEDb." + m_currentAddon.Name + ".FolderLists", doc, ndSetting1);
                    }
                    if (checkBoxPPEForms.IsChecked == true)
                    {
                        generateXMLMasterdataCopyFromCopyTo("USER.PPEDb." + m_currentAddon.Name + ".FolderForms", doc, ndSetting1);
                    }
                    if (checkBoxPPEDWG.IsChecked == true)
                    {
                        generateXMLMasterdataCopyFromCopyTo("USER.PPEDb." + m_currentAddon.Name + ".FolderDWG", doc, ndSetting1);
                    }
                    if (checkBoxPPEMacros.IsChecked == true)
                    {
                        generateXMLMasterdataCopyFromCopyTo("USER.PPEDb." + m_currentAddon.Name + ".FolderMacros", doc, ndSetting1);
                    }




                    // CopyTo repeats the boxes in the same order, with setting paths that lack the
                    // addon name, e.g. "USER.TrDMProject.Masterdata.Pathnames.Projects" for
                    // Projects.
                    ndSetting1 = doc.CreateElement("Setting");
                    attrName = doc.CreateAttribute("name");
                    attrName.InnerText = "CopyTo";
                    ndSetting1.Attributes.Append(attrName);
                    attrType = doc.CreateAttribute("type");
                    attrType.InnerText = "string";
                    ndSetting1.Attributes.Append(attrType);
                    attrInfo = doc.CreateAttribute("info");
                    attrInfo.InnerText = "copy-to pathes for masterdata";
                    ndSetting1.Attributes.Append(attrInfo);
                    ndLEV2.AppendChild(ndSetting1);

                    if (checkBoxProjects.IsChecked == true)
                    {
                        generateXMLMasterdataCopyFromCopyTo("USER.TrDMProject.Masterdata.Pathnames.Projects", doc, ndSetting1);
                    }
                    if (checkBoxTemplates.IsChecked == true)
                    {
                        generateXMLMasterdataCopyFromCopyTo("USER.TrDMProject.Masterdata.Pathnames.Templates", doc, ndSetting1);
                    }
                    if (checkBoxSymbols.IsChecked == true)
                    {
                        generateXMLMasterdataCopyFromCopyTo("USER.TrDMProject.Masterdata.Pathnames.Symbols", doc, ndSetting1);
                    }
                    if (checkBoxForms.IsChecked == true)
                    {
                        generateXMLMasterdataCopyFromCopyTo("USER.TrDMProject.Masterdata.Pathnames.Forms", doc, ndSetting1);
                    }
                    if (checkBoxFrames.IsChecked == true)
                    {
                        generateXMLMasterdataCopyFromCopyTo("USER.TrDMProject.Masterdata.Pathnames.Frames", doc, ndSetting1);
                    }
                    if (checkBoxFctDefs.IsChecked == true)
                    {
                        generateXMLMasterdataCopyFromCopyTo("USER.TrDMProject.Masterdata.Pathnames.Revisions", doc, ndSetting1);
                    }
                    if (checkBoxMacros.IsChecked == true)
                    {
                        generateXMLMasterdataCopyFromCopyTo("USER.TrDMProject.Masterdata.Pathnames.Macros", doc, ndSetting1);
                    }
                    if (checkBoxImages.IsChecked == true)
                    {
                        generateXMLMasterdataCopyFromCopyTo("USER.TrDMProject.Masterdata.Pathnames.Images", doc, ndSetting1);
                    }
                    if (checkBoxDXFDWG.IsChecked == true)
                    {
                        generateXMLMasterdataCopyFromCopyTo("USER.TrDMProject.Masterdata.Pathnames.DXFDWG", doc, ndSetting1);
                    }
                    if (checkBoxTranslations.IsChecked == true)
                    {
                        generateXMLMasterdataCopyFromCopyTo("USER.TrDMProject.Masterdata.Pathnames.Translations", doc, ndSetting1);
                    }
                    if (checkBoxArticles.IsChecked == true)
                    {
                        generateXMLMasterdataCopyFromCopyTo("USER.TrDMProject.Masterdata.Pathnames.Articles", doc, ndSetting1);
                    }
                    if (checkBoxMechanicalModels.IsChecked == true)
                    {
                        generateXMLMasterdataCopyFromCopyTo("USER.TrDMProject.Masterdata.Pathnames.MechanicalModels", doc, ndSetting1);
                    }

                    if (checkBoxScripts.IsChecked == true)
                    {
                        generateXMLMasterdataCopyFromCopyTo("USER.SYSTEM.Pathnames.Scripts", doc, ndSetting1);
                    }
                    if (checkBoxExternalDocuments.IsChecked == true)
                    {
                        generateXMLMasterdataCopyFromCopyTo("USER.SYSTEM.Pathnames.ExternalDocuments", doc, ndSetting1);
                    }
                    if (checkBoxScheme.IsChecked == true)
                    {
                        generateXMLMasterdataCopyFromCopyTo("USER.SYSTEM.Pathnames.Scheme", doc, ndSetting1);
                    }
                    if (checkBoxXML.IsChecked == true)
                    {
                        generateXMLMasterdataCopyFromCopyTo("USER.SYSTEM.Pathnames.XML", doc, ndSetting1);
                    }

                    // PPE Masterdata
                    if (checkBoxPPEMasterdata.IsChecked == true)
                    {
                        generateXMLMasterdataCopyFromCopyTo("USER.PPEDb.FolderMD", doc, ndSetting1);
                    }
                    if (checkBoxPPELists.IsChecked == true)
                    {
                        generateXMLMasterdataCopyFromCopyTo("USER.PPEDb.FolderLists", doc, ndSetting1);
                    }
                    if (checkBoxPPEForms.IsChecked == true)
                    {
                        generateXMLMasterdataCopyFromCopyTo("USER.PPEDb.FolderForms", doc, ndSetting1);
                    }
                    if (checkBoxPPEDWG.IsChecked == true)
                    {
                        generateXMLMasterdataCopyFromCopyTo("USER.PPEDb.FolderDWG", doc, ndSetting1);
                    }
                    if (checkBoxPPEMacros.IsChecked == true)
                    {
                        generateXMLMasterdataCopyFromCopyTo("USER.PPEDb.FolderMacros", doc, ndSetting1);
                    }


                    // A trailing backslash is removed so that CreateSubdirectory gets a plain
                    // folder path. Saving without a folder builds no folder tree: di stays null
                    // and only the XML entries are written.
                    DirectoryInfo di = addFolder ? new DirectoryInfo(sOldPath) : null;
                    if (sOldPath.EndsWith(@"\"))
                    {
                        di = new DirectoryInfo(sOldPath.Substring(0, sOldPath.Length - 1));
                    }

                    // The USER category holds the values that the CopyFrom paths point at, one
                    // module per group: TrDMProject for the twelve project masterdata kinds,
                    // SYSTEM for the four system paths and PPEDb for the five PPE folders. A
                    // module is added only if at least one of its boxes is checked.
                    ndCAT = doc.CreateElement("CAT");
                    attrName = doc.CreateAttribute("name");
                    attrName.InnerText = "USER";
                    ndCAT.Attributes.Append(attrName);
                    ndSettings.AppendChild(ndCAT);

                    if (checkBoxProjects.IsChecked == true || checkBoxTemplates.IsChecked == true || checkBoxSymbols.IsChecked == true || checkBoxForms.IsChecked == true || checkBoxFrames.IsChecked == true || checkBoxFctDefs.IsChecked == true || checkBoxMacros.IsChecked == true || checkBoxImages.IsChecked == true || checkBoxDXFDWG.IsChecked == true || checkBoxTranslations.IsChecked == true || checkBoxArticles.IsChecked == true || checkBoxMechanicalModels.IsChecked == true)
                    {
                        ndMOD = doc.CreateElement("MOD");
                        attrName = doc.CreateAttribute("name");
                        attrName.InnerText = "TrDMProject";
                        ndMOD.Attributes.Append(attrName);
                        ndCAT.AppendChild(ndMOD);

                        ndLEV1 = doc.CreateElement("LEV1");
                        attrName = doc.CreateAttribute("name");
                        attrName.InnerText = "Masterdata";
                        ndLEV1.Attributes.Append(attrName);
                        ndMOD.AppendChild(ndLEV1);

                        ndLEV2 = doc.CreateElement("LEV2");
                        attrName = doc.CreateAttribute("name");
                        attrName.InnerText = "Pathnames";
                        ndLEV2.Attributes.Append(attrName);
                        ndLEV1.AppendChild(ndLEV2);

                        ndLEV3 = doc.CreateElement("LEV3");
                        attrName = doc.CreateAttribute("name");
                        attrName.InnerText = m_currentAddon.Name;
                        ndLEV3.Attributes.Append(attrName);
                        ndLEV2.AppendChild(ndLEV3);

                        // Each checked box writes a Setting whose value is
                        // <Path>\<Name>\<caption>. When di is set, it also creates that folder
                        // under di. The caption has "__" turned into "_", because a WPF caption
                        // uses a double underscore for a literal underscore; for example, the
                        // caption "Fct__Defs" gives the folder "Fct_Defs".
                        if (checkBoxProjects.IsChecked == true)
                        {
                            generateXMLMasterdataPath("Projects", m_currentAddon.Path + @"\" + m_currentAddon.Name + @"\" + checkBoxProjects.Content.ToString().Replace("__", "_"), doc, ndLEV3);
                            di?.CreateSubdirectory(m_currentAddon.Name + @"\" + checkBoxProjects.Content.ToString().Replace("__", "_"));
                        }
                        if (checkBoxTemplates.IsChecked == true)
                        {
                            generateXMLMasterdataPath("Templates", m_currentAddon.Path + @"\" + m_currentAddon.Name + @"\" + checkBoxTemplates.Content.ToString().Replace("__", "_"), doc, ndLEV3);
                            di?.CreateSubdirectory(m_currentAddon.Name + @"\" + checkBoxTemplates.Content.ToString().Replace("__", "_"));
                        }
                        if (checkBoxSymbols.IsChecked == true)
                        {
                            generateXMLMasterdataPath("Symbols", m_currentAddon.Path + @"\" + m_currentAddon.Name + @"\" + checkBoxSymbols.Content.ToString().Replace("__", "_"), doc, ndLEV3);
                            di?.CreateSubdirectory(m_currentAddon.Name + @"\" + checkBoxSymbols.Content.ToString().Replace("__", "_"));
                        }
                        if (checkBoxForms.IsChecked == true)
                        {
                            generateXMLMasterdataPath("Forms", m_currentAddon.Path + @"\" + m_currentAddon.Name + @"\" + checkBoxForms.Content.ToString().Replace("__", "_"), doc, ndLEV3);
                            di?.CreateSubdirectory(m_currentAddon.Name + @"\" + checkBoxForms.Content.ToString().Replace("__", "_"));
                        }
                        if (checkBoxFrames.IsChecked == true)
                        {
                            generateXMLMasterdataPath("Frames", m_currentAddon.Path + @"\" + m_currentAddon.Name + @"\" + checkBoxFrames.Content.ToString().Replace("__", "_"), doc, ndLEV3);
                            di?.CreateSubdirectory(m_currentAddon.Name + @"\" + checkBoxFrames.Content.ToString().Replace("__", "_"));
                        }
                        if (checkBoxFctDefs.IsChecked == true)
                        {
                            generateXMLMasterdataPath("FctDefs", m_currentAddon.Path + @"\" + m_currentAddon.Name + @"\" + checkBoxFctDefs.Content.ToString().Replace("__", "_"), doc, ndLEV3);
                            di?.CreateSubdirectory(m_currentAddon.Name + @"\" + checkBoxFctDefs.Content.ToString().Replace("__", "_"));
                        }
                        if (checkBoxMacros.IsChecked == true)
                        {
                            generateXMLMasterdataPath("Macros", m_currentAddon.Path + @"\" + m_currentAddon.Name + @"\" + checkBoxMacros.Content.ToString().Replace("__", "_"), doc, ndLEV3);
                            di?.CreateSubdirectory(m_currentAddon.Name + @"\" + checkBoxMacros.Content.ToString().Replace("__", "_"));
                        }
                        if (checkBoxImages.IsChecked == true)
                        {
                            generateXMLMasterdataPath("Images", m_currentAddon.Path + @"\" + m_currentAddon.Name + @"\" + checkBoxImages.Content.ToString().Replace("__", "_"), doc, ndLEV3);
                            di?.CreateSubdirectory(m_currentAddon.Name + @"\" + checkBoxImages.Content.ToString().Replace("__", "_"));
                        }
                        if (checkBoxDXFDWG.IsChecked == true)
                        {
                            generateXMLMasterdataPath("DXFDWG", m_currentAddon.Path + @"\" + m_currentAddon.Name + @"\" + checkBoxDXFDWG.Content.ToString().Replace("__", "_"), doc, ndLEV3);
                            di?.CreateSubdirectory(m_currentAddon.Name + @"\" + checkBoxDXFDWG.Content.ToString().Replace("__", "_"));
                        }
                        if (checkBoxTranslations.IsChecked == true)
                        {
                            generateXMLMasterdataPath("Translations", m_currentAddon.Path + @"\" + m_currentAddon.Name + @"\" + checkBoxTranslations.Content.ToString().Replace("__", "_"), doc, ndLEV3);
                            di?.CreateSubdirectory(m_currentAddon.Name + @"\" + checkBoxTranslations.Content.ToString().Replace("__", "_"));
                        }
                        if (checkBoxArticles.IsChecked == true)
                        {
                            generateXMLMasterdataPath("Articles", m_currentAddon.Path + @"\" + m_currentAddon.Name + @"\" + checkBoxArticles.Content.ToString().Replace("__", "_"), doc, ndLEV3);
                            di?.CreateSubdirectory(m_currentAddon.Name + @"\" + checkBoxArticles.Content.ToString().Replace("__", "_"));
                        }
                        if (checkBoxMechanicalModels.IsChecked == true)
                        {
                            generateXMLMasterdataPath("MechanicalModels", m_currentAddon.Path + @"\" + m_currentAddon.Name + @"\" + checkBoxMechanicalModels.Content.ToString().Replace("__", "_"), doc, ndLEV3);
                            di?.CreateSubdirectory(m_currentAddon.Name + @"\" + checkBoxMechanicalModels.Content.ToString().Replace("__", "_"));
                        }
                    }

                    // SYSTEM paths sit under Pathnames/<Name> at LEV2, one level above the project
                    // masterdata. importXML searches for them at that depth.
                    if (checkBoxScripts.IsChecked == true || checkBoxExternalDocuments.IsChecked == true || checkBoxScheme.IsChecked == true || checkBoxXML.IsChecked == true)
                    {
                        ndMOD = doc.CreateElement("MOD");
                        attrName = doc.CreateAttribute("name");
                        attrName.InnerText = "SYSTEM";
                        ndMOD.Attributes.Append(attrName);
                        ndCAT.AppendChild(ndMOD);

                        ndLEV1 = doc.CreateElement("LEV1");
                        attrName = doc.CreateAttribute("name");
                        attrName.InnerText = "Pathnames";
                        ndLEV1.Attributes.Append(attrName);
                        ndMOD.AppendChild(ndLEV1);

                        ndLEV2 = doc.CreateElement("LEV2");
                        attrName = doc.CreateAttribute("name");
                        attrName.InnerText = m_currentAddon.Name;
                        ndLEV2.Attributes.Append(attrName);
                        ndLEV1.AppendChild(ndLEV2);

                        if (checkBoxScripts.IsChecked == true)
                        {
                            generateXMLMasterdataPath("Scripts", m_currentAddon.Path + @"\" + m_currentAddon.Name + @"\" + checkBoxScripts.Content.ToString().Replace("__", "_"), doc, ndLEV2);
                            di?.CreateSubdirectory(m_currentAddon.Name + @"\" + checkBoxScripts.Content.ToString().Replace("__", "_"));
                        }
                        if (checkBoxExternalDocuments.IsChecked == true)
                        {
                            generateXMLMasterdataPath("ExternalDocuments", m_currentAddon.Path + @"\" + m_currentAddon.Name + @"\" + checkBoxExternalDocuments.Content.ToString().Replace("__", "_"), doc, ndLEV2);
                            di?.CreateSubdirectory(m_currentAddon.Name + @"\" + checkBoxExternalDocuments.Content.ToString().Replace("__", "_"));
                        }
                        if (checkBoxScheme.IsChecked == true)
                        {
                            generateXMLMasterdataPath("Scheme", m_currentAddon.Path + @"\" + m_currentAddon.Name + @"\" + checkBoxScheme.Content.ToString().Replace("__", "_"), doc, ndLEV2);
                            di?.CreateSubdirectory(m_currentAddon.Name + @"\" + checkBoxScheme.Content.ToString().Replace("__", "_"));
                        }
                        if (checkBoxXML.IsChecked == true)
                        {
                            generateXMLMasterdataPath("XML", m_currentAddon.Path + @"\" + m_currentAddon.Name + @"\" + checkBoxXML.Content.ToString().Replace("__", "_"), doc, ndLEV2);
                            di?.CreateSubdirectory(m_currentAddon.Name + @"\" + checkBoxXML.Content.ToString().Replace("__", "_"));
                        }
                    }

                    // PPE folders sit directly in a LEV1 named after the addon under PPEDb.
                    // importXML tells this LEV1 apart from the STATION/SYSTEM one by the name of
                    // its parent.
                    if (checkBoxPPEMasterdata.IsChecked == true || checkBoxPPELists.IsChecked == true || checkBoxPPEForms.IsChecked == true || checkBoxPPEDWG.IsChecked == true || checkBoxPPEMacros.IsChecked == true)
                    {
                        ndMOD = doc.CreateElement("MOD");
                        attrName = doc.CreateAttribute("name");
                        attrName.InnerText = "PPEDb";
                        ndMOD.Attributes.Append(attrName);
                        ndCAT.AppendChild(ndMOD);

                        ndLEV1 = doc.CreateElement("LEV1");
                        attrName = doc.CreateAttribute("name");
                        attrName.InnerText = m_currentAddon.Name;
                        ndLEV1.Attributes.Append(attrName);
                        ndMOD.AppendChild(ndLEV1);

                        if (checkBoxPPEMasterdata.IsChecked == true)
                        {
                            generateXMLMasterdataPath("FolderMD", m_currentAddon.Path + @"\" + m_currentAddon.Name + @"\" + checkBoxPPEMasterdata.Content.ToString().Replace("__", "_"), doc, ndLEV1);
                            di?.CreateSubdirectory(m_currentAddon.Name + @"\" + checkBoxPPEMasterdata.Content.ToString().Replace("__", "_"));
                        }
                        if (checkBoxPPELists.IsChecked == true)
                        {
                            generateXMLMasterdataPath("FolderLists", m_currentAddon.Path + @"\" + m_currentAddon.Name + @"\" + checkBoxPPELists.Content.ToString().Replace("__", "_"), doc, ndLEV1);
                            di?.CreateSubdirectory(m_currentAddon.Name + @"\" + checkBoxPPELists.Content.ToString().Replace("__", "_"));
                        }
                        if (checkBoxPPEForms.IsChecked == true)
                        {
                            generateXMLMasterdataPath("FolderForms", m_currentAddon.Path + @"\" + m_currentAddon.Name + @"\" + checkBoxPPEForms.Content.ToString().Replace("__", "_"), doc, ndLEV1);
                            di?.CreateSubdirectory(m_currentAddon.Name + @"\" + checkBoxPPEForms.Content.ToString().Replace("__", "_"));
                        }
                        if (checkBoxPPEDWG.IsChecked == true)
                        {
                            generateXMLMasterdataPath("FolderDWG", m_currentAddon.Path + @"\" + m_currentAddon.Name + @"\" + checkBoxPPEDWG.Content.ToString().Replace("__", "_"), doc, ndLEV1);
                            di?.CreateSubdirectory(m_currentAddon.Name + @"\" + checkBoxPPEDWG.Content.ToString().Replace("__", "_"));
                        }
                        if (checkBoxPPEMacros.IsChecked == true)
                        {
                            generateXMLMasterdataPath("FolderMacros", m_currentAddon.Path + @"\" + m_currentAddon.Name + @"\" + checkBoxPPEMacros.Content.ToString().Replace("__", "_"), doc, ndLEV1);
                            di?.CreateSubdirectory(m_currentAddon.Name + @"\" + checkBoxPPEMacros.Content.ToString().Replace("__", "_"));
                        }
                    }
                }

                // install.xml is written unconditionally once a folder is known, replacing any
                // existing file.
                doc.Save(sInstallXML);

                // A list emptied since the last save removes its old companion file, so a later
                // import doesn't pick stale entries back up.
                if (m_currentAddon.Addins.Count == 0 && fiAPIXML.Exists)
                {
                    fiAPIXML.Delete();
                }

                if (m_currentAddon.Addins.Count > 0)
                {
                    // The API file repeats the format-2 Settings root and lists the add-ins under
                    // STATION/AF/ApiModules. They go in a Setting named after the addon, one Val
                    // for each non-empty filename, in grid order.
                    doc = new XmlDocument();

                    ndSettings = doc.CreateElement("Settings");
                    attrFormat = doc.CreateAttribute("format");
                    attrFormat.InnerText = "2";
                    ndSettings.Attributes.Append(attrFormat);
                    doc.AppendChild(ndSettings);

                    ndCAT = doc.CreateElement("CAT");
                    attrName = doc.CreateAttribute("name");
                    attrName.InnerText = "STATION";
                    ndCAT.Attributes.Append(attrName);
                    ndSettings.AppendChild(ndCAT);

                    ndMOD = doc.CreateElement("MOD");
                    attrName = doc.CreateAttribute("name");
                    attrName.InnerText = "AF";
                    ndMOD.Attributes.Append(attrName);
                    ndCAT.AppendChild(ndMOD);

                    ndLEV1 = doc.CreateElement("LEV1");
                    attrName = doc.CreateAttribute("name");
                    attrName.InnerText = "ApiModules";
                    ndLEV1.Attributes.Append(attrName);
                    ndMOD.AppendChild(ndLEV1);

                    ndSetting1 = doc.CreateElement("Setting");
                    attrName = doc.CreateAttribute("name");
                    attrName.InnerText = m_currentAddon.Name;
                    ndSetting1.Attributes.Append(attrName);
                    attrType = doc.CreateAttribute("type");
                    attrType.InnerText = "string";
                    ndSetting1.Attributes.Append(attrType);
                    ndLEV1.AppendChild(ndSetting1);

                    for (int i = 0; i < m_currentAddon.Addins.Count; i++)
                    {
                        // Empty filenames are skipped. A trailing ".dll" in any case is removed, so
                        // "Foo.dll" is written as "Foo". The importer adds ".dll" back on.
                        if (m_currentAddon.Addins[i].Filename != string.Empty)
                        {
                            ndVal1 = doc.CreateElement("Val");
                            string sAddinName = "";
                            if (m_currentAddon.Addins[i].Filename.ToUpper().EndsWith(".DLL"))
                            {
                                sAddinName = m_currentAddon.Addins[i].Filename.Substring(0, m_currentAddon.Addins[i].Filename.Length - 4);
                            }
                            else
                            {
                                sAddinName = m_currentAddon.Addins[i].Filename;
                            }
                            ndVal1.InnerText = sAddinName;
                            ndSetting1.AppendChild(ndVal1);
                        }
                    }

                    doc.Save(sAPIXML);
                }

                if (m_currentAddon.Scripts.Count == 0 && fiScriptXML.Exists)
                {
                    fiScriptXML.Delete();
                }

                // Scripts are written the same way, under STATION/AF/Scripts.
                if (m_currentAddon.Scripts.Count > 0)
                {
                    doc = new XmlDocument();

                    ndSettings = doc.CreateElement("Settings");
                    attrFormat = doc.CreateAttribute("format");
                    attrFormat.InnerText = "2";
                    ndSettings.Attributes.Append(attrFormat);
                    doc.AppendChild(ndSettings);

                    ndCAT = doc.CreateElement("CAT");
                    attrName = doc.CreateAttribute("name");
                    attrName.InnerText = "STATION";
                    ndCAT.Attributes.Append(attrName);
                    ndSettings.AppendChild(ndCAT);

                    ndMOD = doc.CreateElement("MOD");
                    attrName = doc.CreateAttribute("name");
                    attrName.InnerText = "AF";
                    ndMOD.Attributes.Append(attrName);
                    ndCAT.AppendChild(ndMOD);

                    ndLEV1 = doc.CreateElement("LEV1");
                    attrName = doc.CreateAttribute("name");
                    attrName.InnerText = "Scripts";
                    ndLEV1.Attributes.Append(attrName);
                    ndMOD.AppendChild(ndLEV1);

                    ndSetting1 = doc.CreateElement("Setting");
                    attrName = doc.CreateAttribute("name");
                    attrName.InnerText = m_currentAddon.Name;
                    ndSetting1.Attributes.Append(attrName);
                    attrType = doc.CreateAttribute("type");
                    attrType.InnerText = "string";
                    ndSetting1.Attributes.Append(attrType);
                    ndLEV1.AppendChild(ndSetting1);

                    for (int i = 0; i < m_currentAddon.Scripts.Count; i++)
                    {
                        if (m_currentAddon.Scripts[i].Filename != string.Empty)
                        {
                            ndVal1 = doc.CreateElement("Val");
                            // Each value gets a BIN\ prefix, e.g. "run.cs" becomes "BIN\run.cs";
                            // importXML strips it again.
                            string sScriptName = "BIN\\" + m_currentAddon.Scripts[i].Filename;
                            ndVal1.InnerText = sScriptName;
                            ndSetting1.AppendChild(ndVal1);
                        }
                    }

                    doc.Save(sScriptXML);
                }

                if (m_currentAddon.Toolbars.Count == 0 && fiToolbarXML.Exists)
                {
                    fiToolbarXML.Delete();
                }

                // Toolbars sit under the USER category, not STATION, in AF/Toolbars.
                if (m_currentAddon.Toolbars.Count > 0)
                {
                    doc = new XmlDocument();

                    ndSettings = doc.CreateElement("Settings");
                    attrFormat = doc.CreateAttribute("format");
                    attrFormat.InnerText = "2";
                    ndSettings.Attributes.Append(attrFormat);
                    doc.AppendChild(ndSettings);

                    ndCAT = doc.CreateElement("CAT");
                    attrName = doc.CreateAttribute("name");
                    attrName.InnerText = "USER";
                    ndCAT.Attributes.Append(attrName);
                    ndSettings.AppendChild(ndCAT);

                    ndMOD = doc.CreateElement("MOD");
                    attrName = doc.CreateAttribute("name");
                    attrName.InnerText = "AF";
                    ndMOD.Attributes.Append(attrName);
                    ndCAT.AppendChild(ndMOD);

                    ndLEV1 = doc.CreateElement("LEV1");
                    attrName = doc.CreateAttribute("name");
                    attrName.InnerText = "Toolbars";
                    ndLEV1.Attributes.Append(attrName);
                    ndMOD.AppendChild(ndLEV1);

                    ndSetting1 = doc.CreateElement("Setting");
                    attrName = doc.CreateAttribute("name");
                    attrName.InnerText = m_currentAddon.Name;
                    ndSetting1.Attributes.Append(attrName);
                    attrType = doc.CreateAttribute("type");
                    attrType.InnerText = "string";
                    ndSetting1.Attributes.Append(attrType);
                    ndLEV1.AppendChild(ndSetting1);

                    for (int i = 0; i < m_currentAddon.Toolbars.Count; i++)
                    {
                        if (m_currentAddon.Toolbars[i].Filename != string.Empty)
                        {
                            ndVal1 = doc.CreateElement("Val");
                            // Each value gets a CFG\ prefix, e.g. "main.xml" becomes
                            // "CFG\main.xml"; importXML strips it again.
                            string sToolbarName = "CFG\\" + m_currentAddon.Toolbars[i].Filename;
                            ndVal1.InnerText = sToolbarName;
                            ndSetting1.AppendChild(ndVal1);
                        }
                    }

                    doc.Save(sToolbarXML);
                }

                // This is reached only after all files were written. A cancelled dialog or a
                // declined prompt returns earlier and leaves the flag as it was.
                m_dataChanged = false;
            }
        }

        /// <summary>
        /// Adds a LEV3 named after the product, holding two settings: Licences with the given id,
        /// and Versions with one Val per allowed version in list order. Each checked product
        /// therefore carries the same version list, and an empty list gives a Versions setting with
        /// no Val.
        /// </summary>
        private void generateXMLValidity(string version, string id, XmlDocument doc, XmlNode ndLEV2)
        {
            XmlNode ndLEV3 = doc.CreateElement("LEV3");
            XmlAttribute attrName = doc.CreateAttribute("name");
            attrName.InnerText = version;
            ndLEV3.Attributes.Append(attrName);
            ndLEV2.AppendChild(ndLEV3);

            XmlNode ndSetting1 = doc.CreateElement("Setting");
            attrName = doc.CreateAttribute("name");
            attrName.InnerText = "Licences";
            ndSetting1.Attributes.Append(attrName);
            XmlAttribute attrType = doc.CreateAttribute("type");
            attrType.InnerText = "string";
            ndSetting1.Attributes.Append(attrType);
            XmlAttribute attrInfo = doc.CreateAttribute("info");
            attrInfo.InnerText = "Licence of Main Product to identify it";
            ndSetting1.Attributes.Append(attrInfo);
            ndLEV3.AppendChild(ndSetting1);

            XmlNode ndVal1 = doc.CreateElement("Val");
            ndVal1.InnerText = id;
            ndSetting1.AppendChild(ndVal1);

            ndSetting1 = doc.CreateElement("Setting");
            attrName = doc.CreateAttribute("name");
            attrName.InnerText = "Versions";
            ndSetting1.Attributes.Append(attrName);
            attrType = doc.CreateAttribute("type");
            attrType.InnerText = "string";
            ndSetting1.Attributes.Append(attrType);
            attrInfo = doc.CreateAttribute("info");
            attrInfo.InnerText = "Version of Main Product to identify it";
            ndSetting1.Attributes.Append(attrInfo);
            ndLEV3.AppendChild(ndSetting1);

            foreach (AllowedVersion a in m_currentAddon.AllowedVersions)
            {
                ndVal1 = doc.CreateElement("Val");
                ndVal1.InnerText = a.Version;
                ndSetting1.AppendChild(ndVal1);
            }
        }

        /// <summary>
        /// Appends one Val holding a setting path to a CopyFrom or CopyTo Setting. The order of the
        /// calls is the order of the values in the file.
        /// </summary>
        private void generateXMLMasterdataCopyFromCopyTo(string masterdataSetting, XmlDocument doc, XmlNode ndSetting1)
        {
            XmlNode ndVal1 = doc.CreateElement("Val");
            ndVal1.InnerText = masterdataSetting;
            ndSetting1.AppendChild(ndVal1);
        }

        /// <summary>
        /// Adds a string Setting named after the masterdata kind, with one Val holding the folder
        /// path, under the given parent. Callers pass a LEV3, LEV2 or LEV1 as the parent, depending
        /// on the module.
        /// </summary>
        private void generateXMLMasterdataPath(string masterdata, string masterdataPath, XmlDocument doc, XmlNode ndLEV3)
        {
            XmlNode ndSetting = doc.CreateElement("Setting");
            XmlAttribute attrName = doc.CreateAttribute("name");
            attrName.InnerText = masterdata;
            ndSetting.Attributes.Append(attrName);
            XmlAttribute attrType = doc.CreateAttribute("type");
            attrType.InnerText = "string";
            ndSetting.Attributes.Append(attrType);
            XmlAttribute attrInfo = doc.CreateAttribute("info");
            attrInfo.InnerText = "file path to masterdata";
            ndSetting.Attributes.Append(attrInfo);
            ndLEV3.AppendChild(ndSetting);
            XmlNode ndVal = doc.CreateElement("Val");
            ndVal.InnerText = masterdataPath;
            ndSetting.AppendChild(ndVal);
        }
        #endregion

        #region import XML
        /// <summary>
        /// Loads an install.xml into the form. With a non-empty sNewVersionNo, it also appends that
        /// version to the file's allowed-version lists and saves the file. An empty sXMLFileName
        /// opens a file dialog. The form is cleared first, and the import stops if clear() is
        /// refused. Products, versions and masterdata come from install.xml; add-ins, scripts and
        /// toolbars come from the &lt;Name&gt;_API, _SCRIPT and _TOOLBAR files beside it.
        /// </summary>
        private void importXML(string sXMLFileName, string sNewVersionNo)
        {
            string sXMLImportPath = sXMLFileName;

            bool bIsNewVersion = false; // if import to increment the version of files. in this case all data will be left except
            if (sNewVersionNo != string.Empty)
            {
                // versionNo
                bIsNewVersion = true;
            }

            // With no file given, the dialog starts at the last import folder, or else at the
            // public folder from getPublicEplanPath, and offers only files named install.xml.
            // Cancel ends the call. A chosen file's folder, e.g. C:\Root\MyAddon\CFG, becomes the
            // remembered import folder.
            if (sXMLImportPath == string.Empty)
            {
                string InitialDir = getPublicEplanPath();
                if (m_sOpenInstallXMLPath != null && m_sOpenInstallXMLPath != string.Empty)
                {
                    InitialDir = m_sOpenInstallXMLPath;
                }

                OpenFileDialog openFileDlg = new OpenFileDialog();
                openFileDlg.Title = (string)this.FindResource("OpenFile_Title");
                openFileDlg.Filter = "install.xml|install.xml";
                openFileDlg.InitialDirectory = InitialDir;
                Nullable<bool> result = openFileDlg.ShowDialog();
                if (result == true)
                {
                    sXMLImportPath = openFileDlg.FileName;

                    m_sOpenInstallXMLPath = System.IO.Path.GetDirectoryName(sXMLImportPath);
                }
                else
                {
                    return;
                }
            }
            if (sXMLImportPath != string.Empty)
            {
                // clear() runs only once a file is known, so cancelling the dialog leaves the form
                // untouched.
                if (!clear())
                {
                    return;
                }

                XmlDocument doc = new XmlDocument();
                bool bIsValid = false;

                // A file that isn't well-formed XML shows the invalid-file message and ends the
                // import, with the form already cleared. Other load errors are not caught here.
                try
                {
                    doc.Load(sXMLImportPath);
                }
                catch (XmlException)
                {
                    string msg = string.Empty;
                    string title = string.Empty;
                    msg = ((string)this.FindResource("Open_InvalidFile")).Replace("$FILENAME", sXMLImportPath);
                    title = (string)this.FindResource("Open_InvalidFileTitle");
                    MsgBox.Show(msg, title, MessageBoxButtons.OK);
                    return;
                }
                // A file counts as an install.xml only if a Setting named ApplicationModifier
                // occurs anywhere below a top-level node. Otherwise the invalid-file message is
                // shown further down and the cleared form stays empty.
                foreach (XmlNode xmlNode in doc.ChildNodes)
                {
                    bIsValid = importXMLCheckNodeWithAttributeNameAndContentExists(xmlNode, "Setting", "name", "ApplicationModifier");
                    if (bIsValid)
                    {
                        break;
                    }
                }

                if (bIsValid)
                {
                    // Files with format="2" on the root keep their values directly in Val
                    // children, while older files wrap them in Default. isNewVersion records this
                    // file format, so value lookups use multiVal and loops pick the Default node
                    // when it is false. bIsNewVersion, by contrast, marks a version-upgrade call.
                    string multiVal = @"Default/Val";
                    bool isNewVersion = false;
                    bool bReplaceDots = false;

                    XmlNode ndSettinngs = doc.SelectSingleNode(@"/Settings");
                    if (ndSettinngs.Attributes != null && ndSettinngs.Attributes["format"] != null && ndSettinngs.Attributes["format"].InnerText == "2")
                    {
                        multiVal = @"Val";
                        isNewVersion = true;
                    }

                    // SelectSingleNode returns the first LEV1 in document order. In files from
                    // generateXML the INSTALL/AF module has no LEV1, so this is the STATION/SYSTEM
                    // entry, and its name attribute becomes the addon name.
                    XmlNode ndLEV1 = doc.SelectSingleNode(@"/Settings/CAT/MOD/LEV1");
                    {
                        string moduleName = ndLEV1.Attributes.GetNamedItem("name").InnerText;
                        // A dot in the name is replaced with "_" only if the user agrees.
                        // Otherwise the name is kept as it is. The companion files and the
                        // masterdata still carry the stored name, so it is replaced only after
                        // they have been read.
                        if (moduleName.IndexOf(".") > -1)
                        {
                            string msg = string.Empty;
                            string title = string.Empty;
                            msg = ((string)this.FindResource("Open_InvalidName")).Replace("$FILENAME", sXMLImportPath);
                            title = (string)this.FindResource("Open_InvalidNameTitle");
                            if (MsgBox.Show(msg, title, MessageBoxButtons.YesNo) == System.Windows.Forms.DialogResult.Yes)
                            {
                                bReplaceDots = true;
                            }
                        }
                        m_currentAddon.Name = moduleName;

                        foreach (XmlNode setting in ndLEV1.ChildNodes)
                        {
                            // XMLPath is accepted when it ends in \CFG\install.xml, or at a CFG
                            // folder with or without a trailing separator, with either slash and
                            // in any case. In both forms, Path becomes the folder that contains
                            // the addon folder. Any other value shows a warning and is used as
                            // Path unchanged.
                            if (setting.Attributes.GetNamedItem("name").InnerText == "XMLPath")
                            {
                                XmlNode ndSetting = setting.SelectSingleNode(@"./" + multiVal);
                                string sXMLValue;

                                if (ndSetting.InnerText.ToUpper().EndsWith(@"\CFG\INSTALL.XML") || ndSetting.InnerText.ToUpper().EndsWith(@"/CFG/INSTALL.XML"))
                                {
                                    if (!bIsNewVersion)
                                    {
                                        // Cutting the 16 characters of "\CFG\install.xml" from
                                        // "C:\Root\MyAddon\CFG\install.xml" leaves
                                        // "C:\Root\MyAddon". Treated as a file, its directory
                                        // "C:\Root" is the addon path.
                                        string sInstallPath = ndSetting.InnerText.Substring(0, ndSetting.InnerText.Length - 16);
                                        FileInfo fiInstall = new FileInfo(sInstallPath);
                                        sXMLValue = fiInstall.Directory.FullName;

                                        // The folder the file was opened from, minus its last four
                                        // characters ("\CFG"), is compared with that value,
                                        // ignoring case. If they differ, the user may take the
                                        // path from the opened location instead. For example, a
                                        // file opened from C:\New\MyAddon\CFG gives C:\New.
                                        if (!sInstallPath.ToUpper().Equals(m_sOpenInstallXMLPath.Substring(0, m_sOpenInstallXMLPath.Length - 4).ToUpper()))
                                        {
                                            string msg = string.Empty;
                                            string title = string.Empty;
                                            msg = ((string)this.FindResource("Open_InvalidPath")).Replace("$FILENAME", sXMLImportPath);
                                            title = (string)this.FindResource("Open_InvalidPathTitle");
                                            if (MsgBox.Show(msg, title, MessageBoxButtons.YesNo) == System.Windows.Forms.DialogResult.Yes)
                                            {
                                                fiInstall = new FileInfo(m_sOpenInstallXMLPath.Substring(0, m_sOpenInstallXMLPath.Length - 4));
                                                sXMLValue = fiInstall.Directory.FullName;

                                            }
                                        }
                                        m_currentAddon.Path = sXMLValue;
                                    }
                                    // Version-upgrade calls skip the path. In either case,
                                    // continue moves on to the next setting.
                                    continue;
                                }
                                // Five characters are cut for "\CFG\" and four for "\CFG". So
                                // "C:\Root\MyAddon\CFG\" and "C:\Root\MyAddon\CFG" both leave
                                // "C:\Root\MyAddon" and give the path "C:\Root".
                                if (ndSetting.InnerText.ToUpper().EndsWith(@"\CFG\") || ndSetting.InnerText.ToUpper().EndsWith(@"\CFG") || ndSetting.InnerText.ToUpper().EndsWith(@"/CFG/") || ndSetting.InnerText.ToUpper().EndsWith(@"/CFG"))
                                {
                                    if (!bIsNewVersion)
                                    {
                                        string sInstallPath;
                                        if (ndSetting.InnerText.ToUpper().EndsWith(@"\CFG\") || ndSetting.InnerText.ToUpper().EndsWith(@"/CFG/"))
                                        {
                                            sInstallPath = ndSetting.InnerText.Substring(0, ndSetting.InnerText.Length - 5);
                                        }
                                        else
                                        {
                                            sInstallPath = ndSetting.InnerText.Substring(0, ndSetting.InnerText.Length - 4);
                                        }
                                        FileInfo fiInstall = new FileInfo(sInstallPath);
                                        sXMLValue = fiInstall.Directory.FullName;

                                        if (!sInstallPath.ToUpper().Equals(m_sOpenInstallXMLPath.Substring(0, m_sOpenInstallXMLPath.Length - 4).ToUpper()))
                                        {
                                            string msg = string.Empty;
                                            string title = string.Empty;
                                            msg = ((string)this.FindResource("Open_InvalidPath")).Replace("$FILENAME", sXMLImportPath);
                                            title = (string)this.FindResource("Open_InvalidPathTitle");
                                            if (MsgBox.Show(msg, title, MessageBoxButtons.YesNo) == System.Windows.Forms.DialogResult.Yes)
                                            {
                                                sInstallPath = m_sOpenInstallXMLPath.Substring(0, m_sOpenInstallXMLPath.Length - 4);
                                                fiInstall = new FileInfo(sInstallPath);
                                                sXMLValue = fiInstall.Directory.FullName;
                                            }
                                        }
                                        m_currentAddon.Path = sXMLValue;
                                    }
                                    continue;
                                }


                                // String error for no xml path in for... would not be nesseccary at all now nor in past versions
                                string msg2 = string.Empty;
                                // A value in neither form brings a warning and becomes Path as
                                // stored. This also happens in version-upgrade calls.
                                string title2 = string.Empty;
                                msg2 = ((string)this.FindResource("Open_InvalidPathFailed")).Replace("$FILENAME", sXMLImportPath);
                                title2 = (string)this.FindResource("Open_InvalidPathFailedTitle");
                                MsgBox.Show(msg2, title2, MessageBoxButtons.OK);
                                m_currentAddon.Path = ndSetting.InnerText;
                            }

                            // Version is taken from the file only in a normal import; an upgrade
                            // call keeps the form's value.
                            if (setting.Attributes.GetNamedItem("name").InnerText == "Version" & !bIsNewVersion)
                            {
                                string sXMLValue = setting.SelectSingleNode(@"./" + multiVal).InnerText;
                                m_currentAddon.Version = sXMLValue;
                            }
                        }
                    }

                    #region MainVersions (Licenses)
                    // The first LEV2 under a LEV1 is MainVersion in files from generateXML. For
                    // each product LEV3 the first Setting is expected to be Licences. Each Val
                    // whose text equals a known licence value checks the matching product box, and
                    // unknown values are ignored. In an upgrade call no box is checked.
                    ndLEV1 = doc.SelectSingleNode(@"/Settings/CAT/MOD/LEV1/LEV2");
                    foreach (XmlNode vLicence in ndLEV1.ChildNodes)
                    {
                        XmlNode setting = vLicence.SelectSingleNode("./Setting");

                        if (setting.Attributes.GetNamedItem("name").InnerText == "Licences")
                        {
                            // isNewVersion picks the Setting itself for format 2, or its Default
                            // child for older files. Child nodes that are not named Val are
                            // skipped by the name test below.
                            foreach (XmlNode valLic in ((isNewVersion) ? setting : setting.SelectSingleNode(@"./Default")).ChildNodes)
                            {
                                if (valLic.Name == "Val" & !bIsNewVersion)
                                {
                                    // MainVersion (Basic (700, 8614))
                                    if (valLic.InnerText == "700")
                                    {
                                        checkBoxElectricP8.IsChecked = true;
                                    }

                                    // Viewer (701, 1590)
                                    if (valLic.InnerText == "701")
                                    {
                                        checkBoxViewer.IsChecked = true;
                                    }

                                    // Trial (702, 8616)
                                    if (valLic.InnerText == "702")
                                    {
                                        checkBoxTrial.IsChecked = true;
                                    }

                                    // Fluid (703, 1591)
                                    if (valLic.InnerText == "703")
                                    {
                                        checkBoxFluid.IsChecked = true;
                                    }

                                    // PPE (704, 1346)
                                    if (valLic.InnerText == "704")
                                    {
                                        checkBoxPPE.IsChecked = true;
                                    }

                                    // Pro Panel (565)
                                    if (valLic.InnerText == "565")
                                    {
                                        checkBoxProPanel.IsChecked = true;
                                    }

                                    // Computerized Piping Management (786, 6291)
                                    if (valLic.InnerText == "786")
                                    {
                                        checkBoxCPM.IsChecked = true;
                                    }

                                    // EDUCATION (790)
                                    if (valLic.InnerText == "790")
                                    {
                                        checkBoxEducation.IsChecked = true;
                                    }

                                    // Fluidman (793)
                                    if (valLic.InnerText == "793")
                                    {
                                        checkBoxFluidman.IsChecked = true;
                                    }

                                    // Pre-planning (1132)
                                    if (valLic.InnerText == "1132")
                                    {
                                        checkBoxPreplanning.IsChecked = true;
                                    }

                                    // Fluid Hose Assembly (1192)
                                    if (valLic.InnerText == "1192")
                                    {
                                        checkBoxFluidHoseConfigurator.IsChecked = true;
                                    }

                                }
                            }
                        }
                    }
                    #endregion

                    #region Versions
                    // exercise with mainversion
                    ndLEV1 = doc.SelectSingleNode(@"/Settings/CAT/MOD/LEV1/LEV2/LEV3");
                    // Allowed versions are read from the first product LEV3 only.
                    // generateXMLValidity writes the same list under every product, so one copy is
                    // enough. A normal import adds one row per Val.
                    if (ndLEV1 != null)
                    {
                        foreach (XmlNode version in ndLEV1.ChildNodes)
                        {
                            if (version.Attributes.GetNamedItem("name").InnerText == "Versions")
                            {
                                foreach (XmlNode v in ((isNewVersion) ? version : version.SelectSingleNode(@"./Default")).ChildNodes)
                                {
                                    if (v.Name == "Val" & !bIsNewVersion)
                                    {
                                        string sAVersion = v.InnerText;
                                        m_currentAddon.AllowedVersions.Add(new AllowedVersion(sAVersion));
                                    }
                                }

                                // In an upgrade call, each product's Versions setting gets
                                // sNewVersionNo appended unless one of its Vals already equals it
                                // exactly. For example, the list 2.6.3 plus 2.7.3 gives 2.6.3,
                                // 2.7.3, while adding 2.7.3 again changes nothing.
                                if (sNewVersionNo != string.Empty)
                                {

                                    ndLEV1 = doc.SelectSingleNode(@"/Settings/CAT/MOD/LEV1/LEV2");
                                    foreach (XmlNode n in ndLEV1.ChildNodes)
                                    {
                                        // Enumerating an XmlNode yields its child nodes, here the
                                        // settings of one product LEV3.
                                        foreach (XmlNode setting in n)
                                        {
                                            if (setting.Attributes.GetNamedItem("name").InnerText == "Versions")
                                            {
                                                XmlNode ndValVersions = (isNewVersion) ? setting : setting.SelectSingleNode(@"./Default");

                                                bool bFound = false;
                                                foreach (XmlNode valVers in ndValVersions.ChildNodes)
                                                {
                                                    if (valVers.Name == "Val" && valVers.InnerText == sNewVersionNo)
                                                    {
                                                        bFound = true;
                                                        break;
                                                    }
                                                }
                                                if (!bFound)
                                                {
                                                    XmlNode ndVal = doc.CreateElement("Val");
                                                    ndVal.InnerText = sNewVersionNo;
                                                    ndValVersions.AppendChild(ndVal);

                                                    // The file is saved inside the loop, once for each
                                                    // product that lacked the version, and clear()
                                                    // follows each save; it prompts only if the form has
                                                    // unsaved changes.
                                                    doc.Save(sXMLImportPath);
                                                    this.clear();
                                                }

                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    #endregion

                    #region AddIns
                    // Every *.XML file beside install.xml is loaded. A file whose upper-cased name
                    // contains <NAME>_API.XML supplies the add-ins. Any other file that has an
                    // ApiModules LEV1 with a Setting named after the addon is collected and
                    // reported at the end.
                    FileInfo fiXML = new FileInfo(sXMLImportPath);
                    DirectoryInfo di = fiXML.Directory;
                    ObservableCollection<string> arrAdditionalAPIXMLFiles = new ObservableCollection<string>();
                    foreach (FileInfo file in di.GetFiles("*.XML"))
                    {
                        // The test uses Contains rather than equality, so, for example,
                        // "COPY_MYADDON_API.XML" also counts as the add-in file for MyAddon.
                        if (!((file.Name).ToUpper().Contains(m_currentAddon.Name.ToUpper() + "_API.XML")))
                        {
                            // check other XML files for additional entries
                            XmlDocument xmlAPIDoc = new XmlDocument();
                            xmlAPIDoc.Load(file.FullName);
                            foreach (XmlNode xmlNode in xmlAPIDoc.ChildNodes)
                            {
                                // The LEV1 search runs recursively below the root. Each child of
                                // the root is then searched for a Setting named after the addon,
                                // and the first hit records the file once and stops.
                                if (importXMLCheckNodeWithAttributeNameAndContentExists(xmlNode, "LEV1", "name", "ApiModules"))
                                {
                                    foreach (XmlNode xmlQuantityNode in xmlNode.ChildNodes)
                                    {
                                        if (importXMLCheckNodeWithAttributeNameAndContentExists(xmlQuantityNode, "Setting", "name", m_currentAddon.Name))
                                        {
                                            arrAdditionalAPIXMLFiles.Add(file.Name);
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            // The add-in file is read only if a Setting named after the addon
                            // occurs somewhere in it; its first LEV1 is then scanned for that
                            // Setting.
                            XmlDocument xmlAPIDoc = new XmlDocument();
                            bool bStatus = false;
                            xmlAPIDoc.Load(file.FullName);
                            foreach (XmlNode xmlNode in xmlAPIDoc.ChildNodes)
                            {
                                bStatus = importXMLCheckNodeWithAttributeNameAndContentExists(xmlNode, "Setting", "name", m_currentAddon.Name);
                                if (bStatus)
                                {
                                    break;
                                }
                            }
                            if (bStatus)
                            {
                                ndLEV1 = xmlAPIDoc.SelectSingleNode(@"/Settings/CAT/MOD/LEV1");
                                foreach (XmlNode api in ndLEV1.ChildNodes)
                                {
                                    if (api.Attributes.GetNamedItem("name").InnerText == m_currentAddon.Name)
                                    {
                                        foreach (XmlNode val in ((isNewVersion) ? api : api.SelectSingleNode(@"./Default")).ChildNodes)
                                        {
                                            // Upgrade calls load no rows here; only the file scan
                                            // runs.
                                            if (val.Name == "Val" & !bIsNewVersion)
                                            {
                                                m_currentAddon.Addins.Add(new Addin(val.InnerText + ".dll"));
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    #endregion

                    #region Scripts
                    // Scripts use the same scan, with <NAME>_SCRIPT.XML and a Scripts LEV1.
                    fiXML = new FileInfo(sXMLImportPath);
                    di = fiXML.Directory;
                    ObservableCollection<string> arrAdditionalScriptXMLFiles = new ObservableCollection<string>();
                    foreach (FileInfo file in di.GetFiles("*.XML"))
                    {
                        if (!((file.Name).ToUpper().Contains(m_currentAddon.Name.ToUpper() + "_SCRIPT.XML")))
                        {
                            // check other XML files for additional entries
                            XmlDocument xmlAPIDoc = new XmlDocument();
                            xmlAPIDoc.Load(file.FullName);
                            foreach (XmlNode xmlNode in xmlAPIDoc.ChildNodes)
                            {
                                if (importXMLCheckNodeWithAttributeNameAndContentExists(xmlNode, "LEV1", "name", "Scripts"))
                                {
                                    foreach (XmlNode xmlQuantityNode in xmlNode.ChildNodes)
                                    {
                                        if (importXMLCheckNodeWithAttributeNameAndContentExists(xmlQuantityNode, "Setting", "name", m_currentAddon.Name))
                                        {
                                            arrAdditionalScriptXMLFiles.Add(file.Name);
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            XmlDocument xmlAPIDoc = new XmlDocument();
                            bool bStatus = false;
                            xmlAPIDoc.Load(file.FullName);
                            foreach (XmlNode xmlNode in xmlAPIDoc.ChildNodes)
                            {
                                bStatus = importXMLCheckNodeWithAttributeNameAndContentExists(xmlNode, "Setting", "name", m_currentAddon.Name);
                                if (bStatus)
                                {
                                    break;
                                }
                            }
                            if (bStatus)
                            {
                                ndLEV1 = xmlAPIDoc.SelectSingleNode(@"/Settings/CAT/MOD/LEV1");
                                foreach (XmlNode script in ndLEV1.ChildNodes)
                                {
                                    if (script.Attributes.GetNamedItem("name").InnerText == m_currentAddon.Name)
                                    {
                                        foreach (XmlNode val in ((isNewVersion) ? script : script.SelectSingleNode(@"./Default")).ChildNodes)
                                        {
                                            if (val.Name == "Val" & !bIsNewVersion)
                                            {
                                                // Every "BIN\" is removed, undoing the prefix
                                                // generateXML adds, e.g. "BIN\run.cs" gives
                                                // "run.cs".
                                                string sScriptFile = val.InnerText.Replace("BIN\\", "");
                                                m_currentAddon.Scripts.Add(new Script(sScriptFile));
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    #endregion

                    #region Toolbars
                    // Toolbars use the same scan, with <NAME>_TOOLBAR.XML and a Toolbars LEV1.
                    fiXML = new FileInfo(sXMLImportPath);
                    di = fiXML.Directory;
                    ObservableCollection<string> arrAdditionalToolbarXMLFiles = new ObservableCollection<string>();
                    foreach (FileInfo file in di.GetFiles("*.XML"))
                    {
                        if (!((file.Name).ToUpper().Contains(m_currentAddon.Name.ToUpper() + "_TOOLBAR.XML")))
                        {
                            // check other XML files for additional entries
                            XmlDocument xmlAPIDoc = new XmlDocument();
                            xmlAPIDoc.Load(file.FullName);
                            foreach (XmlNode xmlNode in xmlAPIDoc.ChildNodes)
                            {
                                if (importXMLCheckNodeWithAttributeNameAndContentExists(xmlNode, "LEV1", "name", "Toolbars"))
                                {
                                    foreach (XmlNode xmlQuantityNode in xmlNode.ChildNodes)
                                    {
                                        if (importXMLCheckNodeWithAttributeNameAndContentExists(xmlQuantityNode, "Setting", "name", m_currentAddon.Name))
                                        {
                                            arrAdditionalToolbarXMLFiles.Add(file.Name);
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            XmlDocument xmlAPIDoc = new XmlDocument();
                            bool bStatus = false;
                            xmlAPIDoc.Load(file.FullName);
                            foreach (XmlNode xmlNode in xmlAPIDoc.ChildNodes)
                            {
                                bStatus = importXMLCheckNodeWithAttributeNameAndContentExists(xmlNode, "Setting", "name", m_currentAddon.Name);
                                if (bStatus)
                                {
                                    break;
                                }
                            }
                            if (bStatus)
                            {
                                ndLEV1 = xmlAPIDoc.SelectSingleNode(@"/Settings/CAT/MOD/LEV1");
                                foreach (XmlNode toolbar in ndLEV1.ChildNodes)
                                {
                                    if (toolbar.Attributes.GetNamedItem("name").InnerText == m_currentAddon.Name)
                                    {
                                        foreach (XmlNode val in ((isNewVersion) ? toolbar : toolbar.SelectSingleNode(@"./Default")).ChildNodes)
                                        {
                                            if (val.Name == "Val" & !bIsNewVersion)
                                            {
                                                // Every "CFG\" is removed, undoing the prefix
                                                // generateXML adds, e.g. "CFG\main.xml" gives
                                                // "main.xml".
                                                string sToolbarFile = val.InnerText.Replace(@"CFG\", "");
                                                m_currentAddon.Toolbars.Add(new Toolbar(sToolbarFile));
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    #endregion

                    #region masterdata
                    // masterdata
                    // section from /USER/TrDMProject/Masterdata/Pathnames/<projectName>
                    XmlNodeList xmFindList = doc.SelectNodes(@"/Settings/CAT/MOD/LEV1/LEV2/LEV3");
                    // A LEV3 is read as project masterdata only when it is named after the addon
                    // and its parent is Pathnames. A known setting with at least one Val child
                    // checks its box. Only the boxes are restored, because generateXML rebuilds
                    // the values from Path, Name and the captions. This part runs in upgrade calls
                    // too.
                    for (int i = 0; i < xmFindList.Count; i++)
                    {
                        ndLEV1 = xmFindList.Item(i);

                        if (ndLEV1 != null)
                        {
                            if (ndLEV1.Attributes.GetNamedItem("name").InnerText == m_currentAddon.Name && ndLEV1.ParentNode.Attributes.GetNamedItem("name").InnerText == "Pathnames")
                            {
                                foreach (XmlNode setting in ndLEV1.ChildNodes)
                                {
                                    if (setting.Attributes.GetNamedItem("name").InnerText == "Projects")
                                    {
                                        foreach (XmlNode val in ((isNewVersion) ? setting : setting.SelectSingleNode(@"./Default")).ChildNodes)
                                        {
                                            if (val.Name == "Val")
                                            {
                                                checkBoxProjects.IsChecked = true;
                                            }
                                        }
                                    }
                                    if (setting.Attributes.GetNamedItem("name").InnerText == "Templates")
                                    {
                                        foreach (XmlNode val in ((isNewVersion) ? setting : setting.SelectSingleNode(@"./Default")).ChildNodes)
                                        {
                                            if (val.Name == "Val")
                                            {
                                                checkBoxTemplates.IsChecked = true;
                                            }
                                        }
                                    }
                                    if (setting.Attributes.GetNamedItem("name").InnerText == "Symbols")
                                    {
                                        foreach (XmlNode val in ((isNewVersion) ? setting : setting.SelectSingleNode(@"./Default")).ChildNodes)
                                        {
                                            if (val.Name == "Val")
                                            {
                                                checkBoxSymbols.IsChecked = true;
                                            }
                                        }
                                    }
                                    if (setting.Attributes.GetNamedItem("name").InnerText == "Forms")
                                    {
                                        foreach (XmlNode val in ((isNewVersion) ? setting : setting.SelectSingleNode(@"./Default")).ChildNodes)
                                        {
                                            if (val.Name == "Val")
                                            {
                                                checkBoxForms.IsChecked = true;
                                            }
                                        }
                                    }
                                    if (setting.Attributes.GetNamedItem("name").InnerText == "Frames")
                                    {
                                        foreach (XmlNode val in ((isNewVersion) ? setting : setting.SelectSingleNode(@"./Default")).ChildNodes)
                                        {
                                            if (val.Name == "Val")
                                            {
                                                checkBoxFrames.IsChecked = true;
                                            }
                                        }
                                    }
                                    if (setting.Attributes.GetNamedItem("name").InnerText == "FctDefs")
                                    {
                                        foreach (XmlNode val in ((isNewVersion) ? setting : setting.SelectSingleNode(@"./Default")).ChildNodes)
                                        {
                                            if (val.Name == "Val")
                                            {
                                                checkBoxFctDefs.IsChecked = true;
                                            }
                                        }
                                    }
                                    if (setting.Attributes.GetNamedItem("name").InnerText == "Macros")
                                    {
                                        foreach (XmlNode val in ((isNewVersion) ? setting : setting.SelectSingleNode(@"./Default")).ChildNodes)
                                        {
                                            if (val.Name == "Val")
                                            {
                                                checkBoxMacros.IsChecked = true;
                                            }
                                        }
                                    }
                                    if (setting.Attributes.GetNamedItem("name").InnerText == "Images")
                                    {
                                        foreach (XmlNode val in ((isNewVersion) ? setting : setting.SelectSingleNode(@"./Default")).ChildNodes)
                                        {
                                            if (val.Name == "Val")
                                            {
                                                checkBoxImages.IsChecked = true;
                                            }
                                        }
                                    }
                                    if (setting.Attributes.GetNamedItem("name").InnerText == "DXFDWG")
                                    {
                                        foreach (XmlNode val in ((isNewVersion) ? setting : setting.SelectSingleNode(@"./Default")).ChildNodes)
                                        {
                                            if (val.Name == "Val")
                                            {
                                                checkBoxDXFDWG.IsChecked = true;
                                            }
                                        }
                                    }
                                    if (setting.Attributes.GetNamedItem("name").InnerText == "Translations")
                                    {
                                        foreach (XmlNode val in ((isNewVersion) ? setting : setting.SelectSingleNode(@"./Default")).ChildNodes)
                                        {
                                            if (val.Name == "Val")
                                            {
                                                checkBoxTranslations.IsChecked = true;
                                            }
                                        }
                                    }
                                    if (setting.Attributes.GetNamedItem("name").InnerText == "Articles")
                                    {
                                        foreach (XmlNode val in ((isNewVersion) ? setting : setting.SelectSingleNode(@"./Default")).ChildNodes)
                                        {
                                            if (val.Name == "Val")
                                            {
                                                checkBoxArticles.IsChecked = true;
                                            }
                                        }
                                    }
                                    if (setting.Attributes.GetNamedItem("name").InnerText == "MechanicalModels")
                                    {
                                        foreach (XmlNode val in ((isNewVersion) ? setting : setting.SelectSingleNode(@"./Default")).ChildNodes)
                                        {
                                            if (val.Name == "Val")
                                            {
                                                checkBoxMechanicalModels.IsChecked = true;
                                            }
                                        }
                                    }
                                }
                            }


                        }

                    }


                    // /USER/SYSTEM/Pathnames/<projectName>
                    xmFindList = doc.SelectNodes(@"/Settings/CAT/MOD/LEV1/LEV2");
                    // SYSTEM paths are matched the same way at LEV2. The Pathnames parent check
                    // excludes the Basedata LEV2, which also carries the addon name.
                    for (int i = 0; i < xmFindList.Count; i++)
                    {
                        ndLEV1 = xmFindList.Item(i);

                        if (ndLEV1 != null)
                        {
                            if (ndLEV1.Attributes.GetNamedItem("name").InnerText == m_currentAddon.Name && ndLEV1.ParentNode.Attributes.GetNamedItem("name").InnerText == "Pathnames")
                            {
                                foreach (XmlNode setting in ndLEV1.ChildNodes)
                                {
                                    if (setting.Attributes.GetNamedItem("name").InnerText == "Scripts")
                                    {
                                        foreach (XmlNode val in ((isNewVersion) ? setting : setting.SelectSingleNode(@"./Default")).ChildNodes)
                                        {
                                            if (val.Name == "Val")
                                            {
                                                checkBoxScripts.IsChecked = true;
                                            }
                                        }
                                    }
                                    if (setting.Attributes.GetNamedItem("name").InnerText == "ExternalDocuments")
                                    {
                                        foreach (XmlNode val in ((isNewVersion) ? setting : setting.SelectSingleNode(@"./Default")).ChildNodes)
                                        {
                                            if (val.Name == "Val")
                                            {
                                                checkBoxExternalDocuments.IsChecked = true;
                                            }
                                        }
                                    }
                                    if (setting.Attributes.GetNamedItem("name").InnerText == "Scheme")
                                    {
                                        foreach (XmlNode val in ((isNewVersion) ? setting : setting.SelectSingleNode(@"./Default")).ChildNodes)
                                        {
                                            if (val.Name == "Val")
                                            {
                                                checkBoxScheme.IsChecked = true;
                                            }
                                        }
                                    }
                                    if (setting.Attributes.GetNamedItem("name").InnerText == "XML")
                                    {
                                        foreach (XmlNode val in ((isNewVersion) ? setting : setting.SelectSingleNode(@"./Default")).ChildNodes)
                                        {
                                            if (val.Name == "Val")
                                            {
                                                checkBoxXML.IsChecked = true;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }



                    // /USER/PPEDb/<projectName>
                    xmFindList = doc.SelectNodes(@"/Settings/CAT/MOD/LEV1");
                    // PPE folders are matched at LEV1. Requiring a PPEDb parent excludes the
                    // STATION/SYSTEM LEV1, which has the same name.
                    for (int i = 0; i < xmFindList.Count; i++)
                    {
                        ndLEV1 = xmFindList.Item(i);

                        if (ndLEV1 != null)
                        {
                            if (ndLEV1.Attributes.GetNamedItem("name").InnerText == m_currentAddon.Name && ndLEV1.ParentNode.Attributes.GetNamedItem("name").InnerText == "PPEDb")
                            {
                                foreach (XmlNode setting in ndLEV1.ChildNodes)
                                {
                                    if (setting.Attributes.GetNamedItem("name").InnerText == "FolderMD")
                                    {
                                        foreach (XmlNode val in ((isNewVersion) ? setting : setting.SelectSingleNode(@"./Default")).ChildNodes)
                                        {
                                            if (val.Name == "Val")
                                            {
                                                checkBoxPPEMasterdata.IsChecked = true;
                                            }
                                        }
                                    }
                                    if (setting.Attributes.GetNamedItem("name").InnerText == "FolderLists")
                                    {
                                        foreach (XmlNode val in ((isNewVersion) ? setting : setting.SelectSingleNode(@"./Default")).ChildNodes)
                                        {
                                            if (val.Name == "Val")
                                            {
                                                checkBoxPPELists.IsChecked = true;
                                            }
                                        }
                                    }
                                    if (setting.Attributes.GetNamedItem("name").InnerText == "FolderForms")
                                    {
                                        foreach (XmlNode val in ((isNewVersion) ? setting : setting.SelectSingleNode(@"./Default")).ChildNodes)
                                        {
                                            if (val.Name == "Val")
                                            {
                                                checkBoxPPEForms.IsChecked = true;
                                            }
                                        }
                                    }
                                    if (setting.Attributes.GetNamedItem("name").InnerText == "FolderDWG")
                                    {
                                        foreach (XmlNode val in ((isNewVersion) ? setting : setting.SelectSingleNode(@"./Default")).ChildNodes)
                                        {
                                            if (val.Name == "Val")
                                            {
                                                checkBoxPPEDWG.IsChecked = true;
                                            }
                                        }
                                    }
                                    if (setting.Attributes.GetNamedItem("name").InnerText == "FolderMacros")
                                    {
                                        foreach (XmlNode val in ((isNewVersion) ? setting : setting.SelectSingleNode(@"./Default")).ChildNodes)
                                        {
                                            if (val.Name == "Val")
                                            {
                                                checkBoxPPEMacros.IsChecked = true;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    #endregion


                    // check for superfluous XML files
                    if (arrAdditionalAPIXMLFiles.Count > 0 || arrAdditionalScriptXMLFiles.Count > 0 || arrAdditionalToolbarXMLFiles.Count > 0)
                    {

                        // Lists the extra files one per line after the Open_InvalidExtraData text:
                        // API files first, then script files, then toolbar files. A file found by
                        // more than one scan appears once per scan. The import itself still
                        // completes.
                        StringBuilder sb = new StringBuilder();
                        foreach (string s in arrAdditionalAPIXMLFiles)
                        {
                            sb.AppendFormat("{0}\n", s);
                        }

                        foreach (string s in arrAdditionalScriptXMLFiles)
                        {
                            sb.AppendFormat("{0}\n", s);
                        }

                        foreach (string s in arrAdditionalToolbarXMLFiles)
                        {
                            sb.AppendFormat("{0}\n", s);
                        }

                        string msg = string.Empty;
                        string title = string.Empty;
                        msg = ((string)this.FindResource("Open_InvalidExtraData")).Replace("$FILENAME", sXMLImportPath) + "\n" + sb.ToString();
                        title = (string)this.FindResource("Open_InvalidExtraDataTitle");
                        MsgBox.Show(msg, title, MessageBoxButtons.OK);
                    }

                    // A dotted name such as "My.Addon" becomes "My_Addon" only in the form. The
                    // files on disk keep the old name until the addon is saved.
                    if (bReplaceDots)
                    {
                        m_currentAddon.Name = m_currentAddon.Name.Replace(".", "_");
                    }
                }
                else
                {
                    // When no ApplicationModifier is found, the message is shown and the already
                    // cleared form stays empty.
                    string msg = string.Empty;
                    string title = string.Empty;
                    msg = ((string)this.FindResource("Open_InvalidFile")).Replace("$FILENAME", sXMLImportPath);
                    title = (string)this.FindResource("Open_InvalidFileTitle");
                    MsgBox.Show(msg, title, MessageBoxButtons.OK);
                }
            }
            // Runs on every path that didn't return early, the invalid-file case included. The
            // bindings are pushed, and the versions border shows whether any version was loaded.
            // The form is marked clean and imported, so the next save overwrites these files
            // without asking.
            textBoxPath.GetBindingExpression(TextBox.TextProperty).UpdateSource();
            textBoxName.GetBindingExpression(TextBox.TextProperty).UpdateSource();
            textBoxVersion.GetBindingExpression(TextBox.TextProperty).UpdateSource();

            if (m_currentAddon.AllowedVersions.Count > 0)
            {
                borderVersions.BorderBrush = new SolidColorBrush(Colors.Silver);
            }
            else
            {
                borderVersions.BorderBrush = new SolidColorBrush(Colors.Red);
            }

            m_dataChanged = false;
            m_bXmlImported = true;
        }

        /// <summary>
        /// Depth-first search strictly below oXmlNode for an element named sNodeName with an
        /// attribute sAttributeName whose text equals sAttributeValue, all compared with case. A
        /// child that has children is searched before the child itself is tested, and the first hit
        /// ends the search at every level. For example, a Setting name="ApplicationModifier" inside
        /// CAT/MOD returns true when the search is called on the Settings element.
        /// </summary>
        private bool importXMLCheckNodeWithAttributeNameAndContentExists(XmlNode oXmlNode, string sNodeName, string sAttributeName, string sAttributeValue)
        {
            bool bIsOk = false;
            foreach (XmlNode oXmlChildNode in oXmlNode.ChildNodes)
            {
                if (oXmlChildNode.ChildNodes.Count > 0)
                {
                    bIsOk = importXMLCheckNodeWithAttributeNameAndContentExists(oXmlChildNode, sNodeName, sAttributeName, sAttributeValue);
                    if (bIsOk == true)
                    {
                        break;
                    }
                }
                if (oXmlChildNode.Name == sNodeName)
                {
                    foreach (XmlAttribute oAttribute in oXmlChildNode.Attributes)
                    {
                        if (oAttribute.Name == sAttributeName & oAttribute.InnerText == sAttributeValue)
                        {
                            bIsOk = true;
                            break;
                        }
                    }
                    if (bIsOk == true)
                    {
                        break;
                    }
                }
            }
            return bIsOk;
        }

        /// <summary>
        /// Same depth-first search as above, but any value of sAttributeName counts, so only the
        /// element and attribute names must match.
        /// </summary>
        private bool importXMLCheckNodeWithAttributeNameExists(XmlNode oXmlNode, string sNodeName, string sAttributeName)
        {
            bool bIsOk = false;
            foreach (XmlNode oXmlChildNode in oXmlNode.ChildNodes)
            {
                if (oXmlChildNode.ChildNodes.Count > 0)
                {
                    bIsOk = importXMLCheckNodeWithAttributeNameExists(oXmlChildNode, sNodeName, sAttributeName);
                    if (bIsOk == true)
                    {
                        break;
                    }
                }
                if (oXmlChildNode.Name == sNodeName)
                {
                    foreach (XmlAttribute oAttribute in oXmlChildNode.Attributes)
                    {
                        if (oAttribute.Name == sAttributeName)
                        {
                            bIsOk = true;
                            break;
                        }
                    }
                    if (bIsOk == true)
                    {
                        break;
                    }
                }
            }
            return bIsOk;
        }
        #endregion

        #region find and replace method
        /// <summary>
        /// Batch tool that finds every install.xml in the subfolders of a chosen folder and takes
        /// the folder above each CFG folder as the addon name. After confirmation, dots in those
        /// names are changed to underscores inside install.xml, then in the Setting name and file
        /// name of each companion file, and finally in the addon folder name. Its messages are
        /// fixed German texts, not resources.
        /// </summary>
        private void removeDotsFromNames()
        {
            string sFolder = string.Empty;
            string sTempPath = string.Empty;

            sTempPath = Path.GetTempPath();
            sFolder = getOpenFolder(sTempPath, string.Empty);

            if (sFolder != string.Empty)
            {
                ArrayList installXMLs = new ArrayList();

                ArrayList affectedNames = new ArrayList();
                ArrayList oldInstallName = new ArrayList();
                ArrayList oldAPIName = new ArrayList();
                ArrayList oldScriptName = new ArrayList();
                ArrayList oldToolbarName = new ArrayList();

                searchDirectory(sFolder, @"install.xml", true, installXMLs);


                foreach (string installXML in installXMLs)
                {
                    string oldName = string.Empty;
                    // For example, "C:\Root\My.Addon\CFG\install.xml" loses "\CFG\install.xml" to
                    // give "C:\Root\My.Addon", and the part after the last backslash, "My.Addon",
                    // is the name.
                    oldName = installXML.Replace(@"\CFG\install.xml", string.Empty);
                    oldName = oldName.Substring(oldName.LastIndexOf('\\') + 1);

                    if (oldName.Contains("."))
                    {
                        affectedNames.Add(oldName.Replace(@"\", string.Empty));
                        oldInstallName.Add(installXML);
                        // Companion files are expected beside install.xml: "...\CFG\install.xml"
                        // becomes "...\CFG\My.Addon_API.xml", and the same is done for _SCRIPT and
                        // _TOOLBAR.
                        oldAPIName.Add(installXML.Replace(@"\install.xml", @"\" + oldName + "_API.xml"));
                        oldScriptName.Add(installXML.Replace(@"\install.xml", @"\" + oldName + "_SCRIPT.xml"));
                        oldToolbarName.Add(installXML.Replace(@"\install.xml", @"\" + oldName + "_TOOLBAR.xml"));
                    }
                }

                // When no dotted name is found, a success message ends the tool without changing
                // anything.
                if (affectedNames.Count == 0)
                {
                    string msg = string.Empty;
                    string title = string.Empty;
                    msg = "GRATULATION !\nKeine ungültigen AddOn-Namen im Pfad " + sFolder + "\nvorhanden.";
                    title = "Prüfung OK !";
                    MsgBox.Show(msg, title);
                    return;
                }

                string message = string.Empty;
                string caption = string.Empty;
                message = "Sollen die ungültigen AddOn-Namen von '" + oldInstallName.Count.ToString() + "' AddOn(s) im Pfad\n'" + sFolder + "'\nangepasst werden ?" + "\n\nACHTUNG:\nAktion kann nicht rückgängig gemacht werden !";
                caption = "Anpassung der AddOn-Namen ?";
                // The prompt states how many addons are affected; only Yes changes any files.
                if (MsgBox.Show(message, caption, MessageBoxButtons.YesNo) == System.Windows.Forms.DialogResult.Yes)
                {
                    try
                    {
                        // search and replace affected files
                        for (int i = 0; i < oldInstallName.Count; i++)
                        {
                            // Every occurrence of the dotted name in install.xml is replaced,
                            // wherever it appears. In the API, script and toolbar files only the
                            // Setting name attribute is changed.
                            replaceInFile(oldInstallName[i].ToString(), affectedNames[i].ToString(), affectedNames[i].ToString().Replace(".", "_"));


                            // rename other files to new names
                            FileInfo fiXML = new FileInfo(oldAPIName[i].ToString());
                            // An existing API file gets its Setting name attribute rewritten and
                            // is then moved to the underscored file name in the same CFG folder.
                            // The target is built from the chosen folder plus the dotted name, so
                            // the addon folder must sit directly under the chosen folder. The
                            // folders themselves are renamed only after all the files are done.
                            if (fiXML.Exists == true)
                            {
                                replaceInFile(oldAPIName[i].ToString(), "<Setting name=\"" + affectedNames[i].ToString() + "\"", "<Setting name=\"" + affectedNames[i].ToString().Replace(".", "_") + "\"");
                                fiXML.MoveTo(sFolder + @"\" + affectedNames[i].ToString() + @"\CFG\" + affectedNames[i].ToString().Replace(".", "_") + @"_API.xml");
                            }
                            fiXML = null;

                            fiXML = new FileInfo(oldScriptName[i].ToString());
                            if (fiXML.Exists == true)
                            {
                                replaceInFile(oldScriptName[i].ToString(), "<Setting name=\"" + affectedNames[i].ToString() + "\"", "<Setting name=\"" + affectedNames[i].ToString().Replace(".", "_") + "\"");
                                fiXML.MoveTo(sFolder + @"\" + affectedNames[i].ToString() + @"\CFG\" + affectedNames[i].ToString().Replace(".", "_") + @"_SCRIPT.xml");
                            }
                            fiXML = null;

                            fiXML = new FileInfo(oldToolbarName[i].ToString());
                            if (fiXML.Exists == true)
                            {
                                replaceInFile(oldToolbarName[i].ToString(), "<Setting name=\"" + affectedNames[i].ToString() + "\"", "<Setting name=\"" + affectedNames[i].ToString().Replace(".", "_") + "\"");
                                fiXML.MoveTo(sFolder + @"\" + affectedNames[i].ToString() + @"\CFG\" + affectedNames[i].ToString().Replace(".", "_") + @"_TOOLBAR.xml");
                            }
                            fiXML = null;


                        }
                        // move affected folders to new path
                        foreach (string affectedName in affectedNames)
                        {
                            // Each dotted addon folder directly under the chosen folder is
                            // renamed, e.g. ...\My.Addon to ...\My_Addon. A folder that isn't
                            // there is skipped.
                            string oldPath = sFolder + @"\" + affectedName;
                            string newPath = sFolder + @"\" + affectedName.Replace(".", "_");
                            DirectoryInfo diNew = new DirectoryInfo(oldPath);
                            if (diNew.Exists == true)
                            {
                                diNew.MoveTo(newPath);
                                diNew = null;

                            }
                        }
                    }
                    // Catch block.  Catch exception of type IOException.
                    catch (System.IO.IOException e)
                    {
                        MsgBox.Show(e.Message);
                        return;
                    }

                    message = string.Empty;
                    caption = string.Empty;
                    message = "Anpassung der AddOn-Namen im Pfad\n'" + sFolder + "\nabgeschlossen !";
                    caption = "Anpassung beendet";
                    MsgBox.Show(message, caption);
                }
            }
            return;
        }

        /// <summary>
        /// Adds the matches from every subfolder of sDir to arrLst, not counting sDir itself.
        /// Errors such as access denied are shown in a message box and stop the search of that
        /// branch.
        /// </summary>
        private void searchDirectory(string sDir, string pattern, bool recursive, ArrayList arrLst)
        {
            // If one folder fails, the loop at that level stops; matches found before the failure
            // stay in arrLst.
            try
            {
                foreach (string d in Directory.GetDirectories(sDir))
                {

                    foreach (string f in Directory.GetFiles(d, pattern))
                    {
                        arrLst.Add(f);
                    }

                    if (recursive)
                    {
                        searchDirectory(d, pattern, recursive, arrLst);
                    }
                }
            }
            catch (Exception excpt)
            {
                MsgBox.Show(excpt.Message);
            }
        }

        /// <summary>
        /// Reads the whole file, replaces every literal occurrence of searchText with replaceText
        /// and writes the text back, even if nothing matched. Regex.Escape makes the pattern
        /// literal. Doubling "$" keeps the replacement literal, since "$" starts a substitution in
        /// Regex.Replace. For example, replacing "a.b" with "a$b" matches only "a.b" and writes
        /// "a$b".
        /// </summary>
        private void replaceInFile(string filePath, string searchText, string replaceText)
        {
            StreamReader reader = new StreamReader(filePath);
            string content = reader.ReadToEnd();
            reader.Close();

            content = Regex.Replace(content, Regex.Escape(searchText), replaceText.Replace("$", "$$"));

            StreamWriter writer = new StreamWriter(filePath);
            writer.Write(content);
            writer.Close();
        }

        /// <summary>
        /// Batch tool that appends a version typed by the user to the allowed versions of every
        /// install.xml in the subfolders of a chosen folder. It calls importXML once per file with
        /// that version.
        /// </summary>
        private void upgradeAllowedVersion()
        {
            string sFolder = string.Empty;
            string sTempPath = string.Empty;

            sTempPath = Path.GetTempPath();
            sFolder = getOpenFolder(sTempPath, string.Empty);

            if (sFolder != string.Empty)
            {
                ArrayList installXMLs = new ArrayList();
                searchDirectory(sFolder, @"install.xml", true, installXMLs);

                if (installXMLs.Count == 0)
                {
                    string msg = string.Empty;
                    string title = string.Empty;
                    msg = "Keine 'install.xml' im Pfad " + sFolder + " vorhanden.";
                    title = "Keine XML-Datei(en)";
                    MsgBox.Show(msg, title);
                    return;
                }

                string sNewVersion;
                bool bIsOk = false;
                // The input must split into exactly three dot-separated parts, e.g. "2.7.3";
                // anything else re-prompts. An empty answer, which the input box also returns on
                // Cancel, ends the tool.
                do
                {
                    sNewVersion = getNewVersionNumber();

                    if (sNewVersion != string.Empty)
                    {
                        string[] arrVersionNoParts = sNewVersion.Split('.');
                        if (arrVersionNoParts.Length != 3)
                        {
                            string msg = string.Empty;
                            string title = string.Empty;
                            msg = "Keine gültige EPLAN-Versionsnummer !\n(Bitte im Format 'x.y.zz' eingeben)";
                            title = "Fehlerhafte Versionnummer";
                            MsgBox.Show(msg, title);
                        }
                        else
                        {
                            bIsOk = true;
                        }
                    }
                    else
                    {
                        string msg = string.Empty;
                        string title = string.Empty;
                        msg = "Keine EPLAN-Versionsnummer eingegeben! Vorgang wird abgebrochen";
                        title = "Keine Versionnummer";
                        MsgBox.Show(msg, title);
                        return;
                    }
                }
                while (bIsOk != true);

                // Each import clears the form. If the user keeps unsaved changes, no file is
                // touched and none is reported as adapted.
                if (!clear())
                {
                    return;
                }

                // Each importXML call loads one file into the form and writes the new version back
                // to that file. The final message counts every file found, whether or not its
                // lists needed the version.
                for (int i = 0; i < installXMLs.Count; i++)
                {
                    importXML(installXMLs[i].ToString(), sNewVersion);
                }

                string message = string.Empty;
                string caption = string.Empty;
                message = "Es wurden " + Convert.ToString(installXMLs.Count) + " 'install.xml' im Pfad " + sFolder + " angepasst.";
                caption = @"AddOn's auf Version '" + sNewVersion + "' aktualisiert...";
                MsgBox.Show(message, caption, MessageBoxButtons.OK);
            }
        }

        /// <summary>
        /// Asks for the version in the Visual Basic input box with an empty default; -1 for both
        /// positions centres the box. Returns the typed text, or empty on Cancel.
        /// </summary>
        private static string getNewVersionNumber()
        {
            string sVersionNo = string.Empty;
            string sVersionTitle = string.Empty;

            string sVersionMessage = "Bitte geben Sie die neue EPLAN-Versionsnummer ein:";
            sVersionTitle = "Aktualisiere EPLAN-Versionsnummer";
            sVersionNo = Microsoft.VisualBasic.Interaction.InputBox(sVersionMessage, sVersionTitle, "", -1, -1);

            return sVersionNo;
        }

        /// <summary>
        /// Batch tool that, after confirmation, adds one to the last part of
        /// STATION/SYSTEM/&lt;Name&gt;/Version in every install.xml in the subfolders of a chosen
        /// folder. The name comes from the folder path, as in removeDotsFromNames. For example,
        /// "1.0.9" becomes "1.0.10". Values without exactly three parts, and missing settings, are
        /// left unchanged.
        /// </summary>
        private void incrementVersionNumbers()
        {
            string sFolder = string.Empty;
            string sTempPath = string.Empty;

            sTempPath = Path.GetTempPath();
            sFolder = getOpenFolder(sTempPath, string.Empty);

            if (sFolder != string.Empty)
            {
                ArrayList installXMLs = new ArrayList();

                ArrayList affectedNames = new ArrayList();
                ArrayList oldInstallName = new ArrayList();
                ArrayList oldAPIName = new ArrayList();
                ArrayList oldScriptName = new ArrayList();

                searchDirectory(sFolder, @"install.xml", true, installXMLs);

                // Unlike removeDotsFromNames, every file found is processed, whether its name has
                // a dot or not.
                foreach (string installXML in installXMLs)
                {
                    string oldName = string.Empty;
                    oldName = installXML.Replace(@"\CFG\install.xml", string.Empty);
                    oldName = oldName.Substring(oldName.LastIndexOf('\\') + 1);

                    affectedNames.Add(oldName.Replace(@"\", string.Empty));
                    oldInstallName.Add(installXML);
                    oldAPIName.Add(installXML.Replace(@"\install.xml", oldName + "_API.xml"));
                    oldScriptName.Add(installXML.Replace(@"\install.xml", oldName + "_SCRIPT.xml"));
                }

                if (affectedNames.Count == 0)
                {
                    string msg = string.Empty;
                    string title = string.Empty;
                    msg = "Es wurden keine install.xml-Dateien im Pfad " + sFolder + "\ngefunden.";
                    title = "Hinweis";
                    MsgBox.Show(msg, title, MessageBoxButtons.OK);
                    return;
                }

                string message = string.Empty;
                string caption = string.Empty;
                message = "Sollen AddOn-Versionsnnummern im Setting\nSTATION.SYSTEM.<AddOn-Name>.Version\ninkrementiert werden ?\n\nHINWEIS:\n" + oldInstallName.Count.ToString() + " AddOn(s) im Pfad\n'" + sFolder + "'\ngefunden.\n\nACHTUNG:\nAktion kann nicht rückgängig gemacht werden !";
                caption = "Anpassung der Pfades in 'install.xml' Dateien ?";
                if (MsgBox.Show(message, caption, MessageBoxButtons.YesNo) == System.Windows.Forms.DialogResult.Yes)
                {
                    try
                    {
                        // search and replace affected files
                        for (int i = 0; i < oldInstallName.Count; i++)
                        {
                            // The XPath addresses the addon's LEV1 by the folder-derived name,
                            // with case-sensitive element and attribute names. getXMLData and
                            // setXMLData append Val or Default/Val to it, according to the file's
                            // format.
                            string XMLElement = @"Settings/CAT[@name='STATION']/MOD[@name='SYSTEM']/LEV1[@name='" + affectedNames[i].ToString() + @"']/Setting[@name='Version']";

                            string sVersionNo = string.Empty;
                            sVersionNo = getXMLData(oldInstallName[i].ToString(), XMLElement);
                            if (sVersionNo != string.Empty)
                            {
                                string[] arrVersionNoParts = sVersionNo.Split('.');
                                if (arrVersionNoParts.Length == 3)
                                {
                                    // The last part is parsed as an unsigned number and then
                                    // incremented, so leading zeros are lost: "1.0.09" becomes
                                    // "1.0.10".
                                    uint a = Convert.ToUInt32(arrVersionNoParts[2]);
                                    a++;
                                    string sNewVersion = arrVersionNoParts[0] + "." + arrVersionNoParts[1] + "." + a.ToString();
                                    setXMLData(oldInstallName[i].ToString(), XMLElement, sNewVersion);
                                }
                            }
                        }
                    }
                    // Catch block.  Catch exception of type IOException.
                    catch (System.IO.IOException e)
                    {
                        MsgBox.Show(e.Message);
                        return;
                    }

                    message = string.Empty;
                    caption = string.Empty;
                    message = "Anpassung der Versionsnummern in install.xml Dateien im Pfad\n'" + sFolder + "\nabgeschlossen !";
                    caption = "Anpassung beendet";
                    MsgBox.Show(message, caption);
                }
            }
            return;
        }

        /// <summary>
        /// Loads the file, appends /Val for format 2 or /Default/Val otherwise to XMLElement, sets
        /// the first matching node's text and saves. A missing node shows a message naming the
        /// XPath and leaves the file untouched. IO errors are shown, not thrown. The XPath is
        /// relative and evaluated from the document, so a path starting at Settings reaches the
        /// root element.
        /// </summary>
        public static void setXMLData(string XMLFileName, string XMLElement, string sNewValue)
        {
            XmlDocument xmlConnectionsDoc = new XmlDocument();

            try
            {
                xmlConnectionsDoc.Load(XMLFileName);

                string multiVal = @"Default/Val";
                XmlNode ndSettinngs = xmlConnectionsDoc.SelectSingleNode(@"/Settings");
                if (ndSettinngs.Attributes != null && ndSettinngs.Attributes["format"] != null && ndSettinngs.Attributes["format"].InnerText == "2") { multiVal = @"Val"; }

                XMLElement = XMLElement + @"/" + multiVal;
                XmlNode ndFindNode = xmlConnectionsDoc.SelectSingleNode(XMLElement);

                if (ndFindNode != null)
                {
                    ndFindNode.InnerText = sNewValue;
                    xmlConnectionsDoc.Save(XMLFileName);
                }
                else
                {
                    MsgBox.Show("Der Knoten:\n" + XMLElement + "\nkonnte nicht in der Datei '" +
                        XMLFileName + "'\n gefunden werden !\n\nHINWEIS: Groß- / Kleinschreibung korrekt ?", "Fehler", MessageBoxButtons.OK);
                }
            }
            catch (System.IO.IOException e)
            {
                MsgBox.Show(e.Message);
            }
        }

        /// <summary>
        /// Same lookup as setXMLData, but it returns the node's text. A missing node or an IO error
        /// shows a message and returns string.Empty, which callers take to mean there is nothing to
        /// change.
        /// </summary>
        public static string getXMLData(string XMLFileName, string XMLElement)
        {
            XmlDocument xmlConnectionsDoc = new XmlDocument();
            try
            {
                xmlConnectionsDoc.Load(XMLFileName);

                string multiVal = @"Default/Val";
                XmlNode ndSettinngs = xmlConnectionsDoc.SelectSingleNode(@"/Settings");
                if (ndSettinngs.Attributes != null && ndSettinngs.Attributes["format"] != null && ndSettinngs.Attributes["format"].InnerText == "2") { multiVal = @"Val"; }

                XMLElement = XMLElement + @"/" + multiVal;
                XmlNode ndFindNode = xmlConnectionsDoc.SelectSingleNode(XMLElement);

                if (ndFindNode != null)
                {
                    return ndFindNode.InnerText;
                }
                else
                {
                    MsgBox.Show("Der Knoten:\n" + XMLElement + "\nkonnte nicht in der Datei '" +
                        XMLFileName + "'\n gefunden werden !\n\nHINWEIS: Groß- / Kleinschreibung korrekt ?", "Fehler", MessageBoxButtons.OK);
                    return string.Empty;
                }
            }
            catch (System.IO.IOException e)
            {
                MsgBox.Show(e.Message);
                return string.Empty;
            }
        }

        /// <summary>
        /// Batch tool that, after confirmation, sets STATION/SYSTEM/&lt;Name&gt;/XMLPath in every
        /// install.xml in the subfolders of a chosen folder to the folder that file is in. For
        /// example, "C:\Root\MyAddon\CFG\install.xml" stores "C:\Root\MyAddon\CFG\", which
        /// importXML accepts as ending at the CFG folder.
        /// </summary>
        private void updatePaths()
        {
            string sFolder = string.Empty;
            string sTempPath = string.Empty;

            sTempPath = Path.GetTempPath();
            sFolder = getOpenFolder(sTempPath, string.Empty);

            if (sFolder != string.Empty)
            {
                ArrayList installXMLs = new ArrayList();

                ArrayList affectedNames = new ArrayList();
                ArrayList oldInstallName = new ArrayList();
                ArrayList oldAPIName = new ArrayList();
                ArrayList oldScriptName = new ArrayList();

                searchDirectory(sFolder, @"install.xml", true, installXMLs);


                // As in incrementVersionNumbers, every file found is used, and its name is the
                // folder above CFG.
                foreach (string installXML in installXMLs)
                {
                    string oldName = string.Empty;
                    oldName = installXML.Replace(@"\CFG\install.xml", string.Empty);
                    oldName = oldName.Substring(oldName.LastIndexOf('\\') + 1);

                    affectedNames.Add(oldName.Replace(@"\", string.Empty));
                    oldInstallName.Add(installXML);
                    oldAPIName.Add(installXML.Replace(@"\install.xml", oldName + "_API.xml"));
                    oldScriptName.Add(installXML.Replace(@"\install.xml", oldName + "_SCRIPT.xml"));
                }

                if (affectedNames.Count == 0)
                {
                    string msg = string.Empty;
                    string title = string.Empty;
                    msg = "Es wurden keine install.xml-Dateien im Pfad " + sFolder + "\ngefunden.";
                    title = "Hinweis";
                    MsgBox.Show(msg, title, MessageBoxButtons.OK);
                    return;
                }

                string message = string.Empty;
                string caption = string.Empty;
                message = "Sollen Pfadangaben im Setting\nSTATION.SYSTEM.<AddOn-Name>.XMLPath\nauf den aktuelen Speicherort der 'install.xml' angepasst werden ?\n\nHINWEIS:\n" + oldInstallName.Count.ToString() + " AddOn(s) im Pfad\n'" + sFolder + "'\ngefunden.\n\nACHTUNG:\nAktion kann nicht rückgängig gemacht werden !";
                caption = "Anpassung der Pfades in 'install.xml' Dateien ?";
                if (MsgBox.Show(message, caption, MessageBoxButtons.YesNo) == System.Windows.Forms.DialogResult.Yes)
                {
                    try
                    {
                        // search and replace affected files
                        for (int i = 0; i < oldInstallName.Count; i++)
                        {
                            // If a file's LEV1 name differs from its folder name, setXMLData does
                            // not find the setting, shows a message and leaves that file as it is,
                            // and the run goes on.
                            string XMLElement = @"Settings/CAT[@name='STATION']/MOD[@name='SYSTEM']/LEV1[@name='" + affectedNames[i].ToString() + @"']/Setting[@name='XMLPath']";
                            setXMLData(oldInstallName[i].ToString(), XMLElement, oldInstallName[i].ToString().Replace("install.xml", string.Empty));
                        }
                    }
                    // Catch block.  Catch exception of type IOException.
                    catch (System.IO.IOException e)
                    {
                        MsgBox.Show(e.Message);
                        return;
                    }

                    message = string.Empty;
                    caption = string.Empty;
                    message = "Anpassung der Speicherorte in install.xml Dateien im Pfad\n'" + sFolder + "\nabgeschlossen !";
                    caption = "Anpassung beendet";
                    MsgBox.Show(message, caption);
                }
            }
            return;
        }
        #endregion

        #endregion

    }
}
