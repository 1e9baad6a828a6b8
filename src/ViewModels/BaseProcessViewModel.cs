/*
 * Holds the bindable state of a progress screen, including captions, labels, images, the progress
 * value, an indeterminate flag, a completion state and optional pause and cancel buttons, and
 * raises a change notification by property name on every set. WillClosingView and
 * UpdateNaviControls each run the base logic first and then hide and disable all outer navigation
 * buttons. The command properties build a new DelegateCommand on each read. The cancel command
 * forwards cmdCancel to Global.Instance.MainCommand, and it does so only while CancelHomeCommand
 * is cmdCancel.
 */
namespace DD.ViewModels;

using DD.classes;
using DD.Commands;
using DD.Resources.Strings;
using DDCore;
using System.Collections.ObjectModel;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Animation;

public class BaseProcessViewModel : BaseViewModel
{
	/// <summary>
	/// Forwards to the private overload with true.
	/// </summary>
	public void Dispose()
	{
		Dispose(true);
	}

	private void Dispose(bool b)
	{

	}

	#region View State Funcs

	#region Outer Navigation Section

	/// <summary>
	/// Lets the base closing logic run first, then clears all ten outer navigation flags in one
	/// chained assignment, so none of them stays visible or clickable while the view closes.
	/// </summary>
	public override void WillClosingView()
	{
		base.WillClosingView();

		HomeButtonVisible = HomeButtonEnable =
		HelpButtonEnable = HelpButtonVisible =
		MainButtonVisible = MainButtonEnable =
		SecondaryButtonEnable = SecondaryButtonVisible =
		CancelButtonEnable = CancelButtonVisible = false;

	}


	/// <summary>
	/// Applies the same reset as WillClosingView after the base refresh, so whatever the base sets
	/// for these buttons is overridden to hidden and disabled.
	/// </summary>
	public override void UpdateNaviControls()
	{
		base.UpdateNaviControls();

		HomeButtonVisible = HomeButtonEnable =
		HelpButtonEnable = HelpButtonVisible =
		MainButtonVisible = MainButtonEnable =
		SecondaryButtonEnable = SecondaryButtonVisible =
		CancelButtonEnable = CancelButtonVisible = false;

	}

	#endregion

	#endregion

	/// <summary>
	/// Assigned from outside; nothing in this class reads it.
	/// </summary>
	public HomeViewModel homeViewModel { get; set; }

	#region Main ProgressView Section

	#region Fields

	/// <summary>
	/// Backing fields for the bound properties below. Within this class they change only through
	/// their setters or initializers, so each change raises a notification.
	/// </summary>
	ObservableCollection<Inline> inlineList;

	ImageSource mainImageSource;

	bool isIndeterminate;

	double progressVal;

	ImageSource stateImageSource;

	string mainCaptionLabel;
	string stateLabel;
	string stateValue;
	string pathLabel;
	string pathValue;
	string descriptionValue;
	string sourceTypeLabel;
	string sourceLabel;
    string tutorialLabel;

	string firstButtonTitle;
	MainCommands firstCommandParam;

	bool methodVisible;
	bool descriptionVisible;
	string methodLabel;
	string methodValue;

	string subCaptionLabel;
	/// <summary>
	/// Starts as CompleteOk and stays so until IsIndeterminate is switched on, which sets it to
	/// Default.
	/// </summary>
	PrState completeSate=PrState.CompleteOk;

	bool showResultsEnabled;

	string leftProgressLabel;
	string rightProgressLabel;
	/// <summary>
	/// True by default, so the small progress bar shows until a derived screen hides it.
	/// </summary>
	bool smallProgressVisible=true;

	#endregion

	#region Binded Props

	public ObservableCollection<Inline> InlineList
	{
		get { return inlineList; }
		set { inlineList = value; OnPropertyChanged("InlineList"); }
	}

	public ImageSource MainImageSource
	{
		get { return mainImageSource; }
		set { mainImageSource = value; OnPropertyChanged("MainImageSource"); }
	}

