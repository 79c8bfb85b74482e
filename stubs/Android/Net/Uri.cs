// Stand-in for Android.Net.Uri: a parsed address (file:// for local files).
namespace Android.Net
{
    public class Uri
    {
        readonly System.Uri uri;

        Uri(System.Uri uri)
        {
            this.uri = uri;
        }

        public static Uri Parse(string uriString)
        {
            return new Uri(new System.Uri(uriString));
        }

        /// <summary>
        /// Takes a path string, made absolute; Android's Uri.FromFile takes a Java.IO.File.
        /// </summary>
        public static Uri FromFile(string path)
        {
            return new Uri(new System.Uri(System.IO.Path.GetFullPath(path)));
        }

        public bool IsFile => uri.IsFile;

        public string Path => uri.IsFile ? uri.LocalPath : uri.AbsolutePath;

        public string LastPathSegment => System.IO.Path.GetFileName(Path);

        public override string ToString()
        {
            return uri.AbsoluteUri;
        }
    }
}
