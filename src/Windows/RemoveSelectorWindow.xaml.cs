/*
 * Runs a modal dialog where the user reviews the items queued in the cleanup scanner's Caddy list
 * and chooses how to remove them: recycle bin, permanent deletion or moving to a folder. Three
 * toggle buttons carry an RmType in their Tag, and ToggleButton_Click unchecks them all, checks
 * the pressed one and stores its type in removeType. For moving, it runs SelectFolder, which gets
 * a writable folder through openFolder and checks that the folder's drive has room.
 * UpdateRemoveMethods rechecks recycle bin capacity after the list changes and may switch the
 * choice. OK closes with DialogResult true; Cancel, Reset and Escape close with false.
 */
using System;
using System.Runtime;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using AT.MIN;
using DD.classes;
using DD.classes.Cleanup;
using Strings = DD.Resources.Strings.Default_aspx;
using DDCore;
using static DDCore.Localizer;

using Microsoft.Toolkit.Uwp.Notifications;


// ReSharper disable once CheckNamespace
namespace DD.Windows;

public partial class RemoveSelectorWindow : Window
{
    public EventHandler CompleteEvent;
    private string _movePath;

    /// <summary>
    /// Set by UpdateRemoveMethods and read by SelectFolder to decide whether to fall back to the
    /// bin or to permanent deletion.
    /// </summary>
    private bool IsBinAvailable { get; set; } = true;

    public string movePath
    {
        get => _movePath;
        set
        {
            _movePath = value;

            // Takes the last button because the constructor adds the move button last, so
            // RemoveVariants must be built before this setter runs.
            var b = RemoveVariants.Last();
            if (_movePath != null)
            {
                var fn = Path.GetFileName(_movePath);
                b.Content = Tools.sprintf(Localizer.LocalizeString("msg3632"), fn.Length == 0 || fn == null ? value : fn);
                
                // Saved so that openFolder can offer this folder next time when it is called with
                // a null start path.
                RegistryHelper.SaveStringValue(_movePath, "LastMovedPath");
            }
            else
            {
                b.Content = string.Format(Strings.msg2350);
            }
        }
    }

    private CleanupScanner scanner => Global.Instance.CleanupScanner;

    public EventHandler RemoveItemEvent { get; set; }

    public EventHandler ResetAllEvent { get; set; }

    private List<ImageTButton> RemoveVariants { get; set; }

    /// <summary>
    /// Stays rmNone until a method button is pressed, and OK stays disabled while it is rmNone.
    /// </summary>
    public RmType removeType;

    public RemoveSelectorWindow()
    {
        InitializeComponent();
        DataContext = this;

        tbtnTrash.Tag = RmType.rmToBin;
        tbtnPermanent.Tag = RmType.rmPermanently;
        tbtnMove.Tag = RmType.rmToFolder;

        RemoveVariants = new List<ImageTButton>() { tbtnTrash, tbtnPermanent, tbtnMove };
        removeType = RmType.rmNone;


        panInfoString.Visibility = Visibility.Hidden;
        btnOk.IsEnabled = false;

        lvItemsForRemove.ItemsSource = scanner.Caddy;

        // Passing false only refreshes the bin state and the top label, because removeType is
        // still rmNone here.
        UpdateRemoveMethods(false);
        UpdateTitleRemoveButton();
    }


    private void btnCancel_Click(object sender, RoutedEventArgs e)
    {
        DialogResult = false;
        Close();
    }

    private void btnRemove_Click(object sender, RoutedEventArgs e)
    {
        var f = (sender as Button).Tag as DDCore.AbstractFSObject;
        // Raised before the item leaves Caddy, so handlers still see it in the list.
        RemoveItemEvent?.Invoke(f, EventArgs.Empty);

        scanner.Caddy.Remove(f);
        // Regenerates the list view from its source so the removed row disappears.
        lvItemsForRemove.Items.Refresh();

        btnReset.IsEnabled = scanner.Caddy.Count > 0;
        btnOk.IsEnabled = scanner.Caddy.Count > 0 && removeType != RmType.rmNone;
        // Recomputes the size-dependent bin availability, since removing an item lowers the total
        // to remove.
        UpdateRemoveMethods();
    }