	public bool IsIndeterminate
	{
		get
		{
			return isIndeterminate;
		}
		// Switching on also resets ProgressVal to 0.2 and CompleteSate to Default, and each of
		// those raises its own notification before this one. Switching off leaves both unchanged.
		// Example: a finished screen at ProgressVal 1.0 that is set to indeterminate shows 0.2 and
		// state Default.
		set
		{

			isIndeterminate = value;
			
			if(isIndeterminate)
			{
				ProgressVal = 0.2;
				CompleteSate = PrState.Default;
			}

			OnPropertyChanged("IsIndeterminate");
		}
	}

	public double ProgressVal
	{
		get
		{
			return progressVal;
		}
		set
		{
			progressVal = value;
			OnPropertyChanged("ProgressVal");
		}
	}

	public ImageSource StateImageSource
	{
		get { return stateImageSource; }
		set { stateImageSource = value; OnPropertyChanged("StateImageSource"); }
	}

	public string MainCaptionLabel
	{
		get { return mainCaptionLabel; }
		set { mainCaptionLabel = value; OnPropertyChanged("MainCaptionLabel"); }
	}
	public string StateLabel
	{
		get { return stateLabel; }
		set { stateLabel = value; OnPropertyChanged("StateLabel"); }
	}
	public string StateValue
	{
		get { return stateValue; }
		set { stateValue = value; OnPropertyChanged("StateValue"); }
	}
	public string PathLabel
	{
		get { return pathLabel; }
		set { pathLabel = value; OnPropertyChanged("PathLabel"); }
	}
	public string PathValue
	{
		get { return pathValue; }
		set { pathValue = value; OnPropertyChanged("PathValue"); }
	}

	public string DescriptionValue
	{
		get { return descriptionValue; }
		set { descriptionValue = value; OnPropertyChanged("DescriptionValue"); }
	}
	
	
	public string SourceTypeLabel
	{
		get { return sourceTypeLabel; }
		set { sourceTypeLabel = value; OnPropertyChanged("SourceTypeLabel"); }
	}
	public string SourceLabel
	{
		get { return sourceLabel; }
		set { sourceLabel = value; OnPropertyChanged("SourceLabel"); }
	}
	

	public string TutorialLabel
	{
		get { return tutorialLabel; }
		set { tutorialLabel = value; OnPropertyChanged("TutorialLabel"); }
	}

	public string FirstButtonTitle
	{
		get { return firstButtonTitle; }
		set { firstButtonTitle = value; OnPropertyChanged("FirstButtonTitle"); }
	}

	public MainCommands FirstCommandParam
	{
		get { return firstCommandParam; }
		set { firstCommandParam = value; OnPropertyChanged("FirstCommandParam"); }
	}


	public bool MethodVisible
    {
		get { return methodVisible; }
		set { methodVisible = value; OnPropertyChanged("MethodVisible"); }
    }

	public bool DescriptionVisible
	{
		get { return descriptionVisible; }
		set { descriptionVisible = value; OnPropertyChanged("DescriptionVisible"); }
	}

	public string MethodLabel
	{
		get { return methodLabel; }
		set { methodLabel = value; OnPropertyChanged("MethodLabel"); }
	}
	public string MethodValue
	{
		get { return methodValue; }
		set { methodValue = value; OnPropertyChanged("MethodValue"); }
	}

	public string SubCaptionLabel
	{
		get { return subCaptionLabel; }
		set { subCaptionLabel = value; OnPropertyChanged("SubCaptionLabel"); }
	}

	public PrState CompleteSate
	{
		get { return completeSate; }
		set { completeSate = value; OnPropertyChanged("CompleteSate"); }
	}

	/// <summary>
	/// Backed by showResultsEnabled, but the notification uses the name SecondaryButtonEnabled, so
	/// bindings must target this property name.
	/// </summary>
	public bool SecondaryButtonEnabled
	{
		get { return showResultsEnabled; }
		set { showResultsEnabled = value; OnPropertyChanged("SecondaryButtonEnabled"); }
	}

