/*
 * Turns any UIElement flagged through the attached IsDragSource property into a drag source whose
 * mouse gestures are all handled by one shared instance. A left-button press records the window,
 * start point, canvas container, drop target, command and payload; when no payload is attached but
 * the element's DataContext is an AbstractFSObject, it builds a TileView on the TreeMapCanvas.
 * Once the pointer moves past the system drag distance, a preview control is added to the
 * container canvas and captures the mouse. The container's tunnelling move and up handlers then
 * take over, moving the preview and hit-testing the drop target. On release a storyboard shrinks
 * or slides back the preview, and its Completed handler removes the preview, unhooks the container
 * handlers and tells the tile the drag is over.
 */
using DD.Views;
using DD.classes.DragModel;
using DDCore;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;


namespace DD.classes
{
    // this is a singleton class
    public class DragDrop
    {
        /// <summary>
        /// Lazy, in its default thread-safety mode, creates the instance once on first access to
        /// Instance. The handlers are instance methods of that single object, so the same delegates
        /// are attached and later detached, and every drag source shares its fields.
        /// </summary>
        private static readonly Lazy<DragDrop> _Instance = new Lazy<DragDrop>(() => new DragDrop());
        public static DragDrop Instance => _Instance.Value;

        #region DependencyProperty declarations

        /// <summary>
        /// This command's CanExecute is evaluated with the payload on each move over the container,
        /// and it can veto a drop that the hit test allows.
        /// </summary>
        public static readonly DependencyProperty ItemDroppedProperty =
            DependencyProperty.RegisterAttached("ItemDropped", typeof(ICommand), typeof(DragDrop),
                new PropertyMetadata(AttachOrRemoveItemDroppedEvent));

        public static readonly DependencyProperty StartDraggingProperty =
            DependencyProperty.RegisterAttached("StartDragging", typeof(ICommand), typeof(DragDrop));

        public static readonly DependencyProperty CompleteDraggingProperty =
            DependencyProperty.RegisterAttached("CompleteDragging", typeof(ICommand), typeof(DragDrop));

        public static readonly DependencyProperty DropStateChangeProperty =
            DependencyProperty.RegisterAttached("DropStateChange", typeof(ICommand), typeof(DragDrop));

        public static readonly DependencyProperty MouseEnteringProperty =
            DependencyProperty.RegisterAttached("MouseEntering", typeof(ICommand), typeof(DragDrop));

        public static readonly DependencyProperty MouseLeavingProperty =
            DependencyProperty.RegisterAttached("MouseLeaving", typeof(ICommand), typeof(DragDrop));

        /// <summary>
        /// Setting this to true hooks five mouse handlers onto the element, and setting it back to
        /// false removes them. The default is false, so elements that never set it get no handlers.
        /// </summary>
        public static readonly DependencyProperty IsDragSourceProperty =
            DependencyProperty.RegisterAttached("IsDragSource", typeof(bool), typeof(DragDrop),
                new PropertyMetadata(false, IsDragSourceChanged));

        /// <summary>
        /// Although typed as Panel, only a Canvas is used: the press handler casts it with as, so
        /// any other Panel falls back to the nearest Canvas ancestor.
        /// </summary>
        public static readonly DependencyProperty DragDropContainerProperty =
            DependencyProperty.RegisterAttached("DragDropContainer", typeof(Panel), typeof(DragDrop),
                new PropertyMetadata(null));

        /// <summary>
        /// This is the preview shown during the drag. It has to be a DragPreview, because the
        /// source move handler casts it to that type.
        /// </summary>
        public static readonly DependencyProperty DragDropPreviewControlProperty =
            DependencyProperty.RegisterAttached("DragDropPreviewControl", typeof(DragDropPreviewBase), typeof(DragDrop),
                new PropertyMetadata(null));

        /// <summary>
        /// This is the payload that goes with the drag; when it is a TileView it receives
        /// DragBegin, DropStateChange and DragComplete calls during the gesture.
        /// </summary>
        public static readonly DependencyProperty DragDropPreviewControlDataContextProperty =
            DependencyProperty.RegisterAttached("DragDropPreviewControlDataContext", typeof(object), typeof(DragDrop),
                new PropertyMetadata(null));

