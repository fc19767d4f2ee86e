/*
 * Shows one RSS headline at a time in a title block, stepped by previous/next buttons, the Up/Down
 * keys and a five-second timer. On Loaded, StartRSSFeed shows a fixed placeholder item and starts
 * a background thread. That thread downloads the feed, collects its item elements into
 * _xmlRSSFeedList and queues LoadFirstRSSFeed on the UI thread, which shows item 0 and starts the
 * timer. Every move changes the shared _iCurrentIndex, reads that item through GetRSSFeed (which
 * wraps out-of-range indexes to 0) and redraws through UpdateRSSFeedToUI. Clicking the title opens
 * the current item's link if it is an http or https address.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Xml;
using System.Text;
using System.Web;
using System.Timers;
using System.Threading;
using System.Diagnostics;

namespace TalriVo
{
    /// <summary>
    /// Interaction logic for RssFeed.xaml
    /// </summary>
    public partial class RssFeed : UserControl
    {
        #region ------------------------- Private Declarations ------------------------------
        /// <summary>
        /// Feed address read by LoadRSSFeed; when it is empty StartRSSFeed never starts a download,
        /// so only the placeholder item is shown.
        /// </summary>
        private string _strRSSFeedURL = "http://www.news.example/feeds/world.xml";
        /// <summary>
        /// Holds the four fields read from one item element; a field stays null when the element
        /// lacks that child. Being a struct it is copied on each pass, so UpdateRSSFeedToUI
        /// shortening a title leaves the caller's value unchanged.
        /// </summary>
        private struct RSSFeedItem
        {
            public string title;
            public string pubdate;
            public string description;
            public string link;
        };

        XmlDocument _xmlDoc = new XmlDocument();
        /// <summary>
        /// Live list of every item element in _xmlDoc; null before the feed loads, which makes
        /// GetRSSFeed answer S_FALSE and UpdateRSSFeedToUI disable both buttons.
        /// </summary>
        XmlNodeList _xmlRSSFeedList = null;

        /// <summary>
        /// Position of the shown item, shared by buttons, keys, timer and the title click; movers
        /// change it first and GetRSSFeed may reset it through its ref parameter.
        /// </summary>
        private int _iCurrentIndex = 0; // init with 0;
        /// <summary>
        /// Placeholder item shown before the feed arrives; the title click uses its link while
        /// _xmlRSSFeedList is null.
        /// </summary>
        private RSSFeedItem _rssFeedItem = new RSSFeedItem();


        /// <summary>
        /// Ticks every 5000 ms on a thread-pool thread; it starts disabled and is switched on only
        /// by LoadFirstRSSFeed, while manual moves and Unloaded switch it off.
        /// </summary>
        private System.Timers.Timer rssTimer;

        /// <summary>
        /// Last decoded description text, written by GetRSSFeed before tags are stripped.
        /// </summary>
        string strInnerXML = string.Empty;

        #endregion

        public RssFeed()
        {
            InitializeComponent();

            // Nothing follows the placeholder yet, so Next starts off; UpdateRSSFeedToUI sets both
            // buttons from then on.
            btnNext.IsEnabled = false;

            btnNext.Click += new RoutedEventHandler(btnNext_Click);
            btnPrev.Click += new RoutedEventHandler(btnPrev_Click);

            rssTimer = new System.Timers.Timer(5000);
            rssTimer.Elapsed += new ElapsedEventHandler(rssTimer_Elapsed);

            this.Loaded += new RoutedEventHandler(RssFeed_Loaded);
            this.Unloaded += new RoutedEventHandler(RssFeed_Unloaded);
        }

        #region -------------- Rss Control KeyBoard Actions -----------------------
        private void RssFeed_Loaded(object sender, RoutedEventArgs e)
        {
            // PreviewKeyDown tunnels through the grid before its children see the key, so Up and
            // Down step the feed wherever focus is inside it.
            this.rssMainGrid.PreviewKeyDown += new KeyEventHandler(rssMainGrid_KeyDown);
            this.titleblock.MouseEnter += new System.Windows.Input.MouseEventHandler(titleblock_MouseEnter);
            this.titleblock.MouseLeave += new System.Windows.Input.MouseEventHandler(titleblock_MouseLeave);
            this.titleblock.PreviewMouseLeftButtonDown += new System.Windows.Input.MouseButtonEventHandler(titleblock_PreviewMouseLeftButtonDown);
            // Each Loaded shows the placeholder again and starts a new download; the timer resumes
            // only when that download yields a first item.
            StartRSSFeed();
        }

        /// <summary>
        /// Up moves to the previous item and Down to the next; e.Handled is set only when the move
        /// succeeds, so other keys and failed moves keep routing. Down on the last item wraps to
        /// the first through GetRSSFeed, even though the Next button is disabled there.
        /// </summary>
        private void rssMainGrid_KeyDown(object sender, KeyEventArgs e)
        {
            MIREVO.GPResult objResult = new MIREVO.GPResult();
            try
            {
                if (e.Key == Key.Up)
                {
                    objResult = MoveRssToPrev();
                    if (!MIREVO.GPResult.FAILED(objResult))
                    {
                        e.Handled = true;
                        objResult.ErrorCode = MIREVO.GPResult.S_OK;
                    }
                }
                else if (e.Key == Key.Down)
                {
                    objResult = MoveRssToNext();
                    if (!MIREVO.GPResult.FAILED(objResult))
                    {
                        e.Handled = true;
                        objResult.ErrorCode = MIREVO.GPResult.S_OK;
                    }
                }
                else
                    objResult.ErrorCode = MIREVO.GPResult.S_OK;
            }
            catch (Exception ex)
            {
                objResult.ErrorCode = MIREVO.GPResult.E_EXCEPTION;
                objResult.ErrorMessage = "btnPrev_Click(...) :- " + ex.Message;
            }
        }
        #endregion

        #region ------------------- Rss Control Events -----------------------
        /// <summary>
        /// Opens the link of the item on screen: the current feed item re-read by index, or the
        /// placeholder while no feed is loaded. Empty links and links that are not absolute
        /// http/https addresses are refused and the click keeps routing; only a launched link marks
        /// it handled.
        /// </summary>
        private void titleblock_PreviewMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            MIREVO.GPResult objResult = new MIREVO.GPResult();
            try
            {
                RssFeed.RSSFeedItem rssFeedItem;
                bool bItemFound = true;
                if (this._xmlRSSFeedList != null)
                {
                    if (MIREVO.GPResult.S_OK != this.GetRSSFeed(ref _iCurrentIndex, out rssFeedItem).ErrorCode)
                    {
                        objResult.ErrorCode =  MIREVO.GPResult.E_FAIL;
                        objResult.ErrorMessage = "Unable to get the RSS feed Item.";
                        bItemFound = false;
                    }
                }
                else
                    rssFeedItem = this._rssFeedItem;

                if (bItemFound)
                {
                    if (string.IsNullOrEmpty(rssFeedItem.link))
                    {   
                        objResult.ErrorCode = MIREVO.GPResult.E_FAIL;
                        objResult.ErrorMessage = "RSS feed full article link is empty.";
                    }
                    else if (!IsWebLink(rssFeedItem.link))
                    {
                        objResult.ErrorCode = MIREVO.GPResult.E_FAIL;
                        objResult.ErrorMessage = "RSS feed full article link is not a web address.";
                    }
                    else
                    {
                        System.Diagnostics.Process.Start(rssFeedItem.link);
                        objResult.ErrorCode = MIREVO.GPResult.S_OK;
                        e.Handled = true;
                    }
                }
            }
            catch (System.Exception ex)
            {
                objResult.ErrorCode = MIREVO.GPResult.E_EXCEPTION;
                objResult.ErrorMessage = "titleblock_MouseLeftButtonDown(...) :- " + ex.Message;
            }
        }

        private void titleblock_MouseLeave(object sender, MouseEventArgs e)
        {
            titleblock.TextDecorations = null;
            this.Cursor = System.Windows.Input.Cursors.Arrow;
        }

        /// <summary>
        /// Underline and hand cursor while the pointer is over the title show that it can be
        /// clicked; titleblock_MouseLeave undoes both.
        /// </summary>
        private void titleblock_MouseEnter(object sender, MouseEventArgs e)
        {
            titleblock.TextDecorations = TextDecorations.Underline;
            this.Cursor = System.Windows.Input.Cursors.Hand;
        }

        /// <summary>
        /// Prev and Next clicks run the same moves as the Up and Down keys, so clicking also stops
        /// the timer.
        /// </summary>
        private void btnPrev_Click(object sender, RoutedEventArgs e)
        {
            MIREVO.GPResult objResult = new MIREVO.GPResult();
            try
            {
                objResult = MoveRssToPrev();
                if (!MIREVO.GPResult.FAILED(objResult))
                    objResult.ErrorCode = MIREVO.GPResult.S_OK;
            }
            catch (Exception ex)
            {
                objResult.ErrorCode = MIREVO.GPResult.E_EXCEPTION;
                objResult.ErrorMessage = "btnPrev_Click(...) :- " + ex.Message;
            }
        }

         
        private void btnNext_Click(object sender, RoutedEventArgs e)
        {
            MIREVO.GPResult objResult = new MIREVO.GPResult();
            try
            {
                objResult = MoveRssToNext();
                if (!MIREVO.GPResult.FAILED(objResult))
                    objResult.ErrorCode = MIREVO.GPResult.S_OK;
            }
            catch (Exception ex)
            {
                objResult.ErrorCode = MIREVO.GPResult.E_EXCEPTION;
                objResult.ErrorMessage = "btnPrev_Click(...) :- " + ex.Message;
            }
        }
        #endregion

        #region ------------------ Private Methods ------------------------
        /// <summary>
        /// Steps forward one item and redraws, switching auto-rotation off; only LoadFirstRSSFeed
        /// switches it back on. Example: with 5 items at index 4, the index becomes 5, GetRSSFeed
        /// resets it to 0 and the first item is shown.
        /// </summary>
        private MIREVO.GPResult MoveRssToNext()
        {
           MIREVO.GPResult objResult = new MIREVO.GPResult();
            try
            {
                this.rssTimer.Enabled = false;  // disable the timer....
                this._iCurrentIndex++;  // move to next rss...
                RssFeed.RSSFeedItem rssFeedItem;
                if (MIREVO.GPResult.S_OK != this.GetRSSFeed(ref _iCurrentIndex, out rssFeedItem).ErrorCode)
                {
                    objResult.ErrorCode = MIREVO.GPResult.E_FAIL;
                    objResult.ErrorMessage = "Unable to get the RSS feed Item.";
                }
                else if (!MIREVO.GPResult.FAILED(objResult = UpdateRSSFeedToUI(rssFeedItem)))
                    objResult.ErrorCode = MIREVO.GPResult.S_OK;
            }
            catch (Exception ex)
            {
                objResult.ErrorCode = MIREVO.GPResult.E_EXCEPTION;
                objResult.ErrorMessage = "MoveRssToNext(...) :- " + ex.Message;
            }
            return objResult;
        }

        /// <summary>
        /// Steps back one item and stops the timer. At index 0 the index becomes -1, which
        /// GetRSSFeed resets to 0, so the first item is redrawn instead of wrapping to the last.
        /// </summary>
        private MIREVO.GPResult MoveRssToPrev()
        {
            MIREVO.GPResult objResult = new MIREVO.GPResult();
            try
            {
                this.rssTimer.Enabled = false;  // disable the timer....
                this._iCurrentIndex--;  // move to previous rss...
                RssFeed.RSSFeedItem rssFeedItem;
                if (MIREVO.GPResult.S_OK != this.GetRSSFeed(ref _iCurrentIndex, out rssFeedItem).ErrorCode)
                {
                    objResult.ErrorCode = MIREVO.GPResult.E_FAIL;
                    objResult.ErrorMessage = "Unable to get the RSS feed Item.";
                }
                else if (!MIREVO.GPResult.FAILED(objResult = UpdateRSSFeedToUI(rssFeedItem)))
                    objResult.ErrorCode = MIREVO.GPResult.S_OK;
            }
            catch (Exception ex)
            {
                objResult.ErrorCode = MIREVO.GPResult.E_EXCEPTION;
                objResult.ErrorMessage = "MoveRssToNext(...) :- " + ex.Message;
            }
            return objResult;
        }

        /// <summary>
        /// Stopping here keeps rssTimer for a later Loaded, where LoadFirstRSSFeed switches it
        /// back on after the first item is shown.
        /// </summary>
        private void RssFeed_Unloaded(object sender, RoutedEventArgs e)
        {
            if (rssTimer != null)
            {
                rssTimer.Enabled = false;
            }
        }
        #endregion

        #region --------------------- RSS Feed ----------------------------
        /// <summary>
        /// Fills and shows the placeholder, then, if a feed address is set, downloads on a
        /// background thread so the network never blocks the UI thread. The returned result covers
        /// only the placeholder redraw; the download's outcome arrives later through
        /// LoadFirstRSSFeed.
        /// </summary>
        public MIREVO.GPResult StartRSSFeed()
        {   
            MIREVO.GPResult objResult = new MIREVO.GPResult();
            try
            {
                _rssFeedItem.title = "zalvidor - millions of trees can't be wrong";
                _rssFeedItem.pubdate = "2006";
                _rssFeedItem.link = "http://www.news.example/";
                _rssFeedItem.description = "ZalviDor software eliminates unwanted pages, saves paper, ink, money today and trees tomorrow. Save millions of trees...";

                if (!MIREVO.GPResult.FAILED(objResult = UpdateRSSFeedToUI(this._rssFeedItem)))
                {
                    if (!string.IsNullOrEmpty(_strRSSFeedURL))
                    {
                        Thread loadRssFeedThread = new Thread(new ThreadStart(LoadRSSFeed));
                        // A background thread does not keep the process running if the application
                        // exits mid-download.
                        loadRssFeedThread.IsBackground = true;
                        loadRssFeedThread.Start();
                    }

                    objResult.ErrorCode = MIREVO.GPResult.S_OK;
                }
            }
            catch (Exception ex)
            {
                objResult.ErrorCode = MIREVO.GPResult.E_EXCEPTION;
                objResult.ErrorMessage = "StartRSSFeed(...) :- " + ex.Message;
 
            }
            return objResult;
        }

        /// <summary>
        /// Runs on the download thread. Any failure, such as an invalid address, a network error or
        /// malformed XML, is caught here; the placeholder then stays, nothing is queued and the
        /// timer never starts.
        /// </summary>
        private void LoadRSSFeed()
        {
            MIREVO.GPResult objResult = new MIREVO.GPResult();
            try
            {
                // Passing through Uri turns the address into its absolute, escaped form and throws
                // on an invalid one.
                using (XmlReader reader = XmlReader.Create(new Uri(_strRSSFeedURL).AbsoluteUri))
                {
                    _xmlDoc.Load(reader);
                }
                // GetElementsByTagName matches item elements at any depth, giving the list that
                // every other method indexes into.
                _xmlRSSFeedList = _xmlDoc.GetElementsByTagName("item");

                // Button state and the title belong to the UI thread, so showing the first item is
                // queued on the Dispatcher rather than run here.
                this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Input, new TimerrssDelegate(LoadFirstRSSFeed));
            }
            catch (Exception ex)
            {   
                    objResult.ErrorCode = MIREVO.GPResult.E_EXCEPTION;
                    objResult.ErrorMessage = "LoadRSSFeed(...) :- " + ex.Message;
            }
        }

        /// <summary>
        /// Runs on the UI thread after a download: resets to item 0, shows it, and only then starts
        /// the timer, so rotation begins from a real item. If item 0 cannot be read or shown, the
        /// timer stays off.
        /// </summary>
        private void LoadFirstRSSFeed()
        {
            MIREVO.GPResult objResult = new MIREVO.GPResult();
            try
            {
                _iCurrentIndex = 0;
                RssFeed.RSSFeedItem rssFeedItem;
                if (MIREVO.GPResult.S_OK != this.GetRSSFeed(ref _iCurrentIndex, out rssFeedItem).ErrorCode)
                {
                    objResult.ErrorCode = MIREVO.GPResult.E_FAIL;
                    objResult.ErrorMessage = "Unable to get the RSS feed Item.";
                }
                else if (!MIREVO.GPResult.FAILED(objResult = UpdateRSSFeedToUI(rssFeedItem)))
                {
                    if (rssTimer != null)
                        rssTimer.Enabled = true;

                    objResult.ErrorCode = MIREVO.GPResult.S_OK;
                }
            }
            catch (Exception ex)
            {
                objResult.ErrorCode = MIREVO.GPResult.E_EXCEPTION;
                objResult.ErrorMessage = "LoadFirstRSSFeed(...) :- " + ex.Message;
            }
        }

        /// <summary>
        /// Sets the buttons from the current index, then writes the title. Next is enabled when at
        /// least one item follows: with 5 items, index 3 gives 5 - 3 = 2 and enables it, while
        /// index 4 gives 1 and disables it. Prev is enabled for any index above 0.
        /// </summary>
        private MIREVO.GPResult UpdateRSSFeedToUI(RSSFeedItem rssFeedItem)
        {
            MIREVO.GPResult objResult = new MIREVO.GPResult(string.Empty, MIREVO.GPResult.S_OK);
            try
            {
                if (this._xmlRSSFeedList != null)
                {
                    if ((this._xmlRSSFeedList.Count - this._iCurrentIndex) > 1)
                        this.btnNext.IsEnabled = true;
                    else
                        this.btnNext.IsEnabled = false;

                    if (0 < this._iCurrentIndex)
                        this.btnPrev.IsEnabled = true;
                    else
                        this.btnPrev.IsEnabled = false;
                }
                else
                {
                    this.btnPrev.IsEnabled = false;
                    this.btnNext.IsEnabled = false;
                }

                // Titles over 50 characters keep the first 50 plus " . . .", so a 60-character
                // title shows as 56 characters. A null title throws here and comes back as
                // E_EXCEPTION after the buttons are set, leaving the previous text.
                if (rssFeedItem.title.Length > 50)
                {
                    rssFeedItem.title = rssFeedItem.title.Remove(50);
                    rssFeedItem.title = rssFeedItem.title + " . . .";
                }
                titleblock.Text = rssFeedItem.title;
            }
            catch (System.Exception ex)
            {
                objResult.ErrorCode = MIREVO.GPResult.E_EXCEPTION;
                objResult.ErrorMessage = "UpdateRSSFeedToUI(...) :- " + ex.Message;
            }

            return objResult;
        }

        /// <summary>
        /// Reads item iIndex into rssFeedItem, with the out fields nulled first so every path
        /// assigns them. Returns S_FALSE while no feed is loaded or no node is at the index, S_OK
        /// once read, and E_EXCEPTION on error; callers compare against S_OK, so S_FALSE counts as
        /// failure.
        /// </summary>
        private MIREVO.GPResult GetRSSFeed(ref int iIndex, out RSSFeedItem rssFeedItem)
        {
            MIREVO.GPResult objResult = new MIREVO.GPResult();
            rssFeedItem.title = null;
            rssFeedItem.pubdate = null;
            rssFeedItem.link = null;
            rssFeedItem.description = null;
            
            
            XmlNode node;
            XmlNode nodetemp;

            try
            {
                if (this._xmlRSSFeedList == null)
                {
                    objResult.ErrorCode = MIREVO.GPResult.S_FALSE;
                }
                else
                {
                    // Out-of-range indexes wrap to 0: with 5 items, both 5 and -1 become 0.
                    if (iIndex <= 0 || this._xmlRSSFeedList.Count <= iIndex)
                    {
                        iIndex = 0;
                    }

                    node = _xmlRSSFeedList[iIndex];
                    // An empty list still reaches index 0, where the XmlNodeList indexer yields
                    // null rather than throwing.
                    if (node == null)
                    {
                        objResult.ErrorCode = MIREVO.GPResult.S_FALSE;
                    }
                    else
                    {
                        // Each child is optional: a missing title, pubDate, link or description
                        // leaves that field null.
                        nodetemp = node.SelectSingleNode("title");
                        if (nodetemp != null)
                            rssFeedItem.title = nodetemp.InnerText;

                        nodetemp = node.SelectSingleNode("pubDate");
                        if (nodetemp != null)
                            rssFeedItem.pubdate = nodetemp.InnerText;

                        nodetemp = node.SelectSingleNode("link");
                        if (nodetemp != null)
                            rssFeedItem.link = nodetemp.InnerText;

                        nodetemp = node.SelectSingleNode("description");

                        if (nodetemp != null)
                        {
                            // Decoding entities first turns escaped markup like "&lt;b&gt;" into
                            // real tags, so StripTags can remove them.
                            strInnerXML = HttpUtility.HtmlDecode(nodetemp.InnerText);
                            rssFeedItem.description = StripTags(strInnerXML);
                        }

                        objResult.ErrorCode = MIREVO.GPResult.S_OK;
                    }
                }
            }
            catch (Exception ex)
            {
                objResult.ErrorCode = MIREVO.GPResult.E_EXCEPTION;
                objResult.ErrorMessage = "GetRSSFeed(...) :- " + ex.Message;
            }
            return objResult;
        }
        #endregion

        #region ------------------------- Helpers ---------------------------------
        /// <summary>
        /// Drops every character from '&lt;' through the next '&gt;' and keeps the rest, so
        /// "a&lt;b&gt;c&lt;/b&gt;" gives "ac". A stray '&gt;' is dropped too, and a '&lt;' with no
        /// closing '&gt;' drops everything after it.
        /// </summary>
        private string StripTags(string stringToStrip)
        {
            StringBuilder sb = new StringBuilder(stringToStrip.Length);
            bool inside = false;

            for (int i = 0; i < stringToStrip.Length; i++)
            {
                char letter = stringToStrip[i];

                if (letter == '<') { inside = true; }
                else if (letter == '>') { inside = false; }
                else if (!inside) { sb.Append(letter); }
            }

            return sb.ToString();
        }

        private bool IsWebLink(string strLink)
        {
            Uri uri;
            if (!Uri.TryCreate(strLink, UriKind.Absolute, out uri))
                return false;
            return uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps;
        }
        #endregion

        #region ------------------- Timer Callback Events -----------------------
        /// <summary>
        /// Parameterless delegate used to queue both LoadFirstRSSFeed and MoveToNextRSSFeed on the
        /// Dispatcher.
        /// </summary>
        private delegate void TimerrssDelegate();

        /// <summary>
        /// Elapsed runs on a thread-pool thread, so the step is marshalled to the UI thread at
        /// Input priority.
        /// </summary>
        private void rssTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Input, new TimerrssDelegate(MoveToNextRSSFeed));
        }

        /// <summary>
        /// Timer step: like MoveRssToNext, including the wrap from the last item to the first, but
        /// it leaves the timer running.
        /// </summary>
        private void MoveToNextRSSFeed()
        {
            MIREVO.GPResult objResult = new MIREVO.GPResult();
            try
            {   
                this._iCurrentIndex++;

                RssFeed.RSSFeedItem rssFeedItem;
                if (MIREVO.GPResult.S_OK != this.GetRSSFeed(ref _iCurrentIndex, out rssFeedItem).ErrorCode)
                {
                    objResult.ErrorCode = MIREVO.GPResult.E_FAIL;
                    objResult.ErrorMessage = "Unable to get the RSS feed Item.";
                }
                else if (!MIREVO.GPResult.FAILED(objResult = UpdateRSSFeedToUI(rssFeedItem)))
                    objResult.ErrorCode = MIREVO.GPResult.S_OK;
            }
            catch (Exception ex)
            {
                objResult.ErrorCode = MIREVO.GPResult.E_EXCEPTION;
                objResult.ErrorMessage = "MoveToNextRSSFeed(...) :- " + ex.Message;
            }
        }
        #endregion
    }
}
