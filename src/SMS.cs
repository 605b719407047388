using System;
using System.Net;
using System.Text;
using System.IO;


public class SMS
{
    /// <summary>
    /// Sends the message by HTTP GET while the object is built. The reply and any error are written
    /// to the console, and nothing is thrown.
    /// </summary>
    public SMS(string toNum, string msg, string ColID)
    {
        HttpWebResponse response = null;
        try
        {
            // This reduces to a length under 10: shorter numbers are dropped silently, while 11 or
            // more digits pass.
            if (toNum.Length != 10 && toNum.Length <= 10)
            {
                return;
            }
            // Only the message is escaped. toNum goes into the URL as given.
            msg = Uri.EscapeDataString(msg);
            
             string URL = "";
            // Only ColID "1034" uses the first gateway. Any other value, null included, uses the
            // second.
            if (ColID == "1034")
            {
                URL = "http://opsms.co.in/app/smsapi/index.php?key=YOUR_SMS_API_KEY&type=text/unicode&contacts="+toNum +"&senderid=SENDERID&msg="+msg+"";
            }
            else
            {
                URL = "http://login.yourbulksms.net/api/sendhttp.php?authkey=YOUR_SMS_AUTH_KEY&mobiles=" + toNum + "&message="+msg+"ESCHOOL&sender=SENDERID&route=4&unicode=1&country=91&DLT_TE_ID=YOUR_DLT_TEMPLATE_ID";
            }
            response = (HttpWebResponse)WebRequest.Create(URL).GetResponse();
            Stream _Stream = response.GetResponseStream(); // read response stream from response object
            Encoding encoding = Encoding.GetEncoding("utf-8"); // get encoding from HttpWebResponse object
            StreamReader streamReader = new StreamReader(_Stream, encoding); // pass stream to a stream reader along with encoding
            Console.WriteLine(streamReader.ReadToEnd()); // at last, read the stream
            streamReader.Close(); // close stream reader object
            _Stream.Close(); // close response stream object
        }
        catch (Exception ex)
        {
            Console.WriteLine(ex.ToString());
        }
        finally
        {
            if (response != null)
            {
                response.Close();
            }
        }
    }

    public SMS(string URL)
    {
        HttpWebResponse response = null;
        try
        {
            // Only spaces are encoded. Other characters pass as given.
            string url = URL.Replace(" ", "%20");
            response = (HttpWebResponse)WebRequest.Create(url).GetResponse();
            Stream _Stream = response.GetResponseStream(); // read response stream from response object
            Encoding encoding = Encoding.GetEncoding("utf-8"); // get encoding from HttpWebResponse object
            StreamReader streamReader = new StreamReader(_Stream, encoding); // pass stream to a stream reader along with encoding
            Console.WriteLine(streamReader.ReadToEnd()); // at last, read the stream
            streamReader.Close(); // close stream reader object
            _Stream.Close(); // close response stream object
        }
        catch (Exception ex)
        {
            Console.WriteLine(ex.ToString());
        }
        finally
        {
            if (response != null)
            {
                response.Close();
            }
        }
    }
}