        /// <summary>
        /// The rendered bounds of this element, mapped into the container, decide between CanDrop
        /// and CannotDrop; null makes every position CannotDrop.
        /// </summary>
        public static readonly DependencyProperty DropTargetProperty =
            DependencyProperty.RegisterAttached("DropTarget", typeof(UIElement), typeof(DragDrop),
                new PropertyMetadata(null));
                
        public static readonly DependencyProperty DragDropObjectsProperty =
            DependencyProperty.RegisterAttached("DragDropObjects", typeof(object), typeof(DragDrop),
                new PropertyMetadata(null));

        #endregion

        #region attached properties, setters and getters
        public static ICommand GetItemDropped(DependencyObject element)
        {
            return (ICommand)element.GetValue(ItemDroppedProperty);
        }

        public static void SetItemDropped(DependencyObject element, ICommand value)
        {
            element.SetValue(ItemDroppedProperty, value);
        }

        public static ICommand GetStartDragging(DependencyObject element)
        {
            return (ICommand)element.GetValue(StartDraggingProperty);
        }

        public static void SetStartDragging(DependencyObject element, ICommand value)
        {
            element.SetValue(StartDraggingProperty, value);
        }

        public static ICommand GetCompleteDragging(DependencyObject element)
        {
            return (ICommand)element.GetValue(CompleteDraggingProperty);
        }

        public static void SetCompleteDragging(DependencyObject element, ICommand value)
        {
            element.SetValue(CompleteDraggingProperty, value);
        }
        public static ICommand GetDropStateChange(DependencyObject element)
        {
            return (ICommand)element.GetValue(DropStateChangeProperty);
        }

        public static void SetDropStateChange(DependencyObject element, ICommand value)
        {
            element.SetValue(DropStateChangeProperty, value);
        }

        public static ICommand GetMouseLeaving(DependencyObject element)
        {
            return (ICommand)element.GetValue(MouseLeavingProperty);
        }

        public static void SetMouseLeaving(DependencyObject element, ICommand value)
        {
            element.SetValue(MouseLeavingProperty, value);
        }

        public static ICommand GetMouseEntering(DependencyObject element)
        {
            return (ICommand)element.GetValue(MouseEnteringProperty);
        }

        public static void SetMouseEntering(DependencyObject element, ICommand value)
        {
            element.SetValue(MouseEnteringProperty, value);
        }

