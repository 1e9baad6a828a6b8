/*
 * Shows details and a preview for one file-system item. ShowPreviewItem fills the bound dependency
 * properties (name, path, type and size, date, mark, recovery chance) from the item and passes
 * non-folder items to the embedded PreviewControl. ShowEmptyPreview and ResetPreview clear the
 * panel and close the native preview. IsInfoVisible, which the CurrentItem and SelectedItem
 * setters drive, shows or hides the info panel, and that panel stays hidden whenever
 * IsSeparateWindow is set. Item changes and clicks on the unfasten and close buttons are reported
 * through events.
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using PreviewHandlerWPF;
using System.Security.Cryptography;
using System.Windows.Media.Animation;
using DDCore;
using System.Windows.Threading;
using DD.Resources;
using DD.classes;

namespace DD.UserControls
{
    public partial class ucPreviewPanel : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Filled as an out argument when GetPreview is called for the current item.
        /// </summary>
        public bool IsFileIcon = false;
        /// <summary>
        /// Only the IsInfoVisible setter reads this, so a change here takes effect at the next
        /// IsInfoVisible assignment.
        /// </summary>
        public bool IsSeparateWindow
        {
            get;
            set;
        }

        private bool _isInfoVisible;

        /// <summary>
        /// These properties are registered without metadata, so each starts at its type's default:
        /// null for the item, string and bool? properties, and Visibility.Visible for
        /// RecoveryChanceVisible.
        /// </summary>
        public static DependencyProperty SourceItemProperty = DependencyProperty.Register("SourceItem", typeof(AbstractFSObject), typeof(ucPreviewPanel));

        public static DependencyProperty FileTypeSizeProperty = DependencyProperty.Register("FileTypeSize", typeof(string), typeof(ucPreviewPanel));
        public static DependencyProperty RecoveryChanceVisibleProperty = DependencyProperty.Register("RecoveryChanceVisible", typeof(Visibility), typeof(ucPreviewPanel));

        public static DependencyProperty RecoveryChanceProperty = DependencyProperty.Register("RecoveryChance", typeof(DDCore.FSObjectRecoveryChance), typeof(ucPreviewPanel));

        public static DependencyProperty ChanceHintProperty = DependencyProperty.Register("ChanceHint", typeof(string), typeof(ucPreviewPanel));

        public static DependencyProperty FileNameProperty = DependencyProperty.Register("FileName", typeof(string), typeof(ucPreviewPanel));
        public static DependencyProperty FileDateProperty = DependencyProperty.Register("FileDate", typeof(string), typeof(ucPreviewPanel));
        public static DependencyProperty FilePathProperty = DependencyProperty.Register("FilePath", typeof(string), typeof(ucPreviewPanel));
        public static DependencyProperty FileMarkProperty = DependencyProperty.Register("FileMark", typeof(bool?), typeof(ucPreviewPanel));

        public static DependencyProperty SelectedItemProperty = DependencyProperty.Register("SelectedItem", typeof(AbstractFSObject), typeof(ucPreviewPanel));
        public static DependencyProperty CurrentItemProperty = DependencyProperty.Register("CurrentItem", typeof(AbstractFSObject), typeof(ucPreviewPanel));

        public AbstractFSObject SourceItem
        {
            get { return (AbstractFSObject)GetValue(SourceItemProperty); }
            set { SetValue(SourceItemProperty, value); }
        }

        public string FileTypeSize
        {
            get { return (string)GetValue(FileTypeSizeProperty); }
            set { SetValue(FileTypeSizeProperty, value); }
        }

        public Visibility RecoveryChanceVisible
        {
            get { return (Visibility)GetValue(RecoveryChanceVisibleProperty); }
            set { SetValue(RecoveryChanceVisibleProperty, value); }
        }

        public FSObjectRecoveryChance RecoveryChance
        {
            get { return (FSObjectRecoveryChance)GetValue(RecoveryChanceProperty); }
            set { SetValue(RecoveryChanceProperty, value); }
        }

        public string ChanceHint
        {
            get { return (string)GetValue(ChanceHintProperty); }
            set { SetValue(ChanceHintProperty, value); }
        }

        public string FileName
        {
            get { return (string)GetValue(FileNameProperty); }
            set { SetValue(FileNameProperty, value); }
        }
        public string FileDate
        {
            get { return (string)GetValue(FileDateProperty); }
            set { SetValue(FileDateProperty, value); }
        }
        public string FilePath
        {
            get { return (string)GetValue(FilePathProperty); }
            set { SetValue(FilePathProperty, value); }
        }
        public bool? FileMark
        {
            get { return (bool?)GetValue(FileMarkProperty); }
            set
            {
                SetValue(FileMarkProperty, value);
            }
        }
        /// <summary>
        /// WPF bindings and direct SetValue calls skip this setter, so IsInfoVisible follows the
        /// value only when it is assigned from code.
        /// </summary>
        public AbstractFSObject SelectedItem
        {
            get { return (AbstractFSObject)GetValue(SelectedItemProperty); }
            set
            {
                this.IsInfoVisible = value != null;
                SetValue(SelectedItemProperty, value);
            }
        }

        /// <summary>
        /// Same rule as SelectedItem: assigning null from code also hides the info panel.
        /// </summary>
        public AbstractFSObject CurrentItem
        {
            get { return (AbstractFSObject)GetValue(CurrentItemProperty); }
            set
            {
                this.IsInfoVisible = value != null;
                SetValue(CurrentItemProperty, value);
            }
        }

        public ucPreviewPanel()
        {
            InitializeComponent();
            // IsSeparateWindow is set before IsInfoVisible because the IsInfoVisible setter reads
            // it.
            this.IsSeparateWindow = false;
            this.IsInfoVisible = false;
            // Zoom and pan of the picture are set up once, when it is first shown.
            RoutedEventHandler initZoom = null;
            // initZoom is declared first so the lambda can refer to itself. It unsubscribes before
            // setting up the transformations, so the setup runs on the first Loaded event only.
            initZoom = (s, e) => { imgPreview.Loaded -= initZoom; imgPreview.InitTransformations(); };
            imgPreview.Loaded += initZoom;
        }

        /// <summary>
        /// Restores the placeholder image, hides the info panel and tears down the native preview.
        /// PreviewControl.ResetPreview runs before ClosePreview because it needs the handle that
        /// ClosePreview clears. CurrentItem is cleared so the next ShowPreviewItem is not skipped.
        /// </summary>
        public void ResetPreview()
        {
            imgPreview.PreviewImage = classes.Utils.FindImageByName("EmptyPreview");
            this.IsInfoVisible = false;
            this.PreviewControl.ResetPreview();
            this.PreviewControl.ClosePreview();
            this.CurrentItem = null;
        }

        /// <summary>
        /// With true, clears everything through ResetPreview, shows the empty panel, clears the
        /// mark and raises OnPreviewItemChanged. With false, it only switches back to the image and
        /// shows the info panel, leaving the item fields as they were.
        /// </summary>
        public void ShowEmptyPreview(bool show)
        {
            if (show)
            {
                this.ResetPreview();
                this.PreviewControl.ClosePreview();
                panEmpty.Visibility = Visibility.Visible;
                imgPreview.Visibility = Visibility.Collapsed;
                this.IsInfoVisible = false;
                this.FileMark = false;
                this.CurrentItem = null;
                if (this.OnPreviewItemChanged != null)
                    this.OnPreviewItemChanged(this, EventArgs.Empty);
            }
            else
            {
                panEmpty.Visibility = Visibility.Collapsed;
                imgPreview.Visibility = Visibility.Visible;
                this.IsInfoVisible = true;
            }
        }
        
        /// <summary>
        /// Shows SourceItem, or the empty panel when SourceItem is null.
        /// </summary>
        public void ShowPreviewItem()
        {
            if (this.SourceItem == null)
            {
                this.ShowEmptyPreview(true);
                return;
            }
            this.ShowPreviewItem(this.SourceItem);
        }

        /// <summary>
        /// Sets CurrentItem and fills every displayed field from it. Passing the item already shown
        /// returns at once; the comparison is by reference. Exceptions are only logged while
        /// CurrentItem keeps the new item, so calling again with the same item does nothing until
        /// the panel is reset.
        /// </summary>
        public void ShowPreviewItem(AbstractFSObject item)
        {
            if (item == null)
            {
                this.CurrentItem = null;
                imgPreview.PreviewImage = classes.Utils.FindImageByName("EmptyPreview");
                this.ShowEmptyPreview(true);
                return;
            }
            if (this.CurrentItem == item)
                return;

            this.CurrentItem = item;
            this.ShowEmptyPreview(false);
            try
            {
                ShowHideInfoPanel(true);
                imgPreview.PreviewImage = this.CurrentItem.GetPreview(out IsFileIcon);
                FileName = this.CurrentItem.Label;
                FilePath = this.CurrentItem.fileName;
                if (this.CurrentItem.IsFolder)
                {
                    AbstractFolder folder = (AbstractFolder)this.CurrentItem;
                    // Folders show their size followed by the allCount item count; files show
                    // their type followed by their size. An en dash joins the two parts.
                    FileTypeSize = this.CurrentItem.StringSize() + " – " + folder.allCount.ToString() + " item(s)";
                }
                else
                    FileTypeSize = this.CurrentItem.StringType + " – " + this.CurrentItem.StringSize();

                this.FileMark = this.CurrentItem.Mark;

                // The date line starts with a resource label. It is followed by the item's date
                // or, when that string is empty, by a second resource string.
                FileDate = DD.Resources.Strings.Default_aspx.msg2753;
                if (this.CurrentItem.StringDate.Length == 0)
                    FileDate += " " + DD.Resources.Strings.Default_aspx.msg0059;
                else
                    FileDate += " " + this.CurrentItem.StringDate;

                ChanceHint = this.CurrentItem.StringChance();
                RecoveryChance = this.CurrentItem.RecoveryChance();
                RecoveryChanceVisible = this.CurrentItem.RecoveryChanceVisible();

                // Only files go to the native preview. For a folder, any preview still open is
                // reset first, while the handle is still set, and then closed.
                if (!this.CurrentItem.IsFolder)
                {
                    PreviewControl.ShowPreviewItem(this.CurrentItem);
                }
                else
                {
                    PreviewControl.ResetPreview();
                    this.PreviewControl.ClosePreview();
                }

                // The change event is raised only when every field was filled without an
                // exception.
                if (this.OnPreviewItemChanged != null)
                    OnPreviewItemChanged(this, EventArgs.Empty);
            }
            catch (System.Runtime.CompilerServices.RuntimeWrappedException e)
            {
                string errMessage = e.WrappedException as string;
                if (errMessage != null)
                {
                    System.Console.WriteLine("ShowPreviewItem exception");
                    System.Console.WriteLine(errMessage);
                }
            }

            catch ( Exception e2)
            {
                System.Console.WriteLine("ShowPreviewItem exception");
                System.Console.WriteLine(e2.Message);
            }
        }

        /// <summary>
        /// Closes the native preview before raising OnUnfastenButtonClick with the panel as sender.
        /// CurrentItem is then cleared so the same item can be shown again.
        /// </summary>
        private void btnUnfasten_Click(object sender, RoutedEventArgs e)
        {
            this.PreviewControl.ResetPreview();
            this.PreviewControl.ClosePreview();

            if (this.OnUnfastenButtonClick != null)
                this.OnUnfastenButtonClick(this, EventArgs.Empty);

            this.CurrentItem = null;
        }

        /// <summary>
        /// Performs the same teardown as unfasten, but OnCloseButtonClick receives the clicked
        /// button as sender rather than the panel.
        /// </summary>
        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            this.PreviewControl.ResetPreview();
            this.PreviewControl.ClosePreview();

            if (this.OnCloseButtonClick != null)
                this.OnCloseButtonClick(sender, EventArgs.Empty);

            this.CurrentItem = null;
        }

        public void ShowHideInfoPanel(bool show)
        {
            if (IsSeparateWindow)
                show = IsInfoVisible;
        }

        /// <summary>
        /// Refreshes the mark from the current item; does nothing when no item is shown.
        /// </summary>
        public void UpdateMark()
        {
            if (this.CurrentItem != null)
                FileMark = this.CurrentItem.Mark;
        }

        public event EventHandler OnUnfastenButtonClick;
        public event EventHandler OnCloseButtonClick;
        public event EventHandler OnPreviewItemChanged;

        /// <summary>
        /// Setting this shows or hides panelInfo. In a separate window the panel is always hidden
        /// and its row collapsed to zero height. Otherwise Hidden keeps the row's space.
        /// </summary>
        public bool IsInfoVisible
        {
            get
            {
                return _isInfoVisible;
            }
            set
            {
                _isInfoVisible = value;
                if (IsSeparateWindow)
                {
                    panelInfo.Visibility = Visibility.Hidden;
                    RowInfo.Height = new GridLength(0);
                }
                else
                {
                    panelInfo.Visibility = (_isInfoVisible) ? Visibility.Visible : Visibility.Hidden;
                }
                ShowHideInfoPanel(_isInfoVisible);
            }
        }

        private void OnShowSystemPreview(object sender, EventArgs e)
        {
        }
    }
}
