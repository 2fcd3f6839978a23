// Stand-in for the Facebook SDK: Init succeeds; a share or an invite prints what is posted and
// reports it done, unless a test sets cancelPosts.
using System;

namespace Facebook.Unity
{
    public delegate void InitDelegate();
    public delegate void HideUnityDelegate(bool isUnityShown);
    public delegate void FacebookDelegate<T>(T result);

    public interface IResult
    {
        bool Cancelled { get; }
        string Error { get; }
    }
    public interface IShareResult : IResult { }
    public interface IAppInviteResult : IResult { }

    class Result : IShareResult, IAppInviteResult
    {
        public bool Cancelled { get; set; }
        public string Error { get; set; }
    }

    public static class FB
    {
        /// <summary>Set by a test: the player cancels the next posts.</summary>
        public static bool cancelPosts;
        public static bool IsInitialized { get; private set; }

        public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity)
        {
            IsInitialized = true;
            onInitComplete();
        }

        public static void ActivateApp() { }

        public static void ShareLink(Uri contentURL, string contentTitle, string contentDescription, Uri photoURL, FacebookDelegate<IShareResult> callback)
        {
            Console.WriteLine("[facebook] share " + contentURL + " | " + contentTitle + " | " + contentDescription + (cancelPosts ? " (cancelled)" : ""));
            callback(new Result { Cancelled = cancelPosts });
        }

        public static class Mobile
        {
            public static void AppInvite(Uri appLinkUrl, Uri previewImageUrl, FacebookDelegate<IAppInviteResult> callback)
            {
                Console.WriteLine("[facebook] invite " + appLinkUrl + (cancelPosts ? " (cancelled)" : ""));
                callback(new Result { Cancelled = cancelPosts });
            }
        }
    }
}
