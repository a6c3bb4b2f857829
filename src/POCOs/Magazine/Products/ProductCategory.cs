/*
 * Categories form a tree linked by parent_id. ProductCategoryList groups the direct children of
 * one parent, so a client can walk the tree one level at a time.
 */
using System.Collections.Generic;

namespace SELMELIN.POCOs.Magazine.Products
{
    public class ProductCategory
    {
        public int id { get; set; }
        public int company_id { get; set; }
        public int parent_id { get; set; }
        public string name { get; set; }
        public string description { get; set; }
        public string image_url { get; set; }
        public int status { get; set; }
    }

    /// <summary>The sub-categories of one parent category (0: the top level).</summary>
    public class ProductCategoryList
    {
        public int parent_id { get; set; }
        public List<ProductCategory> categories { get; set; }
    }
}
