/*
 * Enum of the kinds of side menu entries; smDefault is 0 and is the default.
 */
namespace DD.classes;

public enum SideMenuActionType
{
    smDefault,
    smCustom,
    smFolder,
    smLostPart,
    smFileGroupType,
    smExtension,
    smOthers
}
