/*
 * Holds the editable settings of one add-on for WPF data binding: a name, a base path, a version,
 * and four observable lists of allowed versions and of add-in, script and toolbar file names.
 * Setting Name or Path raises change notifications for the derived Preview path. Setting Path also
 * checks on disk whether the directory exists and publishes the answer through PathExists. Each
 * collection class adds a Refresh that raises a Reset event, because its item class holds a plain
 * Version or Filename that reports no changes by itself.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Controls;
using System.IO;
using System.Windows;

/* recommended implementation
    https://learn.microsoft.com/de-de/dotnet/desktop/wpf/app-development/dynamic-objects-sample?view=netframeworkdesktop-4.8&redirectedfrom=MSDN
*/
public class Addon : INotifyPropertyChanged
{
    private string _name;
    private string _path;
    private bool _pathExists;
    private string _version;

    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// Raises PropertyChanged once for each given name, in order, and does nothing when there are
    /// no subscribers. The handler is copied to a local first, so an unsubscribe between the null
    /// check and the call cannot leave a null delegate.
    /// </summary>
    public void onPropertyChanged(params string[] propertyNames)
    {
        PropertyChangedEventHandler handler = PropertyChanged;
        if (handler != null)
        {
            foreach (string propertyName in propertyNames)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }

    public string Name
    {
        get => _name;
        set
        {
            _name = value;
            // Preview is computed from Name, so bound views must also be told that Preview
            // changed.
            onPropertyChanged("Name", "Preview");
        }
    }

    public string Path
    {
        get => _path;
        set
        {
            _path = value;
            // DirectoryInfo throws for null, empty or malformed paths. Those paths count as not
            // existing instead of making the setter fail.
            try
            {
                DirectoryInfo dir = new DirectoryInfo(_path);
                PathExists = dir.Exists;
            }
            catch (Exception)
            {
                PathExists = false;
            }
            // Assigning PathExists above has already raised Path and PathExists once. This call
            // adds Preview, which depends on _path.
            onPropertyChanged("Path", "PathExists", "Preview");
        }
    }

    public bool PathExists
    {
        get => _pathExists;
        set
        {
            _pathExists = value;
            onPropertyChanged("Path", "PathExists");
        }
    }

    public string Preview
    {
        get
        {
            // Preview stays empty until both Path and Name are set, so no half-built path is
            // shown.
            if ((_path == null) || (_path == string.Empty) || (_name == null) || (_name == string.Empty))
            {
                return string.Empty;
            }
            // This avoids a doubled separator: C:\Addons and C:\Addons\ with Name Foo both give
            // C:\Addons\Foo\CFG\.
            if (_path.EndsWith(@"\"))
            {
                return _path + _name + @"\CFG\";
            }
            else
            {
                return _path + @"\" + _name + @"\CFG\";
            }
        }
    }

    public string Version
    {
        get => _version;
        set
        {
            _version = value;
            onPropertyChanged("Version");
        }
    }

    /// <summary>
    /// These auto-properties raise no PropertyChanged, so replacing a count or a whole collection
    /// is not seen by existing bindings.
    /// </summary>
    public int InvalidVersions { get; set; }
    public AllowedVersions AllowedVersions { get; set; }
    public int InvalidAddins { get; set; }
    public Addins Addins { get; set; }
    public int InvalidScripts { get; set; }
    public Scripts Scripts { get; set; }
    public int InvalidToolbars { get; set; }
    public Toolbars Toolbars { get; set; }
    public bool isCheckBoxDontCreateFolder { get; set; }
}

public class AllowedVersions : ObservableCollection<AllowedVersion>
{
    /// <summary>
    /// A Reset tells bound views to re-read every item, for example after an item's Version was
    /// edited, which AllowedVersion does not report itself.
    /// </summary>
    public void Refresh()
    {
        OnCollectionChanged(new System.Collections.Specialized.NotifyCollectionChangedEventArgs(System.Collections.Specialized.NotifyCollectionChangedAction.Reset));
    }
}

public class AllowedVersion
{
    public AllowedVersion(string Version)
    {
        this.Version = Version;
    }
    public string Version { get; set; }
}
public class Addins : ObservableCollection<Addin>
{
    public void Refresh()
    {
        OnCollectionChanged(new System.Collections.Specialized.NotifyCollectionChangedEventArgs(System.Collections.Specialized.NotifyCollectionChangedAction.Reset));
    }
}
public class Addin
{
    public Addin(string Filename)
    {
        this.Filename = Filename;
    }
    public string Filename { get; set; }
}

public class Scripts : ObservableCollection<Script>
{
    public void Refresh()
    {
        OnCollectionChanged(new System.Collections.Specialized.NotifyCollectionChangedEventArgs(System.Collections.Specialized.NotifyCollectionChangedAction.Reset));
    }
}
public class Script
{
    public Script(string Filename)
    {
        this.Filename = Filename;
    }
    public string Filename { get; set; }
}
public class Toolbars : ObservableCollection<Toolbar>
{
    public void Refresh()
    {
        OnCollectionChanged(new System.Collections.Specialized.NotifyCollectionChangedEventArgs(System.Collections.Specialized.NotifyCollectionChangedAction.Reset));
    }
}
public class Toolbar
{
    public Toolbar(string Filename)
    {
        this.Filename = Filename;
    }
    public string Filename { get; set; }
}
