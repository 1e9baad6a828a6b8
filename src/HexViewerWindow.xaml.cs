/*
 * Read-only hex viewer window built around the WpfHexaEditor control. The constructor hides most
 * of the editor's context menu and records telemetry, and Escape closes the window. When the
 * window closes, it tears down the editor's internals by reflection through GetFieldValue and
 * ClearFieldValue. It stops the caret, closes the provider, empties and nulls the private panel
 * fields, then disposes the control and forces a garbage collection. Failures during the
 * reflective teardown are swallowed so that Dispose and handler removal still run.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Runtime.Versioning;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using DiskDrill.GA;
using DD.classes;
using DD.Properties;
using DD.Resources.Strings;
using DDCore;
using DiskDrill;
using WpfHexaEditor;
using WpfHexaEditor.Core;
using WpfHexaEditor.Core.CharacterTable;
using WpfHexaEditor.Core.Bytes;
using WpfHexaEditor.Core.MethodExtention;
using WpfHexaEditor.Core.Interfaces;
using Microsoft.WindowsAPICodePack.Shell;

namespace DD
{
    public partial class HexViewerWindow : System.Windows.Window
    {
        public HexViewerWindow()
        {
            this.InitializeComponent();
            base.PreviewKeyDown += new System.Windows.Input.KeyEventHandler(this.HandleEsc);
            this.HexEdit.ReadOnlyMode = true;
            System.Windows.Controls.ContextMenu contextMenu = this.HexEdit.ContextMenu;
            // Positions of the context menu entries that stay visible. They refer to indexes in
            // the editor's own menu order, so reordering that menu changes which entries remain.
            List<int> intList = new List<int> { 4, 5, 6, 12, 15, 16, 17 };

            int itemCount = contextMenu.Items.Count;
            System.Windows.Controls.MenuItem? menuItem;
            for (int index = 0; index < itemCount; index++)
            {
                if (!intList.Contains(index))
                {
                    // Only MenuItem and Separator entries are collapsed; any other item type at a
                    // hidden index stays visible.
                    if ((menuItem = contextMenu.Items[index] as System.Windows.Controls.MenuItem) is not null)
                    {
                        menuItem.Visibility = System.Windows.Visibility.Collapsed;
                    }
                    if (contextMenu.Items[index] is System.Windows.Controls.Separator separator)
                    {
                        separator.Visibility = System.Windows.Visibility.Collapsed;
                    }
                }
            }
            // Reported once for each window that is created.
            DiskDrill.GA.Telemetry.ga4HexEditorUsed();
        }

        private void HandleEsc(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Escape)
            {
                base.Close();
            }
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
        }

        /// <summary>
        /// Teardown order matters: the caret is stopped and the provider closed before the fields
        /// those parts use are nulled.
        /// </summary>
        private void Window_Closed(object sender, System.EventArgs e)
        {

            try
            {
                // stop caret blinking
                Caret? _caret = this.HexEdit.GetFieldValue<Caret>("_caret");
                if (_caret != null) _caret.Stop();

                this.HexEdit.CloseProvider(true);

                // Clear context menu
                this.HexEdit.ContextMenu.Items.Clear();
                // Field names must match the control's private fields exactly. A missing name
                // makes GetFieldValue return null, and the following .Children call throws into
                // the catch below, skipping the remaining steps.
                this.HexEdit.ClearFieldValue("_provider");
                this.HexEdit.ClearFieldValue("_caret");
                System.Windows.Controls.Grid BaseGrid = this.HexEdit.GetFieldValue<System.Windows.Controls.Grid>("BaseGrid");
                // Each panel's children are cleared before its field is nulled, because the field
                // is the only way to reach the panel.
                BaseGrid.Children.Clear(); this.HexEdit.ClearFieldValue("BaseGrid");
                System.Windows.Controls.Grid StatusBarGrid = this.HexEdit.GetFieldValue<System.Windows.Controls.Grid>("StatusBarGrid");
                StatusBarGrid.Children.Clear(); this.HexEdit.ClearFieldValue("StatusBarGrid");
                System.Windows.Controls.Grid MarkerGrid = this.HexEdit.GetFieldValue<System.Windows.Controls.Grid>("MarkerGrid");
                MarkerGrid.Children.Clear(); this.HexEdit.ClearFieldValue("MarkerGrid");
                System.Windows.Controls.StackPanel HexDataStackPanel = this.HexEdit.GetFieldValue<System.Windows.Controls.StackPanel>("HexDataStackPanel");
                HexDataStackPanel.Children.Clear(); this.HexEdit.ClearFieldValue("HexDataStackPanel");
                System.Windows.Controls.StackPanel LinesInfoStackPanel = this.HexEdit.GetFieldValue<System.Windows.Controls.StackPanel>("LinesInfoStackPanel");
                LinesInfoStackPanel.Children.Clear(); this.HexEdit.ClearFieldValue("LinesInfoStackPanel");
                System.Windows.Controls.StackPanel HexHeaderStackPanel = this.HexEdit.GetFieldValue<System.Windows.Controls.StackPanel>("HexHeaderStackPanel");
                HexHeaderStackPanel.Children.Clear(); this.HexEdit.ClearFieldValue("HexHeaderStackPanel");
                System.Windows.Controls.StackPanel StringDataStackPanel = this.HexEdit.GetFieldValue<System.Windows.Controls.StackPanel>("StringDataStackPanel");
                StringDataStackPanel.Children.Clear(); this.HexEdit.ClearFieldValue("StringDataStackPanel");
                this.HexEdit.DataContext = null;
            }
            catch (System.Runtime.CompilerServices.RuntimeWrappedException)
            {

            }
            catch (Exception)
            {
            }

            // Placed outside the try block so the control is disposed even if the reflective
            // cleanup stopped partway.
            this.HexEdit.Dispose();
            this.HexEdit = null!;

            // Removing with a new delegate instance works because delegates compare equal by
            // target and method.
            base.PreviewKeyDown -= new KeyEventHandler(this.HandleEsc);

            // Forces a full collection and then blocks until the finalizers it queued have run.
            System.GC.Collect();
            System.GC.WaitForPendingFinalizers();
        }

        /// <summary>
        /// When maximized, the height cap is raised to 6 units above the work area height. It is
        /// not reset when the window is restored.
        /// </summary>
        private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (this.WindowState == System.Windows.WindowState.Maximized)
            {
                this.MaxHeight = SystemParameters.WorkArea.Height + 6.0;
            }
        }
    }
}
