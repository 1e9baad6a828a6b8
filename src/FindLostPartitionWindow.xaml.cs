/*
 * Progress window for a scan that looks for lost partitions on DisksEnumerator.shared.selected.
 * InitUI takes a snapshot of the current child count and the start time. UpdateProgress is called
 * with each progress Range and returns false once cancellation is requested. ScanComplete compares
 * the new child count with the snapshot to report how many partitions were found, then clears the
 * selection. A close attempt while InProgress is true only sets flags, and ScanComplete performs
 * the deferred close.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Versioning;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using AT.MIN;
using DD.classes;
using DD.Properties;
using DD.Resources.Strings;
using DDCore;
using DiskDrill;
using Strings = DD.Resources.Strings.Default_aspx;

namespace DD
{
    public partial class FindLostPartitionWindow : Window
    {
        public string DisklLabel { get; set; }

        /// <summary>
        /// Set by the Cancel button or by a confirmed close, and read by the next UpdateProgress
        /// call, which returns false to stop the scan.
        /// </summary>
        bool CancelScan;
        /// <summary>
        /// Set when the user confirms closing during a scan, so ScanComplete closes the window once
        /// the scan ends.
        /// </summary>
        bool NeedClose;
        /// <summary>
        /// Holds the child count taken in InitUI. ScanComplete replaces it with the number of new
        /// partitions when more children appear.
        /// </summary>
        int PartitionCount;
        /// <summary>
        /// Distinct diskUID values of the children present when InitUI ran.
        /// </summary>
        private List<string> ListExistingPartitions { get; set; }
        /// <summary>
        /// Start of the scan, used to compute elapsed and remaining time.
        /// </summary>
        private DateTime startDate;

        public FindLostPartitionWindow()
        {
            InitializeComponent();
        }

        public bool InProgress { get; set; } = false;

        /// <summary>
        /// Must run before progress updates, because CalcRemain and TimeLabel rely on startDate and
        /// the PartitionCount baseline. It reads selected.allChildren, so selected must be
        /// non-null.
        /// </summary>
        public void InitUI()
        {
            txtScanStatus.Text = Localizer.LocalizeString("msg2862");

            CancelScan = false;
            NeedClose = false;
            // A placeholder range until the first UpdateProgress sets the real maximum.
            PrgrBar.Maximum = 10.0;
            PrgrBar.Value = 0.0;
            PartitionCount = DisksEnumerator.shared.selected.allChildren.Count();
            startDate = DateTime.Now;
            ListExistingPartitions = new List<string>();
            foreach (var part in DisksEnumerator.shared.selected.allChildren)
            {
                // A duplicate UID among the children is stored only once.
                if (!ListExistingPartitions.Contains(part.diskUID))
                {
                    ListExistingPartitions.Add(part.diskUID);
                }
            }
        }

        /// <summary>
        /// The scan's callback: it returns true to continue and false to stop.
        /// </summary>
        public bool UpdateProgress(DDCore.Range range)
        {
            PrgrBar.Maximum = (double)range.length;

            // A zero-length range would leave the bar with no span, so a maximum of 100 is used in
            // that case.
            if (range.length == 0UL)
            {
                PrgrBar.Maximum = 100.0;
            }

            PrgrBar.Value = (double)range.location;

            // Only ranges that carry a stage update the status text with the time estimate; a
            // plain Range only moves the bar.
            if (range is RangeWithStage)
            {
                RangeWithStage range2 = (RangeWithStage)range;
                this.txtScanStatus.Text = this.CalcRemain(range2);
            }

            if (CancelScan)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Runs when the scan ends. This file only clears InProgress here, which lets the Close
        /// calls below pass Window_Closing without a prompt.
        /// </summary>
        public void ScanComplete()
        {
            Global.Instance.ResetProgress();
            
            InProgress = false;
            // If the selection is already gone there is nothing to report, so the window closes at
            // once.
            if (DisksEnumerator.shared.selected == null)
            {
                Close();
                return;
            }
            
            PrgrBar.IsIndeterminate = false;
            PrgrBar.Value = PrgrBar.Maximum;
            btnCancel.Visibility = Visibility.Hidden;
            btnDone.Visibility = Visibility.Visible;
            txtProgress.Text = (Localizer.LocalizeString("msg3055")).sprintf(new object[]
            {
                DisklLabel
            });
            txtScanStatus.Html = (Localizer.LocalizeString("msg3056"));
            // The default message reports no new partitions and is replaced only when the child
            // count has grown.
            if (DisksEnumerator.shared.selected.allChildren.Count() > PartitionCount)
            {
                // For example, a baseline of 4 children and 6 now gives PartitionCount 2 for the
                // message.
                PartitionCount = DisksEnumerator.shared.selected.allChildren.Count() - PartitionCount;
                txtProgress.Text = (Localizer.LocalizeString("msg3054")).sprintf(new object[]
                {
                    DisklLabel
                });
                txtScanStatus.Html = (Localizer.LocalizeString("msg3057")).sprintf(new object[]
                {
                    PartitionCount
                });
            }
            // Clears the shared selection, which also makes any later TimeLabel call return an
            // empty string.
            DisksEnumerator.shared.selected = null;
            // Performs the close the user confirmed during the scan, which Window_Closing had to
            // cancel.
            if (NeedClose)
            {
                Close();
            }
        }

        private void BtnDone_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            CancelScan = true;
        }

        /// <summary>
        /// While a scan runs, closing is always cancelled. Answering Yes sets CancelScan, so the
        /// next UpdateProgress returns false, and sets NeedClose, so ScanComplete closes the
        /// window.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            if (InProgress)
            {
                CustomMessageBoxWindow customMessageBoxWindow = new CustomMessageBoxWindow(Strings.msg2781, Strings.msg2781, MessageBoxButton.YesNo, MessageBoxImage.Question)
                {
                    YesButtonText = Strings.msgyes,
                    NoButtonText = Strings.msgno
                };
                customMessageBoxWindow.ShowDialog();
                if (customMessageBoxWindow.Result == MessageBoxResult.Yes)
                {
                    CancelScan = true;
                    NeedClose = true;
                }
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Estimates the remaining time by linear extrapolation: elapsed time divided by work done,
        /// times the work left. For example, 30 s elapsed at location 25 of 100 gives 30/25 × 75 =
        /// 90 s.
        /// </summary>
        private string CalcRemain(RangeWithStage range)
        {
            System.TimeSpan timeSpan = System.DateTime.Now - this.startDate;
            int elapse = (int)(timeSpan.TotalSeconds / (double)range.location * (double)(range.length - range.location));
            return this.TimeLabel((int)timeSpan.TotalSeconds, elapse);
        }

        /// <summary>
        /// Formats the number of partitions found so far with the elapsed time and the remaining
        /// time, which gets a "~" prefix to mark it as an estimate.
        /// </summary>
        private string TimeLabel(int elapse, int remain)
        {
            if (DisksEnumerator.shared.selected == null)
            {
                return "";
            }
            string remain2 = "~";
            remain2 += this.TimeToString(remain);
            string elapse2 = this.TimeToString(elapse);
            
            return Localizer.LocalizeString("msg3070").sprintf(new object[]
                    {
                DisksEnumerator.shared.selected.allChildren.Count<DiskInfo>() - this.PartitionCount,
                elapse2,
                remain2
            });

        }

        /// <summary>
        /// Rounds down to whole minutes, with an hours part only above 3600 seconds. For example,
        /// 3725 gives "1h2m", exactly 3600 gives "60m", and anything under 60 gives "&lt;1m".
        /// </summary>
        private string TimeToString(int sec)
        {
            string result = "";
            if (sec >= 60)
            {
                if (sec > 3600)
                {
                    result = result + (sec / 3600).ToString("n0") + "h";
                    sec %= 3600;
                }
                result = result + (sec / 60).ToString("n0") + "m";
                sec %= 60;
            }
            else
            {
                result = "<1m";
            }
            return result;
        }
    }
}
