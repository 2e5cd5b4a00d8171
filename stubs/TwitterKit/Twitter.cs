// Stand-in for TwitterKit for Unity (TwitterKit.Unity): there is no Twitter here, so nobody logs in (Session stays null);
// LogIn and Compose answer their failure callback on the next frame with an ApiError saying so.
// TweetNext() is the tests' own hook (nothing in src/ calls it): the next log-in and tweet succeed, as a user's would.
using System;
using UnityEngine;

namespace TwitterKit.Unity
{
    public class TwitterSession { }

    public class ApiError
    {
        public string message;
        public ApiError(string message) { this.message = message; }
    }

    public static class Twitter
    {
        const string NotAvailable = "Twitter is not available here";

        /// <summary>The logged-in session: none, since LogIn never succeeds here.</summary>
        public static TwitterSession Session { get { return null; } }

        public static void Init() { }

        static bool tweetNext;
        public static void TweetNext() { tweetNext = true; }

        public static void LogIn(Action<TwitterSession> successCallback = null, Action<ApiError> failureCallback = null)
        {
            if (tweetNext) UnityHost.AtNextFrame(() => successCallback?.Invoke(new TwitterSession()));
            else Fail(failureCallback);
        }

        public static void Compose(TwitterSession session, string imageUri, string text, string[] hashtags = null,
            Action<string> successCallback = null, Action<ApiError> failureCallback = null, Action cancelCallback = null)
        {
            if (tweetNext) { tweetNext = false; UnityHost.AtNextFrame(() => successCallback?.Invoke("tweet-1")); }
            else Fail(failureCallback);
        }

        static void Fail(Action<ApiError> failureCallback)
        {
            if (failureCallback != null) UnityHost.AtNextFrame(() => failureCallback(new ApiError(NotAvailable)));
        }
    }
}
