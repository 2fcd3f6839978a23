// Stand-ins for the phone's services: the share sheet (Services.API.ShareAPI), the app store's
// billing for market products (answers unpaid; only a test's own call marks a product paid) and
// the rewarded-video ad network (the video plays to its end unless a test makes it fail).
using System;
using System.Collections.Generic;
using System.Linq;

namespace Services.API
{
    public static class ShareAPI
    {
        public static void ShareImage(string title, string message, UnityEngine.Texture2D texture)
        {
            Console.WriteLine("[share] " + title + " | " + message + " | picture " + texture.width + "x" + texture.height);
        }
    }
}

namespace Billing
{
    public static class AppStore
    {
        static readonly HashSet<string> paid = new HashSet<string>();

        /// <summary>For a test's own call only: the store answers this product paid.</summary>
        public static void SetPaid(string productId) { paid.Add(productId); }
        public static void Clear() { paid.Clear(); }

        public static void Purchase(string productId, Action<bool> done)
        {
            bool isPaid = paid.Contains(productId);
            Console.WriteLine("[billing] purchase " + productId + ": " + (isPaid ? "paid" : "unpaid"));
            done(isPaid);
        }

        public static void Restore(Action<string[]> done)
        {
            Console.WriteLine("[billing] restore: " + (paid.Count == 0 ? "nothing" : string.Join(", ", paid)));
            done(paid.ToArray());
        }
    }
}

namespace Ads
{
    public static class RewardedVideo
    {
        /// <summary>Set by a test: the next videos fail to play.</summary>
        public static bool fail;

        public static void Show(Action<bool> watched)
        {
            Console.WriteLine("[ad] rewarded video " + (fail ? "failed" : "watched to the end"));
            watched(!fail);
        }
    }
}