    private void btnReset_Click(object sender, RoutedEventArgs e)
    {
        ResetAllEvent?.Invoke(sender, EventArgs.Empty);

        lvItemsForRemove.Items.Refresh();

        btnReset.IsEnabled = scanner.Caddy.Count > 0;
        btnOk.IsEnabled = scanner.Caddy.Count > 0 && removeType != RmType.rmNone;
        UpdateRemoveMethods();

        // After the reset the dialog closes without a removal choice.
        DialogResult = false;
        Close();
    }

    private void btnOk_Click(object sender, RoutedEventArgs e)
    {
        DialogResult = true;
        Close();
    }


    /// <summary>
    /// возвращает true если нужно продолжать диалог выбора папки или false - если отмена вообще
    /// </summary>
    /// <returns></returns>
    private bool SelectFolder()
    {
        var MF = openFolder(this, null);
        // For a root such as "C:\" GetDirectoryName returns null, so the selected path itself is
        // used as the drive.
        var drive = Path.GetDirectoryName(MF);
        drive ??= MF;

        // пользователь ничего не выбрал
        if (MF == null)
        {
            // If a folder was already chosen, cancelling keeps that folder and move mode.
            if (movePath != null)
                return false;
            
            // With a null sender ToggleButton_Click unchecks every method and sets rmNone;
            // clearing movePath then restores the move button's default caption.
            ToggleButton_Click(null, null);
            movePath = null;
            return false;
        }

        // ReSharper disable once RedundantAssignment
        var r = 0ul;
        FSObjectBase.DriveFreeBytes(drive, out r);

        // Example: removing 5 GB to a drive with 2 GB free shows the warning.
        if (Global.Instance.CleanupScanner.SizeForRemove > r)
        {
            var okm = new CustomMessageBoxWindow(Strings.msg0369, Strings.msg0150, MessageBoxButton.YesNo, MessageBoxImage.Warning)
            {
                YesButtonText = Strings.msgyes,
                NoButtonText = Strings.msgno,
            };

            okm.ShowDialog();
            // Any answer other than Yes drops the move choice and falls back to the bin if it can
            // take the files, otherwise to permanent deletion.
            if (okm.Result != MessageBoxResult.Yes)
            {
                movePath = null;
                if (IsBinAvailable)
                {
                    ToggleButton_Click(tbtnTrash, null);
                }
                else
                {
                    ToggleButton_Click(tbtnPermanent, null);
                }
                return false;
            }
            // Yes reopens the folder browser so another folder can be chosen; the same checks run
            // again.
            return SelectFolder();
        }


        movePath = MF;
        return true;
    }

    public string openFolder(Window w, string last)
    {
        try
        {
            if (last == null)
                last = RegistryHelper.GetStringValue("LastMovedPath", "");

            var newDir = FolderBrowser.Show(w, Localizer.LocalizeString("msg2839"), last, null);

            if (newDir != null)
            {
                // An unwritable folder is reported and turned into null, which SelectFolder
                // handles like a cancelled dialog.
                bool res = Utils.IsDirectoryWritable(newDir);
                if (!res)
                {
                    var cm = new CustomMessageBoxWindow(Tools.sprintf(Localizer.LocalizeString("msg0347"), newDir), Strings.msgerror,
                        MessageBoxButton.OK, MessageBoxImage.Warning);
                    cm.OkButtonText = Strings.msgok;
                    cm.ShowDialog();

                    return null;
                }
            }

            return newDir;
        }
        catch (RuntimeWrappedException e)
        {
            // Catches throws of non-Exception objects; only a string payload is printed.
            var o = e.WrappedException as string;
            if (o != null)
                Console.WriteLine(o);
        }
        catch (Exception e)
        {
            MessageBox.Show(e.Message);
        }

        return null;
    }

    private void ToggleButton_Click(object sender, RoutedEventArgs e)
    {
        var b = sender as ImageTButton;

        // сброс всех кнопок в исходное сотояние
        foreach (var item in RemoveVariants)
        {
            item.IsChecked = false;
        }

        // Reached from SelectFolder when no folder was picked, leaving no method selected.
        if (b==null)
        {
            removeType = RmType.rmNone;
            btnOk.IsEnabled = false;
            return;
        }

        b.IsChecked = true;
        btnOk.IsEnabled = scanner.Caddy.Count > 0;
        // The info panel is shared by the bin notice and the same-drive notice, so it is hidden
        // before either is shown.
        panInfoString.Visibility = Visibility.Hidden;

        // Switching to move mode when a folder is already known reuses it without reopening the
        // browser; pressing Move while already in move mode falls through and asks again.
        if ((RmType)b.Tag == RmType.rmToFolder && movePath != null && removeType != RmType.rmToFolder)
        {
            removeType = (RmType)b.Tag;
            IsSameDrive();
            UpdateTitleRemoveButton();
            return;
        }

        removeType = (RmType)b.Tag;

        if (removeType == RmType.rmToFolder)
        {
            SelectFolder();
            IsSameDrive();
        }

        if (removeType == RmType.rmToBin)
        {
            panInfoString.Visibility = Visibility.Visible;
            lblInfoString.Html = Strings.msg3658;
        }

        UpdateTitleRemoveButton();
    }

