/*
 * Handles marketplace orders and gift orders for a person in a company. An order is written from
 * lists of item ids and quantities in one SQL statement that copies each item's current price and
 * reward points, so later price changes leave the order untouched. The reads group order lines
 * into totals, fetch an order's lines, build a QR code from the order's code, and list gift
 * orders. Reward points are counted only from paid orders, the same rule GiftsServices uses for
 * the balance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QRCoder;
using SELMELIN.POCOs.MarketplaceNew;
using SELMELIN.POCOs.MarketplaceNew.Giftitem;

namespace SELMELIN.Data.Services.Marketplacenew
{
    public class MarketplaceOrderService : ServiceBase
    {
        public MarketplaceOrderService(string connString, string provider, string filesConnString, string filesProvider)
            : base(connString, provider, filesConnString, filesProvider)
        {
        }

        /// <summary>Empties the person's marketplace cart.</summary>
        public bool DeleteMarketplaceItem(int person_id)
        {
            // Returns true whether or not any cart row was deleted.
            Execute("delete from item_cart where person_id = @person_id", new { person_id });
            return true;
        }

        /// <summary>Rows l (item_id, quantity) of @item_ids, @quantities joined to the company's items i; quantities below 1 are left out.</summary>
        public const string ItemLines = "unnest(@item_ids, @quantities) as l(item_id, quantity) join item i on i.item_id = l.item_id and i.company_id = @company_id and l.quantity > 0";

        /// <summary>
        /// Item ids in list order; unnest in ItemLines pairs them by position with Quantities to
        /// rebuild the rows.
        /// </summary>
        public static int[] ItemIds(List<itemcartDTO> itemList)
        {
            return itemList.Select(x => x.item_id).ToArray();
        }

        /// <summary>
        /// Must keep the same order as ItemIds so that each quantity lands on its item.
        /// </summary>
        public static int[] Quantities(List<itemcartDTO> itemList)
        {
            return itemList.Select(x => x.quantity).ToArray();
        }

        /// <summary>Writes an unpaid order of the company's items in itemList at their prices and points; its id, 0 when no line of itemList can be ordered.</summary>
        public int UpsertMarketplaceOrderByApi(MarketPlaceOrderDetail orderDetail, int person_id, int company_id)
        {
            // A null orderDetail or a missing or empty list returns 0 without touching the
            // database.
            if (orderDetail?.itemList == null || orderDetail.itemList.Count == 0)
                return 0;
            // The first CTE writes the order only if at least one line passes ItemLines; the
            // second inserts the lines with the price and reward points read from item now.
            // PostgreSQL runs data-modifying CTEs even when the final select does not read them.
            // Example: ids [5, 9] with quantities [2, 0] give one order with one line, item 5 × 2;
            // ids that belong only to another company give no order and 0.
            return Scalar<int>("with o as (insert into marketplace_order (company_id, person_id, deliver_option_id) select @company_id, @person_id, @deliver_option_id " +
                "where exists (select 1 from " + ItemLines + ") returning order_id), " +
                "lines as (insert into marketplace_order_item (order_id, item_id, quantity, price, reward_points) " +
                "select o.order_id, i.item_id, l.quantity, i.price, i.reward_points from o, " + ItemLines + ") select order_id from o",
                new { company_id, person_id, orderDetail.deliver_option_id, item_ids = ItemIds(orderDetail.itemList), quantities = Quantities(orderDetail.itemList) });
        }

        /// <summary>The reward points of the person's latest paid order.</summary>
        public decimal GetCurrentOrderRewardPoint(int person_id, int company_id)
        {
            // max(order_id) picks the latest paid order by id; with no paid order the subquery is
            // null, no line matches, and coalesce returns 0.
            return Scalar<decimal>("select coalesce(sum(reward_points * quantity), 0) from marketplace_order_item where order_id = " +
                "(select max(order_id) from marketplace_order where paid and person_id = @person_id and company_id = @company_id)", new { person_id, company_id });
        }

        public List<MarketPlaceOrderDetail> GetMarketPlaceOrderHistory(int person_id, int company_id)
        {
            // Delivery option 0 matches every order.
            return GetMarketPlaceOrderHistorybysearchdevlivertype(person_id, company_id, 0);
        }

        /// <summary>The person's orders with that delivery option (0 = all), newest first.</summary>
        public List<MarketPlaceOrderDetail> GetMarketPlaceOrderHistorybysearchdevlivertype(int person_id, int company_id, int deliver_option_id)
        {
            // Orders appends this fragment after its company filter, so the parameter object must
            // always carry company_id.
            return Orders("o.person_id = @person_id and (@deliver_option_id = 0 or o.deliver_option_id = @deliver_option_id)", new { person_id, company_id, deliver_option_id });
        }

        /// <summary>The person's order with its items in itemList.</summary>
        public MarketPlaceOrderDetail GetMarketPlaceOrderHistoryDetail(int order_id, int person_id, int company_id)
        {
            // Requiring person_id means another person's order id gives null.
            var order = Orders("o.order_id = @order_id and o.person_id = @person_id", new { order_id, person_id, company_id }).FirstOrDefault();
            // Line prices and points are the ones stored on the order, not the item's current
            // values; only the names come from item.
            if (order != null)
                order.itemList = Query<itemcartDTO>("select l.item_id, l.quantity, l.price, l.reward_points, i.name from marketplace_order_item l " +
                    "join item i on i.item_id = l.item_id where l.order_id = @order_id order by i.name", new { order_id });
            return order;
        }

        private List<MarketPlaceOrderDetail> Orders(string where, object parameters)
        {
            return Query<MarketPlaceOrderDetail>("select o.order_id, o.code, o.deliver_option_id, o.paid, o.created_date, " +
                "coalesce(sum(l.price * l.quantity), 0) as total_amount, coalesce(sum(l.reward_points * l.quantity), 0) as reward_points " +
                "from marketplace_order o left join marketplace_order_item l on l.order_id = o.order_id where o.company_id = @company_id and " + where +
                " group by o.order_id order by o.order_id desc", parameters);
        }

        /// <summary>The order's code and a QR code of it as a base64 PNG; null for an order that is not the person's in the company.</summary>
        public object GetOrderHistoryBarCode(int order_id, int person_id, int company_id)
        {
            // No matching order gives a null code and a null result; an order whose code column is
            // null is treated the same way.
            var code = Scalar<string>("select code from marketplace_order where order_id = @order_id and person_id = @person_id and company_id = @company_id", new { order_id, person_id, company_id });
            if (code == null)
                return null;
            // QRCoder builds the QR matrix at error correction level Q and renders it as PNG bytes
            // at 10 pixels per module; the generator and the data are disposed once the image is
            // made.
            using (var generator = new QRCodeGenerator())
            using (var data = generator.CreateQrCode(code, QRCodeGenerator.ECCLevel.Q))
                return new { order_id, code, image = Convert.ToBase64String(new PngByteQRCode(data).GetGraphic(10)) };
        }

        /// <summary>
        /// Shared head of the gift order queries; it ends with "and" so that each caller appends
        /// its own condition.
        /// </summary>
        private const string GiftOrderSql = "select o.order_id, o.gift_id, g.name, g.description, o.quantity, o.points, o.created_date " +
            "from gift_order o join gift g on g.gift_id = o.gift_id where o.company_id = @company_id and ";

        public List<GiftOrderDetail> GetOrderGifts(int person_id, int company_id)
        {
            // Newest first, by order id.
            return Query<GiftOrderDetail>(GiftOrderSql + "o.person_id = @person_id order by o.order_id desc", new { person_id, company_id });
        }

        public GiftOrderDetail GetGiftOrderDetail(int order_id, int person_id, int company_id)
        {
            // Null when the order is not this person's in this company.
            return Query<GiftOrderDetail>(GiftOrderSql + "o.order_id = @order_id and o.person_id = @person_id", new { order_id, person_id, company_id }).FirstOrDefault();
        }
    }
}
