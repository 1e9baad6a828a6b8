/*
 * Shared base for the completion screens. It holds the bindable fields those screens fill in:
 * images, state, caption, path, source, description, method and button texts. On a navigation
 * refresh or on closing, it hides and disables the home, help, main and cancel buttons. Subclasses
 * set these properties from their own parameters in UpdateControls or in their constructor. The
 * view picks up each change through the property-changed notification that every setter raises.
 */
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using DD.classes;
using DD.Commands;
using DDCore;

namespace DD.ViewModels
{
	public class BaseCompleteViewModel: BaseViewModel
	{
		private ObservableCollection<System.Windows.Documents.Inline> inlineList;
		private bool isIndeterminate;
		private ImageSource mainImageSource;
		private ImageSource stateImageSource;
		private string mainCaptionLabel;
		private string stateLabel;
		private string stateValue;
		private string pathLabel;
		private string pathValue;
		private string descriptionValue;
		private string sourceTypeLabel;
		/// <summary>
		/// Starts true, so the source label shows unless a subclass turns it off.
		/// </summary>
		private bool sourceLabelVisisble = true;
		private string sourceLabel;

		private string tutorialLabel;
		private string firstButtonTitle;
		private MainCommands firstCommandParam;

		private bool methodVisible;
		private bool descriptionVisible;
		
		private string methodLabel;
		private string methodValue;
		private string subCaptionLabel;
		
		/// <summary>
		/// Stays in the success state until a subclass sets CompleteSate.
		/// </summary>
		private PrState completeSate = PrState.CompleteOk;
		/// <summary>
		/// Backs SecondaryButtonEnabled.
		/// </summary>
		private bool showResultsEnabled;
		
		
		public void Dispose(){
			Dispose(true);
		}
		
		private void Dispose(bool b){
		}
		
		/// <summary>
		/// The base call runs first, so these four buttons end up hidden and disabled whatever the
		/// base closing step set.
		/// </summary>
		public override void WillClosingView()
		{
			base.WillClosingView();
			
			HomeButtonVisible = HomeButtonEnable = false;
			HelpButtonEnable = HelpButtonVisible = false;
			MainButtonVisible = MainButtonEnable = false;
			CancelButtonEnable = CancelButtonVisible = false;
		}

		/// <summary>
		/// Applies the same button reset as WillClosingView each time the navigation controls are
		/// refreshed. A subclass that calls base and then sets buttons itself gets the final say.
		/// </summary>
		public override void UpdateNaviControls()
		{
			base.UpdateNaviControls();
			
			HomeButtonVisible = HomeButtonEnable = false;
			HelpButtonEnable = HelpButtonVisible = false;
			MainButtonVisible = MainButtonEnable = false;
			CancelButtonEnable = CancelButtonVisible = false;
		}
		
		
		/// <summary>
		/// Each setter stores the value and raises a notification with the property name as a
		/// literal string. It does so on every assignment, even when the value is unchanged.
		/// Renaming a property means updating that string too, or bound controls stop refreshing.
		/// </summary>
		public ObservableCollection<Inline> InlineList {
			get { return inlineList; }
			set {
				inlineList = value;
				OnPropertyChanged("InlineList");
			}
		}
		
		public bool IsIndeterminate {
			get { return isIndeterminate; }
			set {
				isIndeterminate = value;
				OnPropertyChanged("IsIndeterminate");
			}
		}
		
		public ImageSource MainImageSource {
			get { return mainImageSource; }
			set {
				mainImageSource = value;
				OnPropertyChanged("MainImageSource");
			}
		}
		
		public ImageSource StateImageSource {
			get { return stateImageSource; }
			set {
				stateImageSource = value;
				OnPropertyChanged("StateImageSource");
			}
		}
		
		public string MainCaptionLabel {
			get { return mainCaptionLabel; }
			set {
				mainCaptionLabel = value;
				OnPropertyChanged("MainCaptionLabel");
			}
		}		
				
		public string StateLabel {
			get { return stateLabel; }
			set {
				stateLabel = value;
				OnPropertyChanged("StateLabel");
			}
		}	
		
		public string StateValue {
			get { return stateValue; }
			set {
				stateValue = value;
				OnPropertyChanged("StateValue");
			}
		}	
		
		public string PathLabel {
			get { return pathLabel; }
			set {
				pathLabel = value;
				OnPropertyChanged("PathLabel");
			}
		}
		
		public string PathValue {
			get { return pathValue; }
			set {
				pathValue = value;
				OnPropertyChanged("PathValue");
			}
		}

		public string DescriptionValue {
			get { return descriptionValue; }
			set {
				descriptionValue = value;
				OnPropertyChanged("DescriptionValue");
			}
		}	
		
		public string SourceTypeLabel {
			get { return sourceTypeLabel; }
			set {
				sourceTypeLabel = value;
				OnPropertyChanged("SourceTypeLabel");
			}
		}	
		
		/// <summary>
		/// The notified name keeps the property's spelling, so it must match what the view binds
		/// to.
		/// </summary>
		public bool SourceLabelVisisble {
			get { return sourceLabelVisisble; }
			set {
				sourceLabelVisisble = value;
				OnPropertyChanged("SourceLabelVisisble");
			}
		}
		
		public string SourceLabel {
			get { return sourceLabel; }
			set {
				sourceLabel = value;
				OnPropertyChanged("SourceLabel");
			}
		}	
		
		public string TutorialLabel {
			get { return tutorialLabel; }
			set {
				tutorialLabel = value;
				OnPropertyChanged("TutorialLabel");
			}
		}	
		
		public string FirstButtonTitle {
			get { return firstButtonTitle; }
			set {
				firstButtonTitle = value;
				OnPropertyChanged("FirstButtonTitle");
			}
		}
		
		
		public MainCommands FirstCommandParam {
			get { return firstCommandParam; }
			set {
				firstCommandParam = value;
				OnPropertyChanged("FirstCommandParam");
			}
		}

		public bool MethodVisible {
			get { return methodVisible; }
			set {
				methodVisible = value;
				OnPropertyChanged("MethodVisible");
			}
		}
		
		public bool DescriptionVisible {
			get { return descriptionVisible; }
			set {
				descriptionVisible = value;
				OnPropertyChanged("DescriptionVisible");
			}
		}
		
		public string MethodLabel {
			get { return methodLabel; }
			set {
				methodLabel = value;
				OnPropertyChanged("MethodLabel");
			}
		}
		
		public string MethodValue {
			get { return methodValue; }
			set {
				methodValue = value;
				OnPropertyChanged("MethodValue");
			}
		}
						
		public string SubCaptionLabel {
			get { return subCaptionLabel; }
			set {
				subCaptionLabel = value;
				OnPropertyChanged("SubCaptionLabel");
			}
		}
		
		/// <summary>
		/// Subclasses set this to CompleteOk or CompleteErr alongside the matching state icon.
		/// </summary>
		public PrState CompleteSate {
			get { return completeSate; }
			set {
				completeSate = value;
				OnPropertyChanged("CompleteSate");
			}
		}
				
		/// <summary>
		/// Distinct from SecondaryButtonEnable, which comes from the base view model and which some
		/// subclasses set as well.
		/// </summary>
		public bool SecondaryButtonEnabled {
			get { return showResultsEnabled; }
			set {
				showResultsEnabled = value;
				OnPropertyChanged("SecondaryButtonEnabled");
			}
		}
	}
}
