/*
 * Two plain enums name the commands the main window and its main menu can issue. Members take
 * implicit values from zero in declaration order, so inserting a member shifts every later value.
 */
namespace DD.Commands
{
    public enum MainCommands
    {
        /// <summary>
        /// cmdNone is 0, the default value of any MainCommands field that is never assigned.
        /// </summary>
        cmdNone,
        cmdHome,
        cmdBack,
        cmdForward,
        cmdStart,
        cmdPause,
        cmdResume,
        cmdRestart,
        cmdSkip,
        cmdStop,
        cmdLoadSession,
        cmdOpenSession,
        cmdOpenFile,
        cmdShowLog,
        cmdMain,
        cmdSecondary,
        cmdSave,
        cmdMountResults,
        cmdOK,
        cmdCancel,
        cmdYES,
        cmdNO,
        cmdDiskAdded,
        cmdDiskRemoved,
        cmdDiskChanged,
        cmdSourceDisconnected,
        cmdShowPreview,
        cmdClosePreview,
        cmdShowHexPreview,
        cmdShowTableView,
        cmdShowIconsView,
        cmdShowPlainView,
        cmdShowStructView,
        cmdSort,
        cmdReset,
        cmdReload,
        cmdReloadSMART,
        cmdSearch,
        cmdHelp,
        cmdInterruptAllProceses,
        cmdQuit,
        cmdNotificationClose,
        cmdNotificationMain
    }

    public enum MainMenuCommands
    {
        /// <summary>
        /// mmAttach is 0, so it is the default value of a MainMenuCommands variable.
        /// </summary>
        mmAttach,
        mmUnmountResults,
        mmSettings,
        mmActivation,
        mmUpdate,
        mmLog,
        mmHelp,
        mmAbout,
        mmVerbose
    }
}
