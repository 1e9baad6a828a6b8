/*
 * Compact circular progress indicator with the same two-arc layout as the larger view, but it
 * handles geometry only: RefreshControl never touches colours or state. Both strokes are set to
 * 2.5, and the arcs are computed by an OutsetArcCalculator given an origin of 6.5. Changing either
 * registered dependency property recomputes the geometry; MinValue and MaxValue are plain
 * properties and do not.
 */
using DD.Views;
using System.Windows;

namespace DD.classes
{
    /// <summary>
    /// Interaction logic for SmallCircularProgressView.xaml
    /// </summary>
    public partial class SmallCircularProgressView : BaseView
    {
        public ProgressArc BackgroundCircle { get; set; } = new ProgressArc();

		public ProgressArc ValueCircle {get;set;} = new ProgressArc();

        public double MaxValue {get;set;} = 1.0;

        public SmallCircularProgressView()
        {
            InitializeComponent();
            BackgroundCircle.Angle = 360;
            // Both thicknesses are set before the first refresh because the calculator receives
            // them as constructor arguments.
            BackgroundCircle.Thickness = 2.5;
            ValueCircle.Thickness = 2.5;
            RefreshControl();
        }

        public double MinValue {get;set;} = 0;

        #region PROPERTIES
        //Current Value
        public static DependencyProperty CurrentValueProperty = DependencyProperty.Register("SmallCurrentValue", typeof(double), typeof(SmallCircularProgressView), new PropertyMetadata(OnCurrentItemChanged));
		public double SmallCurrentValue
		{
			get { return (double)GetValue(CurrentValueProperty); }
			set { SetValue(CurrentValueProperty, value); OnPropertyChanged("SmallCurrentValue"); }
		}

		public static DependencyProperty CurrentStateProperty = DependencyProperty.Register("SmallCurrentState", typeof(PrState), typeof(SmallCircularProgressView), new PropertyMetadata(OnCurrentItemChanged));
		public PrState CurrentState
		{
			get { return (PrState)GetValue(CurrentStateProperty); }
			set { SetValue(CurrentStateProperty, value); OnPropertyChanged("CurrentState"); }
		}
		#endregion
		private static void OnCurrentItemChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
		{
			var cpView = (SmallCircularProgressView)obj;
			cpView.RefreshControl();
		}

		public void RefreshControl()
        {
			// Both thicknesses are 2.5, so the two radii come out equal, each ORIGIN - 1.25.
			var calculator = new OutsetArcCalculator(BackgroundCircle.Thickness, ValueCircle.Thickness, 6.5);
			calculator.Calculate(MinValue, MaxValue, SmallCurrentValue);

			BackgroundCircle.Radius = calculator.BackgroundCircleRadius;
			BackgroundCircle.StartPosition = calculator.BackgroundCircleStartPosition;
			BackgroundCircle.EndPosition = calculator.BackgroundCircleEndPosition;

			ValueCircle.Radius = calculator.ValueCircleRadius;
			ValueCircle.StartPosition = calculator.ValueCircleStartPosition;
			ValueCircle.EndPosition = calculator.ValueCircleEndPosition;
			ValueCircle.Angle = calculator.ValueAngle;
            
			// The arc objects are announced as changed because their own properties do not notify
			// when set.
			OnPropertyChanged("BackgroundCircle");
			OnPropertyChanged("ValueCircle");
		}
    }
}
