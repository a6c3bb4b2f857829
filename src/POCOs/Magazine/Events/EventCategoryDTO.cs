/*
 * An event category with its sort order and events, plus a wrapper holding a list of such
 * categories.
 */
using System.Collections.Generic;

namespace SELMELIN.POCOs.Magazine.Events
{
    public class EventCategoryDTO
    {
        public int category_id { get; set; }
        public string name { get; set; }
        public int sort_order { get; set; }
        public List<MagEventDTO> events { get; set; }
    }

    public class EventCategoryListDTO
    {
        public List<EventCategoryDTO> categories { get; set; }
    }
}
