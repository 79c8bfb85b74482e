// Stand-in for Plugin.FilePicker (not served here): hands over the file the host offered
// (Plugin.HostOffer); nothing offered = the user cancelled (null).
using System.IO;
using System.Threading.Tasks;
using Plugin.FilePicker.Abstractions;

namespace Plugin.FilePicker.Abstractions
{
    public class FileData
    {
        public FileData(string filePath, string fileName, byte[] dataArray)
        {
            FilePath = filePath;
            FileName = fileName;
            DataArray = dataArray;
        }

        public string FilePath { get; }
        public string FileName { get; }
        public byte[] DataArray { get; }
    }
}

namespace Plugin.FilePicker
{
    public static class CrossFilePicker
    {
        public static FilePickerStandIn Current { get; } = new FilePickerStandIn();
    }

    public class FilePickerStandIn
    {
        // allowedTypes is not checked: the host offers what the user picks.
        public async Task<FileData> PickFile(string[] allowedTypes = null)
        {
            var offered = HostOffer.Take();
            if (offered == null)
                return null;
            return new FileData(offered, Path.GetFileName(offered), File.ReadAllBytes(offered));
        }
    }
}
