/*
 * Holds the whole toolbar's state as one shared object of notifying properties. Code assigns a
 * property, Set stores the value and raises PropertyChanged with that property's name, and
 * whatever is bound to Instance refreshes that one value. Nothing here checks that values fit
 * together: a button's Enable, Visible, Title and Image are separate values, so code that shows a
 * button must set each one it needs. No call has to come first and there is no reset, so a value
 * stays until something writes over it.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Media;
using DD.Commands;

namespace DD
{
    /// <summary>
    /// The toolbar state shared by all screens: every view model writes its buttons here, and the
    /// toolbar view binds to the single instance.
    /// </summary>
    public class MainToolbar : INotifyPropertyChanged
    {
        /// <summary>
        /// Created once, the first time the class is used, and never replaced, so a binding to
        /// Instance stays valid for the whole run. The class keeps its default public constructor,
        /// so a copy made elsewhere would raise its own events, not the ones the bound toolbar
        /// listens to.
        /// </summary>
        public static MainToolbar Instance { get; } = new MainToolbar();

        /// <summary>
        /// Raised only by Set, once for each real change. It always carries the name of a single
        /// property, so listeners refresh one value rather than all of them.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Every setter goes through here. The compiler fills name with the calling property's
        /// name, so each setter passes only its field and the new value. Values are compared with
        /// the default equality for T: two equal texts count as the same string, and an ImageSource
        /// uses whatever Equals its image type defines.
        /// </summary>
        void Set<T>(ref T field, T value, [CallerMemberName] string name = null)
        {
            // An unchanged value returns early, so no binding refreshes and no listener runs. For
            // example, starting from the default false, setting BackButtonEnable to true twice
            // raises one event, on the first call only.
            if (EqualityComparer<T>.Default.Equals(field, value)) return;
            // The field is written before the event is raised, so a handler that reads the
            // property back sees the new value.
            field = value;
            // Listeners run at once on the caller's thread. With no subscriber, the
            // null-conditional call skips the event.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        /// <summary>
        /// The Back button is the first group of four separate members: Enable, Image, Title and
        /// Visible. Every bool here starts false, so the button stays hidden and disabled until a
        /// screen sets both flags.
        /// </summary>
        bool _backButtonEnable; public bool BackButtonEnable { get => _backButtonEnable; set => Set(ref _backButtonEnable, value); }
        ImageSource _backButtonImage; public ImageSource BackButtonImage { get => _backButtonImage; set => Set(ref _backButtonImage, value); }
        string _backButtonTitle; public string BackButtonTitle { get => _backButtonTitle; set => Set(ref _backButtonTitle, value); }
        bool _backButtonVisible; public bool BackButtonVisible { get => _backButtonVisible; set => Set(ref _backButtonVisible, value); }
        /// <summary>
        /// The backward and forward buttons have no Title member, only Enable, Image and Visible,
        /// so they have no text to set.
        /// </summary>
        bool _backwardButtonEnable; public bool BackwardButtonEnable { get => _backwardButtonEnable; set => Set(ref _backwardButtonEnable, value); }
        ImageSource _backwardButtonImage; public ImageSource BackwardButtonImage { get => _backwardButtonImage; set => Set(ref _backwardButtonImage, value); }
        bool _backwardButtonVisible; public bool BackwardButtonVisible { get => _backwardButtonVisible; set => Set(ref _backwardButtonVisible, value); }
        /// <summary>
        /// The Cancel button has the same four members as Back; making it usable takes both
        /// CancelButtonVisible and CancelButtonEnable set to true.
        /// </summary>
        bool _cancelButtonEnable; public bool CancelButtonEnable { get => _cancelButtonEnable; set => Set(ref _cancelButtonEnable, value); }
        ImageSource _cancelButtonImage; public ImageSource CancelButtonImage { get => _cancelButtonImage; set => Set(ref _cancelButtonImage, value); }
        string _cancelButtonTitle; public string CancelButtonTitle { get => _cancelButtonTitle; set => Set(ref _cancelButtonTitle, value); }
        bool _cancelButtonVisible; public bool CancelButtonVisible { get => _cancelButtonVisible; set => Set(ref _cancelButtonVisible, value); }
        /// <summary>
        /// FiltersButtonChecked holds the toggled state apart from FiltersButtonVisible. The
        /// Filters button has no Enable or Image member here, so it cannot be greyed out through
        /// this class.
        /// </summary>
        bool _filtersButtonChecked; public bool FiltersButtonChecked { get => _filtersButtonChecked; set => Set(ref _filtersButtonChecked, value); }
        string _filtersButtonTitle; public string FiltersButtonTitle { get => _filtersButtonTitle; set => Set(ref _filtersButtonTitle, value); }
        bool _filtersButtonVisible; public bool FiltersButtonVisible { get => _filtersButtonVisible; set => Set(ref _filtersButtonVisible, value); }
        bool _forwardButtonEnable; public bool ForwardButtonEnable { get => _forwardButtonEnable; set => Set(ref _forwardButtonEnable, value); }
        ImageSource _forwardButtonImage; public ImageSource ForwardButtonImage { get => _forwardButtonImage; set => Set(ref _forwardButtonImage, value); }
        bool _forwardButtonVisible; public bool ForwardButtonVisible { get => _forwardButtonVisible; set => Set(ref _forwardButtonVisible, value); }
        /// <summary>
        /// The Help, Home, Main, MainMenu, Save and Secondary buttons follow the same Enable,
        /// Image, Title and Visible pattern as Back.
        /// </summary>
        bool _helpButtonEnable; public bool HelpButtonEnable { get => _helpButtonEnable; set => Set(ref _helpButtonEnable, value); }
        ImageSource _helpButtonImage; public ImageSource HelpButtonImage { get => _helpButtonImage; set => Set(ref _helpButtonImage, value); }
        string _helpButtonTitle; public string HelpButtonTitle { get => _helpButtonTitle; set => Set(ref _helpButtonTitle, value); }
        bool _helpButtonVisible; public bool HelpButtonVisible { get => _helpButtonVisible; set => Set(ref _helpButtonVisible, value); }
        /// <summary>
        /// The Hex button has a title but no image member.
        /// </summary>
        bool _hexButtonEnable; public bool HexButtonEnable { get => _hexButtonEnable; set => Set(ref _hexButtonEnable, value); }
        string _hexButtonTitle; public string HexButtonTitle { get => _hexButtonTitle; set => Set(ref _hexButtonTitle, value); }
        bool _hexButtonVisible; public bool HexButtonVisible { get => _hexButtonVisible; set => Set(ref _hexButtonVisible, value); }
        bool _homeButtonEnable; public bool HomeButtonEnable { get => _homeButtonEnable; set => Set(ref _homeButtonEnable, value); }
        ImageSource _homeButtonImage; public ImageSource HomeButtonImage { get => _homeButtonImage; set => Set(ref _homeButtonImage, value); }
        string _homeButtonTitle; public string HomeButtonTitle { get => _homeButtonTitle; set => Set(ref _homeButtonTitle, value); }
        bool _homeButtonVisible; public bool HomeButtonVisible { get => _homeButtonVisible; set => Set(ref _homeButtonVisible, value); }
        /// <summary>
        /// IconsViewButtonChecked, PlainViewButtonChecked, StructViewButtonChecked and
        /// TableViewButtonChecked are independent bools. Nothing here clears the others when one
        /// becomes true, so a screen that switches views must set each one itself.
        /// </summary>
        bool _iconsViewButtonChecked; public bool IconsViewButtonChecked { get => _iconsViewButtonChecked; set => Set(ref _iconsViewButtonChecked, value); }
        bool _iconsViewButtonEnable; public bool IconsViewButtonEnable { get => _iconsViewButtonEnable; set => Set(ref _iconsViewButtonEnable, value); }
        string _iconsViewButtonTitle; public string IconsViewButtonTitle { get => _iconsViewButtonTitle; set => Set(ref _iconsViewButtonTitle, value); }
        bool _iconsViewButtonVisible; public bool IconsViewButtonVisible { get => _iconsViewButtonVisible; set => Set(ref _iconsViewButtonVisible, value); }
        /// <summary>
        /// InfoBoxVisible is a lone flag; the info texts are the separate ToolbarInfoLabel and
        /// ToolbarInfoSubLabel members further down.
        /// </summary>
        bool _infoBoxVisible; public bool InfoBoxVisible { get => _infoBoxVisible; set => Set(ref _infoBoxVisible, value); }
        bool _mainButtonEnable; public bool MainButtonEnable { get => _mainButtonEnable; set => Set(ref _mainButtonEnable, value); }
        ImageSource _mainButtonImage; public ImageSource MainButtonImage { get => _mainButtonImage; set => Set(ref _mainButtonImage, value); }
        string _mainButtonTitle; public string MainButtonTitle { get => _mainButtonTitle; set => Set(ref _mainButtonTitle, value); }
        bool _mainButtonVisible; public bool MainButtonVisible { get => _mainButtonVisible; set => Set(ref _mainButtonVisible, value); }
        bool _mainMenuButtonEnable; public bool MainMenuButtonEnable { get => _mainMenuButtonEnable; set => Set(ref _mainMenuButtonEnable, value); }
        ImageSource _mainMenuButtonImage; public ImageSource MainMenuButtonImage { get => _mainMenuButtonImage; set => Set(ref _mainMenuButtonImage, value); }
        string _mainMenuButtonTitle; public string MainMenuButtonTitle { get => _mainMenuButtonTitle; set => Set(ref _mainMenuButtonTitle, value); }
        bool _mainMenuButtonVisible; public bool MainMenuButtonVisible { get => _mainMenuButtonVisible; set => Set(ref _mainMenuButtonVisible, value); }
        /// <summary>
        /// MainSegmentedSelectedIndex starts at 0, so the first segment counts as selected until a
        /// screen writes another index. The index is not checked against the number of segments.
        /// </summary>
        bool _mainSegmentedControlVisible; public bool MainSegmentedControlVisible { get => _mainSegmentedControlVisible; set => Set(ref _mainSegmentedControlVisible, value); }
        int _mainSegmentedSelectedIndex; public int MainSegmentedSelectedIndex { get => _mainSegmentedSelectedIndex; set => Set(ref _mainSegmentedSelectedIndex, value); }
        bool _plainViewButtonChecked; public bool PlainViewButtonChecked { get => _plainViewButtonChecked; set => Set(ref _plainViewButtonChecked, value); }
        bool _plainViewButtonEnable; public bool PlainViewButtonEnable { get => _plainViewButtonEnable; set => Set(ref _plainViewButtonEnable, value); }
        string _plainViewButtonTitle; public string PlainViewButtonTitle { get => _plainViewButtonTitle; set => Set(ref _plainViewButtonTitle, value); }
        bool _plainViewButtonVisible; public bool PlainViewButtonVisible { get => _plainViewButtonVisible; set => Set(ref _plainViewButtonVisible, value); }
        /// <summary>
        /// PreviewButtonChecked and PreviewVisible are separate values; setting one does not change
        /// the other.
        /// </summary>
        bool _previewButtonChecked; public bool PreviewButtonChecked { get => _previewButtonChecked; set => Set(ref _previewButtonChecked, value); }
        bool _previewButtonEnable; public bool PreviewButtonEnable { get => _previewButtonEnable; set => Set(ref _previewButtonEnable, value); }
        string _previewButtonTitle; public string PreviewButtonTitle { get => _previewButtonTitle; set => Set(ref _previewButtonTitle, value); }
        bool _previewButtonVisible; public bool PreviewButtonVisible { get => _previewButtonVisible; set => Set(ref _previewButtonVisible, value); }
        bool _previewVisible; public bool PreviewVisible { get => _previewVisible; set => Set(ref _previewVisible, value); }
        bool _saveButtonEnable; public bool SaveButtonEnable { get => _saveButtonEnable; set => Set(ref _saveButtonEnable, value); }
        ImageSource _saveButtonImage; public ImageSource SaveButtonImage { get => _saveButtonImage; set => Set(ref _saveButtonImage, value); }
        string _saveButtonTitle; public string SaveButtonTitle { get => _saveButtonTitle; set => Set(ref _saveButtonTitle, value); }
        bool _saveButtonVisible; public bool SaveButtonVisible { get => _saveButtonVisible; set => Set(ref _saveButtonVisible, value); }
        /// <summary>
        /// One of only two fields that start at something other than the type default. The search
        /// box starts enabled but still hidden, because SearchBoxVisible starts false.
        /// </summary>
        bool _searchBoxEnable = true; public bool SearchBoxEnable { get => _searchBoxEnable; set => Set(ref _searchBoxEnable, value); }
        /// <summary>
        /// Starts as an empty string rather than null, so anything reading the text before the user
        /// types gets an empty value. Setting it to an equal text raises nothing.
        /// </summary>
        string _searchBoxText = ""; public string SearchBoxText { get => _searchBoxText; set => Set(ref _searchBoxText, value); }
        bool _searchBoxVisible; public bool SearchBoxVisible { get => _searchBoxVisible; set => Set(ref _searchBoxVisible, value); }
        bool _secondaryButtonEnable; public bool SecondaryButtonEnable { get => _secondaryButtonEnable; set => Set(ref _secondaryButtonEnable, value); }
        ImageSource _secondaryButtonImage; public ImageSource SecondaryButtonImage { get => _secondaryButtonImage; set => Set(ref _secondaryButtonImage, value); }
        string _secondaryButtonTitle; public string SecondaryButtonTitle { get => _secondaryButtonTitle; set => Set(ref _secondaryButtonTitle, value); }
        bool _secondaryButtonVisible; public bool SecondaryButtonVisible { get => _secondaryButtonVisible; set => Set(ref _secondaryButtonVisible, value); }
        /// <summary>
        /// The Sort button has a title but no image, and follows the Enable and Visible pattern of
        /// the others.
        /// </summary>
        bool _sortButtonEnable; public bool SortButtonEnable { get => _sortButtonEnable; set => Set(ref _sortButtonEnable, value); }
        string _sortButtonTitle; public string SortButtonTitle { get => _sortButtonTitle; set => Set(ref _sortButtonTitle, value); }
        bool _sortButtonVisible; public bool SortButtonVisible { get => _sortButtonVisible; set => Set(ref _sortButtonVisible, value); }
        /// <summary>
        /// Holds a MainCommands value for the start/stop button, next to its usual Enable, Image,
        /// Title and Visible members. It starts at the enum's zero value, and assigning the same
        /// command again raises no change.
        /// </summary>
        MainCommands _startStopButtonArg; public MainCommands StartStopButtonArg { get => _startStopButtonArg; set => Set(ref _startStopButtonArg, value); }
        bool _startStopButtonEnable; public bool StartStopButtonEnable { get => _startStopButtonEnable; set => Set(ref _startStopButtonEnable, value); }
        ImageSource _startStopButtonImage; public ImageSource StartStopButtonImage { get => _startStopButtonImage; set => Set(ref _startStopButtonImage, value); }
        string _startStopButtonTitle; public string StartStopButtonTitle { get => _startStopButtonTitle; set => Set(ref _startStopButtonTitle, value); }
        bool _startStopButtonVisible; public bool StartStopButtonVisible { get => _startStopButtonVisible; set => Set(ref _startStopButtonVisible, value); }
        /// <summary>
        /// The struct and table view buttons repeat the Checked, Enable, Title and Visible set used
        /// by the icons and plain view buttons.
        /// </summary>
        bool _structViewButtonChecked; public bool StructViewButtonChecked { get => _structViewButtonChecked; set => Set(ref _structViewButtonChecked, value); }
        bool _structViewButtonEnable; public bool StructViewButtonEnable { get => _structViewButtonEnable; set => Set(ref _structViewButtonEnable, value); }
        string _structViewButtonTitle; public string StructViewButtonTitle { get => _structViewButtonTitle; set => Set(ref _structViewButtonTitle, value); }
        bool _structViewButtonVisible; public bool StructViewButtonVisible { get => _structViewButtonVisible; set => Set(ref _structViewButtonVisible, value); }
        bool _tableViewButtonChecked; public bool TableViewButtonChecked { get => _tableViewButtonChecked; set => Set(ref _tableViewButtonChecked, value); }
        bool _tableViewButtonEnable; public bool TableViewButtonEnable { get => _tableViewButtonEnable; set => Set(ref _tableViewButtonEnable, value); }
        string _tableViewButtonTitle; public string TableViewButtonTitle { get => _tableViewButtonTitle; set => Set(ref _tableViewButtonTitle, value); }
        bool _tableViewButtonVisible; public bool TableViewButtonVisible { get => _tableViewButtonVisible; set => Set(ref _tableViewButtonVisible, value); }
        /// <summary>
        /// Title starts null, like every string here except SearchBoxText.
        /// </summary>
        string _title; public string Title { get => _title; set => Set(ref _title, value); }
        /// <summary>
        /// ToolBarLeftPadding and ToolBarLeftPaddingStored are two independent doubles that both
        /// start at 0. Neither setter copies into the other, so any saving or restoring between
        /// them is done by the code that writes them.
        /// </summary>
        double _toolBarLeftPadding; public double ToolBarLeftPadding { get => _toolBarLeftPadding; set => Set(ref _toolBarLeftPadding, value); }
        double _toolBarLeftPaddingStored; public double ToolBarLeftPaddingStored { get => _toolBarLeftPaddingStored; set => Set(ref _toolBarLeftPaddingStored, value); }
        /// <summary>
        /// ToolbarInfoLabel and ToolbarInfoSubLabel are set separately and both start null.
        /// Changing one raises a change only for that one.
        /// </summary>
        string _toolbarInfoLabel; public string ToolbarInfoLabel { get => _toolbarInfoLabel; set => Set(ref _toolbarInfoLabel, value); }
        string _toolbarInfoSubLabel; public string ToolbarInfoSubLabel { get => _toolbarInfoSubLabel; set => Set(ref _toolbarInfoSubLabel, value); }
        /// <summary>
        /// Unlike the other buttons, the unmount results button has only a Visible member, with no
        /// title, image or enable flag.
        /// </summary>
        bool _unmountResultsButtonVisible; public bool UnmountResultsButtonVisible { get => _unmountResultsButtonVisible; set => Set(ref _unmountResultsButtonVisible, value); }
        /// <summary>
        /// The view log button closes the list with the same four members as Back, all starting at
        /// their type defaults.
        /// </summary>
        bool _viewLogButtonEnable; public bool ViewLogButtonEnable { get => _viewLogButtonEnable; set => Set(ref _viewLogButtonEnable, value); }
        ImageSource _viewLogButtonImage; public ImageSource ViewLogButtonImage { get => _viewLogButtonImage; set => Set(ref _viewLogButtonImage, value); }
        string _viewLogButtonTitle; public string ViewLogButtonTitle { get => _viewLogButtonTitle; set => Set(ref _viewLogButtonTitle, value); }
        bool _viewLogButtonVisible; public bool ViewLogButtonVisible { get => _viewLogButtonVisible; set => Set(ref _viewLogButtonVisible, value); }
    }
}
