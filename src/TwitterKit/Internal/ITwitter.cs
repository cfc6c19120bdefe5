/*
 * Platform contract for Twitter sign-in, sessions, email requests and composing tweets.
 */
using UnityEngine;
using TwitterKit.Unity;

namespace TwitterKit.Internal
{
    internal interface ITwitter
    {
        /// <summary>
        /// Init takes the consumer key and secret. RequestEmail and Compose each take a
        /// TwitterSession, such as the one Session returns.
        /// </summary>
        void Init(string consumerKey, string consumerSecret);
        void LogIn();
        void LogOut();
        TwitterSession Session();
        void RequestEmail(TwitterSession session);
        void Compose(TwitterSession session, string imageUri, string text, string[] hashtags);
    }
}
