// Stand-in for the SailPlay server, the Cofix delivery API and the plug-in's update server: the
// state that the stand-in server holds, read from data.json (keys in snake_case).
using System.Collections.Generic;

namespace StandInServer
{
    public class Data
    {
        public List<Department> Departments { get; set; } = new();
        public decimal PointsRate { get; set; }
        public List<Guest> Guests { get; set; } = new();
        public List<MarketingAction> MarketingActions { get; set; } = new();
        public List<Promocode> Promocodes { get; set; } = new();
        public List<Purchase> Purchases { get; set; } = new();

        /// <summary>
        /// The SMS that the server "sent".
        /// </summary>
        public List<SmsMessage> Sms { get; set; } = new();
        public CofixData Cofix { get; set; } = new();
        public string PluginVersion { get; set; }

        public class Department
        {
            public int Id { get; set; }
            public int Key { get; set; }
            public int Pin { get; set; }
        }

        public class Guest
        {
            public string Phone { get; set; }
            public string Name { get; set; }
            public decimal Points { get; set; }
            public List<string> Cards { get; set; } = new();
        }

        public class MarketingAction
        {
            public string Name { get; set; }
            public decimal MinSum { get; set; }
            public List<Reward> Rewards { get; set; } = new();
            public decimal DiscountPercent { get; set; }
        }

        public class Reward
        {
            public List<string> Skus { get; set; } = new();
            public decimal GiftPrice { get; set; }
        }

        public class Promocode
        {
            public string Code { get; set; }
            public decimal DiscountPercent { get; set; }
        }

        public class Purchase
        {
            public string OrderNum { get; set; }
            public decimal Price { get; set; }
            public decimal PointsDelta { get; set; }
            public string UserPhone { get; set; }
        }

        public class SmsMessage
        {
            public string Phone { get; set; }
            public string Text { get; set; }
        }

        public class CofixData
        {
            public List<string> RegisterTokens { get; set; } = new();
            public List<string> AccessTokens { get; set; } = new();
            public List<CofixOrder> Orders { get; set; } = new();
        }

        public class CofixOrder
        {
            public string Id { get; set; }
            public decimal CalcSum { get; set; }
        }
    }
}
