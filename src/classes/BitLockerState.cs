/*
 * Enum with explicit values 0 to 2 for a volume's encryption status.
 */
using System.Management;

namespace DD.classes
{
    public enum BitLockerState
    {
        NotEncrypted = 0,
        Encrypted = 1,
        Locked = 2
    }
}
