/*
 * Code-behind for a hymn page that shows the current song, copies or shares its text, toggles it
 * as a favourite, and checks for a purchase before running some image actions. Favourites are
 * stored in secure storage as an XML-serialized FaveHymnStack under "favedhymn". Each entry is
 * built from CurrentSong plus the user taken from the XML-serialized Session stored under
 * "session". The isfave field and the FavouriteImageSource and FavouriteLabel pair mirror that
 * state for the UI: OnAppearing seeds them once per page instance and Fave_Tapped flips them.
 * Purchase checks read the SKU id from Firebase Remote Config and ask the billing plugin; a false
 * or failed check raises an upsell alert that opens PurchaseView. Storage, parsing and billing
 * failures are reported to App Center Crashes and otherwise swallowed.
 */
using Acr.UserDialogs;
using Alnofen.Models;
using Alnofen.Resources;
using Alnofen.Services;
using Alnofen.ViewModels;
using Microsoft.AppCenter.Analytics;
using Plugin.InAppBilling;
using Plugin.StoreReview;
using System;
using System.Linq;
using System.Xml.Serialization;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Alnofen.Views.PageViews
{
    [QueryProperty(nameof(SerializedSession), nameof(SerializedSession))]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HymnView : ContentPage, System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// Typed view of BindingContext. The getter uses an as-cast, so it returns null whenever
        /// BindingContext holds anything other than a HymnViewModel. OnAppearing and the Art
        /// handlers assign the ImageSource string to BindingContext when GridAlwaysVisible is set.
        /// </summary>
        public HymnViewModel HymnViewModel
        {
            get
            {
                return (BindingContext as HymnViewModel);
            }

            set
            {
                BindingContext = value;
            }
        }
        public HymnView()
        {
            InitializeComponent();
        }
        /// <summary>
        /// In-memory favourite state for CurrentSong. OnAppearing seeds it from
        /// CurrentSong.Favourite and Fave_Tapped flips it after a toggle. It decides whether the
        /// next tap removes or adds. The separate "isfave" secure-storage key is never read back
        /// into this field.
        /// </summary>
        bool isfave;

        /// <summary>
        /// Copies Constants.CopyText, not text read from the page's controls, and confirms with a
        /// toast.
        /// </summary>
        public void CopyText_Tapped(object sender, EventArgs e)
        {
            Analytics.TrackEvent("CopyText_Tapped", new System.Collections.Generic.Dictionary<string, string> { });

                // SetTextAsync is not awaited, so the toast below appears without waiting for the
                // clipboard write to complete.
                Clipboard.SetTextAsync(Services.Constants.CopyText);
                Acr.UserDialogs.UserDialogs.Instance.Toast("The text has been copied to clipboard.");

        }

        /// <summary>
        /// Handles the favourite star. It first branches on whether secure storage holds a value
        /// under "isfave". With no value the toggle runs directly. With a value it runs only after
        /// a purchase check succeeds, and otherwise an upsell alert is shown. Both toggle paths do
        /// the same storage work: removal rewrites the stored list without the current song, and
        /// addition appends a new entry unless one with the same song id is already there.
        /// </summary>
        public async void Fave_Tapped(object sender, EventArgs e)
        {
            // SecureStorage.GetAsync returns null for a missing key, and IsNullOrEmpty treats that
            // the same as an empty stored value.
            if (string.IsNullOrEmpty(await Xamarin.Essentials.SecureStorage.GetAsync("isfave").TimeoutAfter(0x2710)))
            {
                // Unchecked branch: isfave chooses between removing and adding the current song.
                if (isfave)
                {
                    // The "isfave" key is cleared before the list is rewritten, so the next tap
                    // takes this unchecked branch again even if the rewrite below fails.
                    Xamarin.Essentials.SecureStorage.Remove("isfave");
                    // ShowAlertAsync is not awaited, so the alert is raised while the storage work
                    // below carries on.
                    Xamarin.CommunityToolkit.Extensions.PageExtensions.ShowAlertAsync(this, AppResources.NotFaveText, AppResources.NotFaveTitleText);
                    Analytics.TrackEvent("Removed from wishlist", new System.Collections.Generic.Dictionary<string, string> { });

                    try
                    {
                        // If nothing is stored under "favedhymn", this is null and the
                        // StringReader constructor throws. The catch below only logs, so the UI
                        // still switches to not-favourite afterwards.
                        var faveSongStack = await Xamarin.Essentials.SecureStorage.GetAsync("favedhymn").TimeoutAfter(0x2710);
                        XmlSerializer xmlserializer = new XmlSerializer(typeof(FaveHymnStack)); FaveHymnStack hymns;
                        using (System.IO.StringReader reader = new System.IO.StringReader(faveSongStack))
                        {
                            hymns = (FaveHymnStack)xmlserializer.Deserialize(reader);
                        }

                        var faveHymns = hymns.favedhymn.ToList();
                        // RemoveAll drops every entry whose song id matches, so duplicates go too.
                        // For example, a stored list of songs A, B, C with CurrentSong being B
                        // becomes A, C. A song that is not in the list leaves it unchanged, but
                        // the stack is still rewritten.
                        faveHymns.RemoveAll(x => x.Song.Id == CurrentSong.Id);

                        // The serializer reads the array property, so the edited list must be
                        // copied back before serializing.
                        hymns.favedhymn = faveHymns.ToArray();
                        string xmlString; using (var stringWriter = new System.IO.StringWriter())
                        {
                            using (var xmlWriter = System.Xml.XmlWriter.Create(stringWriter)) { xmlserializer.Serialize(xmlWriter, hymns); xmlString = stringWriter.ToString(); }
                        }
                        // The whole stack is stored as one XML string; every change rewrites the
                        // full list.
                        await Xamarin.Essentials.SecureStorage.SetAsync("favedhymn", xmlString).TimeoutAfter(0x2710);

                    }

                    catch (System.Exception ex)
                    {
                        // This catch does not return, unlike the one in the add path.
                        Microsoft.AppCenter.Crashes.Crashes.TrackError(ex, new System.Collections.Generic.Dictionary<string, string> {});
                    }

                    // Runs after the try/catch, so the star and label take the not-favourite look
                    // whether or not the stored list was updated.
                    FavouriteImageSource = "baseline_star_border_black_18";
                    FavouriteLabel = AppResources.FaveLabel;
                    isfave = false;
                }
                else
                {
                    // Stores the string form of true under "isfave". This page only tests whether
                    // the key is empty, so from now on taps go through the purchase-check branch.
                    await Xamarin.Essentials.SecureStorage.SetAsync("isfave", true.ToString()).TimeoutAfter(0x2710);
                    Xamarin.CommunityToolkit.Extensions.PageExtensions.ShowAlertAsync(this, AppResources.FaveText, AppResources.FaveTitleText);

                    try
                    {
                        // The user for the new entry comes from the stored Session. A missing or
                        // unreadable session throws, is logged, and ends the method before the UI
                        // switches, although "isfave" has already been written and the alert
                        // raised.
                        var serializedSession = await Xamarin.Essentials.SecureStorage.GetAsync("session").TimeoutAfter(0x2710);
                        XmlSerializer xmlserializer = new XmlSerializer(typeof(Models.Session)); Models.Session session;
                        using (System.IO.StringReader reader = new System.IO.StringReader(serializedSession))
                        {
                            session = (Models.Session)xmlserializer.Deserialize(reader);
                        }

                        // The entry stamps the add time in UTC and carries both the Song and User
                        // objects and their ids.
                        var favedHymn = new FaveHymns();
                        favedHymn.CreatedAt = (DateTimeOffset)DateTime.UtcNow;
                        favedHymn.Song = CurrentSong;
                        favedHymn.SongId = CurrentSong.Id;
                        favedHymn.User = session.User;
                        favedHymn.UserId = session.User.Id;
                        // Read again here so that the check below sees the latest stored stack.
                        var faveSongStack = await Xamarin.Essentials.SecureStorage.GetAsync("favedhymn").TimeoutAfter(0x2710);
                        // Empty storage starts a new stack holding only this entry. Otherwise the
                        // existing stack is extended.
                        xmlserializer = new XmlSerializer(typeof(FaveHymnStack)); if (string.IsNullOrEmpty(faveSongStack))
                        {
                            FaveHymnStack hymns = new FaveHymnStack()
                            {
                                favedhymn = new FaveHymns[]
                                {
                                    favedHymn
                                }
                            };
                            using (System.IO.StringWriter stringWriter = new System.IO.StringWriter())
                            {
                                using (var xmlWriter = System.Xml.XmlWriter.Create(stringWriter))
                                {
                                    xmlserializer.Serialize(xmlWriter, hymns);
                                    string xmlString = stringWriter.ToString(); await Xamarin.Essentials.SecureStorage.SetAsync("favedhymn", xmlString).TimeoutAfter(0x2710);
                                }
                            }
                        }

                        else
                        {
                            // Parses the existing stack with the FaveHymnStack serializer created
                            // just above, not the Session one.
                            FaveHymnStack hymns; using (System.IO.StringReader reader = new System.IO.StringReader(faveSongStack))
                            {
                                hymns = (FaveHymnStack)xmlserializer.Deserialize(reader);
                            }

                            var faveHymns = hymns.favedhymn.ToList();
                            // Duplicates are judged by song id only. For example, stored A, B plus
                            // C gives A, B, C, while stored A, B plus B leaves storage untouched
                            // and still marks the song favourite below.
                            bool songalreadyembedded = faveHymns.Any(x => x.Song.Id == favedHymn.SongId);
                            if (songalreadyembedded == false)
                            {
                                faveHymns.Add(favedHymn); hymns.favedhymn = faveHymns.ToArray();
                                using (System.IO.StringWriter stringWriter = new System.IO.StringWriter())
                                {
                                    using (var xmlWriter = System.Xml.XmlWriter.Create(stringWriter))
                                    {
                                        xmlserializer.Serialize(xmlWriter, hymns);
                                        string xmlString = stringWriter.ToString(); await Xamarin.Essentials.SecureStorage.SetAsync("favedhymn", xmlString).TimeoutAfter(0x2710);
                                    }
                                }
                            }
                        }
                    }

                    catch (System.Exception ex)
                    {
                        // Returning here keeps isfave and the star unchanged when the add step
                        // threw.
                        Microsoft.AppCenter.Crashes.Crashes.TrackError(ex, new System.Collections.Generic.Dictionary<string, string> {});
                        return;
                    }

                    // Favourite look: a filled star, with NotFaveLabel offering the opposite
                    // action on the next tap.
                    FavouriteImageSource = "baseline_star_black_18";
                    FavouriteLabel = AppResources.NotFaveLabel;
                    isfave = true;
                }
            }

            else
            {
                // Purchase branch. Fetching with a zero TimeSpan asks Remote Config for fresh
                // values instead of cached ones, and ActivateFetchedAsync makes them visible to
                // GetValue below.
                await Plugin.Firebase.RemoteConfig.CrossFirebaseRemoteConfig.Current.FetchAsync(System.TimeSpan.Zero).TimeoutAfter(0x2710);
                await Plugin.Firebase.RemoteConfig.CrossFirebaseRemoteConfig.Current.ActivateFetchedAsync();
                // Starts false so that any failure in the check below counts as not purchased.
                var purchaseresult = false; try
                {
                    // The SKU id comes from the "PlusSKUId" Remote Config key. Using .Result
                    // blocks until the check finishes, and any failure, including the
                    // AggregateException that .Result wraps errors in, goes to the catch.
                    purchaseresult = CrossInAppBilling.Current.IsPurchasedAsync(Plugin.Firebase.RemoteConfig.CrossFirebaseRemoteConfig.Current.GetValue("PlusSKUId").StringValue).TimeoutAfter(0x2710).Result;
                    // A false answer is asked once more with the same SKU before the result is
                    // used.
                    if (purchaseresult == false)
                    {
                        purchaseresult = CrossInAppBilling.Current.IsPurchasedAsync(Plugin.Firebase.RemoteConfig.CrossFirebaseRemoteConfig.Current.GetValue("PlusSKUId").StringValue).TimeoutAfter(0x2710).Result;
                    }
                }

                catch (Exception purchaseCheckingError)
                { Microsoft.AppCenter.Crashes.Crashes.TrackError(purchaseCheckingError); }

                // Only a confirmed purchase allows the toggle. A false or failed check falls
                // through to the upsell alert.
                if (purchaseresult == true)
                {
                    // Same remove and add sequence, keys and error handling as the unchecked
                    // branch. The add case here also records an "Added to wishlist" event.
                    if (isfave)
                    {
                        Xamarin.Essentials.SecureStorage.Remove("isfave");
                        Xamarin.CommunityToolkit.Extensions.PageExtensions.ShowAlertAsync(this, AppResources.NotFaveText, AppResources.NotFaveTitleText);
                        Analytics.TrackEvent("Removed from wishlist", new System.Collections.Generic.Dictionary<string, string> { });

                        try
                        {
                            var faveSongStack = await Xamarin.Essentials.SecureStorage.GetAsync("favedhymn").TimeoutAfter(0x2710);
                            XmlSerializer xmlserializer = new XmlSerializer(typeof(FaveHymnStack)); FaveHymnStack hymns;
                            using (System.IO.StringReader reader = new System.IO.StringReader(faveSongStack))
                            {
                                hymns = (FaveHymnStack)xmlserializer.Deserialize(reader);
                            }

                            var faveHymns = hymns.favedhymn.ToList();
                            faveHymns.RemoveAll(x => x.Song.Id == CurrentSong.Id);

                            hymns.favedhymn = faveHymns.ToArray();
                            string xmlString; using (var stringWriter = new System.IO.StringWriter())
                            {
                                using (var xmlWriter = System.Xml.XmlWriter.Create(stringWriter)) { xmlserializer.Serialize(xmlWriter, hymns); xmlString = stringWriter.ToString(); }
                            }
                            await Xamarin.Essentials.SecureStorage.SetAsync("favedhymn", xmlString).TimeoutAfter(0x2710);

                        }

                        catch (System.Exception ex)
                        {
                            Microsoft.AppCenter.Crashes.Crashes.TrackError(ex, new System.Collections.Generic.Dictionary<string, string> {});
                        }

                        FavouriteImageSource = "baseline_star_border_black_18";
                        FavouriteLabel = AppResources.FaveLabel;
                        isfave = false;
                    }

                    else
                    {
                        await Xamarin.Essentials.SecureStorage.SetAsync("isfave", true.ToString()).TimeoutAfter(0x2710);
                        Xamarin.CommunityToolkit.Extensions.PageExtensions.ShowAlertAsync(this, AppResources.FaveText, AppResources.FaveTitleText);
                        Analytics.TrackEvent("Added to wishlist", new System.Collections.Generic.Dictionary<string, string> { });

                        try
                        {
                            var serializedSession = await Xamarin.Essentials.SecureStorage.GetAsync("session").TimeoutAfter(0x2710);
                            XmlSerializer xmlserializer = new XmlSerializer(typeof(Models.Session)); Models.Session session;
                            using (System.IO.StringReader reader = new System.IO.StringReader(serializedSession))
                            {
                                session = (Models.Session)xmlserializer.Deserialize(reader);
                            }

                            var faveHymn = new FaveHymns();
                            faveHymn.CreatedAt = (DateTimeOffset)DateTime.UtcNow;
                            faveHymn.Song = CurrentSong;
                            faveHymn.SongId = CurrentSong.Id;
                            faveHymn.User = session.User;
                            faveHymn.UserId = session.User.Id;
                            var faveSongStack = await Xamarin.Essentials.SecureStorage.GetAsync("favedhymn").TimeoutAfter(0x2710);
                            xmlserializer = new XmlSerializer(typeof(FaveHymnStack));
                            if (string.IsNullOrEmpty(faveSongStack))
                            {
                                FaveHymnStack hymns = new FaveHymnStack()
                                {
                                    favedhymn = new FaveHymns[]
                                    {
                                        faveHymn
                                    }
                                };
                                using (System.IO.StringWriter stringWriter = new System.IO.StringWriter())
                                {
                                    using (var xmlWriter = System.Xml.XmlWriter.Create(stringWriter))
                                    {
                                        xmlserializer.Serialize(xmlWriter, hymns);
                                        string xmlString = stringWriter.ToString(); await Xamarin.Essentials.SecureStorage.SetAsync("favedhymn", xmlString).TimeoutAfter(0x2710);
                                    }
                                }
                            }

                            else
                            {
                                FaveHymnStack hymns; using (System.IO.StringReader reader = new System.IO.StringReader(faveSongStack))
                                {
                                    hymns = (FaveHymnStack)xmlserializer.Deserialize(reader);
                                }

                                var faveHymns = hymns.favedhymn.ToList();
                                // Same song-id duplicate rule as above: an already listed song is
                                // not written again.
                                bool songalreadyembedded = faveHymns.Any(x => x.Song.Id == faveHymn.SongId);
                                if (songalreadyembedded == false)
                                {
                                    faveHymns.Add(faveHymn); hymns.favedhymn = faveHymns.ToArray();
                                    using (System.IO.StringWriter stringWriter = new System.IO.StringWriter())
                                    {
                                        using (var xmlWriter = System.Xml.XmlWriter.Create(stringWriter))
                                        {
                                            xmlserializer.Serialize(xmlWriter, hymns);
                                            string xmlString = stringWriter.ToString(); await Xamarin.Essentials.SecureStorage.SetAsync("favedhymn", xmlString).TimeoutAfter(0x2710);
                                        }
                                    }
                                }
                            }
                        }

                        catch (System.Exception ex)
                        {
                            // As in the unchecked branch, a failed add returns before isfave and
                            // the UI change.
                            Microsoft.AppCenter.Crashes.Crashes.TrackError(ex, new System.Collections.Generic.Dictionary<string, string> {});
                            return;
                        }

                        FavouriteImageSource = "baseline_star_black_18";
                        FavouriteLabel = AppResources.NotFaveLabel;
                        isfave = true;
                    }
                }

                else
                {

                    // Upsell alert. Its OK action starts navigation to the favourites page and
                    // then pushes PurchaseView modally.
                    UserDialogs.Instance.Alert(new AlertConfig()
                    {
                        OkText = AppResources.GoPlusText,
                        Message = AppResources.GoPlusMessage,
                        Title = AppResources.GoPlusTitle,
                        OnAction = async () =>
                        {
                            // FavedHymnItems is async void and not awaited; it runs up to its
                            // first await before PushModalAsync starts.
                            FavedHymnItems();
                            await Navigation.PushModalAsync(new PurchaseView()).TimeoutAfter(0x2710);
                        }
                    });
                }
            }
        }

        /// <summary>
        /// Shell-navigates to the FavedHymnView route and passes SerializedSession under the
        /// "SerializedSession" key, the same name this page's QueryProperty uses. Navigation errors
        /// are logged instead of escaping the async void method.
        /// </summary>
        async void FavedHymnItems()
        {
            try
            {

                await Shell.Current.GoToAsync($"{nameof(FavedHymnView)}", new System.Collections.Generic.Dictionary<string, object>() { { "SerializedSession", SerializedSession } });
            }

            catch (Exception favedhymnItemsProcessError)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(favedhymnItemsProcessError, new System.Collections.Generic.Dictionary<string, string> {});
            }
        }

        /// <summary>
        /// Passes Constants.CopyText to the platform IShareable implementation resolved through
        /// DependencyService.
        /// </summary>
        public void Share_Tapped(object sender, EventArgs e)
        {
            Analytics.TrackEvent("Share_Tapped", new System.Collections.Generic.Dictionary<string, string> { });
            DependencyService.Get<IShareable>().Share(Constants.CopyText);
        }

        /// <summary>
        /// First raises an Instagram prompt whose OK opens AppResources.InstagramLink. Then, when
        /// the view model's DownloadImage is set, it raises a Facebook prompt. It reads
        /// HymnViewModel, so it relies on BindingContext still being the view model.
        /// </summary>
        async void FacebookShare_Tapped(object sender, EventArgs e)
        {
            UserDialogs.Instance.Alert(new AlertConfig()
            {
                Message = AppResources.ShareInstagramMessage,
                Title = AppResources.ShareInstagramTitle,
                OkText = AppResources.OK,
                OnAction = async () =>
                {
                    await Launcher.OpenAsync(AppResources.InstagramLink);
                }
            });
            if (HymnViewModel.DownloadImage)
            {
                UserDialogs.Instance.Alert(new AlertConfig()
                {
                    Message = AppResources.ShareFacebookMessage,
                    Title = AppResources.ShareFacebookTitle,
                    OkText = AppResources.OK,
                    OnAction = async () =>
                    {
                        // Android opens FacebookLink and iOS opens FacebookSchemeLink; on any
                        // other platform the OK action does nothing.
                        switch (Device.RuntimePlatform)
                        {
                            case Device.Android:
                                {
                                    await Launcher.OpenAsync(AppResources.FacebookLink);
                                    break;
                                }

                            case Device.iOS:
                                {
                                    await Launcher.OpenAsync(AppResources.FacebookSchemeLink);
                                    break;
                                }

                            default:
                                break;
                        }
                    }
                });
            }

            // Sent right after the alerts are raised, without waiting for the user's answer to
            // either prompt.
            Analytics.TrackEvent("FacebookShare_Tapped", new System.Collections.Generic.Dictionary<string, string> { });
        }

        /// <summary>
        /// Backing store for ImageSource, which OnAppearing and the Art handlers assign to
        /// BindingContext when GridAlwaysVisible is set.
        /// </summary>
        string imageSource;
        public string ImageSource
        {
            get
            {
                return imageSource;
            }

            set
            {
                imageSource = value;
                OnPropertyChanged(nameof(ImageSource));
            }
        }

        /// <summary>
        /// Like the other page properties below, the setter raises PropertyChanged on every set,
        /// with no equality check.
        /// </summary>
        string selectAllLabel;
        public string SelectAllLabel
        {
            get
            {
                return selectAllLabel;
            }

            set
            {
                selectAllLabel = value;
                OnPropertyChanged(nameof(SelectAllLabel));
            }
        }

        /// <summary>
        /// Text of the favourite toggle. It names the action the next tap takes: FaveLabel while
        /// not a favourite and NotFaveLabel while it is.
        /// </summary>
        string favouriteLabel;
        public string FavouriteLabel
        {
            get
            {
                return favouriteLabel;
            }

            set
            {
                favouriteLabel = value;
                OnPropertyChanged(nameof(FavouriteLabel));
            }
        }

        /// <summary>
        /// Image name for the star: "baseline_star_black_18" for a favourite and
        /// "baseline_star_border_black_18" otherwise. Every place that sets it also sets isfave to
        /// match.
        /// </summary>
        string favouriteImageSource;
        public string FavouriteImageSource
        {
            get
            {
                return favouriteImageSource;
            }

            set
            {
                favouriteImageSource = value;
                OnPropertyChanged(nameof(FavouriteImageSource));
            }
        }

        /// <summary>
        /// Guards the one-time setup in OnAppearing. Appearing again, for example after a pushed
        /// page is popped, does not reinitialize billing or rewrite favourites.
        /// </summary>
        bool loaded;
        /// <summary>
        /// On the first appearance it initializes billing, sets the title and image, shows one
        /// chorus button per non-empty song URL, and seeds the favourite state from CurrentSong.
        /// For a favourite it also makes sure the stored list holds an up-to-date copy of the song.
        /// Analytics, the review request and notification enabling run on every appearance.
        /// </summary>
        protected async override void OnAppearing()
        {
            Analytics.TrackEvent("HymnView", new System.Collections.Generic.Dictionary<string, string> { });
            if (loaded == false)
            {
                // Awaited first, so the rest of the setup waits for billing initialization.
                await InAppBillingService.Initialize().TimeoutAfter(0x2710);
                Title = CurrentSong.Title;
                // With GridAlwaysVisible, the page's BindingContext is replaced by the ImageSource
                // string. Otherwise only ImageVisible is set.
                if (GridAlwaysVisible)
                    BindingContext = ImageSource;
                else
                    ImageVisible = true;

                // Chorus1Button follows SongUrl, Chorus2Button follows Song2Url and Chorus3Button
                // follows Song3Url; a null or empty URL hides the button.
                if (string.IsNullOrEmpty(CurrentSong.SongUrl))
                    Chorus1Button.IsVisible = false;
                else
                    Chorus1Button.IsVisible = true;

                if (string.IsNullOrEmpty(CurrentSong.Song2Url))
                    Chorus2Button.IsVisible = false;
                else
                    Chorus2Button.IsVisible = true;

                if (string.IsNullOrEmpty(CurrentSong.Song3Url))
                    Chorus3Button.IsVisible = false;
                else
                    Chorus3Button.IsVisible = true;

                // The starting favourite state comes from the song object, not from secure
                // storage.
                if (CurrentSong.Favourite == false)
                {
                    FavouriteImageSource = "baseline_star_border_black_18";
                    FavouriteLabel = AppResources.FaveLabel;
                    isfave = false;
                }

                else
                {
                    FavouriteImageSource = "baseline_star_black_18";
                    FavouriteLabel = AppResources.NotFaveLabel;
                    isfave = true;
                }

                // The if governs the whole try/catch, so the storage sync below runs only for a
                // song already marked favourite.
                if (isfave)
                try
                {
                    // Builds an entry for the current song the same way Fave_Tapped does. It then
                    // writes the entry when it is absent, or swaps it for a stale stored copy.
                    var serializedSession = await Xamarin.Essentials.SecureStorage.GetAsync("session").TimeoutAfter(0x2710);
                    XmlSerializer xmlserializer = new XmlSerializer(typeof(Models.Session)); Models.Session session;
                    using (System.IO.StringReader reader = new System.IO.StringReader(serializedSession))
                    {
                        session = (Models.Session)xmlserializer.Deserialize(reader);
                    }

                    var faveHymn = new FaveHymns();
                    faveHymn.CreatedAt = (DateTimeOffset)DateTime.UtcNow;
                    faveHymn.Song = CurrentSong;
                    faveHymn.SongId = CurrentSong.Id;
                    faveHymn.User = session.User;
                    faveHymn.UserId = session.User.Id;
                    // Empty storage starts a new stack with this single entry, as in Fave_Tapped.
                    var faveSongStack = await Xamarin.Essentials.SecureStorage.GetAsync("favedhymn").TimeoutAfter(0x2710);
                    xmlserializer = new XmlSerializer(typeof(FaveHymnStack)); if (string.IsNullOrEmpty(faveSongStack))
                    {
                        FaveHymnStack hymns = new FaveHymnStack()
                        {
                            favedhymn = new FaveHymns[]
                            {
                                faveHymn
                            }
                        };
                        using (System.IO.StringWriter stringWriter = new System.IO.StringWriter())
                        {
                            using (var xmlWriter = System.Xml.XmlWriter.Create(stringWriter))
                            {
                                xmlserializer.Serialize(xmlWriter, hymns);
                                string xmlString = stringWriter.ToString(); await Xamarin.Essentials.SecureStorage.SetAsync("favedhymn", xmlString).TimeoutAfter(0x2710);
                            }
                        }
                    }

                    else
                    {
                        FaveHymnStack hymns; using (System.IO.StringReader reader = new System.IO.StringReader(faveSongStack))
                        {
                            hymns = (FaveHymnStack)xmlserializer.Deserialize(reader);
                        }

                        var faveHymns = hymns.favedhymn.ToList();
                        // An absent song is appended. A present song goes to the else branch,
                        // which checks whether the stored copy is outdated.
                        bool songalreadyembedded = faveHymns.Any(x => x.Song.Id == faveHymn.SongId);
                        if (songalreadyembedded == false)
                        {
                            faveHymns.Add(faveHymn); hymns.favedhymn = faveHymns.ToArray();
                            using (System.IO.StringWriter stringWriter = new System.IO.StringWriter())
                            {
                                using (var xmlWriter = System.Xml.XmlWriter.Create(stringWriter))
                                {
                                    xmlserializer.Serialize(xmlWriter, hymns);
                                    string xmlString = stringWriter.ToString(); await Xamarin.Essentials.SecureStorage.SetAsync("favedhymn", xmlString).TimeoutAfter(0x2710);
                                }
                            }
                        }

                        else
                        {
                            // Works on a separate list so the stack can be rebuilt from it once a
                            // stale copy is found.
                            var favedhymns = hymns.favedhymn.ToList();
                            foreach (FaveHymns favedHymn in favedhymns)
                            {
                                // Only the first entry with the current song id is compared before
                                // the loop stops.
                                if (favedHymn.Song.Id == faveHymn.Song.Id)
                                {
                                    // A stored copy counts as stale when Sublabel, SongUrl,
                                    // Image2Url, Image3Url or Image7Url differs; other fields are
                                    // not compared. If none differs, nothing is written.
                                    if (favedHymn.Song.Sublabel != faveHymn.Song.Sublabel
                                    || favedHymn.Song.SongUrl != faveHymn.Song.SongUrl
                                    || favedHymn.Song.Image2Url != faveHymn.Song.Image2Url
                                    || favedHymn.Song.Image3Url != faveHymn.Song.Image3Url
                                    || favedHymn.Song.Image7Url != faveHymn.Song.Image7Url)
                                    {
                                        // RemoveAll drops every copy with this id, and the fresh
                                        // entry goes to the end. For example, stale B in A, B, C
                                        // gives A, C, B.
                                        favedhymns.RemoveAll(x => x.Song.Id == faveHymn.Song.Id);
                                        favedhymns.Add(faveHymn); hymns.favedhymn = favedhymns.ToArray();
                                        using (System.IO.StringWriter stringWriter = new System.IO.StringWriter())
                                        {
                                            using (var xmlWriter = System.Xml.XmlWriter.Create(stringWriter))
                                            {
                                                xmlserializer.Serialize(xmlWriter, hymns);
                                                string xmlString = stringWriter.ToString(); await Xamarin.Essentials.SecureStorage.SetAsync("favedhymn", xmlString).TimeoutAfter(0x2710);
                                            }
                                        }

                                        // The foreach is enumerating the list just changed by
                                        // RemoveAll and Add, so it has to stop here. Continuing
                                        // would throw InvalidOperationException.
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }

                catch (System.Exception ex)
                {
                    // Sync failures are logged and do not stop the setup; loaded is still set
                    // below.
                    Microsoft.AppCenter.Crashes.Crashes.TrackError(ex, new System.Collections.Generic.Dictionary<string, string> {});
                }

                // Set only after the awaited first-time setup has finished.
                loaded = true;
            }

            // The base call and the two awaits below run on every appearance, outside the loaded
            // guard.
            base.OnAppearing();
            // Asks for a store review on each appearance; whether a prompt actually shows is up to
            // the plugin and the platform.
            await CrossStoreReview.Current.TryRequestReview(true);
            await Helpers.EnableNotifications();
        }

        /// <summary>
        /// On Android and iOS it reapplies the title and the image display; on other platforms the
        /// tap does nothing. Art2, Art3, Art4 and Art5 below do the same and nothing more.
        /// </summary>
        public void Art9_Clicked(object sender, EventArgs e)
        {
            if (Device.RuntimePlatform == Device.Android || Device.RuntimePlatform == Device.iOS)
            {
                Title = CurrentSong.Title;
                if (GridAlwaysVisible)
                    BindingContext = ImageSource;
                else
                    ImageVisible = true;
            }
        }

        /// <summary>
        /// Same Android and iOS image reset as Art9_Clicked.
        /// </summary>
        public void Art2_Clicked(object sender, EventArgs e)
        {
            if (Device.RuntimePlatform == Device.Android || Device.RuntimePlatform == Device.iOS)
            {
                Title = CurrentSong.Title;
                if (GridAlwaysVisible)
                    BindingContext = ImageSource;
                else
                    ImageVisible = true;
            }
        }

        /// <summary>
        /// Same Android and iOS image reset as Art9_Clicked.
        /// </summary>
        public void Art3_Clicked(object sender, EventArgs e)
        {
            if (Device.RuntimePlatform == Device.Android || Device.RuntimePlatform == Device.iOS)
            {
                Title = CurrentSong.Title;
                if (GridAlwaysVisible)
                    BindingContext = ImageSource;
                else
                    ImageVisible = true;
            }
        }

        /// <summary>
        /// Same Android and iOS image reset as Art9_Clicked.
        /// </summary>
        public void Art4_Clicked(object sender, EventArgs e)
        {
            if (Device.RuntimePlatform == Device.Android || Device.RuntimePlatform == Device.iOS)
            {
                Title = CurrentSong.Title;
                if (GridAlwaysVisible)
                    BindingContext = ImageSource;
                else
                    ImageVisible = true;
            }
        }

        /// <summary>
        /// Marked async but has no await, so it runs synchronously like the handlers above.
        /// </summary>
        public async void Art5_Clicked(object sender, EventArgs e)
        {
            if (Device.RuntimePlatform == Device.Android || Device.RuntimePlatform == Device.iOS)
            {
                Title = CurrentSong.Title;
                if (GridAlwaysVisible)
                    BindingContext = ImageSource;
                else
                    ImageVisible = true;
            }
        }

        /// <summary>
        /// After reapplying the image, it refreshes Remote Config and checks the purchase. A
        /// not-purchased or failed check raises the upsell alert, whose OK pushes PurchaseView
        /// modally; a purchased user sees no further change. Art7, Art8 and Art1 repeat these
        /// steps.
        /// </summary>
        public async void Art6_Clicked(object sender, EventArgs e)
        {
            if (Device.RuntimePlatform == Device.Android || Device.RuntimePlatform == Device.iOS)
            {
                Title = CurrentSong.Title;
                if (GridAlwaysVisible)
                    BindingContext = ImageSource;
                else
                    ImageVisible = true;
            }
            // Here a fetch or activate failure is caught and logged, and the check goes on with
            // whatever Remote Config values are already active.
            try
            {
                await Plugin.Firebase.RemoteConfig.CrossFirebaseRemoteConfig.Current.FetchAsync(System.TimeSpan.Zero).TimeoutAfter(0x2710);
                await Plugin.Firebase.RemoteConfig.CrossFirebaseRemoteConfig.Current.ActivateFetchedAsync();
            }

            catch (Exception fetcingConfigAtImageClickError)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(fetcingConfigAtImageClickError, new System.Collections.Generic.Dictionary<string, string> {});
            }

            // Same check as in Fave_Tapped: "PlusSKUId" gives the SKU, a false answer is asked
            // once more, and an exception leaves the result false.
            var purchaseresult = false; try
            {
                purchaseresult = CrossInAppBilling.Current.IsPurchasedAsync(Plugin.Firebase.RemoteConfig.CrossFirebaseRemoteConfig.Current.GetValue("PlusSKUId").StringValue).TimeoutAfter(0x2710).Result;
                if (purchaseresult == false)
                {
                    purchaseresult = CrossInAppBilling.Current.IsPurchasedAsync(Plugin.Firebase.RemoteConfig.CrossFirebaseRemoteConfig.Current.GetValue("PlusSKUId").StringValue).TimeoutAfter(0x2710).Result;
                }
            }

            catch (Exception purchaseCheckingError)
            { Microsoft.AppCenter.Crashes.Crashes.TrackError(purchaseCheckingError); }

            // Only the not-purchased case reacts. The image was already shown above, whatever the
            // purchase outcome.
            if (purchaseresult == false)
            {

                UserDialogs.Instance.Alert(new AlertConfig()
                {
                    OkText = AppResources.GoPlusText,
                    Message = AppResources.GoPlusMessage,
                    Title = AppResources.GoPlusTitle,
                    OnAction = async () =>
                    {
                        await Navigation.PushModalAsync(new PurchaseView()).TimeoutAfter(0x2710);
                    }
                });

            }
        }

        /// <summary>
        /// Same image reset, Remote Config refresh, purchase check and upsell as Art6_Clicked.
        /// </summary>
        public async void Art7_Clicked(object sender, EventArgs e)
        {
            if (Device.RuntimePlatform == Device.Android || Device.RuntimePlatform == Device.iOS)
            {
                Title = CurrentSong.Title;
                if (GridAlwaysVisible)
                    BindingContext = ImageSource;
                else
                    ImageVisible = true;
            }
            try
            {
                await Plugin.Firebase.RemoteConfig.CrossFirebaseRemoteConfig.Current.FetchAsync(System.TimeSpan.Zero).TimeoutAfter(0x2710);
                await Plugin.Firebase.RemoteConfig.CrossFirebaseRemoteConfig.Current.ActivateFetchedAsync();
            }

            catch (Exception fetcingConfigAtImageClickError)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(fetcingConfigAtImageClickError, new System.Collections.Generic.Dictionary<string, string> {});
            }

            var purchaseresult = false; try
            {
                purchaseresult = CrossInAppBilling.Current.IsPurchasedAsync(Plugin.Firebase.RemoteConfig.CrossFirebaseRemoteConfig.Current.GetValue("PlusSKUId").StringValue).TimeoutAfter(0x2710).Result;
                if (purchaseresult == false)
                {
                    purchaseresult = CrossInAppBilling.Current.IsPurchasedAsync(Plugin.Firebase.RemoteConfig.CrossFirebaseRemoteConfig.Current.GetValue("PlusSKUId").StringValue).TimeoutAfter(0x2710).Result;
                }
            }

            catch (Exception purchaseCheckingError)
            { Microsoft.AppCenter.Crashes.Crashes.TrackError(purchaseCheckingError); }

            if (purchaseresult == false)
            {
                UserDialogs.Instance.Alert(new AlertConfig()
                {
                    OkText = AppResources.GoPlusText,
                    Message = AppResources.GoPlusMessage,
                    Title = AppResources.GoPlusTitle,
                    OnAction = async () =>
                    {
                        await Navigation.PushModalAsync(new PurchaseView()).TimeoutAfter(0x2710);
                    }
                });

            }
        }

        /// <summary>
        /// Same image reset, Remote Config refresh, purchase check and upsell as Art6_Clicked.
        /// </summary>
        public async void Art8_Clicked(object sender, EventArgs e)
        {
            if (Device.RuntimePlatform == Device.Android || Device.RuntimePlatform == Device.iOS)
            {
                Title = CurrentSong.Title;
                if (GridAlwaysVisible)
                    BindingContext = ImageSource;
                else
                    ImageVisible = true;
            }
            try
            {
                await Plugin.Firebase.RemoteConfig.CrossFirebaseRemoteConfig.Current.FetchAsync(System.TimeSpan.Zero).TimeoutAfter(0x2710);
                await Plugin.Firebase.RemoteConfig.CrossFirebaseRemoteConfig.Current.ActivateFetchedAsync();
            }

            catch (Exception fetcingConfigAtImageClickError)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(fetcingConfigAtImageClickError, new System.Collections.Generic.Dictionary<string, string> {});
            }

            var purchaseresult = false; try
            {
                purchaseresult = CrossInAppBilling.Current.IsPurchasedAsync(Plugin.Firebase.RemoteConfig.CrossFirebaseRemoteConfig.Current.GetValue("PlusSKUId").StringValue).TimeoutAfter(0x2710).Result;
                if (purchaseresult == false)
                {
                    purchaseresult = CrossInAppBilling.Current.IsPurchasedAsync(Plugin.Firebase.RemoteConfig.CrossFirebaseRemoteConfig.Current.GetValue("PlusSKUId").StringValue).TimeoutAfter(0x2710).Result;
                }
            }

            catch (Exception purchaseCheckingError)
            { Microsoft.AppCenter.Crashes.Crashes.TrackError(purchaseCheckingError); }

            if (purchaseresult == false)
            {
                UserDialogs.Instance.Alert(new AlertConfig()
                {
                    OkText = AppResources.GoPlusText,
                    Message = AppResources.GoPlusMessage,
                    Title = AppResources.GoPlusTitle,
                    OnAction = async () =>
                    {
                        await Navigation.PushModalAsync(new PurchaseView()).TimeoutAfter(0x2710);
                    }
                });

            }
        }

        /// <summary>
        /// Same image reset, Remote Config refresh, purchase check and upsell as Art6_Clicked.
        /// </summary>
        public async void Art1_Clicked(object sender, EventArgs e)
        {
            if (Device.RuntimePlatform == Device.Android || Device.RuntimePlatform == Device.iOS)
            {
                Title = CurrentSong.Title;
                if (GridAlwaysVisible)
                    BindingContext = ImageSource;
                else
                    ImageVisible = true;
            }
            try
            {
                await Plugin.Firebase.RemoteConfig.CrossFirebaseRemoteConfig.Current.FetchAsync(System.TimeSpan.Zero).TimeoutAfter(0x2710);
                await Plugin.Firebase.RemoteConfig.CrossFirebaseRemoteConfig.Current.ActivateFetchedAsync();
            }

            catch (Exception fetcingConfigAtImageClickError)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(fetcingConfigAtImageClickError, new System.Collections.Generic.Dictionary<string, string> {});
            }

            var purchaseresult = false; try
            {
                purchaseresult = CrossInAppBilling.Current.IsPurchasedAsync(Plugin.Firebase.RemoteConfig.CrossFirebaseRemoteConfig.Current.GetValue("PlusSKUId").StringValue).TimeoutAfter(0x2710).Result;
                if (purchaseresult == false)
                {
                    purchaseresult = CrossInAppBilling.Current.IsPurchasedAsync(Plugin.Firebase.RemoteConfig.CrossFirebaseRemoteConfig.Current.GetValue("PlusSKUId").StringValue).TimeoutAfter(0x2710).Result;
                }
            }

            catch (Exception purchaseCheckingError)
            { Microsoft.AppCenter.Crashes.Crashes.TrackError(purchaseCheckingError); }

            if (purchaseresult == false)
            {
                UserDialogs.Instance.Alert(new AlertConfig()
                {
                    OkText = AppResources.GoPlusText,
                    Message = AppResources.GoPlusMessage,
                    Title = AppResources.GoPlusTitle,
                    OnAction = async () =>
                    {
                        await Navigation.PushModalAsync(new PurchaseView()).TimeoutAfter(0x2710);
                    }
                });

            }
        }
    }
}
