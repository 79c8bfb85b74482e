/*
 * Groups delegate records under a delegate type label with a download link string.
 */
using System.Collections.Generic;

namespace ConclaveApp.Delegates.Models
{
    public class DelegatesListModel
    {
        public List<DelegatesModel> Delegates { get; set; }
        public string TypeOfDelegate { get; set; }
        public string DownloadLink { get; set; }
    }
}
