/*
 * Carries the disk wrapper, session file, continue flag, extra arguments and action type for one
 * scan request.
 */
using System;
using DDCore;
using DD.Commands;

namespace DD.classes
{
    public class ScanObject
    {
        public DiskInfoWrapper Item { get; set; }
        public String SessionFile { get; set; }
        public Boolean SessionContinue { get; set; }
        public Object Args { get; set; }
        public NotificationActionType ActionType { get; set; }
    }
}
