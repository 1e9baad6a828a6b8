namespace DD.Resources.Strings {
    using System;
    
    
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    public partial class Default_aspx {
        
        /// <summary>
        ///   Looks up a localized string similar to Login name cannot be empty..
        /// </summary>
        public static string msg3465 {
            get {
                return ResourceManager.GetString("msg3465", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Wrong login name or password, or both might be true..
        /// </summary>
        public static string msg3466 {
            get {
                return ResourceManager.GetString("msg3466", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Copyright : 2008-2019.
        /// </summary>
        public static string msg3467 {
            get {
                return ResourceManager.GetString("msg3467", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to fes.
        /// </summary>
        public static string msg3468 {
            get {
                return ResourceManager.GetString("msg3468", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to ali.
        /// </summary>
        public static string msg3469 {
            get {
                return ResourceManager.GetString("msg3469", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Use names in English.
        /// </summary>
        public static string msg3470 {
            get {
                return ResourceManager.GetString("msg3470", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Folder qualifier.
        /// </summary>
        public static string msg3471 {
            get {
                return ResourceManager.GetString("msg3471", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Manage names.
        /// </summary>
        public static string msg3472 {
            get {
                return ResourceManager.GetString("msg3472", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Symbols.
        /// </summary>
        public static string msg3473 {
            get {
                return ResourceManager.GetString("msg3473", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Filters.
        /// </summary>
        public static string msg3474 {
            get {
                return ResourceManager.GetString("msg3474", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to case-insensitive filtering.
        /// </summary>
        public static string msg3475 {
            get {
                return ResourceManager.GetString("msg3475", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Regex filtering.
        /// </summary>
        public static string msg3476 {
            get {
                return ResourceManager.GetString("msg3476", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to .
        /// </summary>
        public static string msg3477 {
            get {
                return ResourceManager.GetString("msg3477", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Language tools.
        /// </summary>
        public static string msg3478 {
            get {
                return ResourceManager.GetString("msg3478", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Search criteria.
        /// </summary>
        public static string msg3479 {
            get {
                return ResourceManager.GetString("msg3479", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Jokers.
        /// </summary>
        public static string msg3480 {
            get {
                return ResourceManager.GetString("msg3480", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Title name.
        /// </summary>
        public static string msg3482 {
            get {
                return ResourceManager.GetString("msg3482", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to New Artist name.
        /// </summary>
        public static string msg3483 {
            get {
                return ResourceManager.GetString("msg3483", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Folder name.
        /// </summary>
        public static string msg3484 {
            get {
                return ResourceManager.GetString("msg3484", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Folder log.
        /// </summary>
        public static string msg3485 {
            get {
                return ResourceManager.GetString("msg3485", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Group editions.
        /// </summary>
        public static string msg3486 {
            get {
                return ResourceManager.GetString("msg3486", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Search.
        /// </summary>
        public static string msg3487 {
            get {
                return ResourceManager.GetString("msg3487", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Year to go.
        /// </summary>
        public static string msg3488 {
            get {
                return ResourceManager.GetString("msg3488", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Year to come.
        /// </summary>
        public static string msg3489 {
            get {
                return ResourceManager.GetString("msg3489", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Sort.
        /// </summary>
        public static string msg3490 {
            get {
                return ResourceManager.GetString("msg3490", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Title type.
        /// </summary>
        public static string msg3491 {
            get {
                return ResourceManager.GetString("msg3491", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Series.
        /// </summary>
        public static string msg3492 {
            get {
                return ResourceManager.GetString("msg3492", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to AutoTitles.
        /// </summary>
        public static string msg3493 {
            get {
                return ResourceManager.GetString("msg3493", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Title status code.
        /// </summary>
        public static string msg3494 {
            get {
                return ResourceManager.GetString("msg3494", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to License plan.
        /// </summary>
        public static string msg3495 {
            get {
                return ResourceManager.GetString("msg3495", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Create.
        /// </summary>
        public static string msg3496 {
            get {
                return ResourceManager.GetString("msg3496", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Exceptions.
        /// </summary>
        public static string msg3497 {
            get {
                return ResourceManager.GetString("msg3497", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Indexing.
        /// </summary>
        public static string msg3498 {
            get {
                return ResourceManager.GetString("msg3498", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Display.
        /// </summary>
        public static string msg3499 {
            get {
                return ResourceManager.GetString("msg3499", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Field sort.
        /// </summary>
        public static string msg3500 {
            get {
                return ResourceManager.GetString("msg3500", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Alphabetic, language based, sort.
        /// </summary>
        public static string msg3501 {
            get {
                return ResourceManager.GetString("msg3501", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to  Articled title sort.
        /// </summary>
        public static string msg3502 {
            get {
                return ResourceManager.GetString("msg3502", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to  Articled artist sort.
        /// </summary>
        public static string msg3503 {
            get {
                return ResourceManager.GetString("msg3503", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to  Blank.
        /// </summary>
        public static string msg3504 {
            get {
                return ResourceManager.GetString("msg3504", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to  Year.
        /// </summary>
        public static string msg3505 {
            get {
                return ResourceManager.GetString("msg3505", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to  Edition count.
        /// </summary>
        public static string msg3506 {
            get {
                return ResourceManager.GetString("msg3506", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to  Blank.
        /// </summary>
        public static string msg3508 {
            get {
                return ResourceManager.GetString("msg3508", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to  Year asc.
        /// </summary>
        public static string msg3509 {
            get {
                return ResourceManager.GetString("msg3509", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to  Blank.
        /// </summary>
        public static string msg3510 {
            get {
                return ResourceManager.GetString("msg3510", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to TVTitle name.
        /// </summary>
        public static string msg3512 {
            get {
                return ResourceManager.GetString("msg3512", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Season.
        /// </summary>
        public static string msg3513 {
            get {
                return ResourceManager.GetString("msg3513", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Episode.
        /// </summary>
        public static string msg3514 {
            get {
                return ResourceManager.GetString("msg3514", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Air Date.
        /// </summary>
        public static string msg3515 {
            get {
                return ResourceManager.GetString("msg3515", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Title.
        /// </summary>
        public static string msg3516 {
            get {
                return ResourceManager.GetString("msg3516", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Title Type.
        /// </summary>
        public static string msg3517 {
            get {
                return ResourceManager.GetString("msg3517", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Filetype.
        /// </summary>
        public static string msg3518 {
            get {
                return ResourceManager.GetString("msg3518", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to BurnBluRayContent Error.
        /// </summary>
        public static string msg3519 {
            get {
                return ResourceManager.GetString("msg3519", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Audio CD.
        /// </summary>
        public static string msg3520 {
            get {
                return ResourceManager.GetString("msg3520", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Video DVD.
        /// </summary>
        public static string msg3521 {
            get {
                return ResourceManager.GetString("msg3521", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to BurnBluRayContent.
        /// </summary>
        public static string msg3522 {
            get {
                return ResourceManager.GetString("msg3522", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to AudioSound type.
        /// </summary>
        public static string msg3523 {
            get {
                return ResourceManager.GetString("msg3523", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Version.
        /// </summary>
        public static string msg3524 {
            get {
                return ResourceManager.GetString("msg3524", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Status.
        /// </summary>
        public static string msg3525 {
            get {
                return ResourceManager.GetString("msg3525", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Status date.
        /// </summary>
        public static string msg3526 {
            get {
                return ResourceManager.GetString("msg3526", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Line count.
        /// </summary>
        public static string msg3527 {
            get {
                return ResourceManager.GetString("msg3527", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Para rate.
        /// </summary>
        public static string msg3528 {
            get {
                return ResourceManager.GetString("msg3528", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Title read.
        /// </summary>
        public static string msg3529 {
            get {
                return ResourceManager.GetString("msg3529", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Identifier.
        /// </summary>
        public static string msg3530 {
            get {
                return ResourceManager.GetString("msg3530", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Number.
        /// </summary>
        public static string msg3531 {
            get {
                return ResourceManager.GetString("msg3531", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Media.
        /// </summary>
        public static string msg3532 {
            get {
                return ResourceManager.GetString("msg3532", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Genres.
        /// </summary>
        public static string msg3533 {
            get {
                return ResourceManager.GetString("msg3533", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Artists.
        /// </summary>
        public static string msg3534 {
            get {
                return ResourceManager.GetString("msg3534", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Directors.
        /// </summary>
        public static string msg3535 {
            get {
                return ResourceManager.GetString("msg3535", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Producers.
        /// </summary>
        public static string msg3536 {
            get {
                return ResourceManager.GetString("msg3536", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Writers.
        /// </summary>
        public static string msg3537 {
            get {
                return ResourceManager.GetString("msg3537", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Actors.
        /// </summary>
        public static string msg3538 {
            get {
                return ResourceManager.GetString("msg3538", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Tracks.
        /// </summary>
        public static string msg3539 {
            get {
                return ResourceManager.GetString("msg3539", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Files.
        /// </summary>
        public static string msg3540 {
            get {
                return ResourceManager.GetString("msg3540", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Stats.
        /// </summary>
        public static string msg3541 {
            get {
                return ResourceManager.GetString("msg3541", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Category.
        /// </summary>
        public static string msg3542 {
            get {
                return ResourceManager.GetString("msg3542", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Rating.
        /// </summary>
        public static string msg3543 {
            get {
                return ResourceManager.GetString("msg3543", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Status code.
        /// </summary>
        public static string msg3544 {
            get {
                return ResourceManager.GetString("msg3544", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Time.
        /// </summary>
        public static string msg3545 {
            get {
                return ResourceManager.GetString("msg3545", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Them.
        /// </summary>
        public static string msg3546 {
            get {
                return ResourceManager.GetString("msg3546", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to MediaType.
        /// </summary>
        public static string msg3547 {
            get {
                return ResourceManager.GetString("msg3547", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Title Rating.
        /// </summary>
        public static string msg3548 {
            get {
                return ResourceManager.GetString("msg3548", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Log code.
        /// </summary>
        public static string msg3549 {
            get {
                return ResourceManager.GetString("msg3549", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Finish date.
        /// </summary>
        public static string msg3550 {
            get {
                return ResourceManager.GetString("msg3550", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Started date.
        /// </summary>
        public static string msg3551 {
            get {
                return ResourceManager.GetString("msg3551", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Resolution.
        /// </summary>
        public static string msg3552 {
            get {
                return ResourceManager.GetString("msg3552", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Format.
        /// </summary>
        public static string msg3553 {
            get {
                return ResourceManager.GetString("msg3553", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Language.
        /// </summary>
        public static string msg3554 {
            get {
                return ResourceManager.GetString("msg3554", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Country.
        /// </summary>
        public static string msg3555 {
            get {
                return ResourceManager.GetString("msg3555", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Styles.
        /// </summary>
        public static string msg3556 {
            get {
                return ResourceManager.GetString("msg3556", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Types.
        /// </summary>
        public static string msg3557 {
            get {
                return ResourceManager.GetString("msg3557", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Personnel.
        /// </summary>
        public static string msg3558 {
            get {
                return ResourceManager.GetString("msg3558", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Countries.
        /// </summary>
        public static string msg3559 {
            get {
                return ResourceManager.GetString("msg3559", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Languages.
        /// </summary>
        public static string msg3560 {
            get {
                return ResourceManager.GetString("msg3560", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Qualifiers.
        /// </summary>
        public static string msg3561 {
            get {
                return ResourceManager.GetString("msg3561", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Title classes.
        /// </summary>
        public static string msg3562 {
            get {
                return ResourceManager.GetString("msg3562", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Blank selector.
        /// </summary>
        public static string msg3563 {
            get {
                return ResourceManager.GetString("msg3563", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Audio Formats.
        /// </summary>
        public static string msg3564 {
            get {
                return ResourceManager.GetString("msg3564", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Optical media.
        /// </summary>
        public static string msg3565 {
            get {
                return ResourceManager.GetString("msg3565", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Video media.
        /// </summary>
        public static string msg3566 {
            get {
                return ResourceManager.GetString("msg3566", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Digital media.
        /// </summary>
        public static string msg3567 {
            get {
                return ResourceManager.GetString("msg3567", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Digital sources.
        /// </summary>
        public static string msg3568 {
            get {
                return ResourceManager.GetString("msg3568", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Rips.
        /// </summary>
        public static string msg3569 {
            get {
                return ResourceManager.GetString("msg3569", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Sources.
        /// </summary>
        public static string msg3570 {
            get {
                return ResourceManager.GetString("msg3570", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Type code.
        /// </summary>
        public static string msg3571 {
            get {
                return ResourceManager.GetString("msg3571", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Chapter Number.
        /// </summary>
        public static string msg3581 {
            get {
                return ResourceManager.GetString("msg3581", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Size.
        /// </summary>
        public static string msg3582 {
            get {
                return ResourceManager.GetString("msg3582", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Width.
        /// </summary>
        public static string msg3583 {
            get {
                return ResourceManager.GetString("msg3583", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Height.
        /// </summary>
        public static string msg3584 {
            get {
                return ResourceManager.GetString("msg3584", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to View angle.
        /// </summary>
        public static string msg3585 {
            get {
                return ResourceManager.GetString("msg3585", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Frame read.
        /// </summary>
        public static string msg3586 {
            get {
                return ResourceManager.GetString("msg3586", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Sound type.
        /// </summary>
        public static string msg3587 {
            get {
                return ResourceManager.GetString("msg3587", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Length.
        /// </summary>
        public static string msg3589 {
            get {
                return ResourceManager.GetString("msg3589", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Duration.
        /// </summary>
        public static string msg3590 {
            get {
                return ResourceManager.GetString("msg3590", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Scan type.
        /// </summary>
        public static string msg3591 {
            get {
                return ResourceManager.GetString("msg3591", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Frame rate.
        /// </summary>
        public static string msg3592 {
            get {
                return ResourceManager.GetString("msg3592", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Artist.
        /// </summary>
        public static string msg3593 {
            get {
                return ResourceManager.GetString("msg3593", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Composer.
        /// </summary>
        public static string msg3594 {
            get {
                return ResourceManager.GetString("msg3594", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Copyright.
        /// </summary>
        public static string msg3595 {
            get {
                return ResourceManager.GetString("msg3595", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Released.
        /// </summary>
        public static string msg3596 {
            get {
                return ResourceManager.GetString("msg3596", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Channel.
        /// </summary>
        public static string msg3597 {
            get {
                return ResourceManager.GetString("msg3597", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Bit rate mode.
        /// </summary>
        public static string msg3598 {
            get {
                return ResourceManager.GetString("msg3598", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Sample number.
        /// </summary>
        public static string msg3599 {
            get {
                return ResourceManager.GetString("msg3599", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Bit rate.
        /// </summary>
        public static string msg3600 {
            get {
                return ResourceManager.GetString("msg3600", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Sample rate.
        /// </summary>
        public static string msg3601 {
            get {
                return ResourceManager.GetString("msg3601", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to SubTitles.
        /// </summary>
        public static string msg3602 {
            get {
                return ResourceManager.GetString("msg3602", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to File.
        /// </summary>
        public static string msg3603 {
            get {
                return ResourceManager.GetString("msg3603", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Extension.
        /// </summary>
        public static string msg3604 {
            get {
                return ResourceManager.GetString("msg3604", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Format infos.
        /// </summary>
        public static string msg3605 {
            get {
                return ResourceManager.GetString("msg3605", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Chapter name.
        /// </summary>
        public static string msg3606 {
            get {
                return ResourceManager.GetString("msg3606", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Chapter time.
        /// </summary>
        public static string msg3607 {
            get {
                return ResourceManager.GetString("msg3607", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Jacket infos.
        /// </summary>
        public static string msg3608 {
            get {
                return ResourceManager.GetString("msg3608", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Front.
        /// </summary>
        public static string msg3609 {
            get {
                return ResourceManager.GetString("msg3609", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Back.
        /// </summary>
        public static string msg3610 {
            get {
                return ResourceManager.GetString("msg3610", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Inside.
        /// </summary>
        public static string msg3611 {
            get {
                return ResourceManager.GetString("msg3611", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Right.
        /// </summary>
        public static string msg3612 {
            get {
                return ResourceManager.GetString("msg3612", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Left.
        /// </summary>
        public static string msg3613 {
            get {
                return ResourceManager.GetString("msg3613", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Role.
        /// </summary>
        public static string msg3614 {
            get {
                return ResourceManager.GetString("msg3614", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Codec.
        /// </summary>
        public static string msg3615 {
            get {
                return ResourceManager.GetString("msg3615", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Sources infos.
        /// </summary>
        public static string msg3616 {
            get {
                return ResourceManager.GetString("msg3616", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Matroska chapters.
        /// </summary>
        public static string msg3618 {
            get {
                return ResourceManager.GetString("msg3618", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to BAD FORMAT.
        /// </summary>
        public static string msg3619 {
            get {
                return ResourceManager.GetString("msg3619", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Actor role.
        /// </summary>
        public static string msg3620 {
            get {
                return ResourceManager.GetString("msg3620", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Movie.
        /// </summary>
        public static string msg3622 {
            get {
                return ResourceManager.GetString("msg3622", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Video titles.
        /// </summary>
        public static string msg3624 {
            get {
                return ResourceManager.GetString("msg3624", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Movie not in the good list.
        /// </summary>
        public static string msg3628 {
            get {
                return ResourceManager.GetString("msg3628", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to TV Serie.
        /// </summary>
        public static string msg3629 {
            get {
                return ResourceManager.GetString("msg3629", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Edition.
        /// </summary>
        public static string msg3630 {
            get {
                return ResourceManager.GetString("msg3630", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Volume.
        /// </summary>
        public static string msg3631 {
            get {
                return ResourceManager.GetString("msg3631", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Book.
        /// </summary>
        public static string msg3632 {
            get {
                return ResourceManager.GetString("msg3632", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Published.
        /// </summary>
        public static string msg3633 {
            get {
                return ResourceManager.GetString("msg3633", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Title infos.
        /// </summary>
        public static string msg3634 {
            get {
                return ResourceManager.GetString("msg3634", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Verified.
        /// </summary>
        public static string msg3635 {
            get {
                return ResourceManager.GetString("msg3635", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Read.
        /// </summary>
        public static string msg3636 {
            get {
                return ResourceManager.GetString("msg3636", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Production.
        /// </summary>
        public static string msg3637 {
            get {
                return ResourceManager.GetString("msg3637", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Media type.
        /// </summary>
        public static string msg3638 {
            get {
                return ResourceManager.GetString("msg3638", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Kind.
        /// </summary>
        public static string msg3639 {
            get {
                return ResourceManager.GetString("msg3639", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Avt.
        /// </summary>
        public static string msg3640 {
            get {
                return ResourceManager.GetString("msg3640", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Title container type.
        /// </summary>
        public static string msg3641 {
            get {
                return ResourceManager.GetString("msg3641", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Chapters.
        /// </summary>
        public static string msg3642 {
            get {
                return ResourceManager.GetString("msg3642", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Multipart.
        /// </summary>
        public static string msg3643 {
            get {
                return ResourceManager.GetString("msg3643", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Part number.
        /// </summary>
        public static string msg3644 {
            get {
                return ResourceManager.GetString("msg3644", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Full Number.
        /// </summary>
        public static string msg3645 {
            get {
                return ResourceManager.GetString("msg3645", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Description text number.
        /// </summary>
        public static string msg3646 {
            get {
                return ResourceManager.GetString("msg3646", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to ISO code.
        /// </summary>
        public static string msg3647 {
            get {
                return ResourceManager.GetString("msg3647", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Images.
        /// </summary>
        public static string msg3648 {
            get {
                return ResourceManager.GetString("msg3648", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Series title name.
        /// </summary>
        public static string msg3649 {
            get {
                return ResourceManager.GetString("msg3649", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Series episode.
        /// </summary>
        public static string msg3650 {
            get {
                return ResourceManager.GetString("msg3650", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Series title runs.
        /// </summary>
        public static string msg3651 {
            get {
                return ResourceManager.GetString("msg3651", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Series description.
        /// </summary>
        public static string msg3652 {
            get {
                return ResourceManager.GetString("msg3652", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Series id.
        /// </summary>
        public static string msg3653 {
            get {
                return ResourceManager.GetString("msg3653", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Video streams.
        /// </summary>
        public static string msg3654 {
            get {
                return ResourceManager.GetString("msg3654", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Audio streams.
        /// </summary>
        public static string msg3655 {
            get {
                return ResourceManager.GetString("msg3655", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Text streams.
        /// </summary>
        public static string msg3656 {
            get {
                return ResourceManager.GetString("msg3656", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Video.
        /// </summary>
        public static string msg3657 {
            get {
                return ResourceManager.GetString("msg3657", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Audio.
        /// </summary>
        public static string msg3658 {
            get {
                return ResourceManager.GetString("msg3658", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Text.
        /// </summary>
        public static string msg3659 {
            get {
                return ResourceManager.GetString("msg3659", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Grid.
        /// </summary>
        public static string msg3660 {
            get {
                return ResourceManager.GetString("msg3660", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Tree.
        /// </summary>
        public static string msg3661 {
            get {
                return ResourceManager.GetString("msg3661", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Offset.
        /// </summary>
        public static string msg3662 {
            get {
                return ResourceManager.GetString("msg3662", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Depth.
        /// </summary>
        public static string msg3663 {
            get {
                return ResourceManager.GetString("msg3663", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Value.
        /// </summary>
        public static string msg3664 {
            get {
                return ResourceManager.GetString("msg3664", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Size.
        /// </summary>
        public static string msg3665 {
            get {
                return ResourceManager.GetString("msg3665", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Blank.
        /// </summary>
        public static string msg3666 {
            get {
                return ResourceManager.GetString("msg3666", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Access token.
        /// </summary>
        public static string msg3667 {
            get {
                return ResourceManager.GetString("msg3667", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Filter.
        /// </summary>
        public static string msg3668 {
            get {
                return ResourceManager.GetString("msg3668", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Sort.
        /// </summary>
        public static string msg3669 {
            get {
                return ResourceManager.GetString("msg3669", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Artist ID.
        /// </summary>
        public static string msg3670 {
            get {
                return ResourceManager.GetString("msg3670", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Cover Path.
        /// </summary>
        public static string msg3671 {
            get {
                return ResourceManager.GetString("msg3671", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Playable.
        /// </summary>
        public static string msg3672 {
            get {
                return ResourceManager.GetString("msg3672", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to ISBN.
        /// </summary>
        public static string msg3673 {
            get {
                return ResourceManager.GetString("msg3673", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Vendor Id.
        /// </summary>
        public static string msg3674 {
            get {
                return ResourceManager.GetString("msg3674", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Price.
        /// </summary>
        public static string msg3675 {
            get {
                return ResourceManager.GetString("msg3675", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Width.
        /// </summary>
        public static string msg3676 {
            get {
                return ResourceManager.GetString("msg3676", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Height.
        /// </summary>
        public static string msg3677 {
            get {
                return ResourceManager.GetString("msg3677", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Selected state.
        /// </summary>
        public static string msg3678 {
            get {
                return ResourceManager.GetString("msg3678", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Chapter start time.
        /// </summary>
        public static string msg3679 {
            get {
                return ResourceManager.GetString("msg3679", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Std mode.
        /// </summary>
        public static string msg3680 {
            get {
                return ResourceManager.GetString("msg3680", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Id.
        /// </summary>
        public static string msg3681 {
            get {
                return ResourceManager.GetString("msg3681", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Show.
        /// </summary>
        public static string msg3682 {
            get {
                return ResourceManager.GetString("msg3682", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Cover Info.
        /// </summary>
        public static string msg3683 {
            get {
                return ResourceManager.GetString("msg3683", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to OnLine Status.
        /// </summary>
        public static string msg3684 {
            get {
                return ResourceManager.GetString("msg3684", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Error Name.
        /// </summary>
        public static string msg3685 {
            get {
                return ResourceManager.GetString("msg3685", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Account type.
        /// </summary>
        public static string msg3686 {
            get {
                return ResourceManager.GetString("msg3686", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Codec ID.
        /// </summary>
        public static string msg3687 {
            get {
                return ResourceManager.GetString("msg3687", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Sources ID.
        /// </summary>
        public static string msg3688 {
            get {
                return ResourceManager.GetString("msg3688", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Chapters edition ID.
        /// </summary>
        public static string msg3689 {
            get {
                return ResourceManager.GetString("msg3689", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Chapters title ID.
        /// </summary>
        public static string msg3690 {
            get {
                return ResourceManager.GetString("msg3690", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Personnel row ID.
        /// </summary>
        public static string msg3691 {
            get {
                return ResourceManager.GetString("msg3691", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to AutoTitles title ID.
        /// </summary>
        public static string msg3693 {
            get {
                return ResourceManager.GetString("msg3693", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to AutoTitles stream type.
        /// </summary>
        public static string msg3694 {
            get {
                return ResourceManager.GetString("msg3694", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Serie season ID.
        /// </summary>
        public static string msg3695 {
            get {
                return ResourceManager.GetString("msg3695", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Serie season title.
        /// </summary>
        public static string msg3696 {
            get {
                return ResourceManager.GetString("msg3696", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Serie season ID.
        /// </summary>
        public static string msg3697 {
            get {
                return ResourceManager.GetString("msg3697", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Serie episode season id.
        /// </summary>
        public static string msg3698 {
            get {
                return ResourceManager.GetString("msg3698", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Serie episode title.
        /// </summary>
        public static string msg3699 {
            get {
                return ResourceManager.GetString("msg3699", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to TVTitle season row.
        /// </summary>
        public static string msg3700 {
            get {
                return ResourceManager.GetString("msg3700", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to TVTitles episode row.
        /// </summary>
        public static string msg3701 {
            get {
                return ResourceManager.GetString("msg3701", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to TVTitle person row.
        /// </summary>
        public static string msg3702 {
            get {
                return ResourceManager.GetString("msg3702", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Drs ID.
        /// </summary>
        public static string msg3703 {
            get {
                return ResourceManager.GetString("msg3703", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Personnel ID.
        /// </summary>
        public static string msg3704 {
            get {
                return ResourceManager.GetString("msg3704", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Title type ID.
        /// </summary>
        public static string msg3705 {
            get {
                return ResourceManager.GetString("msg3705", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Stream type ID.
        /// </summary>
        public static string msg3706 {
            get {
                return ResourceManager.GetString("msg3706", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Status code ID.
        /// </summary>
        public static string msg3707 {
            get {
                return ResourceManager.GetString("msg3707", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Log code ID.
        /// </summary>
        public static string msg3708 {
            get {
                return ResourceManager.GetString("msg3708", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to coverInfos.
        /// </summary>
        public static string msg3709 {
            get {
                return ResourceManager.GetString("msg3709", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to DVD filetype.
        /// </summary>
        public static string msg3711 {
            get {
                return ResourceManager.GetString("msg3711", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to BD title raw audio type.
        /// </summary>
        public static string msg3712 {
            get {
                return ResourceManager.GetString("msg3712", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Video DVD desc.
        /// </summary>
        public static string msg3713 {
            get {
                return ResourceManager.GetString("msg3713", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to BD initial path.
        /// </summary>
        public static string msg3714 {
            get {
                return ResourceManager.GetString("msg3714", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to RingChecker Task Number.
        /// </summary>
        public static string msg3715 {
            get {
                return ResourceManager.GetString("msg3715", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to RingChecker Task
        ///Proc.
        /// </summary>
        public static string msg3716 {
            get {
                return ResourceManager.GetString("msg3716", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to RingChecker Task Name.
        /// </summary>
        public static string msg3717 {
            get {
                return ResourceManager.GetString("msg3717", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to RingChecker Task Result.
        /// </summary>
        public static string msg3718 {
            get {
                return ResourceManager.GetString("msg3718", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Current Title Track.
        /// </summary>
        public static string msg3719 {
            get {
                return ResourceManager.GetString("msg3719", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Burn Ringing Audio Description.
        /// </summary>
        public static string msg3720 {
            get {
                return ResourceManager.GetString("msg3720", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Chapters ring.
        /// </summary>
        public static string msg3721 {
            get {
                return ResourceManager.GetString("msg3721", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Thumbnail size.
        /// </summary>
        public static string msg3722 {
            get {
                return ResourceManager.GetString("msg3722", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Extraction buffer size.
        /// </summary>
        public static string msg3723 {
            get {
                return ResourceManager.GetString("msg3723", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Sound status mask status.
        /// </summary>
        public static string msg3724 {
            get {
                return ResourceManager.GetString("msg3724", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Sound file type.
        /// </summary>
        public static string msg3725 {
            get {
                return ResourceManager.GetString("msg3725", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Default Artist ID.
        /// </summary>
        public static string msg3726 {
            get {
                return ResourceManager.GetString("msg3726", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Quality Index.
        /// </summary>
        public static string msg3727 {
            get {
                return ResourceManager.GetString("msg3727", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Result directory.
        /// </summary>
        public static string msg3728 {
            get {
                return ResourceManager.GetString("msg3728", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to DVD Result directory.
        /// </summary>
        public static string msg3729 {
            get {
                return ResourceManager.GetString("msg3729", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Device name.
        /// </summary>
        public static string msg3730 {
            get {
                return ResourceManager.GetString("msg3730", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Burning speed name.
        /// </summary>
        public static string msg3731 {
            get {
                return ResourceManager.GetString("msg3731", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to RingChecker Task End Proc.
        /// </summary>
        public static string msg3732 {
            get {
                return ResourceManager.GetString("msg3732", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Backup Track.
        /// </summary>
        public static string msg3733 {
            get {
                return ResourceManager.GetString("msg3733", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Backup Track Options.
        /// </summary>
        public static string msg3734 {
            get {
                return ResourceManager.GetString("msg3734", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Cover selector color form.
        /// </summary>
        public static string msg3735 {
            get {
                return ResourceManager.GetString("msg3735", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to DVD file type.
        /// </summary>
        public static string msg3736 {
            get {
                return ResourceManager.GetString("msg3736", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to RingChecker Task display folders.
        /// </summary>
        public static string msg3737 {
            get {
                return ResourceManager.GetString("msg3737", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Start Process Date and Time.
        /// </summary>
        public static string msg3738 {
            get {
                return ResourceManager.GetString("msg3738", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Backup directory.
        /// </summary>
        public static string msg3739 {
            get {
                return ResourceManager.GetString("msg3739", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Burn speed factor.
        /// </summary>
        public static string msg3740 {
            get {
                return ResourceManager.GetString("msg3740", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Booklet printer.
        /// </summary>
        public static string msg3741 {
            get {
                return ResourceManager.GetString("msg3741", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Booklet printing options.
        /// </summary>
        public static string msg3742 {
            get {
                return ResourceManager.GetString("msg3742", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Md5 creation checksum option.
        /// </summary>
        public static string msg3743 {
            get {
                return ResourceManager.GetString("msg3743", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Md5 creation checksum path result.
        /// </summary>
        public static string msg3744 {
            get {
                return ResourceManager.GetString("msg3744", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Result Column.
        /// </summary>
        public static string msg3745 {
            get {
                return ResourceManager.GetString("msg3745", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Path to fonzo folder.
        /// </summary>
        public static string msg3746 {
            get {
                return ResourceManager.GetString("msg3746", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Ouput device.
        /// </summary>
        public static string msg3747 {
            get {
                return ResourceManager.GetString("msg3747", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Backup size.
        /// </summary>
        public static string msg3749 {
            get {
                return ResourceManager.GetString("msg3749", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to TMDB Default display mode.
        /// </summary>
        public static string msg3750 {
            get {
                return ResourceManager.GetString("msg3750", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Logs display mode.
        /// </summary>
        public static string msg3751 {
            get {
                return ResourceManager.GetString("msg3751", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to AudioBook media type path.
        /// </summary>
        public static string msg3752 {
            get {
                return ResourceManager.GetString("msg3752", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to AudioBook media type path.
        /// </summary>
        public static string msg3753 {
            get {
                return ResourceManager.GetString("msg3753", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to AudioBook Basket.
        /// </summary>
        public static string msg3754 {
            get {
                return ResourceManager.GetString("msg3754", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Burned files list.
        /// </summary>
        public static string msg3755 {
            get {
                return ResourceManager.GetString("msg3755", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Video files list.
        /// </summary>
        public static string msg3756 {
            get {
                return ResourceManager.GetString("msg3756", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Digital files list.
        /// </summary>
        public static string msg3757 {
            get {
                return ResourceManager.GetString("msg3757", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Burned file path.
        /// </summary>
        public static string msg3758 {
            get {
                return ResourceManager.GetString("msg3758", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Digital file path.
        /// </summary>
        public static string msg3759 {
            get {
                return ResourceManager.GetString("msg3759", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Video file path.
        /// </summary>
        public static string msg3760 {
            get {
                return ResourceManager.GetString("msg3760", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Video DVD File list.
        /// </summary>
        public static string msg3761 {
            get {
                return ResourceManager.GetString("msg3761", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Video UHD File list.
        /// </summary>
        public static string msg3762 {
            get {
                return ResourceManager.GetString("msg3762", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Ripped files list.
        /// </summary>
        public static string msg3763 {
            get {
                return ResourceManager.GetString("msg3763", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Backup Files List.
        /// </summary>
        public static string msg3764 {
            get {
                return ResourceManager.GetString("msg3764", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Video DVD Result directory.
        /// </summary>
        public static string msg3765 {
            get {
                return ResourceManager.GetString("msg3765", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Video UHD Result directory.
        /// </summary>
        public static string msg3766 {
            get {
                return ResourceManager.GetString("msg3766", resourceCulture);
            }
        }
    }
}
