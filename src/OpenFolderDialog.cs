/*
 * Shows a folder picker owned by a WPF window and stores the chosen path in Folder. When the OS
 * major version is 6 or higher, it drives the shell file dialog through the IFileDialog interface
 * in NativeMethods, set to pick folders. Otherwise it falls back to the WinForms
 * FolderBrowserDialog. Folder is assigned only when the result is OK, so after Cancel it keeps any
 * earlier value.
 */
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Forms;
using System;

internal class OpenFolderDialog : IDisposable
{
    private const uint FOS_PICKFOLDERS = 0x00000020;
    private const uint FOS_FORCEFILESYSTEM = 0x00000040;
    private const uint FOS_NOVALIDATE = 0x00000100;
    private const uint FOS_NOTESTFILECREATE = 0x00010000;
    private const uint FOS_DONTADDTORECENT = 0x02000000;

    public string InitialFolder { get; set; }
    public string Title { get; set; }
    public string DefaultFolder { get; set; }
    public string Folder { get; private set; }

    internal DialogResult ShowDialog(Window parent)
    {
        if (Environment.OSVersion.Version.Major >= 6)
            return ShowVistaDialog(parent);

        else
        {
            // This fallback ignores DefaultFolder and the parent window, and Title becomes the
            // description text.
            var dialog = new System.Windows.Forms.FolderBrowserDialog();
            dialog.Description = this.Title;
            dialog.SelectedPath = InitialFolder;

            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                this.Folder = dialog.SelectedPath;
                return System.Windows.Forms.DialogResult.OK;
            }
            else
                return System.Windows.Forms.DialogResult.Cancel;
        }
    }


    private DialogResult ShowVistaDialog(Window parent)
    {
        var frm = new NativeMethods.FileOpenDialogRCW() as NativeMethods.IFileDialog;

        // Set the dialog to a folder selection type.
        frm.GetOptions(out uint dialogOptions);
        // The flags are ORed into the dialog's current options so its defaults are kept. They pick
        // folders instead of files, allow only file-system items, skip validation and
        // file-creation tests, and keep the choice out of recent items.
        dialogOptions |= FOS_PICKFOLDERS;
        dialogOptions |= FOS_FORCEFILESYSTEM;
        dialogOptions |= FOS_NOVALIDATE;
        dialogOptions |= FOS_NOTESTFILECREATE;
        dialogOptions |= FOS_DONTADDTORECENT;
        frm.SetOptions(dialogOptions);

        frm.SetTitle(Title);

        // A folder that cannot be parsed into a shell item is silently skipped, and the dialog
        // keeps its own start location.
        if (InitialFolder != null)
        {
            var riid = typeof(NativeMethods.IShellItem).GUID;
            if (NativeMethods.SHCreateItemFromParsingName(InitialFolder, IntPtr.Zero, ref riid, out NativeMethods.IShellItem directoryShellItem) == NativeMethods.S_OK)
                frm.SetFolder(directoryShellItem);
        }

        if (DefaultFolder != null)
        {
            var riid = typeof(NativeMethods.IShellItem).GUID;
            if (NativeMethods.SHCreateItemFromParsingName(DefaultFolder, IntPtr.Zero, ref riid, out NativeMethods.IShellItem directoryShellItem) == NativeMethods.S_OK)
                frm.SetDefaultFolder(directoryShellItem);
        }

        // Show returns S_OK only when the user confirms. Cancelling yields another HRESULT and
        // falls through to Cancel.
        if (frm.Show(new WindowInteropHelper(parent).Handle) == NativeMethods.S_OK)
        {
            NativeMethods.IShellItem shellItem;
            if (frm.GetResult(out shellItem) == NativeMethods.S_OK)
            {
                IntPtr pszString;
                // The path string is allocated in COM task memory. It is copied into Folder and
                // then freed in the finally block, which runs before the OK result is returned.
                if (shellItem.GetDisplayName(NativeMethods.SIGDN_FILESYSPATH, out pszString) == NativeMethods.S_OK)
                {
                    if (pszString != IntPtr.Zero)
                    {
                        try
                        {
                            this.Folder = Marshal.PtrToStringAuto(pszString);
                            return DialogResult.OK;
                        }
                        finally
                        {
                            Marshal.FreeCoTaskMem(pszString);
                        }
                    }
                }
            }
        }
        return DialogResult.Cancel;
    }

    #region IDisposable Members

    public void Dispose()
    {
    }

    #endregion
}
