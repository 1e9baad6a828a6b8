using System;

namespace DD.Views
{
    /// <summary>
    /// Each member is a single bit, so masks combine with OR and are tested with AND. There is no
    /// Flags attribute, so ToString of a combination prints a number. UInt64 is needed because
    /// values reach 2^45: DTSSHMask is 1024^3 * 256 = 2^38 = 274877906944, and the SSH members
    /// double up to DTSSHPlaceholderMask at 2^45. Bit 0 (value 1) maps no disk and 2^37 is unused. DTUnknowMask
    /// is 0 and sets no bit, so HasFlag against it is always true.
    /// </summary>
    public enum DiskTypeMask : UInt64
    { 
        /// <summary>
        /// Фантомный диск, заглушка. 
        /// Используется для проброса галочек в окно выбора источника.
        /// </summary>
        DTFakeDiskMask              = 2097152,
        /// <summary>
        /// Маска устройств типа iSCSI.
        /// </summary>
        DTSSHMask                   = 1024ul * 1024ul * 1024ul * 256ul,
        /// <summary>
        /// Диск типа iSCSI.
        /// </summary>
        DTSSHDiskMask               = 1024ul * 1024ul * 1024ul * 512ul,
        /// <summary>
        /// Раздел типа iSCSI.
        /// </summary>
        DTSSHPartitionMask          = 1024ul * 1024ul * 1024ul * 1024ul,
        /// <summary>
        /// Рейд типа iSCSI.
        /// </summary>
        DTSSHRaidMask               = 1024ul * 1024ul * 1024ul * 2048ul,
        /// <summary>
        /// Физический том типа iSCSI.
        /// </summary>
        DTSSHPhysicalVolumeMask     = 1024ul * 1024ul * 1024ul * 4096ul,
        /// <summary>
        /// Логический том типа iSCSI.
        /// </summary>
        DTSSHLogicalVolumeMask      = 1024ul * 1024ul * 1024ul * 8192ul,
        /// <summary>
        /// Диск со статусом "Отключен" типа iSCSI.
        /// </summary>
        DTSSHDisconnectedMask       = 1024ul * 1024ul * 1024ul * 16384ul,
        /// <summary>
        /// Диск с типом "Заглушка" типа iSCSI.
        /// Используется в случаях, когда по некоторым причинам диск не может быть отображен, но его геометрия известна.
        /// </summary>
        DTSSHPlaceholderMask        = 1024ul * 1024ul * 1024ul * 32768ul,
        /// <summary>
        /// Диск внутренний.
        /// </summary>
        DTInternalDiskMask          = 2,
        /// <summary>
        /// Диск внешний.
        /// </summary>
        DTExternalDiskMask          = 4,
        /// <summary>
        /// Виртуальный том.
        /// </summary>
        DTVolumeMask                = 8,
        /// <summary>
        /// Виртуальный том APFS.
        /// </summary>
        DTAPFSVolumeMask            = 16,
        /// <summary>
        /// 32 is 2^5, between the APFS volume bit and the partition bit.
        /// </summary>
        DTCoreStorageVolumeMask     = 32,
        /// <summary>
        /// Раздел.
        /// </summary>
        DTPartitionMask             = 64,
        /// <summary>
        /// Раздел APFS.
        /// </summary>
        DTAPFSPhysicalStoreMask     = 128,
        /// <summary>
        /// 256 and 512 continue the single-bit sequence after DTAPFSPhysicalStoreMask at 128.
        /// </summary>
        DTCoreStoragePhysicalMask   = 256,
        DTRecoveryHDMask            = 512,
        /// <summary>
        /// Виртуальный раздел.
        /// </summary>
        DTVirtualPartitionMask      = 1024,
        /// <summary>
        /// Физический накопитель устройства на Android.
        /// </summary>
        DTAndroidMask = 2048,
        /// <summary>
        /// Диск устройства на Android.
        /// </summary>
        DTAndroidDiskMask = 4096,
        /// <summary>
        /// Раздел устройства на Android.
        /// </summary>
        DTAndroidPartitionMask = 8192,
        /// <summary>
        /// Диктовое устройство iOS.
        /// </summary>
        DTIOSMask                   = 16384,
        /// <summary>
        /// Бэкап iOS.
        /// </summary>
        DTIOSBackupMask             = 65536,
        /// <summary>
        /// Не подтвержденное цифровое устройство iOS.
        /// </summary>
        DTIOSUnpairedMask           = 32768,
        /// <summary>
        /// Кастомный бэкап iOS.
        /// </summary>
        DTCustomIOSBackupMask       = 131072,
        /// <summary>
        /// Виртуальный RAID-массив.
        /// </summary>
        DTVirtualRaidMask           = 262144,
        /// <summary>
        /// Обнаруженный системный RAID-массив.
        /// </summary>
        DTSystemRaidMask            = 524288,
        /// <summary>
        /// 1048576 is 2^20. The next bit, 2^21, is DTFakeDiskMask, which is declared at the top.
        /// </summary>
        DTSystemRaidMemberMask      = 1048576,
        /// <summary>
        /// Подключенный лог-файл образа.
        /// </summary>
        DTMountedImageMask          = 4194304,
        /// <summary>
        /// Открытый образ диска, DMG для MacOS.
        /// </summary>
        DTOpenedImageMask           = 8388608,
        /// <summary>
        /// Устройство MTP-хранения.
        /// </summary>
        DTMTPMask                   = 16777216,
        /// <summary>
        /// Не подтвержденное устрйоство Android.
        /// </summary>
        DTAndroidUnpairedMask = 33554432,
        /// <summary>
        /// DMG-образ из сети (только для MacOS).
        /// </summary>
        DTNetworkMask = 67108864,
        /// <summary>
        /// Контейнер APFS.
        /// </summary>
        DTAPFSContainerMask         = 134217728,
        /// <summary>
        /// Конфигурация RAID, известная и описанная системой.
        /// </summary>
        DTFusionDriveMask           = 268435456,
        /// <summary>
        /// Составной логический диск, сконструированный на основе раздела и лога образа.
        /// </summary>
        DTVirtualFusionMask         = 536870912,
        /// <summary>
        /// "Типонезависимое" устройство APFS, сконструированное на основе информации об APFS-контейнере.
        /// </summary>
        DTVirtualAPFSMask = 1073741824,
        /// <summary>
        /// Расшифрованное зашифрованное APFS-устройство,  сконструированное на основе информации о криптоконтейнере.
        /// </summary>
        DTDecryptedAPFSMask = 2147483648,
        /// <summary>
        /// 4294967296 is 2^32, the first value beyond 32 bits. Narrowing a mask to uint would lose
        /// this member and every later one. DTDecryptedAPFSMask at 2^31 already exceeds int.
        /// </summary>
        DTMacOSInstallerMask        = 4294967296,
        /// <summary>
        /// 8589934592 is 2^33. DTCustomFolderMask, DTCustomFileMask and DTBitlockerVolumeMask
        /// follow at 2^34 to 2^36.
        /// </summary>
        DTTimeMachineBackupMask     = 8589934592,
        /// <summary>
        /// Кастомная папка.
        /// </summary>
        DTCustomFolderMask          = 17179869184,
        /// <summary>
        /// Кастомный файл.
        /// </summary>
        DTCustomFileMask            = 34359738368,
        /// <summary>
        /// Зашифрованный битлокером раздел.
        /// </summary>
        DTBitlockerVolumeMask       = 68719476736,
        /// <summary>
        /// Аппаратные диски, внутренние и внешние.
        /// </summary>
        DTHWDiskMask                = DTInternalDiskMask | DTExternalDiskMask,
        /// <summary>
        /// Аппаратные RAID-массивы и их участники.
        /// </summary>
        DTHWRaidMask                = DTSystemRaidMask | DTSystemRaidMemberMask,
        /// <summary>
        /// The unused bit 0; no disk maps to it.
        /// </summary>
        DTHardwareScriptMask        = 1,
        /// <summary>
        /// Никакого типа.
        /// </summary>
        DTUnknowMask                = 0
    }
}
