/*
 * One-way binding converter that maps a file-system object's recovery chance to an image, found by
 * name through Utils.FindImageByName.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;

namespace DD.classes
{
    public class RecoveryChanceIconConverter : IValueConverter
	{
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// A value that is not an AbstractFSObject throws InvalidCastException here.
			DDCore.AbstractFSObject item = (DDCore.AbstractFSObject)value;
			var chance = item.RecoveryChance();
			// ChanceUnknown is looked up first as the fallback for any chance the switch does not
			// list.
			ImageSource result = Utils.FindImageByName("ChanceUnknown");
			switch (chance)
			{
				case DDCore.FSObjectRecoveryChance.ExistsAverage:
				case DDCore.FSObjectRecoveryChance.RecoveredAverage:
					result = Utils.FindImageByName("ChanceAverage");
					break;
				case DDCore.FSObjectRecoveryChance.ExistsLow:
				case DDCore.FSObjectRecoveryChance.RecoveredLow:
					result = Utils.FindImageByName("ChanceLow");
					break;
				// Every destroyed level maps to the same unknown image, whatever its level.
				case DDCore.FSObjectRecoveryChance.DestroyedLow:
				case DDCore.FSObjectRecoveryChance.DestroyedAverage:
				case DDCore.FSObjectRecoveryChance.DestroyedHigh:
					result = Utils.FindImageByName("ChanceUnknown");
					break;
				// None is treated like the high levels.
				case DDCore.FSObjectRecoveryChance.None:
				case DDCore.FSObjectRecoveryChance.ExistsHigh:
				case DDCore.FSObjectRecoveryChance.RecoveredHigh:
					result = Utils.FindImageByName("ChanceHigh");
					break;
			}

			return result;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// Converting back always throws.
			throw new NotImplementedException();
		}
	}
}