	public string LeftProgressLabel
	{
		get { return leftProgressLabel; }
		set { leftProgressLabel = value; OnPropertyChanged("LeftProgressLabel"); }
	}
	public string RightProgressLabel
	{
		get { return rightProgressLabel; }
		set { rightProgressLabel = value; OnPropertyChanged("RightProgressLabel"); }
	}

	public bool SmallProgressVisible
	{
		get { return smallProgressVisible; }
		set { smallProgressVisible = value; OnPropertyChanged("SmallProgressVisible"); }
	}

	string sourceNameLabel;
	
	public string SourceNameLabel
	{
		get { return sourceNameLabel; }
		set { sourceNameLabel = value; OnPropertyChanged("SourceNameLabel"); }
	}

	string mainProgressLabel;
	string descriptionProgressLabel;
	public string MainProgressLabel
	{
		get { return mainProgressLabel; }
		set { mainProgressLabel = value; OnPropertyChanged("MainProgressLabel"); }
	}

	public string DescriptionProgressLabel
	{
		get { return descriptionProgressLabel; }
		set { descriptionProgressLabel = value; OnPropertyChanged("DescriptionProgressLabel"); }
	}

	#endregion

	#region Optional Buttons

	/// <summary>
	/// Starts with the msg0681 resource text and cmdStop. The setters let a derived screen swap
	/// both.
	/// </summary>
	string pauseResumeTitle= Default_aspx.msg0681;
	public string PauseResumeTitle
	{
		get { return pauseResumeTitle; }
		set { pauseResumeTitle = value; OnPropertyChanged("PauseResumeTitle"); }
	}

	MainCommands pauseResumeCommand = MainCommands.cmdStop;
	public MainCommands PauseResumeCommand
	{
		get { return pauseResumeCommand; }
		set { pauseResumeCommand = value; OnPropertyChanged("PauseResumeCommand"); }
	}

	bool pauseResumeVisible;
	public bool PauseResumeVisible
	{
		get { return pauseResumeVisible; }
		set { pauseResumeVisible = value; OnPropertyChanged("PauseResumeVisible"); }
	}

	bool pauseResumeEnabled;
	public bool PauseResumeEnabled
	{
		get { return pauseResumeEnabled; }
		set { pauseResumeEnabled = value; OnPropertyChanged("PauseResumeEnabled"); }
	}

	/// <summary>
	/// Each read returns a new DelegateCommand instance. CanExecuteFunc always returns true, so the
	/// command itself never disables a bound button.
	/// </summary>
	public System.Windows.Input.ICommand PauseResumeCommandAction
	{
		get
		{
			return new DelegateCommand {
				CanExecuteFunc = () => { 
					return true; 
				},
				CommandAction = (parameter) => {
					switch (PauseResumeCommand)
					{
						case MainCommands.cmdResume:
						default:
							break;
					}
				}
			};
		}
	}

	/// <summary>
	/// Defaults to the msgcancel resource text, paired with cmdCancel below, so the button cancels
	/// until a derived screen changes the command.
	/// </summary>
	string cancelHomeTitle = Default_aspx.msgcancel;
	public string CancelHomeTitle
	{
		get { return cancelHomeTitle; }
		set { cancelHomeTitle = value; OnPropertyChanged("CancelHomeTitle"); }
	}

	MainCommands cancelHomeCommand = MainCommands.cmdCancel;
	public MainCommands CancelHomeCommand
	{
		get { return cancelHomeCommand; }
		set { cancelHomeCommand = value; OnPropertyChanged("CancelHomeCommand"); }
	}

	/// <summary>
	/// Builds a new command on each read. The click forwards cmdCancel to
	/// Global.Instance.MainCommand only while CancelHomeCommand equals cmdCancel, and any other
	/// value makes the click do nothing.
	/// </summary>
	public System.Windows.Input.ICommand CancelHomeCommandAction
	{
		get
		{
			return new DelegateCommand
			{
				CanExecuteFunc = () => {  return true; },
				CommandAction = (parameter) => {
					if (CancelHomeCommand == MainCommands.cmdCancel)
					{ Global.Instance.MainCommand.Execute(MainCommands.cmdCancel); }
				}
			};
		}
	}
#endregion

#endregion
}
