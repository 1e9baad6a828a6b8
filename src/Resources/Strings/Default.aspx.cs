/*
 * Exposes each entry of a localized string table as a static read-only property, so callers use
 * compile-checked names instead of raw keys. Every getter passes its own name as the key to
 * ResourceManager.GetString together with resourceCulture. The returned text therefore follows
 * that culture, or the current UI culture when resourceCulture is null. No value is stored here:
 * each read performs a fresh lookup, and the getters share no other state.
 */
namespace DD.Resources.Strings {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    public partial class Default_aspx {
        
        /// <summary>
        /// First of fifty numbered keys, msg3767 through msg3816, which all follow one pattern: the
        /// property name and the quoted key are the same text, and keeping them in step is what
        /// makes each getter work.
        /// </summary>
        public static string msg3767 {
            get {
                // GetString returns null rather than throwing when no resource set in the fallback
                // chain holds this key, so callers that concatenate or display the result should
                // expect null; it can still throw MissingManifestResourceException when no
                // resource set can be found at all.
                return ResourceManager.GetString("msg3767", resourceCulture);
            }
        }
        
        public static string msg3768 {
            get {
                // Lookup walks from the specific culture to its neutral parent and then to the
                // invariant resources, so a translation missing for one language falls back to the
                // neutral or invariant text without any error.
                return ResourceManager.GetString("msg3768", resourceCulture);
            }
        }
        
        public static string msg3769 {
            get {
                return ResourceManager.GetString("msg3769", resourceCulture);
            }
        }
        
        public static string msg3770 {
            get {
                return ResourceManager.GetString("msg3770", resourceCulture);
            }
        }
        
        public static string msg3771 {
            get {
                return ResourceManager.GetString("msg3771", resourceCulture);
            }
        }
        
        public static string msg3772 {
            get {
                // Keys are matched case-sensitively by default, so a quoted key that differs from
                // msg3772 even in case would return null at run time instead of failing to
                // compile.
                return ResourceManager.GetString("msg3772", resourceCulture);
            }
        }
        
        public static string msg3773 {
            get {
                return ResourceManager.GetString("msg3773", resourceCulture);
            }
        }
        
        public static string msg3774 {
            get {
                return ResourceManager.GetString("msg3774", resourceCulture);
            }
        }
        
        public static string msg3775 {
            get {
                return ResourceManager.GetString("msg3775", resourceCulture);
            }
        }
        
        public static string msg3776 {
            get {
                return ResourceManager.GetString("msg3776", resourceCulture);
            }
        }
        
        /// <summary>
        /// Static access lets any class read these without an instance; the lookup runs on every
        /// read, so a caller reading one inside a tight loop pays that cost each time.
        /// </summary>
        public static string msg3777 {
            get {
                return ResourceManager.GetString("msg3777", resourceCulture);
            }
        }
        
        public static string msg3778 {
            get {
                return ResourceManager.GetString("msg3778", resourceCulture);
            }
        }
        
        public static string msg3779 {
            get {
                return ResourceManager.GetString("msg3779", resourceCulture);
            }
        }
        
        public static string msg3780 {
            get {
                return ResourceManager.GetString("msg3780", resourceCulture);
            }
        }
        
        public static string msg3781 {
            get {
                return ResourceManager.GetString("msg3781", resourceCulture);
            }
        }
        
        public static string msg3782 {
            // Because resourceCulture is read on each call, changing it between two reads of
            // msg3782 can yield text in two different languages from the same property.
            get {
                return ResourceManager.GetString("msg3782", resourceCulture);
            }
        }
        
        public static string msg3783 {
            get {
                return ResourceManager.GetString("msg3783", resourceCulture);
            }
        }
        
        public static string msg3784 {
            get {
                return ResourceManager.GetString("msg3784", resourceCulture);
            }
        }
        
        public static string msg3785 {
            get {
                return ResourceManager.GetString("msg3785", resourceCulture);
            }
        }
        
        public static string msg3786 {
            get {
                return ResourceManager.GetString("msg3786", resourceCulture);
            }
        }
        
        public static string msg3787 {
            get {
                return ResourceManager.GetString("msg3787", resourceCulture);
            }
        }
        
        /// <summary>
        /// The returned string is passed through unchanged; if a translation holds format
        /// placeholders, filling them in is left to the caller, for example through string.Format.
        /// </summary>
        public static string msg3788 {
            get {
                return ResourceManager.GetString("msg3788", resourceCulture);
            }
        }
        
        public static string msg3789 {
            get {
                return ResourceManager.GetString("msg3789", resourceCulture);
            }
        }
        
        public static string msg3790 {
            get {
                return ResourceManager.GetString("msg3790", resourceCulture);
            }
        }
        
        public static string msg3791 {
            get {
                return ResourceManager.GetString("msg3791", resourceCulture);
            }
        }
        
        public static string msg3792 {
            get {
                return ResourceManager.GetString("msg3792", resourceCulture);
            }
        }
        
        public static string msg3793 {
            get {
                return ResourceManager.GetString("msg3793", resourceCulture);
            }
        }
        
        public static string msg3794 {
            get {
                return ResourceManager.GetString("msg3794", resourceCulture);
            }
        }
        
        public static string msg3795 {
            // Adding a new numbered entry means adding both the key to the resources behind
            // ResourceManager and a matching getter; the getter alone compiles but returns null.
            get {
                return ResourceManager.GetString("msg3795", resourceCulture);
            }
        }
        
        public static string msg3796 {
            get {
                return ResourceManager.GetString("msg3796", resourceCulture);
            }
        }
        
        public static string msg3797 {
            get {
                return ResourceManager.GetString("msg3797", resourceCulture);
            }
        }
        
