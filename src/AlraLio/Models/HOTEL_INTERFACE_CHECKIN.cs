/*
 * Plain holder for one hotel check-in record's guest, hotel, reservation, room and type strings.
 */
namespace AlraLio.Models
{
    public class HOTEL_INTERFACE_CHECKIN
    {
        public string GUESTNAME { get; set; }
        public string HOTELID { get; set; }
        public string RESID { get; set; }
        public string ROOMNO { get; set; }
        public string TYPE { get; set; }
    }
}
