using System;
using System.Collections.Generic;

namespace SELMELIN.POCOs.MobileApp
{
    /// <summary>Body of POST MyAppNotification/getnotification: a page, and optionally only what was created since create_date.</summary>
    public class InputNotificationDTO
    {
        public int page_no { get; set; }
        public int page_size { get; set; }
        public string create_date { get; set; }
    }

    /// <summary>One notification; code is "BackgroundNotification" or "PushNotification" (the queue it comes from).</summary>
    public class NotificationDTO
    {
        public int id { get; set; }
        public string code { get; set; }
        public string title { get; set; }
        public string message { get; set; }
        public int status { get; set; }
        public DateTime create_date { get; set; }
    }

    public class MobileappBackgroundNotificationData
    {
        public List<NotificationDTO> data { get; set; }
        public DateTime syncDate { get; set; }
        public int count { get; set; }
    }
}
