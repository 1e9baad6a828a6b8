/*
 * Hosts a circular progress indicator built from two ProgressArc objects: a full background ring
 * and a value arc. Changing any of the four registered dependency properties calls RefreshControl.
 * RefreshControl picks colour resources from the current state, runs an OutsetArcCalculator over
 * MinValue, MaxValue and CurrentValue, copies the results onto the arcs, and raises change
 * notifications for both arc objects. MinValue and MaxValue are plain properties, so changing them
 * alone does not redraw.
 */
using DD.Views;
using System.Windows;
using System.Windows.Media;

namespace DD.classes
{
    /// <summary>
    /// Interaction logic for CircularProgressView.xaml
    /// </summary>
    public partial class CircularProgressView : BaseView
    {
        public ProgressArc BackgroundCircle { get; set; } = new ProgressArc();

		public ProgressArc ValueCircle {get;set;} = new ProgressArc();

        public double MaxValue {get;set;} = 1.0;

        public CircularProgressView()
        {
            // InitializeComponent runs first so resources declared by the XAML are loaded before
            // RefreshControl looks them up with FindResource, which throws when a key is missing.
            InitializeComponent();
            // Nothing else changes this angle, so the background arc stays a full circle and only
            // the value arc's angle varies.
            BackgroundCircle.Angle = 360;
            RefreshControl();
        }

        public double MinValue {get;set;} = 0;

        #region PROPERTIES
        //Current Value
        public static DependencyProperty CurrentValueProperty = DependencyProperty.Register("CurrentValue", typeof(double), typeof(CircularProgressView), new PropertyMetadata(OnCurrentItemChanged));
		public double CurrentValue
		{
			get { return (double)GetValue(CurrentValueProperty); }
			set { SetValue(CurrentValueProperty, value); OnPropertyChanged("CurrentValue"); }
		}

		public static DependencyProperty CurrentStateProperty = DependencyProperty.Register("CurrentState", typeof(PrState), typeof(CircularProgressView), new PropertyMetadata(OnCurrentItemChanged));
		public PrState CurrentState
		{
			get { return (PrState)GetValue(CurrentStateProperty); }
			set { SetValue(CurrentStateProperty, value); OnPropertyChanged("CurrentState"); }
		}

		public static DependencyProperty ImageSourceProperty = DependencyProperty.Register("MainImageSource", typeof(ImageSource), typeof(CircularProgressView), new PropertyMetadata(OnCurrentItemChanged));
		public ImageSource MainImageSource
		{
			get { return (ImageSource)GetValue(ImageSourceProperty); }
			set { SetValue(ImageSourceProperty, value); OnPropertyChanged("MainImageSource"); }
		}

		public static DependencyProperty IsIndeterminateProperty = DependencyProperty.Register("IsIndeterminate", typeof(bool), typeof(CircularProgressView), new PropertyMetadata(OnCurrentItemChanged));
		public bool IsIndeterminate
        {
			get { return (bool)GetValue(IsIndeterminateProperty); }
			set { SetValue(IsIndeterminateProperty, value); OnPropertyChanged("IsIndeterminate"); }
		}

		#endregion
		/// <summary>
		/// Shared change callback for all four properties; WPF invokes it only when the stored
		/// value actually changes.
		/// </summary>
		private static void OnCurrentItemChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
		{
			var cpView = (CircularProgressView)obj;
			cpView.RefreshControl();
		}

		public void RefreshControl()
        {
			// Completed states force CurrentValue to 1.0. If that is a change, it re-enters
			// RefreshControl through the callback, and the nested call sets 1.0 again without a
			// change, so the recursion stops after one level.
			if (CurrentState == PrState.CompleteErr)
			{
				CurrentValue = 1.0;
				ValueCircle.BackgroundColor = (Brush)FindResource("CompleteIssueBarBackgroundColor");
				ValueCircle.IndicatorColor = (Brush)FindResource("ProgressBarCompleteIssueColor");
			}
			else
			if (CurrentState == PrState.CompleteOk)
			{
				CurrentValue = 1.0;
				ValueCircle.BackgroundColor = (Brush)FindResource("CompleteSuccessBarBackgroundColor");
				ValueCircle.IndicatorColor = (Brush)FindResource("ProgressBarCompleteColor");
			}
			else
			if (CurrentState == PrState.Paused)
			{
				// Paused keeps the current value and only swaps colours.
				ValueCircle.BackgroundColor = (Brush)FindResource("CompletePausedBarBackgroundColor");
				ValueCircle.IndicatorColor = (Brush)FindResource("ProgressBarPausedColor");
			}
			else
			{
				ValueCircle.BackgroundColor = (Brush)FindResource("ProgressBackgroundColor");
				ValueCircle.IndicatorColor = (Brush)FindResource("ProgressBarIndicatorColor");
			}

			// A new calculator is built on every refresh from the arcs' current thicknesses, so a
			// changed Thickness takes effect on the next refresh.
			var calculator = new OutsetArcCalculator(BackgroundCircle.Thickness, ValueCircle.Thickness);
			calculator.Calculate(MinValue, MaxValue, CurrentValue);

			BackgroundCircle.Radius = calculator.BackgroundCircleRadius;
			BackgroundCircle.StartPosition = calculator.BackgroundCircleStartPosition;
			BackgroundCircle.EndPosition = calculator.BackgroundCircleEndPosition;

			ValueCircle.Radius = calculator.ValueCircleRadius;
			ValueCircle.StartPosition = calculator.ValueCircleStartPosition;
			ValueCircle.EndPosition = calculator.ValueCircleEndPosition;
			ValueCircle.Angle = calculator.ValueAngle;

			// ProgressArc properties raise nothing when set, so the view announces both arc
			// objects as changed after mutating them.
			OnPropertyChanged("BackgroundCircle");
			OnPropertyChanged("ValueCircle");
		}
    }
}
