// Stand-in for the game's server ("magiccat" api.php): the coin shop's form, the coin sale, the event sale and their pictures.
using System;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServerStandIn
{
    public sealed partial class GameServer
    {
        public const int BoosterCoinPrice = 3;
        public const string EventSaleGroup = "a";

        private long coinSaleEnd;
        private long eventSaleEnd;

        /// <summary>
        /// new_coin_shop of the options: 1 the package coin shop (PackageCoinShop), 0 the classic one (CoinShopPopup).
        /// Environment: HEXA_SERVER_NEW_COIN_SHOP (default 1).
        /// </summary>
        public int NewCoinShop { get; set; }

        /// <summary>Starts a coin sale of that many seconds from now (0 ends it). Environment: HEXA_SERVER_COIN_SALE.</summary>
        public void StartCoinSale(int seconds)
        {
            coinSaleEnd = Now() + seconds;
        }

        /// <summary>Starts an event sale of that many seconds from now (0 ends it). Environment: HEXA_SERVER_EVENT_SALE.</summary>
        public void StartEventSale(int seconds)
        {
            eventSaleEnd = Now() + seconds;
        }

        private void InitSales()
        {
            NewCoinShop = EnvInt("HEXA_SERVER_NEW_COIN_SHOP", 1);
            StartCoinSale(EnvInt("HEXA_SERVER_COIN_SALE", 0));
            StartEventSale(EnvInt("HEXA_SERVER_EVENT_SALE", 0));
        }

        // The pictures the client downloads (sale banners): a blank PNG under .../images/NAME.
        private string ImageUrl(string name)
        {
            return ImageFolderUrl() + "/" + name;
        }

        private string ImageFolderUrl()
        {
            string baseUrl = BaseUrl ?? "http://127.0.0.1/api.php";
            return baseUrl.Substring(0, baseUrl.LastIndexOf('/')) + "/images";
        }

        private static bool IsImagePath(string path)
        {
            return path.StartsWith("/images/", StringComparison.OrdinalIgnoreCase) && path.EndsWith(".png", StringComparison.OrdinalIgnoreCase);
        }

        // game_init_v2's shop and sale parts.
        private void AddSaleData(JObject r, UserData user)
        {
            JArray options = (JArray)r["optionList"];
            string[][] saleOptions =
            {
                new[] { "new_coin_shop", NewCoinShop.ToString(CultureInfo.InvariantCulture) },
                new[] { "game_booster_require_coin", BoosterCoinPrice.ToString(CultureInfo.InvariantCulture) },
                new[] { "common_sale_img_url", ImageFolderUrl() },
                new[] { "common_sale_img_title_name", "event_sale_title.png" },
                new[] { "common_sale_img_bg_name", "event_sale_bg.png" },
                new[] { "common_sale_img_btn_name", "event_sale_btn.png" },
            };
            foreach (string[] option in saleOptions)
            {
                options.Add(new JObject { ["oid"] = options.Count + 1, ["option_id"] = option[0], ["option_value"] = option[1] });
            }

            r["shopInfo"] = new JObject
            {
                ["shopPackageList"] = Tables.Rows(Tables.Packages, "pid", Tables.ShopPackages),
                ["shopCoinList"] = Tables.Rows(Tables.Coins, "cid", Tables.ShopCoins),
            };
            r["ev_labor_expose_list"] = Tables.Rows(Tables.Packages, "pid", Tables.EventSalePackages);
            r["ev_labor_purchase_list"] = new JArray(user.labor_purchases.Select(pid => new JObject { ["pay_id"] = pid }));
            int left = (int)Math.Max(0, eventSaleEnd - Now());
            r["ev_labor_expose_info"] = new JObject { ["group"] = left > 0 ? EventSaleGroup : "", ["pack_remain_time"] = left };
            r["coinSaleList"] = Tables.CoinSale.DeepClone();
            r["coinSaleInfo"] = CoinSaleInfo();

            // ad reward tables: type 0 the fail boost (AdRewardPopup.RewardType), type 1 the in-game booster (0..4)
            r["adRewardTable"] = new JArray(
                new JObject { ["type"] = 0, ["rid"] = "1,2,3", ["count"] = "1,1,1", ["rate"] = "40,30,30" },
                new JObject { ["type"] = 1, ["rid"] = "0,1,2,3,4", ["count"] = "1,1,1,1,1", ["rate"] = "30,20,20,15,15" });
        }
    }
}
