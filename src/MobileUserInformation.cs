/*
 * Plain data classes with public settable properties and no behavior. They describe the login
 * request, the session payload returned to the mobile app, and customer records in list, single
 * and detailed shapes.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Login input: credentials plus the company uid and the device details sent with the request.
/// </summary>
public class LoginCreds
{
    public string username { get; set; }
    public string password { get; set; }
    public string companyuid { get; set; }
    public string device_type { get; set; }
    public string device_token { get; set; }
    public string login_type { get; set; }
}

/// <summary>
/// Session payload: the token, user display fields, and the branding and navigation images and
/// titles for the app.
/// </summary>
public class MobileUserInformation
{
    public string token { get; set; }
    public string username { get; set; }
    public string fullname { get; set; }
    public string profile_image_url { get; set; }
    public string questionnaire_image_url { get; set; }
    public string main_logo_image_url { get; set; }
    public string background_image_url { get; set; }

    /// <summary>
    /// Numeric fields are non-nullable, so they read 0 when never assigned.
    /// </summary>
    public int store_id { get; set; }
    public int default_mobile_language_id { get; set; }
    public string default_mobile_language_code { get; set; }
    public string default_mobile_language_title { get; set; }
    public string background_color { get; set; }
    public string main_nav_menu_magazine_icon_image_url { get; set; }
    public string main_nav_menu_magazine_title { get; set; }
    public string main_nav_menu_search_icon_image_url { get; set; }
    public string main_nav_menu_search_title { get; set; }
    public string main_nav_menu_products_icon_image_url { get; set; }
    public string main_nav_menu_products_title { get; set; }
    public string main_nav_menu_wallet_icon_image_url { get; set; }
    public string main_nav_menu_wallet_title { get; set; }
    public string main_nav_menu_events_icon_image_url { get; set; }
    public string main_nav_menu_events_title { get; set; }
}

/// <summary>
/// Wraps a list of customer records, while newcustomer below wraps a single one.
/// </summary>
public class customer
{
    public List<customerdata> customerlist { get; set; }
}
public class newcustomer
{
    public customerdata customer { get; set; }
}
public class customerdata
{
    public string first_name { get; set; }
    public string last_name { get; set; }
    public string email { get; set; }
    public string phone { get; set; }
    public bool verified_email { get; set; }
} 

/// <summary>
/// The detailed customer shape. Its DateTime fields are non-nullable, so absent values become
/// DateTime.MinValue, and ids and counts default to 0.
/// </summary>
public class customerDto
{
    
        public int id { get; set; }
        public string email { get; set; }
        public bool accepts_marketing { get; set; }
        public DateTime created_at { get; set; }
        public DateTime updated_at { get; set; }
        public string first_name { get; set; }
        public string last_name { get; set; }
        public int orders_count { get; set; }
        public string state { get; set; }
        /// <summary>
        /// Money is held as decimal, which avoids binary rounding on amounts.
        /// </summary>
        public decimal total_spent { get; set; }
        public int last_order_id { get; set; }
        public string note { get; set; }
        public bool verified_email { get; set; }
        public string multipass_identifier { get; set; }
        public string phone { get; set; }
        public string tags { get; set; }
        public string last_order_name { get; set; }
        public string currency { get; set; }
        public DateTime accepts_marketing_updated_at { get; set; }
        public string marketing_opt_in_level { get; set; }
        public string admin_graphql_api_id { get; set; }
        public int company { get; set; }
    
}
