/*
 * Shares text and a link on Twitter. When the Twitter package is installed, it sends them straight
 * to that app's composer screen. Otherwise it opens the web tweet-intent URL in a browser.
 */
using System;
using Android.Content;
using Android.Content.PM;
using Alnofen.Services;

namespace Alnofen.Droid.DeviceInfo
{
    public class SocialMediaConnectDroid : ISocialMediaConnect
    {
        private bool DoesPackageExist(string PackageName)
        {
            PackageManager packageManager = Android.App.Application.Context.PackageManager;
            try
            {
                // GetPackageInfo throws when the package is not installed, so any exception counts
                // as absent. The returned info is never read.
                PackageInfo info = packageManager.GetPackageInfo(PackageName, PackageInfoFlags.MetaData);
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        public void SendTwitterMessage(string text, string link = "")
        {
            // The link goes on its own line. With the default empty link, the text simply ends in
            // a newline.
            text = text + "\n" + link;
            Intent intent;
            if (DoesPackageExist("com.twitter.android"))
            {
                intent = new Intent(Intent.ActionSend);
                intent.SetComponent(new ComponentName("com.twitter.android", "com.twitter.android.composer.SelfThreadComposerActivity"));
                intent.SetType("text/*");
                intent.PutExtra(Intent.ExtraText, text);
            }
            else
            {
                // Uri.Encode escapes the newline and other reserved characters, so the whole text
                // stays a single query parameter.
                string url = "https://twitter.com/intent/tweet?text=" + Android.Net.Uri.Encode(text);
                Android.Net.Uri uri = Android.Net.Uri.Parse(url);
                intent = new Intent(Intent.ActionView, uri);
            }
            intent.AddFlags(ActivityFlags.NewTask);
            Android.App.Application.Context.StartActivity(intent);
        }

        public SocialMediaConnectDroid()
        {
        }
    }
}
