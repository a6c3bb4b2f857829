/*
 * Manages a person's marketplace cart in item_cart for one company: setting an item's quantity,
 * removing an item, and listing the cart with item names, prices and points. Setting a quantity
 * overwrites what is there rather than adding to it.
 */
using System.Collections.Generic;
using SELMELIN.POCOs.MarketplaceNew;

namespace SELMELIN.Data.Services.Marketplacenew
{
    public class ItemCartServices : ServiceBase
    {
        public ItemCartServices(string connString, string provider, string filesConnString, string filesProvider)
            : base(connString, provider, filesConnString, filesProvider)
        {
        }

        /// <summary>Puts the item in the cart with this quantity, or sets the quantity of the one there; false when the item is not the company's.</summary>
        public bool UpsertItemCartbyApi(itemcartDTO itemcart, int person_id, int company_id)
        {
            // Both statements share these parameters.
            var parameters = new { itemcart.item_id, itemcart.quantity, person_id, company_id };
            // The update runs first; only when it changed no row does the insert run. The insert
            // selects from item, so an item of another company adds nothing. A quantity of 0 is
            // stored as given.
            return Execute("update item_cart set quantity = @quantity where item_id = @item_id and person_id = @person_id and company_id = @company_id", parameters) > 0
                || Execute("insert into item_cart (company_id, person_id, item_id, quantity) " +
                    "select @company_id, @person_id, item_id, @quantity from item where item_id = @item_id and company_id = @company_id", parameters) > 0;
        }

        public bool DeleteItemcartByAPI(int item_id, int company_id, int person_id)
        {
            // False when the item was not in this person's cart.
            return Execute("delete from item_cart where item_id = @item_id and company_id = @company_id and person_id = @person_id",
                new { item_id, company_id, person_id }) > 0;
        }

        public List<itemcartDTO> GetItemCart(int person_id, int company_id)
        {
            // The join to item drops cart rows whose item is missing; rows come back in
            // item_cart_id order.
            return Query<itemcartDTO>("select c.item_id, c.quantity, i.name, i.price, i.reward_points from item_cart c join item i on i.item_id = c.item_id " +
                "where c.person_id = @person_id and c.company_id = @company_id order by c.item_cart_id", new { person_id, company_id });
        }
    }
}
