/*
 * Shows one localized tip at a time and moves to the next tip on every call to RotateTips, keeping
 * the position in the registry across runs. The tip pool is rebuilt from localized strings on
 * every read of TipsList. The chosen label and description go into dependency properties that the
 * XAML can bind to.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Effects;
using DD.classes;

namespace DD.UserControls
{
    /// <summary>
    /// Interaction logic for ucTipView.xaml
    /// </summary>
    public partial class ucTipView : UserControl
    {
        /// <summary>
        /// Builds a fresh two-entry list on every access, so the strings follow the current
        /// localization; its count bounds the rotation index.
        /// </summary>
        private List<TipElement> TipsList
        {
            get
            {
                List<TipElement> rtnList = new List<TipElement>();
                rtnList.Add(new TipElement { TipLabel = DDCore.Localizer.LocalizeString("msg2977"), TipDescription = DDCore.Localizer.LocalizeString("msg2978") });
                rtnList.Add(new TipElement { TipLabel = DDCore.Localizer.LocalizeString("msg2772"), TipDescription = DDCore.Localizer.LocalizeString("msg2773") });

                return rtnList;
            }
        }

        /// <summary>
        /// Registered under the name ImageSource, which matches the CLR wrapper below rather than
        /// the field name.
        /// </summary>
        public static DependencyProperty ImageProperty = DependencyProperty.Register("ImageSource", typeof(string), typeof(ucTipView));

        public static DependencyProperty TipLabelProperty = DependencyProperty.Register("TipLabel", typeof(string), typeof(ucTipView));

        public static DependencyProperty TipDescriptionProperty = DependencyProperty.Register("TipDescription", typeof(string), typeof(ucTipView));

        public string ImageSource
        {
            get { return (string)GetValue(ImageProperty); }
            set { SetValue(ImageProperty, value); }
        }

        public string TipLabel
        {
            get { return (string)GetValue(TipLabelProperty); }
            set { SetValue(TipLabelProperty, value); }
        }

        public string TipDescription
        {
            get { return (string)GetValue(TipDescriptionProperty); }
            set { SetValue(TipDescriptionProperty, value); }
        }

        public ucTipView()
        {
            InitializeComponent();
        }

        public void RotateTips()
        {
            var list = TipsList;
            var index = RegistryHelper.GetIntValue("LastTipIndex", 0);
            // A stored index outside 0..Count-1, such as 5 or a negative value, falls back to the
            // first tip.
            if (index < 0 || index > list.Count() - 1)
            {
                index = 0;
            }
            var el = list[index];

            TipLabel = el.TipLabel;
            TipDescription = el.TipDescription;
            // Stores the index of the next tip and wraps around: with two tips, showing index 1
            // saves 0, so the tips alternate from call to call.
            index++;
            if (index > list.Count() - 1)
            {
                index = 0;
            }
            RegistryHelper.SaveIntValue(index, "LastTipIndex");
        }

        /// <summary>
        /// Holder pairing a tip's heading with its body text.
        /// </summary>
        private class TipElement
        {
            public string TipLabel { get; set; }
            public string TipDescription { get; set; }
        }

    }
}
