/*
 * Sets up the application object, keeps the command-line arguments and switches the UI language at
 * run time. The language lives in two places: the static Culture and one merged localization
 * resource dictionary, which SetLanguageResourceDictionary swaps in place. SwitchLanguage updates
 * both and then raises LanguageChangedEvent.
 */
using System;
using System.CodeDom.Compiler;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Windows;

namespace EplAddonUtility
{
    public partial class App : Application
    {
        public static App Instance;
        static public string[] Args;
        public static CultureInfo Culture;

        /// <summary>
        /// The app starts in en-US. Only the resource dictionary is loaded here; the thread
        /// cultures are left unchanged.
        /// </summary>
        public App()
        {
            EplAddonUtility.App.Instance = this;
            Culture = CultureInfo.GetCultureInfoByIetfLanguageTag("en-US");
            SetLanguageResourceDictionary(GetLocXAMLFilePath(Culture.Name));
        }

        private void Application_Startup(object sender, StartupEventArgs e)
        {
            // Args stays null when the program starts without arguments.
            if (e.Args.Length != 0)
            {
                EplAddonUtility.App.Args = e.Args;
            }
        }

        public void SwitchLanguage(string inFiveCharLang)
        {
            if (App.Culture.Name.Equals(inFiveCharLang))
            {
                return;
            }
            // An unknown culture name makes the CultureInfo constructor throw before any state is
            // changed.
            App.Culture = new CultureInfo(inFiveCharLang);
            Thread.CurrentThread.CurrentCulture = App.Culture;
            Thread.CurrentThread.CurrentUICulture = App.Culture;

            SetLanguageResourceDictionary(GetLocXAMLFilePath(inFiveCharLang));

            // The event is raised last, so handlers already see the new culture and resources.
            if (this.LanguageChangedEvent != null)
                this.LanguageChangedEvent(this, new System.EventArgs());
        }

        public event System.EventHandler LanguageChangedEvent;

        private static Uri GetLocXAMLFilePath(string inFiveCharLang)
        {
            // For de-DE this gives the relative URI ..\Resources\Dictionary_de-DE.xaml.
            string file_name = "Dictionary_" + inFiveCharLang + ".xaml";
            return new Uri(@"..\Resources\" + file_name, UriKind.Relative);
        }

        private void SetLanguageResourceDictionary(Uri inFile)
        {
            ResourceDictionary dict = new ResourceDictionary();
            dict.Source = inFile;

            // Finds the first merged dictionary whose ResourceDictionaryName entry starts with
            // Loc- and replaces it at the same index, which keeps its lookup precedence. If the
            // loaded file lacks such an entry, the next switch appends another dictionary instead
            // of replacing this one.
            int removalIndex = -1;
            for (int i = 0; i < App.Current.Resources.MergedDictionaries.Count; i++)
            {
                ResourceDictionary x = App.Current.Resources.MergedDictionaries[i];
                if (x.Contains("ResourceDictionaryName")
                    && x["ResourceDictionaryName"].ToString().StartsWith("Loc-"))
                {
                    removalIndex = i;
                    break;
                }
            }

            if (removalIndex == -1)
            {
                this.Resources.MergedDictionaries.Add(dict);
            }
            else
            {
                this.Resources.MergedDictionaries[removalIndex] = dict;
            }
        }
    }
}
