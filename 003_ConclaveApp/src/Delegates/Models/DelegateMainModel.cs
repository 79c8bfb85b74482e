/*
 * Plain data holders for the delegates screens: button descriptors with redirect and alert texts,
 * delegate lists grouped with buttons, and tab descriptors. TabList is the loaded result that the
 * tabbed page turns into tabs.
 */
using ConclaveApp.B2B.Delegates.Model;
using PagingList;
using System.Collections.Generic;

namespace ConclaveApp.Delegates.Models
{
    public class BtnList
    {
        public string ButtonText { get; set; }
        public bool IsRedirect { get; set; }
        public string RedirectURL { get; set; }
        public bool IsActive { get; set; }
        public string WarningAlert { get; set; }
        public string ErrorAlert { get; set; }
    }

    public class DelegateMainModel
    {
        public List<DelegatesListModel> DelegatesListModels { get; set; }
        public List<BtnList> btnList { get; set; }
    }
    public class TabDetails
    {
        public int TabId { get; set; }
        public string RegType { get; set; }
        public string DisplayName { get; set; }
    }

    public class TabList
    {
        /// <summary>
        /// Order matters: the tabbed page builds one tab and one parameter set per entry, matched
        /// by index.
        /// </summary>
        public List<TabDetails> tabList { get; set; }
        public List<BtnList> buttonList { get; set; }
    }
}
