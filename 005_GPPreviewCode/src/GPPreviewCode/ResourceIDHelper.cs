using System;
using System.Text;
using System.Globalization;

namespace GPPreviewCode
{
    static class ResourceIDHelper
    {

        /// <summary>
        /// This method constructs a ResourceID from a Relative uri
        /// Currently we construct a dummy baseURI and resolve the relative path against it
        /// after 'Encoding' the hash character as %23
        /// </summary>
        /// <param name="relPath"></param>
        /// <returns></returns>
        internal static String GetResourceIDFromRelativePath(String relPath)
        {
            Uri baseUri = new Uri("http://foo/");
            // Escaping '#' keeps it in the path; left as is, everything after it would become a
            // fragment and be lost. For example, "Images/a#1.png" yields "images/a%231.png".
            Uri sourceUri = new Uri(baseUri, relPath.Replace("#", "%23"));
            return GetResourceIDFromUri(baseUri, sourceUri);
        }

        private static String GetResourceIDFromUri(Uri baseUri, Uri sourceUri)
        {
            string sourceUriString = string.Empty;
            if (baseUri.IsAbsoluteUri && sourceUri.IsAbsoluteUri &&
                baseUri.Scheme == sourceUri.Scheme && baseUri.Host == sourceUri.Host)
            {
                String basePath = baseUri.GetComponents(UriComponents.Path, UriFormat.UriEscaped);
                String srcPath = sourceUri.GetComponents(UriComponents.Path, UriFormat.UriEscaped);
                basePath = basePath.ToLower(CultureInfo.InvariantCulture);
                srcPath = srcPath.ToLower(CultureInfo.InvariantCulture);
                // An empty string comes back when the scheme or host differ, such as an absolute
                // relPath naming another host, or when the path falls outside the base path.
                if (srcPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase))
                {
                    sourceUriString = srcPath.Substring(basePath.Length);
                }
            }
            return sourceUriString;
        }
    }
}
