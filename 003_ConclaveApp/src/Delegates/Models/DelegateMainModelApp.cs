/*
 * Holds a list of delegate records alongside a separately set count.
 */
using System.Collections.Generic;

namespace ConclaveApp.Delegates.Models
{
    public class DelegateMainModelApp
    {
        public List<DelegatesModel> B2BdelegateModelApp { get; set; }
        public int ListCount { get; set; }
    }
}