        private static void AttachOrRemoveItemDroppedEvent(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {

        }

        public static bool GetIsDragSource(DependencyObject element)
        {
            return (Boolean)element.GetValue(IsDragSourceProperty);
        }

        public static void SetIsDragSource(DependencyObject element, Boolean value)
        {
            element.SetValue(IsDragSourceProperty, value);
        }

        /// <summary>
        /// The callback runs only when the value actually changes, so setting true twice does not
        /// add the handlers twice; targets that are not UIElements are ignored.
        /// </summary>
        private static void IsDragSourceChanged(DependencyObject element, DependencyPropertyChangedEventArgs e)
        {
            UIElement elem = element as UIElement;
            if (elem == null)
                return;

            // Equals compares the boxed new value with a boxed true, so any value other than
            // exactly true detaches the handlers.
            if (Equals(e.NewValue, true))
            {
                elem.PreviewMouseLeftButtonDown += Instance.DragSource_PreviewMouseLeftButtonDown;
                elem.PreviewMouseLeftButtonUp += Instance.DragSource_PreviewMouseLeftButtonUp;
                elem.PreviewMouseMove += Instance.DragSource_PreviewMouseMove;
                elem.MouseEnter += Instance.DragSource_PreviewMouseEnter;
                elem.MouseLeave += Instance.DragSource_PreviewMouseLeave;
            }
            else
            {
                elem.PreviewMouseLeftButtonDown -= Instance.DragSource_PreviewMouseLeftButtonDown;
                elem.PreviewMouseLeftButtonUp -= Instance.DragSource_PreviewMouseLeftButtonUp;
                elem.PreviewMouseMove -= Instance.DragSource_PreviewMouseMove;
                elem.MouseEnter -= Instance.DragSource_PreviewMouseEnter;
                elem.MouseLeave -= Instance.DragSource_PreviewMouseLeave;
            }
        }


        public static Panel GetDragDropContainer(DependencyObject element)
        {
            return (Panel)element.GetValue(DragDropContainerProperty);
        }

        public static void SetDragDropContainer(DependencyObject element, Panel value)
        {
            element.SetValue(DragDropContainerProperty, value);
        }

        public static DragDropPreviewBase GetDragDropPreviewControl(DependencyObject element)
        {
            return (DragDropPreviewBase)element.GetValue(DragDropPreviewControlProperty);
        }

        public static void SetDragDropPreviewControl(DependencyObject element, DragDropPreviewBase value)
        {
            element.SetValue(DragDropPreviewControlProperty, value);
        }

        public static object GetDragDropPreviewControlDataContext(DependencyObject element)
        {
            return (object)element.GetValue(DragDropPreviewControlDataContextProperty);
        }

        public static void SetDragDropPreviewControlDataContext(DependencyObject element, object value)
        {
            element.SetValue(DragDropPreviewControlDataContextProperty, value);
        }

        public static UIElement GetDropTarget(DependencyObject element)
        {
            return (UIElement)element.GetValue(DropTargetProperty);
        }

        public static void SetDropTarget(DependencyObject element, UIElement value)
        {
            element.SetValue(DropTargetProperty, value);
        }

        /// <summary>
        /// The stored value must be null or a List of AbstractFSObject, because the explicit cast
        /// throws InvalidCastException for any other type even though the setter accepts object.
        /// </summary>
        public static List<AbstractFSObject> GetDragDropObjects(DependencyObject element)
        {
            return (List<AbstractFSObject>)element.GetValue(DragDropObjectsProperty);
        }

        public static void SetDragDropObjects(DependencyObject element, object value)
        {
            element.SetValue(DragDropObjectsProperty, value);
        }

        #endregion
        #region UI Tools

        /// <summary>
        /// The walk up the visual tree starts at visual itself, so a visual of the requested type
        /// is returned as is. It returns null when no ancestor matches or when the match is not a
        /// FrameworkElement. Example: clicking a TextBlock inside a Window returns that Window.
        /// </summary>
        public static FrameworkElement FindAncestor(Type ancestorType, System.Windows.Media.Visual visual)
        {
            while (visual != null && !ancestorType.IsInstanceOfType(visual))
            {
                visual = (System.Windows.Media.Visual)System.Windows.Media.VisualTreeHelper.GetParent(visual);
            }

            return visual as FrameworkElement;
        }

        /// <summary>
        /// The drag starts when either axis alone reaches its system minimum. With thresholds of 4,
        /// a move of (1, 4) pixels qualifies while (3, 3) does not.
        /// </summary>
        public static bool IsMovementBigEnough(Point initialMousePosition, Point currentPosition)
        {
            return (Math.Abs(currentPosition.X - initialMousePosition.X) >= SystemParameters.MinimumHorizontalDragDistance ||
                Math.Abs(currentPosition.Y - initialMousePosition.Y) >= SystemParameters.MinimumVerticalDragDistance);
        }

        #endregion

        #region instance internals

        /// <summary>
        /// All mouse positions are measured against this window, so the start point and later moves
        /// share one coordinate space.
        /// </summary>
        private Window _topWindow;
        private Point _initialMousePosition;
        private Point _initialControlPosition;
        private Canvas _dragDropContainer;
        private UIElement _dropTarget;
        /// <summary>
        /// This is true only while the preview holds mouse capture. The source move handler checks
        /// it to avoid starting a second drag, and the button-up handler checks it to decide
        /// whether a created tile was used.
        /// </summary>
        private Boolean _mouseCaptured;
        private DragPreview _dragDropPreviewControl;
        private UserControl _dragDropSourceControl;
        private object _dragDropPreviewControlDataContext;
        private object _dragDropObjects;
        private object _dragDropSource;
        /// <summary>
        /// This holds the tile that the press handler added to TreeMapCanvas itself, so it can be
        /// removed if the press ends without a drag.
        /// </summary>
        private TileView _createdTileView;

        private ICommand _itemDroppedCommand;
        private ICommand _mouseEnterCommand;
        private ICommand _mouseLeaveCommand;

        /// <summary>
        /// The command is read from the first sender that supplies one and then reused for every
        /// later element, whichever element fires.
        /// </summary>
        private void DragSource_PreviewMouseEnter(object sender, MouseEventArgs e)
        {
            // Only elements with an attached payload raise the command, and the payload, not the
            // element, is passed to Execute.
            object tileView = GetDragDropPreviewControlDataContext(sender as DependencyObject);
            if (tileView != null)
            {
                // when entering an item, the target is not certain.
                if (_mouseEnterCommand == null)
                    _mouseEnterCommand = GetMouseEntering(sender as DependencyObject);

                _mouseEnterCommand?.Execute(tileView);
            }
        }

        /// <summary>
        /// Mirrors the enter handler: it caches the first MouseLeaving command found and executes
        /// it with the element's payload.
        /// </summary>
        private void DragSource_PreviewMouseLeave(object sender, MouseEventArgs e)
        {
            object tileView = GetDragDropPreviewControlDataContext(sender as DependencyObject);
            if (tileView != null)
            {
                // when entering an item, the target is not certain !
                if (_mouseLeaveCommand == null)
                    _mouseLeaveCommand = GetMouseLeaving(sender as DependencyObject);
                _mouseLeaveCommand?.Execute(tileView);
            }
        }

        private void DragSource_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Second and later clicks of a multi-click leave the state recorded by the first
                // click in place.
                if (e.ClickCount > 1)
                    return;

                var visual = e.OriginalSource as System.Windows.Media.Visual;

                // The window is found from the clicked visual rather than from sender, so nested
                // sources still measure against the top window.
                _topWindow = (Window)FindAncestor(typeof(Window), visual);
                _initialMousePosition = e.GetPosition(_topWindow);
                // The attached container is used if it is a Canvas; otherwise the nearest Canvas
                // above the clicked visual is used.
                _dragDropContainer = GetDragDropContainer(sender as DependencyObject) as Canvas ?? (Canvas)FindAncestor(typeof(Canvas), visual);

                _dropTarget = DragDrop.GetDropTarget(sender as DependencyObject);
                _dragDropPreviewControlDataContext = GetDragDropPreviewControlDataContext(sender as DependencyObject);
                // Without an attached payload, an AbstractFSObject DataContext gets a fresh
                // TileView so the drag has something to carry. The tile is added to the canvas at
                // once, before any movement.
                if (_dragDropPreviewControlDataContext == null && (sender as FrameworkElement).DataContext is AbstractFSObject)
                {
                    TileView tileView = TreeMapCanvas.Instance.CreateTileView((sender as FrameworkElement).DataContext);
                    tileView.DataObject = (sender as FrameworkElement).DataContext as AbstractFSObject;
                    TreeMapCanvas.Instance.Children.Add(tileView);
                    _createdTileView = tileView;
                    _dragDropPreviewControlDataContext = tileView;
                }
                _itemDroppedCommand = GetItemDropped(sender as DependencyObject);
            }
            catch (Exception doNotCare)
            {
                // Any failure while recording the press is written to the console, and the fields
                // already set keep their values.
                Console.WriteLine("Exception in DragDropHelper: " + (doNotCare.InnerException ?? doNotCare).ToString());
            }
        }

