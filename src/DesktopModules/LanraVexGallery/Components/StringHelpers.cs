using System;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;

namespace LanraVex.Modules.LanraVexGallery
{
    /// <summary>
    /// Names of the video services in the media's pool name.
    /// </summary>
    public class VideoSvc
    {
        public const string YOUTUBE = "YouTube";
        public const string VIMEO = "Vimeo";
        public const string WISTIA = "Wistia";
    }

    public class VideoIDSize
    {
        public string videoID = "";
        public string videoWidth = "480";
        public string videoHeight = "360";
    }

    public class StringHelpers
    {
        /// <summary>
        /// True when a query string key or value carries markup or script.
        /// </summary>
        public static bool IsXSSAttack(string text)
        {
            return text != null && Regex.IsMatch(text, @"[<>""'`]|javascript:|vbscript:|expression\s*\(|%3c|%3e|on\w+\s*=", RegexOptions.IgnoreCase);
        }

        public static string escapeJavaScriptString(string text)
        {
            return (text ?? "").Replace("\\", "\\\\").Replace("'", "\\'").Replace("\"", "\\\"").Replace("\r", "\\r").Replace("\n", "\\n").Replace("</", "<\\/");
        }

        /// <summary>
        /// The video service of an embedded video's URL: "youtube", "vimeo", "wistia", or "" for none.
        /// </summary>
        public static string GetEmbedVideoSource(string url)
        {
            if (url.Contains("youtube.com") || url.Contains("youtu.be")) return "youtube";
            if (url.Contains("vimeo.com")) return "vimeo";
            if (url.Contains("wistia.com") || url.Contains("wistia.net")) return "wistia";
            return "";
        }

        public static string VideoIdFromUrl(string source, string url)
        {
            string pattern;
            switch (source)
            {
                case "youtube": pattern = @"(?:youtu\.be/|[?&]v=|/embed/|/v/)([\w-]{6,})"; break;
                case "vimeo": pattern = @"vimeo\.com/(?:video/)?(\d+)"; break;
                case "wistia": pattern = @"(?:/medias/|/iframe/)(\w+)"; break;
                default: return "";
            }
            Match m = Regex.Match(url ?? "", pattern);
            return m.Success ? m.Groups[1].Value : "";
        }

        /// <summary>
        /// The video's id, and its size where the URL or embed code gives width and height.
        /// </summary>
        private static VideoIDSize GetCode(string source, string content)
        {
            var result = new VideoIDSize { videoID = VideoIdFromUrl(source, content) };
            Match w = Regex.Match(content, @"width[=""':\s]+(\d+)");
            Match h = Regex.Match(content, @"height[=""':\s]+(\d+)");
            if (w.Success && h.Success)
            {
                result.videoWidth = w.Groups[1].Value;
                result.videoHeight = h.Groups[1].Value;
            }
            return result;
        }

        public static VideoIDSize GetYouTubeCode(string content) { return GetCode("youtube", content); }

        public static VideoIDSize GetVimeoCode(string content) { return GetCode("vimeo", content); }

        public static VideoIDSize GetWistiaCode(string content) { return GetCode("wistia", content); }

        /// <summary>
        /// AES encryption of a file path with a key, for the download handler's URLs.
        /// </summary>
        public static byte[] Encryption(string text, string key)
        {
            using (var aes = Aes.Create())
            using (var sha = SHA256.Create())
            {
                byte[] keyHash = sha.ComputeHash(Encoding.UTF8.GetBytes(key));
                byte[] iv = new byte[16];
                Array.Copy(keyHash, iv, 16);
                byte[] plain = Encoding.UTF8.GetBytes(text);
                using (ICryptoTransform encryptor = aes.CreateEncryptor(keyHash, iv))
                    return encryptor.TransformFinalBlock(plain, 0, plain.Length);
            }
        }
    }
}
