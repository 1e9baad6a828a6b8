/*
 * Builds the drag preview from the selected items of a `CleanUpResultViewModel`; `ViewModel` must
 * be set before `BuildView` runs, because `DragObjects` reads from it.
 */
using DD.ViewModels;
using DD.classes;
using System.Collections.Generic;
using System.Windows.Controls;
using DD.classes.DragModel;
using System.Windows;
using System.Windows.Interop;
using DD.Resources;
using DDCore;

namespace DD.Views
{
    public partial class DragPreview : DragDropPreviewBase
    {
        public DragPreview ()
        {
            InitializeComponent ();
        }
        
        public CleanUpResultViewModel ViewModel { get; set; }
        
        public List<AbstractFSObject> DragObjects
        {
            // Returns the view model's selection list itself, so the preview reflects the
            // selection at the time `BuildView` runs.
            get { return ViewModel.SelectedItems; }
        }

        public override void BuildView ()
        {
            base.BuildView ();
            lv.Items.Clear();
            // Limits the preview to 16 entries: items are added while the counter runs from 0 to
            // 15, and the 17th item triggers the return.
            var i = 0; 
            foreach (var obj in DragObjects)
            {
                if (i > 15)
                    return;
                lv.Items.Add(obj);
                i++;
            }
        }

        public override void StateChangedHandler(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            switch ((DropState) (e.NewValue))
            {
                case DropState.CannotDrop:
                    break;

                case DropState.CanDrop:
                    break;
                
                default:
                    break;
            }
        }
    }
}
