/*
 * Value converters that turn a tree row's nesting level into a left margin, and a has-children
 * flag into the Visibility of an expander glyph. Each indent converter multiplies the level by its
 * own step, and the first-level and side-menu variants treat level 1 specially. All are one-way,
 * because ConvertBack throws NotSupportedException. The input must be a boxed int or bool, or the
 * cast throws.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace DD.UserControls
{
    class LevelToIndentConverter : IValueConverter
    {
        const double IndentSize = 10.0;

        /// <summary>
        /// Level 3 gives a left margin of 30; unlike the other indent converters, no bottom margin
        /// is added.
        /// </summary>
        public object Convert(object o, Type type, object parameter, CultureInfo culture)
        {
            return new Thickness((int)o * IndentSize, 0, 0, 0);
        }

        public object ConvertBack(object o, Type type, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    class FirstLevelToIndentConverter : IValueConverter
    {
        const double IndentSize = 10.0;

        /// <summary>
        /// Level 1 gets a left margin of -2 and a bottom margin of 2; higher levels are lowered by
        /// one before multiplying, so level 3 gives 20, and level 0 stays at 0.
        /// </summary>
        public object Convert(object o, Type type, object parameter, CultureInfo culture)
        {
            int nLevel = (int)o;
            if (nLevel == 1)
            {
               return new Thickness(-2, 0, 0, 2);
            }
            if (nLevel > 0)
            {
                nLevel--;
            }     

            return new Thickness(nLevel * IndentSize, 0, 0, 2);
        }

        public object ConvertBack(object o, Type type, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }    
    
    class CanExpandConverter : IValueConverter
    {
        public object Convert(object o, Type type, object parameter, CultureInfo culture)
        {
            bool hasItems = (bool)o;
            // Hidden, unlike Collapsed, keeps the glyph's space in the layout, so rows with and
            // without children stay aligned.
            return hasItems ? Visibility.Visible : Visibility.Hidden;
        }

        public object ConvertBack(object o, Type type, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
    
    class CanNotExpandConverter : IValueConverter
    {
        public object Convert(object o, Type type, object parameter, CultureInfo culture)
        {
            bool hasItems = (bool)o;
            // The inverse of CanExpandConverter: it shows a placeholder where a row has no
            // children and hides it where the expander is shown.
            return hasItems ? Visibility.Hidden : Visibility.Visible;
        }

        public object ConvertBack(object o, Type type, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    class BackupToIndentConverter : IValueConverter
    {
        const double IndentSize = 25.0;

        public object Convert(object o, Type type, object parameter, CultureInfo culture)
        {
            // With the wider step of 25, level 2 gives a left margin of 50.
            return new Thickness((int)o * IndentSize, 0, 0, 2);
        }

        public object ConvertBack(object o, Type type, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
    
    class SideMenuToIndentConverter : IValueConverter
    {
        const double IndentSize = 5.0;

        public object Convert(object o, Type type, object parameter, CultureInfo culture)
        {
            // Levels 0 and 1 both give 0, so level 2 starts at 10 and not 5.
            int nLevel = (int)o;

            if (nLevel == 1) // special for firest root item
            {
                nLevel = 0;
            }

            return new Thickness(nLevel * IndentSize, 0, 0, 2);
        }

        public object ConvertBack(object o, Type type, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }


    class CleanupToIndentConverter : IValueConverter
    {
        const double IndentSize = 5.0;

        public object Convert(object o, Type type, object parameter, CultureInfo culture)
        {
            // With a step of 5, level 3 gives a left margin of 15 and a bottom margin of 2.
            return new Thickness((int)o * IndentSize, 0, 0, 2);
        }

        public object ConvertBack(object o, Type type, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
