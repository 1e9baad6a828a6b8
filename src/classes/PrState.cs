/*
 * Enum of progress outcomes: default, completion with or without error, or paused.
 */
namespace DD.classes;

public enum PrState
{
    Default,
    CompleteOk,
    CompleteErr,
    Paused
}