        public static string msg3798 {
            get {
                return ResourceManager.GetString("msg3798", resourceCulture);
            }
        }
        
        public static string msg3799 {
            get {
                return ResourceManager.GetString("msg3799", resourceCulture);
            }
        }
        
        /// <summary>
        /// The numbers here serve only as keys; the getters give them no order or meaning, and gaps
        /// or reordering would not change any lookup.
        /// </summary>
        public static string msg3800 {
            get {
                return ResourceManager.GetString("msg3800", resourceCulture);
            }
        }
        
        public static string msg3801 {
            get {
                return ResourceManager.GetString("msg3801", resourceCulture);
            }
        }
        
        public static string msg3802 {
            get {
                return ResourceManager.GetString("msg3802", resourceCulture);
            }
        }
        
        public static string msg3803 {
            get {
                return ResourceManager.GetString("msg3803", resourceCulture);
            }
        }
        
        /// <summary>
        /// Removing a getter such as msg3804 breaks every caller at compile time, while removing
        /// only its resource entry breaks them silently at run time with null.
        /// </summary>
        public static string msg3804 {
            get {
                return ResourceManager.GetString("msg3804", resourceCulture);
            }
        }
        
        public static string msg3805 {
            get {
                return ResourceManager.GetString("msg3805", resourceCulture);
            }
        }
        
        public static string msg3806 {
            get {
                return ResourceManager.GetString("msg3806", resourceCulture);
            }
        }
        
        public static string msg3807 {
            get {
                return ResourceManager.GetString("msg3807", resourceCulture);
            }
        }
        
        public static string msg3808 {
            get {
                return ResourceManager.GetString("msg3808", resourceCulture);
            }
        }
        
        public static string msg3809 {
            get {
                return ResourceManager.GetString("msg3809", resourceCulture);
            }
        }
        
        public static string msg3810 {
            get {
                return ResourceManager.GetString("msg3810", resourceCulture);
            }
        }
        
        public static string msg3811 {
            get {
                return ResourceManager.GetString("msg3811", resourceCulture);
            }
        }
        
        public static string msg3812 {
            get {
                return ResourceManager.GetString("msg3812", resourceCulture);
            }
        }
        
        public static string msg3813 {
            get {
                return ResourceManager.GetString("msg3813", resourceCulture);
            }
        }
        
        public static string msg3814 {
            get {
                return ResourceManager.GetString("msg3814", resourceCulture);
            }
        }
        
        public static string msg3815 {
            get {
                return ResourceManager.GetString("msg3815", resourceCulture);
            }
        }
        
        public static string msg3816 {
            get {
                // msg3816 closes the numbered run; the getters that follow use word-style keys but
                // resolve in exactly the same way.
                return ResourceManager.GetString("msg3816", resourceCulture);
            }
        }
        
        /// <summary>
        /// The word-style keys from msgalert to msgyes form a group of fifteen entries, listed
        /// alphabetically and read through the same GetString call with resourceCulture.
        /// </summary>
        public static string msgalert {
            get {
                return ResourceManager.GetString("msgalert", resourceCulture);
            }
        }
        
        public static string msgall {
            get {
                return ResourceManager.GetString("msgall", resourceCulture);
            }
        }
        
        public static string msgcancel {
            get {
                return ResourceManager.GetString("msgcancel", resourceCulture);
            }
        }
        
        public static string msgclose {
            get {
                return ResourceManager.GetString("msgclose", resourceCulture);
            }
        }
        
        public static string msgcontinue {
            get {
                return ResourceManager.GetString("msgcontinue", resourceCulture);
            }
        }
        
        /// <summary>
        /// msgdontshowagain is an ordinary string lookup; nothing in this getter records or checks
        /// any choice, it only returns text.
        /// </summary>
        public static string msgdontshowagain {
            get {
                return ResourceManager.GetString("msgdontshowagain", resourceCulture);
            }
        }
        
        /// <summary>
        /// The getter returns the translation for resourceCulture, not for the culture of any
        /// control that shows it, so switching language for one window needs resourceCulture
        /// changed first.
        /// </summary>
        public static string msgerror {
            get {
                return ResourceManager.GetString("msgerror", resourceCulture);
            }
        }
        
        public static string msgfinish {
            get {
                return ResourceManager.GetString("msgfinish", resourceCulture);
            }
        }
        
        public static string msgno {
            get {
                return ResourceManager.GetString("msgno", resourceCulture);
            }
        }
        
        /// <summary>
        /// msgok and msgyes are separate keys, so a translation may give them different text even
        /// where one language uses the same word.
        /// </summary>
        public static string msgok {
            get {
                return ResourceManager.GetString("msgok", resourceCulture);
            }
        }
        
        public static string msgopen {
            get {
                return ResourceManager.GetString("msgopen", resourceCulture);
            }
        }
        
        public static string msgquit {
            get {
                return ResourceManager.GetString("msgquit", resourceCulture);
            }
        }
        
        public static string msgreset {
            get {
                return ResourceManager.GetString("msgreset", resourceCulture);
            }
        }
        
        public static string msgstop {
            get {
                return ResourceManager.GetString("msgstop", resourceCulture);
            }
        }
        
        public static string msgyes {
            get {
                return ResourceManager.GetString("msgyes", resourceCulture);
            }
        }
        
        /// <summary>
        /// stopScan breaks the lower-case msg prefix used by the other keys; because the quoted key
        /// copies that exact casing, renaming it to match the others means renaming the resource
        /// entry as well.
        /// </summary>
        public static string stopScan {
            get {
                return ResourceManager.GetString("stopScan", resourceCulture);
            }
        }
    }
}
