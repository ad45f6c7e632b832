/*
 * Plain data holder for one guest stay, with every field, dates included, kept as unvalidated
 * strings.
 */
namespace AlraLio
{
    public class IpTv
    {
        public string GuestId { get; set; }
        public string RoomNo { get; set; }
        public string GuestName { get; set; }
        public string Lang { get; set; }
        public string Treatment { get; set; }
        /// <summary>
        /// Dates stay as text, so any format is stored unchanged.
        /// </summary>
        public string CinDate { get; set; }
        public string CoutDate { get; set; }
        public string Message { get; set; }

    }
}
