/*
 * Fetches one security's quote over HTTP and raises QuoteReceived with its name, price text and
 * percent-change text. RefreshQuote is the entry point: it trims the id, and getQuote then picks
 * one of two fetch paths by time of day, by id, or at random. Each path builds a request address
 * from StringTable pieces, downloads it through getRawHtml and parses its own field layout.
 * getData1 falls back to getData when it throws. Failures go to the Logger rather than being
 * thrown, and getRawHtml turns any request error into an empty string.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;

namespace StockQuotes
{
    internal class QuoteClient
    {
        public delegate void QuoteHandler(string gpn, string p, string zfp);

        private string _id = "";
        /// <summary>
        /// Default market prefix placed before the id in request addresses; the constructor may
        /// replace it.
        /// </summary>
        private string _market = StringTable.Get(4292);
        private GateLock _gateLock = new GateLock();
        private Logger _Log = new Logger();
        private String cookieString = "";
        private Random r = new Random();

        public QuoteClient(string id)
        {
            this._id = id;
            if (this._id == "")
                return;
            // The id's first character decides the market: either of two leading characters
            // switches to the second prefix. An empty id returns early, and RefreshQuote later
            // only logs for it instead of fetching.
            if (this._id.Substring(0, 1) == StringTable.Get(6483) || this._id.Substring(0, 1) == StringTable.Get(6486))
                this._market = StringTable.Get(4035);
        }

        public event QuoteHandler QuoteReceived;

        public void RefreshQuote()
        {
            if (this._id == "")
            {
                this._Log.writeLog(StringTable.Get(5581), StringTable.Get(5596));
            }
            else
            {
                this._id = this._id.Trim(' ');
                try
                {
                    this.getQuote();
                }
                catch (Exception ex)
                {
                    this._Log.writeLog(ex.ToString() + StringTable.Get(4452) + this.cookieString, DateTime.Now.ToString(StringTable.Get(5611)) + StringTable.Get(5628));
                }
            }
        }

        private void getQuote()
        {
            DateTime now = DateTime.Now;
            // Before 9:30, from 14:56 on, and outside 9:00–14:59, every request goes to getData.
            // Inside that window one specific id or id prefix goes to getData1, and all other ids
            // are split at random.
            if (now.Hour == 9 && now.Minute < 30 || now.Hour == 14 && now.Minute > 55 || (now.Hour >= 15 || now.Hour < 9))
                this.getData();
            else if (this._id == StringTable.Get(2871) || this._id.Substring(0, 3) == StringTable.Get(2884))
                this.getData1();
            else if (this.r.Next(1, 10) < 5)
                this.getData();
            else
                this.getData1();
        }

        private void getData1()
        {
            try
            {
                string market = this._market;
                if (this._id == StringTable.Get(2871))
                    market = StringTable.Get(4292);
                // A random nine-digit number is inserted into the address, so consecutive request
                // addresses differ.
                string url = StringTable.Get(6003) + this.r.Next(100000000, 999999999).ToString() + StringTable.Get(6050) + market + this._id;
                string rawHtml = this.getRawHtml(url, this._id, this._market, Encoding.GetEncoding(StringTable.Get(6063)), StringTable.Get(6070));
                // An empty result means getRawHtml failed; the other compared value is also
                // treated as no data, and no event is raised.
                if (!(rawHtml == StringTable.Get(6079)) && !(rawHtml == ""))
                {
                    string price = rawHtml.Split(',')[3];
                    string roundedPrice = Math.Round(Convert.ToDouble(price), 2).ToString();
                    // Percent change is measured against comma field 2: a price of 10.5 against 10
                    // gives (0.5 × 100 / 10) = 5.
                    double change = Math.Round((Convert.ToDouble(price) - Convert.ToDouble(rawHtml.Split(',')[2])) * 100.0/Convert.ToDouble(rawHtml.Split(',')[2]), 2);
                    string changeText = Convert.ToDouble(change.ToString()).ToString(StringTable.Get(4043)) + StringTable.Get(4063);
                    string priceText = Convert.ToDouble(roundedPrice).ToString(StringTable.Get(4043));
                    // The name is the text between the first and second double quote in field 0.
                    string name = rawHtml.Split(',')[0].Split('"')[1];
                    // A zero price replaces the change text with a fixed table string instead of a
                    // percentage.
                    if (Convert.ToDouble(priceText) == 0.0)
                        changeText = StringTable.Get(4040);
                    this.QuoteReceived(name, priceText, changeText);
                }
            }
            catch (Exception ex)
            {
                this._Log.writeException(ex, StringTable.Get(6128));
                // Any parse or conversion failure here retries once with the other source; getData
                // itself has no fallback.
                this.getData();
            }
        }

        private void getData()
        {
            try
            {
                string market = this._market;
                if (this._id == StringTable.Get(2871))
                {
                    market = StringTable.Get(4292);
                }
                string url = StringTable.Get(6131) + market + this._id + StringTable.Get(6184) + this.r.Next(0, 1).ToString();

                string rawHtml = this.getRawHtml(url, this._id, this._market, Encoding.GetEncoding(StringTable.Get(6063)), StringTable.Get(6191));

                if (rawHtml == StringTable.Get(6196) || rawHtml == "")
                    return;
                // This layout is '~'-separated: index 1 is the name, 3 the price and 4 the
                // reference for the change.
                string[] strArray = rawHtml.Split('~');
                string roundedPrice = Math.Round(Convert.ToDouble(strArray[3]), 2).ToString();
                double change = Math.Round((Convert.ToDouble(strArray[3]) - Convert.ToDouble(strArray[4])) * 100.0 / Convert.ToDouble(strArray[4]), 2);
                string changeText = Convert.ToDouble(change.ToString()).ToString(StringTable.Get(4043)) + StringTable.Get(4063);
                string priceText = Convert.ToDouble(roundedPrice).ToString(StringTable.Get(4043));
                if (Convert.ToDouble(priceText) == 0.0)
                    changeText = StringTable.Get(4040);
                this.QuoteReceived(strArray[1], priceText, changeText);
            }
            catch (Exception ex)
            {
                this._Log.writeException(ex);
            }
        }

        /// <summary>
        /// Returns the decoded response body with three table strings removed, or an empty string
        /// when anything in the request or the read fails.
        /// </summary>
        private string getRawHtml(string url, string id, string market, Encoding myEncoding, string referer)
        {
            try
            {
                // This is a process-wide setting, applied again on every call.
                ServicePointManager.DefaultConnectionLimit = 200;
                HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(url);
                httpWebRequest.KeepAlive = true;
                httpWebRequest.AllowAutoRedirect = true;
                // Timeout is in milliseconds, so 600000 is ten minutes.
                httpWebRequest.Timeout = 600000;
                // The referer argument is only a selector: the Referer header is built from market
                // and id depending on which marker it contains. If both match, the second check
                // wins.
                if (referer.Contains(StringTable.Get(6070)))
                    httpWebRequest.Referer = StringTable.Get(6237) + market + id + StringTable.Get(6328);
                if (referer.Contains(StringTable.Get(6191)))
                    httpWebRequest.Referer = StringTable.Get(6347) + market + id;
                httpWebRequest.UserAgent = StringTable.Get(6382);
                httpWebRequest.ProtocolVersion = HttpVersion.Version10;
                HttpWebResponse httpWebResponse = (HttpWebResponse)httpWebRequest.GetResponse();
                string str;
                using (Stream responseStream = httpWebResponse.GetResponseStream())
                {
                    StreamReader streamReader = new StreamReader(responseStream, myEncoding);
                    str = streamReader.ReadToEnd().Replace(StringTable.Get(4455), "").Replace(StringTable.Get(4449), "").Replace(StringTable.Get(4452), "");
                    streamReader.Close();
                }
                httpWebResponse.Close();
                return str;
            }
            catch
            {
                return "";
            }
        }
    }
}
