/*
 * Buffers the whole body, takes its first line as the boundary and walks the parts until one whose
 * headers contain filename=, writing only that part's bytes to the file. It returns without
 * writing if the first line is empty or a part is cut short.
 */
using System;
using System.IO;
using System.Text;

namespace DataContract
{
    // Reads a multipart/form-data body and stores its file part under fileName in the folder PostVideoUpload uses.
    public class MultipartParser
    {
        public MultipartParser(Stream stream, string fileName)
        {
            MemoryStream ms = new MemoryStream();
            stream.CopyTo(ms);
            byte[] data = ms.ToArray();
            // ISO-8859-1 maps each byte to exactly one char, so the string indices found below are
            // also byte offsets into data.
            string text = Encoding.GetEncoding("ISO-8859-1").GetString(data);
            string delimiter = text.Substring(0, Math.Max(0, text.IndexOf("\r\n")));
            if (delimiter == "")
            {
                return;
            }
            int start = 0;
            while ((start = text.IndexOf(delimiter + "\r\n", start)) >= 0)
            {
                int body = text.IndexOf("\r\n\r\n", start);
                int end = text.IndexOf("\r\n" + delimiter, start + delimiter.Length);
                if (body < 0 || end < 0)
                {
                    return;
                }
                if (text.Substring(start, body - start).Contains("filename="))
                {
                    string filePath = "C:\\Solnora Com\\eduindialogin\\UploadVideoByApp/";
                    Directory.CreateDirectory(filePath);
                    using (FileStream file = new FileStream(filePath + fileName, FileMode.Create))
                    {
                        // Skips the four-byte blank line after the headers and stops before the
                        // CRLF that precedes the next boundary: with body 100 and end 150, bytes
                        // 104 to 149 are written, 46 in all.
                        file.Write(data, body + 4, end - body - 4);
                    }
                    return;
                }
                start = end + 2;
            }
        }
    }
}
