/*
 * Builds the player page's caption flyout, loads caption text for a chosen language, and loads
 * comments and suggestions as pivot tabs are shown. LoadCloseCaptions scrapes caption links from a
 * downsub.com page and fills _subtitles and the ccbutton flyout. Picking an entry there calls
 * LoadSubtitleInLanguage, which downloads the track and hands it to the subtitle timer through
 * currentSubtitle. Comments are loaded through one shared YComment that fills the page's comments
 * collection, first from the pivot handler and then, page by page, as the last comment's container
 * gets its data context.
 */
using MyToolkit.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading.Tasks;
using Windows.Foundation.Collections;
using Windows.UI;
using Windows.UI.Core;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Shapes;
using Google.Apis.YouTube.v3;
using Google.Apis.YouTube.v3.Data;
using PerfectTube.Helpers;
using PerfectTube.Models;

namespace PerfectTube.Pages
{
    public sealed partial class PlayerPage : Page
    {
        async Task LoadCloseCaptions()
        {
            // The watch URL is encoded whole so it travels as one query value to downsub.com.
            var link = String.Format("http://downsub.com/?url={0}", WebUtility.UrlEncode(String.Format("https://www.youtube.com/watch?v={0}", _video.Id)));
            string response;
            using (var webClient = new Windows.Web.Http.HttpClient())
            {
                response = await webClient.GetStringAsync(new Uri(link));
            }

            var doc = new HtmlAgilityPack.HtmlDocument();
            doc.LoadHtml(response);

            // Only anchors whose trimmed text contains ">>Download" count as caption links.
            var AllLinks = from x in doc.DocumentNode.Descendants("a") where x.InnerText.Trim().Contains(">>Download") select x;
            var list = new List<string>();
            var list2 = new List<string>();
            // "off" is always item 0 of the list, so selecting it switches captions off rather
            // than loading a track.
            list.Add("off");
            foreach (var item in AllLinks)
            {
                // The caption link is the url query value inside each href, decoded once more. A
                // link carrying tlang is an automatic translation and goes to list2; the rest go
                // to list.
                string l = WebUtility.UrlDecode(item.GetAttributeValue("href", "").ParseQueryString()["url"]);
                if (l.ParseQueryString().ContainsKey("tlang"))
                    list2.Add(l);
                else
                    list.Add(l);
            }
            // "off" is skipped. Language falls back from tlang to lang to the link itself, so a
            // link with tlang=fr and lang=en is labelled fr.
            _subtitles = list.Skip(1).Concat(list2).Select(l =>
            {
                var query = l.ParseQueryString();
                return new Subtitle() { Link = l, Language = query.ContainsKey("tlang") ? query["tlang"] : query.ContainsKey("lang") ? query["lang"] : l };
            }).ToList();
            // The flyout is built and ccbutton enabled only when at least one real link was found;
            // otherwise the button keeps its previous state.
            if (list.Count > 1 || list2.Count > 0)
            {
                ComboBox AutoTranslatedComboBox = new ComboBox() { Header = new TextBlock() { Text = "Auto translated", Opacity = .6, FontSize = 12, Margin = new Thickness(0, 8, 0, 0) }, ItemsSource = list2, ItemTemplate = ((DataTemplate)Resources["CloseCaptionDataTemplate"]) };
                // SelectedIndex 0 ("off") is set before the SelectionChanged handler below is
                // attached, so building the list loads no track.
                ListView closeCaptions = new ListView()
                {
                    Header = new TextBlock()
                    {
                        Text = "Closed Caption",
                        Opacity = .6,
                        Margin = new Thickness(0, 12, 0, 12),
                        FontSize = 12
                    },
                    Footer = AutoTranslatedComboBox,
                    ItemsSource = list,
                    SelectedIndex = 0,
                    ItemTemplate = ((DataTemplate)Resources["CloseCaptionDataTemplate"]),
                    ItemContainerStyle = (Style)Resources["ListStyle"]
                };

                // Choosing a translated track clears the list's selection. If that changes the
                // list's selection, it raises the list handler, which hides the flyout. The -1
                // check ignores the combo being cleared from the other handler.
                AutoTranslatedComboBox.SelectionChanged += (object sender, SelectionChangedEventArgs args) =>
                {
                    if (AutoTranslatedComboBox.SelectedIndex != -1)
                    {
                        closeCaptions.SelectedIndex = -1;
                        LoadSubtitleInLanguage(AutoTranslatedComboBox.SelectedItem.ToString());
                    }
                };
                // The flyout is hidden on every selection change, including when the selection is
                // cleared to -1.
                closeCaptions.SelectionChanged += (object sender, SelectionChangedEventArgs args) =>
                {
                    if (closeCaptions.SelectedIndex != -1)
                    {
                        AutoTranslatedComboBox.SelectedIndex = -1;
                        LoadSubtitleInLanguage(closeCaptions.SelectedItem.ToString());
                    }
                    ccbutton.Flyout.Hide();
                };


                
                // Font choices are stored in local settings, so they carry over to later videos
                // and sessions.
                var settings = Windows.Storage.ApplicationData.Current.LocalSettings.Values;
                var selectedFont = settings.ContainsKey("fontfamily") ? (settings["fontfamily"] as string) : null;

                ComboBox fontCombo = new ComboBox()
                {
                    ItemTemplate = ((DataTemplate)Resources["FontTemplate"]),
                    Header = new TextBlock()
                    {
                        Text = "Font",
                        Opacity = .6,
                        FontSize = 12,
                        Margin = new Thickness(0, 0, 0, 0)
                    },
                    ItemsSource = new string[]
                    {
                    "Segoe UI",
                    "Arial",
                    "Courier New",
                    "Verdana",
                    "Times New Roman",
                    "Calibri"
                    },
                    Margin = new Thickness(0, 12, 0, 12)

                };
                // With no saved font, the first entry, Segoe UI, is chosen. A saved name that
                // matches no entry leaves the combo with no selection. These selections are made
                // before the SelectionChanged handler is attached, so they do not save or reload
                // anything.
                if (selectedFont == null)
                    fontCombo.SelectedIndex = 0;
                // navigate to saved item
                else if (fontCombo.Items != null)
                {
                    for (int i = 0; i < fontCombo.Items.Count; i++)
                    {
                        if (fontCombo.Items[i].ToString() == selectedFont)
                         fontCombo.SelectedIndex = i;
                    }
                }
                fontCombo.SelectionChanged += (object sender, SelectionChangedEventArgs args) =>
                {
                    if (fontCombo.SelectedItem != null)
                    {
                        // The font name is saved before ReloadTextFont runs, so ReloadTextFont can
                        // read the new value from settings.
                        settings["fontfamily"] = fontCombo.SelectedValue.ToString();
                        ReloadTextFont();
                    }
                };
                ComboBox fontsizeCombo = new ComboBox()
                {
                    Header = new TextBlock()
                    {
                        Text = "Font size",
                        Opacity = .6,
                        FontSize = 12,
                        Margin = new Thickness(0, 0, 0, 0)
                    },
                    ItemsSource = new string[] { "Small", "Medium", "Large" }
                };
                // The size is stored as an index into Small, Medium, Large. It defaults to 1,
                // which is Medium.
                int fontsize = settings.ContainsKey("fontsize") ? (((int)settings["fontsize"])) : 1;
                fontsizeCombo.SelectedIndex = fontsize;
                fontsizeCombo.SelectionChanged += (object sender, SelectionChangedEventArgs args) =>
                {
                    if (fontsizeCombo.SelectedItem != null)
                    {
                        settings["fontsize"] = fontsizeCombo.SelectedIndex;
                        ReloadTextFont();
                    }
                };
                ccbutton.Flyout = new Flyout()
                {
                    Content = new StackPanel()
                    {
                        Margin = new Thickness(12),
                        Children =
                        {
                            closeCaptions,
                            new Rectangle()
                            {
                                Height = 1, Opacity = .1,Fill = new SolidColorBrush(Colors.White) ,Margin = new Thickness(0,12,0,0)
                            },
                            fontCombo,fontsizeCombo
                        }
                    }
                };
                ccbutton.IsEnabled = true;
            }

        }
        /// <summary>
        /// async void, so callers cannot await the download, and a failure in Download is not seen
        /// by the selection handlers that call this.
        /// </summary>
        async void LoadSubtitleInLanguage(string linkSRT)
        {
            if (linkSRT == "off")
            {
                SubtitleGrid.Visibility = Visibility.Collapsed;
                currentSubtitle = null;
                return;
            }
            Subtitle subtitle = new Subtitle();
            // The selected caption link is wrapped in a downsub.com index.php request that also
            // carries the video title.
            subtitle.Link = String.Format("http://downsub.com/index.php?title={0}&url={1}", WebUtility.UrlEncode(_video.Title), WebUtility.UrlEncode(linkSRT)); ;
            await subtitle.Download();
            // The old text is cleared and the grid shown only after the download finishes.
            SubTextBlock.Text = "";
            SubtitleGrid.Visibility = Visibility.Visible;
            currentSubtitle = subtitle;
            // The tick handler runs once right away so the new track is applied without waiting
            // for the next timer tick.
            SubtitleTimer_Tick(null, null);
        }
        /// <summary>
        /// Handles DataContextChanged for comment items. When the container being bound holds the
        /// last comment, the next page is fetched.
        /// </summary>
        private async void LoadComments(object sender, DataContextChangedEventArgs args)
        {
            // Nothing is fetched while a fetch is running, before the first load, or when there
            // are no more pages.
            if (_loading || yComment?.showNextComments == null)
                return;



            if (comments.Any() && comments.Last() == args.NewValue)
            {
                _loading = true;
                // Failures are swallowed so a later scroll to the end can try again. _loading is
                // reset afterwards either way.
                try
                {
                    await LoadComments();
                }
                catch (Exception)
                {
                }
                _loading = false;
            }
        }
        /// <summary>
        /// The first call creates YComment and points it at the page's comments collection. Later
        /// calls fetch only while showNextComments is set.
        /// </summary>
        public async Task LoadComments()
        {
            if (yComment == null)
            {
                yComment = new YComment(_video.Id);
                yComment.Comments = comments;
                await yComment.LoadComment();
            }
            else if (yComment.showNextComments != null)
            {
                await yComment.LoadComment();
            }

            CommentsProgressRing.IsActive = false;
            CommentsProgressRing.Visibility = Visibility.Collapsed;
        }
        async void Pivot_OnSelectionChanged(object a, SelectionChangedEventArgs s)
        {
            // The first primary and the first secondary app bar command are shown only on pivot 1.
            // Any exception from casting or from First on an empty collection is ignored.
            try
            {
                if (BottomAppBar != null)
                    ((AppBarButton)((CommandBar)BottomAppBar).SecondaryCommands.First()).Visibility
                        = Pivot.SelectedIndex == 1 ? Visibility.Visible : Visibility.Collapsed;

                if (BottomAppBar != null)
                    ((AppBarButton)((CommandBar)BottomAppBar).PrimaryCommands.First()).Visibility
                        = Pivot.SelectedIndex == 1 ? Visibility.Visible : Visibility.Collapsed;
            }
            catch (Exception)
            {

            }

            // The video is fully shown on pivot 0, dimmed to 0.3 on pivot 1 and hidden on any
            // other pivot. It is raised above other content only on pivot 0.
            MediaElementParentGrid.Opacity = Pivot.SelectedIndex == 0 ? 1 : (Pivot.SelectedIndex == 1 ? .3 : 0);
            Canvas.SetZIndex(MediaElementParentGrid, Pivot.SelectedIndex == 0 ? 3 : 1);
            if (Pivot.SelectedIndex == 1)
            {
                // _loadcomment makes comments load once. The early return also skips the progress
                // ring reset below.
                if (_loadcomment)
                    return;
                _loadcomment = true;
                try
                {
                    await LoadComments();
                }
                catch (Exception)
                {
                    // After a failure the flag and yComment are cleared, so the next visit to the
                    // tab starts over with a new YComment.
                    _loadcomment = false;
                    yComment = null;
                    new Windows.UI.Popups.MessageDialog(loader.GetString("commentserror")).ShowAsync();
                }

                CommentsProgressRing.IsActive = false;
                CommentsProgressRing.Visibility = Visibility.Collapsed;

            }
            if (Pivot.SelectedIndex == 2)
            {
                // Suggestions follow the same load-once pattern as comments. Clearing _loadsuggest
                // after a failure allows a retry on the next visit.
                if (_loadsuggest)
                    return;
                _loadsuggest = true;
                try
                {
                    await LoadSuggestions();
                }
                catch (Exception)
                {
                    _loadsuggest = false;
                    new Windows.UI.Popups.MessageDialog(loader.GetString("relatederror")).ShowAsync();
                }

                SuggestedProgressRing.IsActive = false;
                SuggestedProgressRing.Visibility = Visibility.Collapsed;
            }

        }
    }
}
