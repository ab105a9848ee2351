/*
 * Holds named single-character strings as read-only statics, written as Unicode escapes whose
 * upper- or lower-case hex digits mean the same. They suit the Text of FontAwesomeButton or
 * FontAwesomeIcon, whose font supplies the glyphs.
 */
namespace NorraRia.Mobile.Classes
{
    public static class Icon
    {
        public static readonly string Plus = "\uf067";
        public static readonly string ChevronLeft = "\uf053";
        public static readonly string ChevronRight = "\uf054";
        public static readonly string PlusCircle = "\uf055";
        public static readonly string MinusCircle = "\uf056";
        public static readonly string Edit = "\uF044";
        public static readonly string Trash = "\uF1F8";
        public static readonly string ChartBar = "\uF080";
        public static readonly string Save = "\uF0C7";
        public static readonly string Cancel = "\uF05E";
    }
}