        /// <summary>
        /// This runs on every left-button release over the source and also from CancelDragging. It
        /// resets the press state so the next press starts over.
        /// </summary>
        private void DragSource_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // A tile built on press that never took part in a drag is taken off the canvas again.
            if (_createdTileView != null && ReferenceEquals(_dragDropPreviewControlDataContext, _createdTileView) && !_mouseCaptured)
                TreeMapCanvas.Instance.Children.Remove(_createdTileView);
            // These resets run whether or not a drag happened, so a later move without a new press
            // stops at the payload check.
            _createdTileView = null;
            _dragDropPreviewControlDataContext = null;
            _mouseCaptured = false;
            if(_dragDropPreviewControl != null)
                _dragDropPreviewControl.ReleaseMouseCapture();
        }

        private void DragSource_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            // Moves are skipped when no press was recorded, and also during an active drag, when
            // the container handlers are in charge.
            if (_mouseCaptured || _dragDropPreviewControlDataContext == null)
                return;

            if(!IsMovementBigEnough(_initialMousePosition, e.GetPosition(_topWindow)))
                return;

            //The drag operation has started, the drop cursor is visible 
            if (_dragDropPreviewControlDataContext != null)
            {
                // DragBegin receives the nearest TreeMapCanvas above the pointer's visual as the
                // source; the same object is later handed to DragComplete.
                if (_dragDropPreviewControlDataContext is TileView tileView)
                {
                    var visual = e.OriginalSource as System.Windows.Media.Visual;
                    _dragDropSource = FindAncestor(typeof(TreeMapCanvas), visual);
                    tileView.DragBegin(_dragDropSource);
                }
            }
            //The drag operation is started, the drop is becoming active


            _dragDropPreviewControl = (DragPreview)GetDragDropPreviewControl(sender as DependencyObject);

            // If no preview is attached, or the preview is already in the container, nothing more
            // happens for this move.
            if (_dragDropPreviewControl == null || _dragDropContainer.Children.Contains(_dragDropPreviewControl))
                return;

            // The preview gets the payload as its DataContext before BuildView, so the view it
            // builds can bind to the tile.
            _dragDropPreviewControl.DataContext = _dragDropPreviewControlDataContext;
            _dragDropPreviewControl.Opacity = 0.8;
            _dragDropPreviewControl.BuildView();

            _dragDropContainer.Children.Add(_dragDropPreviewControl);
            // Capture routes further mouse input to the preview. Because the preview is a child of
            // the container, the container's tunnelling Preview handlers see those events on the
            // way down.
            _mouseCaptured = Mouse.Capture(_dragDropPreviewControl);

            // The preview starts at the press point raised by 55, the same offset the move handler
            // and the cancel animation use.
            Canvas.SetLeft(_dragDropPreviewControl, _initialMousePosition.X);
            Canvas.SetTop(_dragDropPreviewControl, _initialMousePosition.Y - 55);

            // Each drag adds these two handlers once, and FinalizePreviewControlMouseUp removes
            // them when the drop animation completes.
            _dragDropContainer.PreviewMouseMove += DragDropContainer_PreviewMouseMove;
            _dragDropContainer.PreviewMouseUp += DragDropContainer_PreviewMouseUp;
        }

        /// <summary>
        /// This is the offset from the press point to the preview's last position, kept so the
        /// cancel animation can slide the preview back.
        /// </summary>
        private Point _delta;

        private void DragDropContainer_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (_dragDropPreviewControlDataContext == null)
                return;

            // Example: with a press at (100, 200) and the pointer now at (150, 260), the shifted
            // point is (130, 205). _delta becomes (-30, -5) and newPosition is (130, 205), so the
            // preview sits 20 left of and 55 above the pointer.
            Point currentMousePosition = e.GetPosition(_topWindow);
            currentMousePosition.X -= 20;
            currentMousePosition.Y -= 55;

            _delta = new Point(
                    _initialMousePosition.X - currentMousePosition.X,
                    _initialMousePosition.Y - currentMousePosition.Y);

            Point newPosition = new Point(
                _initialMousePosition.X - _delta.X,
                _initialMousePosition.Y - _delta.Y);

            Canvas.SetLeft(_dragDropPreviewControl, newPosition.X);
            Canvas.SetTop(_dragDropPreviewControl, newPosition.Y);

            // With no target, every position is refused.
            if (_dropTarget == null)
            {
                SetCanDrop(DropState.CannotDrop, _dragDropPreviewControlDataContext);
                return;
            }

            // The target's own rectangle is mapped into container coordinates so it can be
            // compared with the pointer measured against the same container.
            Rect bounds = _dropTarget.TransformToVisual(_dragDropContainer).TransformBounds(
                new Rect(0, 0, _dropTarget.RenderSize.Width, _dropTarget.RenderSize.Height));

            // The comparisons are strict, so a pointer exactly on an edge counts as outside.
            if (e.GetPosition(_dragDropContainer).X > bounds.Left
                && e.GetPosition(_dragDropContainer).X < bounds.Right
                && e.GetPosition(_dragDropContainer).Y > bounds.Top
                && e.GetPosition(_dragDropContainer).Y < bounds.Bottom)
            {
                // assumption...
                SetCanDrop(DropState.CanDrop, _dragDropPreviewControlDataContext);
            }
            else
            {
                SetCanDrop(DropState.CannotDrop, _dragDropPreviewControlDataContext);
            }

            // This check runs after the hit test, so a command that refuses the payload turns even
            // a position inside the target into CannotDrop.
            if (_itemDroppedCommand != null && !_itemDroppedCommand.CanExecute(_dragDropPreviewControlDataContext))
            {
                SetCanDrop(DropState.CannotDrop, _dragDropPreviewControlDataContext);
            }
        }

        private void AnimateDropState()
        {
            DDWindow parent = (DDWindow)DDWindow.GetWindow(_dropTarget);

            switch (_dragDropPreviewControl.DropState)
            {
                case DropState.CanDrop:
                    if (_dragDropPreviewControl.Resources.Contains("canDropChanged"))
                    {
                        Storyboard storyboard = (Storyboard)_dragDropPreviewControl.Resources["canDropChanged"];
                        storyboard.Begin(_dragDropPreviewControl);
                    }
                    break;

                case DropState.CannotDrop:
                    if (_dragDropPreviewControl.Resources.Contains("cannotDropChanged"))
                    {
                        Storyboard storyboard = (Storyboard)_dragDropPreviewControl.Resources["cannotDropChanged"];
                        storyboard.Begin(_dragDropPreviewControl);
                    }
                    break;
            }
        }

        /// <summary>
        /// Builds a 150 ms animation to the given value that speeds up over the first 10 percent
        /// and slows down over the last 90 percent. From is left unset, so the animation starts at
        /// the current value.
        /// </summary>
        private static DoubleAnimation CreateDoubleAnimation(double to)
        {
            DoubleAnimation animation = new DoubleAnimation
            {
                To = to,
                Duration = TimeSpan.FromMilliseconds(150),
                AccelerationRatio = 0.1,
                DecelerationRatio = 0.9
            };

            return animation;
        }
        /// <summary>
        /// The container handler runs first, while the payload is still set, so the preview's
        /// closing animation starts; the source handler then clears the press state. Both handlers
        /// ignore their arguments, so null is passed.
        /// </summary>
        public void CancelDragging() {
            DragDropContainer_PreviewMouseUp(null, null);
            DragSource_PreviewMouseLeftButtonUp(null, null);
        }
        private void DragDropContainer_PreviewMouseUp(object sender, MouseEventArgs e)
        {
            // The payload must be a TileView or null here, since the direct cast throws for
            // anything else. Null means no press is active, and nothing is done.
            TileView tileView = (TileView)_dragDropPreviewControlDataContext;

            if(tileView == null)
                return;

            // Without a preview no drag was shown, so the state is reset without any animation.
            if (_dragDropPreviewControl == null)
            {
                _mouseCaptured = false;
                _dragDropPreviewControlDataContext = null;
                return;
            }

            // The tile receives the final state from the last move before the animation begins.
            tileView.DropState = _dragDropPreviewControl.DropState;

            switch (_dragDropPreviewControl.DropState)
            {
                case DropState.CanDrop:
                    try
                    {
                        // These paths require the preview's RenderTransform to be a TransformGroup
                        // with a ScaleTransform at index 0 and a TranslateTransform at index 3;
                        // otherwise Begin throws into the catch.
                        DoubleAnimation scaleAnimationX = CreateDoubleAnimation(0);
                        Storyboard.SetTargetProperty(scaleAnimationX,
                            new PropertyPath("(UIElement.RenderTransform).(TransformGroup.Children)[0].(ScaleTransform.ScaleX)"));

                        DoubleAnimation scaleAnimationY = CreateDoubleAnimation(0);
                        Storyboard.SetTargetProperty(scaleAnimationY,
                            new PropertyPath("(UIElement.RenderTransform).(TransformGroup.Children)[0].(ScaleTransform.ScaleY)"));

                        DoubleAnimation fadeAnimation = CreateDoubleAnimation(0);

                        Storyboard.SetTargetProperty(fadeAnimation, new PropertyPath("(UIElement.Opacity)"));
                        // FillBehavior.Stop returns the animated values to their base values after
                        // completion, so a preview reused for the next drag starts unscaled and
                        // opaque.
                        Storyboard storyBoard = new Storyboard
                        {
                            FillBehavior = FillBehavior.Stop
                        };
                        storyBoard.Children.Add(scaleAnimationX);
                        storyBoard.Children.Add(scaleAnimationY);
                        storyBoard.Children.Add(fadeAnimation);

                        // The lambda reads _dragDropSource when the storyboard finishes, not when
                        // it is created, so cleanup receives whatever the field holds at that
                        // moment.
                        storyBoard.Completed += (s, args) => {
                            FinalizePreviewControlMouseUp(tileView, _dragDropSource);
                        };
                        storyBoard.Begin(_dragDropPreviewControl);
                    }
                    catch(Exception)
                    {

                    }
                    break;

                case DropState.CannotDrop:
                    try
                    {
                        // Translating by _delta undoes the drag offset. With _delta (-30, -5) and
                        // the preview at left 130, top 205, it moves by -30 and -60 and ends at
                        // (100, 145), where it appeared at drag start.
                        DoubleAnimation scaleAnimationToRight = CreateDoubleAnimation(_delta.X);
                        Storyboard.SetTargetProperty(scaleAnimationToRight,
                            new PropertyPath("(UIElement.RenderTransform).(TransformGroup.Children)[3].(TranslateTransform.X)"));

                        DoubleAnimation scaleAnimationToBottom = CreateDoubleAnimation(_delta.Y - 55);
                        Storyboard.SetTargetProperty(scaleAnimationToBottom,
                                new PropertyPath("(UIElement.RenderTransform).(TransformGroup.Children)[3].(TranslateTransform.Y)"));

                        DoubleAnimation fadeAnimation = CreateDoubleAnimation(0d);
                        // The fade starts 150 ms in, after the 150 ms slide has finished, so the
                        // preview visibly returns and then disappears.
                        fadeAnimation.BeginTime = TimeSpan.FromMilliseconds(150);

                        Storyboard.SetTargetProperty(fadeAnimation, new PropertyPath("(UIElement.Opacity)"));

                        Storyboard storyBoard = new Storyboard();
                        storyBoard.FillBehavior = FillBehavior.Stop;
                        storyBoard.Children.Add(scaleAnimationToRight);
                        storyBoard.Children.Add(scaleAnimationToBottom);
                        storyBoard.Children.Add(fadeAnimation);
                        storyBoard.Completed += (s, args) => {
                            FinalizePreviewControlMouseUp(tileView, _dragDropSource);
                        };
                        storyBoard.Begin(_dragDropPreviewControl);

                    }
                    catch (Exception)
                    {

                    }
                    break;
            }


            // These resets happen at once, while the storyboard still runs. Later moves on the
            // source then stop at the payload check, and the container move handler returns
            // immediately.
            _mouseCaptured = false;
            _dragDropPreviewControlDataContext = null;
        }

        /// <summary>
        /// Cleans up after the drop animation: the preview leaves the container and releases
        /// capture. The container handlers are detached so the next drag can attach them again, and
        /// the tile gets DragComplete with the source canvas.
        /// </summary>
        private void FinalizePreviewControlMouseUp(TileView o, object sender)
        {
            _dragDropContainer.Children.Remove(_dragDropPreviewControl);
            _dragDropContainer.PreviewMouseMove -= DragDropContainer_PreviewMouseMove;
            _dragDropContainer.PreviewMouseUp -= DragDropContainer_PreviewMouseUp;
            if (_dragDropPreviewControl != null)
                _dragDropPreviewControl.ReleaseMouseCapture();
            _dragDropPreviewControl = null;

            // Clears any cursor set globally during the drag, which restores the normal
            // per-element cursor.
            Mouse.OverrideCursor = null;

            if (o != null)
                o.DragComplete(sender);

            _dragDropSource = null;
        }

        /// <summary>
        /// A preview control must be present. The state is recorded on the preview, where the
        /// release handler reads it, and is then forwarded to the tile.
        /// </summary>
        private void SetCanDrop(DropState state, object o)
        {
            _dragDropPreviewControl.DropState = state;

            TileView tileView = o as TileView;
            if (tileView != null)
            {
                // the target is processed first, so setting the cursor is OK here.
                tileView.DropStateChange(state);
            }
        }

        #endregion

    }

}
