/*
 * One-way binding converter that maps a file-system object's recovery chance to a colour, built by
 * ColorFromHexString from a hex string.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace DD.classes
{
    public class RecoveryChanceColorConverter : IValueConverter
	{
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// A value that is not an AbstractFSObject throws InvalidCastException here.
			DDCore.AbstractFSObject item = (DDCore.AbstractFSObject)value;
			var chance = item.RecoveryChance();
			// Any chance not listed in the switch keeps this default.
			string hexColor = "#000000";
			// Exists and Recovered share a colour at each level, and None shares the high one.
			// DestroyedAverage and DestroyedLow share one colour, and DestroyedHigh has its own.
			switch (chance)
			{
				case DDCore.FSObjectRecoveryChance.ExistsHigh:
				case DDCore.FSObjectRecoveryChance.RecoveredHigh:
					hexColor = "#90d94c";
					break;
				case DDCore.FSObjectRecoveryChance.ExistsAverage:
				case DDCore.FSObjectRecoveryChance.RecoveredAverage:
					hexColor = "#ffcc00";
					break;
				case DDCore.FSObjectRecoveryChance.ExistsLow:
				case DDCore.FSObjectRecoveryChance.RecoveredLow:
					hexColor = "#ff7d00";
					break;
				case DDCore.FSObjectRecoveryChance.DestroyedHigh:
					hexColor = "#b8b8b8";
					break;
				case DDCore.FSObjectRecoveryChance.DestroyedAverage:
					hexColor = "#0079d8";
					break;
				case DDCore.FSObjectRecoveryChance.DestroyedLow:
					hexColor = "#0079d8";
					break;
				case DDCore.FSObjectRecoveryChance.None:
					hexColor = "#90d94c";
					break;
			}

			return hexColor.ColorFromHexString();
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// Any attempt to convert back throws.
			throw new NotImplementedException();
		}
	}
}
