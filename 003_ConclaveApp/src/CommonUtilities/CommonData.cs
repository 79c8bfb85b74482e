/*
 * Holds app-wide values: a lazily created shared instance exposing fixed user-facing messages,
 * plus static event, version and asset-folder values.
 */
using System.IO;

namespace ConclaveApp.CommonUtilities
{
    public sealed class CommonData
    {
        private static CommonData _commonData;
        public static long EventId = 1;

        private CommonData()
        {
        }

        public static void CreateCommonDataInstance()
        {
            _commonData = new CommonData();
        }

        /// <summary>
        /// Created on first read if absent. CreateCommonDataInstance instead always replaces it.
        /// </summary>
        public static CommonData commonData => _commonData ?? (_commonData = new CommonData());

        public string NetworkMessage => "Please Check Network Connectivity";
        public string NoNetworkMessage => "No Network Connectivity";
        public string NoCameraAccess => "Camera access is required!";
        public string CustomError => "Something went wrong. Please try after sometime.";

        /// <summary>
        /// Computed once at type initialization, as the "asset" folder under local application
        /// data.
        /// </summary>
        internal static readonly string AssetFolderFullName = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), "asset");
        public static string AppVersion;
    }
}
