/*
 * Holds one service category, the services in it, its ordering and spacer settings, and flags that
 * mark it as a colour or cut category or one that forces a follow-on service.
 */
namespace NorraRia.Mobile.Model.TransmissionUnits
{
    using System.Collections.Generic;

    public class ServiceCategoryTU
    {
        public int ServiceCategoryId { get; set; }
        public string ServiceCategoryName { get; set; }
        public List<ServiceTU> Services { get; set; }
        public bool IsColourServiceCategory { get; set; }
        public bool ForceFollowOnService { get; set; }
        public bool IsCutServiceCategory { get; set; }
        public int OnlineBookingOrder { get; set; }
        public bool OnlineBookingSpacer { get; set; }
    }
}
