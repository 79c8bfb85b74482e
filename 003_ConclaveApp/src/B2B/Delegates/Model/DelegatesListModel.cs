/*
 * Wraps the delegate list response, whose delegates arrive under the JSON key delegateModelApp.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
namespace ConclaveApp.B2B.Delegates.Model
{
    internal class DelegatesListModel
    {
        [JsonProperty("delegateModelApp")]
        public List<DelegateModel> Delegates { get; set; }
    }
}
