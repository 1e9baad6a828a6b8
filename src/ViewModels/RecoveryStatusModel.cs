/*
 * Wraps one file-system object for a bound view, exposing its file name and whether its error is
 * set; only replacing fo raises a change notification.
 */
using DD.classes;
using DDCore;
using System.Windows;
using DD.Properties;
using DD.Resources;

namespace DD.ViewModels
{
	public class RecoveryStatusModel : BaseNotifier
	{
		private AbstractFSObject _fo;
		public AbstractFSObject fo
		{
			get => _fo;
			set
			{ 
				_fo = value;
				OnPropertyChanged("fo");
			}
		}
		public string FilePath
		{
			get => _fo.fileName;
		}

		public bool HasErr
		{
			get => _fo.error != null;
		}
	}
}
