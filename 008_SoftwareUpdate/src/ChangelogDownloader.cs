/*
 * Downloads a changelog, decodes its bytes to text and marks it as Markdown or plain text.
 * Download may switch the URL to http and retries it. DownloadFrom then fetches the URL with a
 * cache-busting query, and both Decode and GetFormat use the response's Content-Type header.
 */
using System;
using System.IO;
using System.Net;
using System.Text;

namespace SoftwareUpdate
{
    static class ChangelogDownloader
    {
        public static ChangelogFormat GetFormat(Uri uri, string contentType)
        {
            // The path extension is checked before the header, so "/notes.MD" is Markdown even
            // when the header says text/plain.
            var extension = Path.GetExtension(uri.AbsolutePath).ToLowerInvariant();
            if (extension == ".md" || extension == ".markdown")
            {
                return ChangelogFormat.Markdown;
            }

            if (contentType != null && contentType.IndexOf("markdown", StringComparison.OrdinalIgnoreCase) >= 0)
            {
                return ChangelogFormat.Markdown;
            }

            return ChangelogFormat.Text;
        }

        public static Changelog Download(string url, bool useHttps)
        {
            if (!useHttps)
            {
                url = url.Replace("https://", "http://");
            }

            // Any failure on an https URL is retried once over http, unless it is a certificate
            // trust failure. Failures on an http URL propagate.
            try
            {
                return DownloadFrom(new Uri(url));
            }
            catch (Exception e) when (url.StartsWith("https://", StringComparison.OrdinalIgnoreCase) && (e as WebException)?.Status != WebExceptionStatus.TrustFailure)
            {
                return DownloadFrom(new Uri(url.Replace("https://", "http://")));
            }
        }

        private static Changelog DownloadFrom(Uri uri)
        {
            using (var webClient = new WebClient())
            {
                if (webClient.Proxy != null)
                {
                    webClient.Proxy.Credentials = CredentialCache.DefaultCredentials;
                }

                webClient.Headers[HttpRequestHeader.CacheControl] = "no-cache";
                // Appends the current tick count as a query value, joined with "?" or "&"
                // depending on whether a query already exists, so every request URL differs.
                var cacheBuster = string.IsNullOrEmpty(uri.Query) ? "?" : "&";
                var data = webClient.DownloadData(new Uri(uri.AbsoluteUri + cacheBuster + DateTime.Now.Ticks.ToString()));
                var contentType = webClient.ResponseHeaders?[HttpResponseHeader.ContentType];
                // The returned Uri is the one without the cache-buster.
                return new Changelog { Uri = uri, Text = Decode(data, contentType), Format = GetFormat(uri, contentType) };
            }
        }

        private static string Decode(byte[] data, string contentType)
        {
            // Byte order marks are checked first and stripped: UTF-8, then UTF-16 little-endian,
            // then big-endian.
            if (data.Length >= 3 && data[0] == 0xEF && data[1] == 0xBB && data[2] == 0xBF)
            {
                return Encoding.UTF8.GetString(data, 3, data.Length - 3);
            }

            if (data.Length >= 2 && data[0] == 0xFF && data[1] == 0xFE)
            {
                return Encoding.Unicode.GetString(data, 2, data.Length - 2);
            }

            if (data.Length >= 2 && data[0] == 0xFE && data[1] == 0xFF)
            {
                return Encoding.BigEndianUnicode.GetString(data, 2, data.Length - 2);
            }

            var charsetIndex = contentType?.IndexOf("charset=", StringComparison.OrdinalIgnoreCase) ?? -1;
            if (charsetIndex >= 0)
            {
                // For 'text/plain; charset="utf-8"' this yields utf-8. If the charset is unknown,
                // GetEncoding throws and the error is swallowed, so decoding falls through to the
                // next step.
                var charset = contentType
                    .Substring(charsetIndex + "charset=".Length)
                    .Split(';')[0]
                    .Trim()
                    .Trim('"');
                try
                {
                    return Encoding.GetEncoding(charset).GetString(data);
                }
                catch (Exception)
                {
                }
            }

            try
            {
                // Strict UTF-8 throws on invalid bytes, which falls back to the system default
                // encoding.
                return new UTF8Encoding(false, true).GetString(data);
            }
            catch (DecoderFallbackException)
            {
                return Encoding.Default.GetString(data);
            }
        }
    }
}