    private void UpdateTitleRemoveButton()
    {
        string r = Strings.msg2040;
        switch (removeType)
        {
            case RmType.rmToBin:
            case RmType.rmToFolder:
                // Bin and folder removal share one caption; rmNone keeps the default set above.
                r = Strings.msg3673;
                break;
            case RmType.rmPermanently:
                r = Strings.msg0076;
                break;
        }
        btnOk.Content = r;

    }


    private void IsSameDrive()
    {
        if (movePath == null)
        {
            panInfoString.Visibility = Visibility.Hidden;
            return;
        }

        // The reference root is the scanned volume's path, or the root of the scanned folder, e.g.
        // "D:\" for "D:\Data\x".
        var f = Global.Instance.CleanupScanner.scannedDisk != null ? Global.Instance.CleanupScanner.scannedDisk.VolumeDosPath : Path.GetPathRoot(Global.Instance.CleanupScanner.scannedFolder.FullPath);
        // Example: with root "D:\", a move target "D:\Backup" starts with it, so the same-drive
        // notice is shown.
        if ((movePath.StartsWith(f) || movePath.ToLower() == f.ToLower()))
        {
            panInfoString.Visibility = Visibility.Visible;
            lblInfoString.Html = Strings.msg3659;
        }
        else
        {
            panInfoString.Visibility = Visibility.Hidden;
        }
    }

    private class RemoveMethods
    {
        public string Name { get; set; }
        public object Image { get; set; }
        public RmType RemType { get; set; }
        public bool IsEnabled { get; set; }
        public string Tooltip { get; set; }
    }


    private void UpdateRemoveMethods()
    {
        UpdateRemoveMethods(true);
    }

    private void UpdateRemoveMethods(bool makeSelection)
    {
        IsBinAvailable = true;

        // тут происходит не актуальная операция с файлами, если содержимое папки довольно долго сканировалось
        var s = CleanupRemover.GetRecycleBinFreeSizeForNodeDrive();

        tbtnTrash.ToolTip = null;
        // -1 ошибка получения размера - директория скорее всего не поддерживает удаление в корзину
        if (s < 0)
        {
            IsBinAvailable = false;
            tbtnTrash.ToolTip = Strings.msg3640;
        }

        // 0 - в корзине все ок
        // если в корзину не вмещаются файлы, то этим способом удалить не выйдет
        if (s > 0 && (ulong) s <= Global.Instance.CleanupScanner.SizeForRemove)
        {
            IsBinAvailable = false;
            tbtnTrash.ToolTip = Strings.msg3653;
        }

        tbtnTrash.IsEnabled = IsBinAvailable;

        if (Global.Instance.CleanupScanner.SizeForRemove > 0)
            TopLabel.Text = string.Format("{0} • {1}", Strings.msg3628, Global.Instance.CleanupScanner.SizeForRemove.StringFromSize());
        else
            TopLabel.Text = Strings.msg3628;

        // Reselection is needed only when the bin was the chosen method, since its availability
        // may just have changed.
        if (removeType != RmType.rmToBin)
            return;

        if (!makeSelection)
            return;

        if (IsBinAvailable)
        {
            // Re-pressing the bin button keeps it selected; if the bin can no longer take the
            // files, permanent deletion is selected instead.
            ToggleButton_Click(tbtnTrash, null);
        }
        else
        {
            ToggleButton_Click(tbtnPermanent, null);
        }
    }

    private void Window_KeyDown(object sender, KeyEventArgs e)
    {
        // Escape closes the dialog the same way as Cancel.
        if (e.Key == Key.Escape)
        {
            DialogResult = false;
            Close();
        }
    }

}
