/*
 * A marketplace category whose categories list holds its sub-categories, each of the same type, so
 * the whole tree nests from the top down.
 */
using System.Collections.Generic;

namespace SELMELIN.POCOs.MarketplaceNew
{
    public class ItemCategory
    {
        public int item_category_id { get; set; }
        public int parent_id { get; set; }
        public string name { get; set; }
        public string description { get; set; }
        public string image { get; set; }
        public List<ItemCategory> categories { get; set; }
    }
}
