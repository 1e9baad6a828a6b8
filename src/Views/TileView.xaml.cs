/*
 * A WPF tile that shows one file or folder, holding its data object, selection, hover, mark and
 * size-colour state as dependency properties and acting as its own DataContext for XAML bindings.
 * The owner places the tile through UpdateFrame. UpdateFrame, assigning DataObject and changing
 * Mark all call UpdateIcon, which uses the smaller side of the frame to decide whether the tile
 * shows a coloured type icon, its text, or nothing. The mouse handlers share the isDoubble flag
 * and 200 ms delays to tell a single left click, which toggles Mark, from a double click, which
 * for folders raises MouseDoubleClickEvent. Image lazily fetches a shell thumbnail or system icon
 * for the object.
 */
using DD.classes;
using DD.Resources.Strings;
using DDCore;
using Microsoft.WindowsAPICodePack.Shell;
using System;
using System.ComponentModel;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace DD.Views
{
    /// <summary>
    /// Interaction logic for TileView.xaml
    /// </summary>
    public partial class TileView : BaseView
    {
        /// <summary>
        /// The properties are registered without metadata, so each starts at the default of its
        /// type: null for references, false for bool, and Visibility.Visible for the visibilities.
        /// </summary>
        public static DependencyProperty ObjectProperty = DependencyProperty.Register(nameof(DataObject), typeof(AbstractFSObject), typeof(TileView));
        public static DependencyProperty IconVisibilityProperty = DependencyProperty.Register(nameof(IconVisibility), typeof(Visibility), typeof(TileView));
        public static DependencyProperty TextVisibilityProperty = DependencyProperty.Register(nameof(TextVisibility), typeof(Visibility), typeof(TileView));
        public static DependencyProperty IconColorProperty = DependencyProperty.Register(nameof(IconColor), typeof(Brush), typeof(TileView));
        public static DependencyProperty SelectedProperty = DependencyProperty.Register(nameof(Selected), typeof(bool), typeof(TileView));
        public static DependencyProperty HoverProperty = DependencyProperty.Register(nameof(Hover), typeof(bool), typeof(TileView));
        public static DependencyProperty MarkProperty = DependencyProperty.Register(nameof(Mark), typeof(bool), typeof(TileView));
        public static DependencyProperty SizeColorProperty = DependencyProperty.Register(nameof(SizeColor), typeof(ColorSize), typeof(TileView));
        public static DependencyProperty StringSizeProperty = DependencyProperty.Register(nameof(StringSize), typeof(string), typeof(TileView));

        /// <summary>
        /// Cache behind Image. Null means no icon has been produced yet, so the next read tries to
        /// load it again.
        /// </summary>
        ImageSource image;

        public DropState DropState { get; set; } = DropState.CannotDrop;
        /// <summary>
        /// oFrameSize and oFramePoint hold the previous frame, and FrameSize and FramePoint the
        /// current one. UpdateFrame moves the current values into the "o" ones before storing the
        /// new ones.
        /// </summary>
        public Size oFrameSize { get; set; } = new Size(0, 0);
        public Size FrameSize { get; set; } = new Size(0, 0);

        /// <summary>
        /// Текущие координаты объекта на канвасе
        /// </summary>
        public Point oFramePoint { get; set; } = new Point(0, 0);
        public Point FramePoint { get; set; } = new Point(0, 0);

        /// <summary>
        /// Событие выделения
        /// </summary>
        public event EventHandler SelectionItemChangedEvent;

        /// <summary>
        /// Событие снятия выделения
        /// </summary>
        public event EventHandler ResetSelectionEvent;
        public event EventHandler ToolTipOpeningEvent;
        public event EventHandler DragBeginEvent;
        public event EventHandler DragCompleteEvent;
        public event EventHandler DropStateChangeEvent;
        public event MouseEventHandler MouseDoubleClickEvent;

        public TileView()
        {
            InitializeComponent();
            // SetIconByType reads the type icons from the tile's own resources.
            foreach (var key in new[] { "FolderIcon", "DocsIcon", "ArchiveIcon", "VideoIcon", "MusicIcon", "PictureIcon", "OtherIcon" })
                Resources[key] = Utils.FindImageByName(key);
        }

        public AbstractFSObject DataObject
        {
            get { return (AbstractFSObject)GetValue(ObjectProperty); }
            set
            {
                // These setter steps run only when DataObject is assigned through this wrapper in
                // code. A binding or a direct SetValue bypasses them, including DataContext and
                // UpdateIcon.
                DataContext = this;
                SetValue(ObjectProperty, value);
                OnPropertyChanged("ObjectProperty");

                if (value != null)
                {
                    UpdateIcon();
                }
            }
        }

        public Visibility IconVisibility
        {
            get { return (Visibility)GetValue(IconVisibilityProperty); }
            set
            {
                SetValue(IconVisibilityProperty, value);
                OnPropertyChanged("IconVisibilityProperty");
            }
        }

        public Visibility TextVisibility
        {
            get { return (Visibility)GetValue(TextVisibilityProperty); }
            set
            {
                SetValue(TextVisibilityProperty, value);
                OnPropertyChanged("TextVisibilityProperty");
            }
        }

        public Brush IconColor
        {
            get { return (Brush)GetValue(IconColorProperty); }
            set
            {
                SetValue(IconColorProperty, value);
                OnPropertyChanged("IconColorProperty");
            }
        }

        public bool Selected
        {
            get { return (bool)GetValue(SelectedProperty); }
            set
            {
                SetValue(SelectedProperty, value);
                OnPropertyChanged("SelectedProperty");
            }
        }

        public bool Hover
        {
            get { return (bool)GetValue(HoverProperty); }
            set
            {
                SetValue(HoverProperty, value);
                OnPropertyChanged("HoverProperty");
            }
        }

        public bool Mark
        {
            get { return (bool)GetValue(MarkProperty); }
            set
            {
                SetValue(MarkProperty, value);
                // The mark is mirrored onto the underlying file or folder object, so it also stays
                // with the data and not only the tile. UpdateIcon follows because the icon colour
                // depends on Mark.
                if (DataObject is ExistingFile fobj)
                {
                    fobj.Mark = value;
                }
                if (DataObject is ExistingFolder obj)
                {
                    obj.Mark = value;
                }
                OnPropertyChanged("MarkProperty");
                UpdateIcon();
            }
        }

        public ColorSize SizeColor
        {
            get { return (ColorSize)GetValue(SizeColorProperty); }
            set
            {
                SetValue(SizeColorProperty, value);
                OnPropertyChanged("SizeColorProperty");
            }
        }

        public string StringSize
        {
            get { return (string)GetValue(StringSizeProperty); }
            set
            {
                SetValue(StringSizeProperty, value);
                OnPropertyChanged("StringSizeProperty");
            }
        }

        /// <summary>
        /// Изображение
        /// </summary>
        public ImageSource Image
        {
            get
            {
                // Folders get the small open-folder icon. Files first try the shell's icon-only
                // medium thumbnail. That thumbnail is returned directly and not stored in image,
                // so each read queries the shell again.
                if (image == null)
                {
                    System.Drawing.Icon icon = null;
                    if (DataObject.IsFolder)
                    {
                        icon = IconReader.GetFolderIcon(IconReader.IconSize.Small, IconReader.FolderType.Open, false);
                    }
                    else
                    {
                        try
                        {
                            ShellFile file = ShellFile.FromFilePath(DataObject.fileName);
                            if (file != null)
                            {
                                file.Thumbnail.FormatOption = ShellThumbnailFormatOption.IconOnly;
                                ImageSource i = file.Thumbnail.MediumBitmapSource;

                                if (i != null)
                                {
                                    // Freezing makes the bitmap immutable, so it can be used
                                    // outside the thread that created it.
                                    i.Freeze();
                                }

                                file.Dispose();
                                file = null;
                                if (i != null)
                                {
                                    return i;
                                }
                            }
                        }
                        catch (System.Runtime.CompilerServices.RuntimeWrappedException)
                        {
                        }
                        catch
                        {
                        }
                        // This is reached when the shell gives no thumbnail or throws, because
                        // every exception above is swallowed. The fallback is the system icon for
                        // the file's extension, for example ".txt".
                        icon = IconReader.GetFileIcon(Path.GetExtension(DataObject.fileName), IconReader.IconSize.Small, false);
                    }

                    try
                    {
                        // If no icon was obtained, icon.Handle throws. The exception is caught,
                        // image stays null, and the getter returns null until a later read
                        // succeeds.
                        ImageSource i = System.Windows.Interop.Imaging.CreateBitmapSourceFromHIcon(icon.Handle, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
                        i.Freeze();
                        image = i;
                    }
                    catch (System.Runtime.CompilerServices.RuntimeWrappedException)
                    {
                    }
                    catch (Exception)
                    {
                    }
                }
                return image;
            }
            set
            {
                image = value;
                OnPropertyChanged("Image");
            }
        }

        /// <summary>
        /// Можно ли удалять объект из dataset.
        /// </summary>
        public bool IsRemovable
        {
            get 
            {
                // An object that is neither ExistingFile nor ExistingFolder, including null, keeps
                // both flags false and counts as removable. Otherwise it is removable only when it
                // is neither read-only nor system.
                bool isReadOnly = false;
                bool isSystem = false;
                if (DataObject is ExistingFile objf)
                {
                    isReadOnly = objf.IsReadOnly;
                    isSystem = objf.IsSystem;
                }
                if (DataObject is ExistingFolder obj)
                {
                    isReadOnly = obj.IsReadOnly;
                    isSystem = obj.IsSystem;
                }

                return !isReadOnly && !isSystem;
            }
        }

        /// <summary>
        /// Текущий размер объекта
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <param name="w"></param>
        /// <param name="h"></param>
        public void UpdateFrame(double x, double y, double w, double h)
        {
            // The current frame becomes the previous one before being replaced, so the last move
            // or resize can be compared with the new frame.
            oFrameSize = FrameSize;
            FrameSize = new Size(w, h);

            oFramePoint = FramePoint;
            FramePoint = new Point(x, y);

            // The corner radius shrinks with the smaller side. For example, 45×100 gets 3, 35×100
            // gets 2 (both checks match and the later one wins), and 80×100 keeps 4. UpdateIcon
            // then re-evaluates the content for the new size.
            MainBorder.CornerRadius = new CornerRadius(4);
            if (w < 50 || h < 50)
            {
                MainBorder.CornerRadius = new CornerRadius(3);
            }

            if (w < 40 || h < 40)
            {
                MainBorder.CornerRadius = new CornerRadius(2);
            }

            UpdateIcon();
        }

        public void DragBegin(object sender)
        {
            // The tile itself is the event sender, and the dragged element travels as the source
            // of a RoutedEventArgs that has no routed event.
            DragBeginEvent?.Invoke(this, new RoutedEventArgs(null, sender));
        }

        public void DragComplete(object sender)
        {
            DragCompleteEvent?.Invoke(this, new RoutedEventArgs(null, sender));
        }

        public void DropStateChange(classes.DropState state)
        {
            DropState = state;
            // Unlike the drag events, the sender here is the new DropState value, not the tile.
            DropStateChangeEvent?.Invoke(state, System.EventArgs.Empty);
        }

        /// <summary>
        /// Выставляет тип иконки и цвет для объекта
        /// </summary>
        public void UpdateIcon()
        {
            if (DataObject == null)
            {
                return;
            }

            // Size colour and size text are refreshed before the layout check, so they are current
            // for whichever content is shown.
            if (DataObject is ExistingFile fileobj)
            {
                SizeColor = fileobj.SizeColor();
                StringSize = fileobj.StringSize();
            }
            if (DataObject is ExistingFolder folderobj)
            {
                SizeColor = folderobj.SizeColor();
                StringSize = folderobj.StringSize();
            }

            // Layout rule by smaller side. From 24 to 60 with a name longer than 6 characters or a
            // size string of 6 or more, only the icon shows: 17 px when the side is under 30, 22
            // px otherwise. Any other case at 30 or below shows nothing. Above 30, text shows.
            // Example: 40×100 with name "report.docx" gets a 22 px icon; 40×100 with name "a.txt"
            // and a short size string shows text; 28×28 with a short name shows nothing.
            var minSide = FrameSize.Width < FrameSize.Height ? FrameSize.Width : FrameSize.Height;
            //Иконка
            if (minSide <= 60 && minSide >= 24)
            {
                if ((DataObject?.Name?.Length > 6) || (DataObject?.StringSize().Length >= 6))
                {
                    SetIconByType();
                    SetColorIcon();
                    IconImage.Width = IconImage.Height = minSide < 30 ? 17 : 22;
                    IconVisibility = Visibility.Visible;
                    TextVisibility = Visibility.Collapsed;
                    return;
                }
            }

            if (minSide <= 30)
            {
                IconVisibility = Visibility.Collapsed;
                TextVisibility = Visibility.Collapsed;
                return;
            }

            IconVisibility = Visibility.Collapsed;
            TextVisibility = Visibility.Visible;

        }

        public void SetColorIcon()
        {
            // Priority is Mark, then Selected, then the object's size class. A marked tile is
            // white regardless of its size.
            if (Mark)
            {
                IconColor = Utils.FindColorByName("WhiteIconColor");
                return;
            }
            if (Selected)
            {
                IconColor = Utils.FindColorByName("GrayIconColor");
                return;
            }
            switch (DataObject.SizeColor())
            {
                case ColorSize.Lite:
                    IconColor = Utils.FindColorByName("LightIconColor");
                    break;
                case ColorSize.Normal:
                    IconColor = Utils.FindColorByName("NormalIconColor");
                    break;
                case ColorSize.Medium:
                    IconColor = Utils.FindColorByName("MeduimIconColor");
                    break;
                case ColorSize.Large:
                    IconColor = Utils.FindColorByName("LargeIconColor");
                    break;
                case ColorSize.Heavy:
                    IconColor = Utils.FindColorByName("HeavyIconColor");
                    break;
                // Any other size class clears the brush.
                default:
                    IconColor = null;
                    break;
            }
        }

        public void SetIconByType()
        {
            // Every non-folder DataObject is cast to ExistingFile and dereferenced, so any other
            // type throws here. A group type not listed below leaves the previous image in place.
            if (DataObject.IsFolder)
            {
                IconImage.Source = (ImageSource)Resources["FolderIcon"];
                return;
            }
            var fobj = DataObject as ExistingFile;
            if (fobj.fileGroupType == FileGroupType.gtDocs)
            {
                IconImage.Source = (ImageSource)Resources["DocsIcon"];
            }
            if (fobj.fileGroupType == FileGroupType.gtArchives)
            {
                IconImage.Source = (ImageSource)Resources["ArchiveIcon"];
            }
            if (fobj.fileGroupType == FileGroupType.gtVideos)
            {
                IconImage.Source = (ImageSource)Resources["VideoIcon"];
            }
            if (fobj.fileGroupType == FileGroupType.gtMusic)
            {
                IconImage.Source = (ImageSource)Resources["MusicIcon"];
            }
            if (fobj.fileGroupType == FileGroupType.gtPictures)
            {
                IconImage.Source = (ImageSource)Resources["PictureIcon"];
            }
            if (fobj.fileGroupType == FileGroupType.gtOther)
            {
                IconImage.Source = (ImageSource)Resources["OtherIcon"];
            }
        }

        private void UserControl_ToolTipOpening(object sender, ToolTipEventArgs e)
        {
            // Listeners get the data object as sender. The tooltip is then cancelled when the
            // canvas is not in large-files mode and the tile already shows its text.
            ToolTipOpeningEvent?.Invoke(DataObject, e);

            if (!TreeMapCanvas.Instance.LargeFilesMode && TextVisibility != Visibility.Collapsed)
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Shared between the left-click and double-click handlers: it is true from a double click
        /// until that handler's delayed callback clears it about 200 ms later.
        /// </summary>
        bool isDoubble = false;
        private void BaseView_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Marking the click handled keeps it from bubbling to parent elements such as the
            // canvas.
            e.Handled = true;

            if (isDoubble)
            {
                return;
            }

            // The toggle waits 200 ms and then checks on the UI thread. If a double click arrived
            // in the meantime, isDoubble is true and the single-click toggle is skipped. The
            // second button-up of a double click returns early above.
            Task.Delay(200).ContinueWith(t =>
            {
                Application.Current?.Dispatcher?.Invoke(new Action(() =>
                {
                    if (!isDoubble)
                    {
                        Mark = !Mark;
                        SelectionItemChangedEvent?.Invoke(this, e);
                    }
                }));
            });
        }

        private void BaseView_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;

            // Right-clicking a tile that is already marked leaves the current selection alone.
            // Right-clicking an unmarked tile first asks listeners to clear other selections, then
            // marks this tile alone.
            if (Mark)
            {
                return;
            }

            ResetSelectionEvent?.Invoke(this, e);

            Mark = true;
            SelectionItemChangedEvent?.Invoke(this, e);
        }
        private void BaseView_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Right-button double clicks are swallowed and do not touch isDoubble.
            if (e.ChangedButton == MouseButton.Right)
            {
                e.Handled = true;
                return;
            }
            isDoubble = true;
            Task.Delay(200).ContinueWith(t =>
            {
                Application.Current?.Dispatcher?.Invoke(new Action(() =>
                {
                    isDoubble = false;
                    // The flag is always cleared, but only folders go on. Their mark and hover are
                    // cleared before listeners handle the double click, so a file's double click
                    // only cancels the pending single-click toggle.
                    if (!DataObject.IsFolder)
                    {
                        return;
                    }
                    Mark = false;
                    Hover = false;
                    MouseDoubleClickEvent?.Invoke(this, e);
                }));
            });
        }
        private void BaseView_MouseEnter(object sender, MouseEventArgs e)
        {
        }

        private void BaseView_MouseLeave(object sender, MouseEventArgs e)
        {
        }

        private void BaseView_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
        }

        private void BaseView_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {

        }
    }
}
