/*
 * Shows the shared message list in a grid window whose position, size and four column widths
 * persist in the host application's settings under the "TypicalManager" section. The constructor
 * first translates the window resources, then restores the stored settings, then binds the grid.
 * The Close button handler saves the settings before closing. A helper changes the native window
 * style once the window has a native handle.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Typical_Manager
{
    static class WindowExtensions
    {
        [System.Runtime.InteropServices.DllImport("user32.dll")]
        internal static extern int SetWindowLong(IntPtr hwnd, int index, int value);
        [System.Runtime.InteropServices.DllImport("user32.dll")]
        internal static extern int GetWindowLong(IntPtr hwnd, int index);

        /// <summary>
        /// Reads the native window value at index -16, clears the bits 131072 and 65536, and writes
        /// the result back. It needs a real handle, so the constructor calls it from
        /// SourceInitialized, where the handle exists.
        /// </summary>
        internal static void DisableMinimizeMaximizeButton(this Window window)
        {
            IntPtr hwnd = new System.Windows.Interop.WindowInteropHelper(window).Handle;
            // The value is held as a long so the long masks apply directly. The cast back to int
            // keeps the low 32 bits that SetWindowLong expects.
            long value = WindowExtensions.GetWindowLong(hwnd, -16);
            WindowExtensions.SetWindowLong(hwnd, -16, (int)(value & ~131072L & ~65536L));
        }
    }

    public partial class MessagesWindow : Window
    {
        public MessagesWindow()
        {
            InitializeComponent();
            Obdatra.EngineeringBase.Client.Shared.Translate t = new Obdatra.EngineeringBase.Client.Shared.Translate(Globals.myApp.SystemDictionary);
            t.TranslateResourceDictionary(Resources);
            // This runs after InitializeComponent because it writes to dataGrid.Columns[1..4],
            // which exist only once the XAML has loaded.
            this.ReadSettings();
            this.dataGrid.ItemsSource = Globals.messages.GetMessageList();

            // WindowInteropHelper.Handle is still zero in the constructor, so the style change is
            // deferred to this event.
            this.SourceInitialized += delegate(object _, EventArgs __)
            {
                WindowExtensions.DisableMinimizeMaximizeButton(this);
            };

        }

        void Close_Click(object sender, RoutedEventArgs e)
        {
            // In this code, settings are saved only on this path, so closing the window another
            // way keeps the previously stored layout.
            this.WriteSettings();
            this.Close();
        }

        private void ReadSettings()
        {
            double d;
            // Each key is parsed on its own, and a missing or unparsable value leaves the XAML
            // default in place. Column widths are truncated to int, so a stored "120.7" restores
            // as 120. Column 0 is never persisted.
            if (double.TryParse(Globals.myApp.Settings.GetSetting("TypicalManager", "Messages.X"), out d)) Left = d;
            if (double.TryParse(Globals.myApp.Settings.GetSetting("TypicalManager", "Messages.Y"), out d)) Top = d;
            if (double.TryParse(Globals.myApp.Settings.GetSetting("TypicalManager", "Messages.Width"), out d)) Width = d;
            if (double.TryParse(Globals.myApp.Settings.GetSetting("TypicalManager", "Messages.Height"), out d)) Height = d;
            if (double.TryParse(Globals.myApp.Settings.GetSetting("TypicalManager", "Messages.UserWidth"), out d)) dataGrid.Columns[1].Width = (int)d;
            if (double.TryParse(Globals.myApp.Settings.GetSetting("TypicalManager", "Messages.NameWidth"), out d)) dataGrid.Columns[2].Width = (int)d;
            if (double.TryParse(Globals.myApp.Settings.GetSetting("TypicalManager", "Messages.TypeWidth"), out d)) dataGrid.Columns[3].Width = (int)d;
            if (double.TryParse(Globals.myApp.Settings.GetSetting("TypicalManager", "Messages.StateWidth"), out d)) dataGrid.Columns[4].Width = (int)d;
        }

        private void WriteSettings()
        {
            // ToString and TryParse both use the current culture, so values round-trip while that
            // culture stays the same.
            Globals.myApp.Settings.SaveSetting("TypicalManager", "Messages.X", this.Left.ToString());
            Globals.myApp.Settings.SaveSetting("TypicalManager", "Messages.Y", this.Top.ToString());
            Globals.myApp.Settings.SaveSetting("TypicalManager", "Messages.Width", this.Width.ToString());
            Globals.myApp.Settings.SaveSetting("TypicalManager", "Messages.Height", this.Height.ToString());
            // Only the numeric part of each DataGridLength is saved, not its unit type, and it is
            // read back as a plain pixel width.
            Globals.myApp.Settings.SaveSetting("TypicalManager", "Messages.UserWidth", dataGrid.Columns[1].Width.Value.ToString());
            Globals.myApp.Settings.SaveSetting("TypicalManager", "Messages.NameWidth", dataGrid.Columns[2].Width.Value.ToString());
            Globals.myApp.Settings.SaveSetting("TypicalManager", "Messages.TypeWidth", dataGrid.Columns[3].Width.Value.ToString());
            Globals.myApp.Settings.SaveSetting("TypicalManager", "Messages.StateWidth", dataGrid.Columns[4].Width.Value.ToString());
        }

    }
}
