/*
 * Describes one delegate from the delegate list JSON. It re-declares the base name, designation,
 * company, image and id so that each maps to its own JSON key, and it adds bookmark, request-sent
 * and project-count data. Computed properties turn these values into image names and visibility
 * flags.
 */
using ConclaveApp.B2B.Models;
using Newtonsoft.Json;
using PagingList;

namespace ConclaveApp.B2B.Delegates.Model
{
    public class DelegateModel : BaseDelegateModel, IIndexedItemsSource
    {
        /// <summary>
        /// These new properties hide BaseDelegateModel's, so code that holds a BaseDelegateModel
        /// reference reads the separate base values.
        /// </summary>
        [JsonProperty("Name")]
        public new string FullName { get; set; }
        public new string Designation { get; set; }
        [JsonProperty("CompanyName")]
        public new string Company { get; set; }
        [JsonProperty("FullPathPhoto")]
        public new string Image { get; set; }
        public string ProjectsCount { get; set; }
        public int Index { get; set; }
        [JsonProperty("RegId")]
        public new string Id { get; set; }
        [JsonProperty("IsSendedRequest")]
        public bool IsSended { get; set; }
        public bool IsBookmarked { get; set; }
        public string BookmarkedImage 
        { 
            get 
            {
                if (!IsBookmarked)
                {
                    return "bookmark2.png";
                }
                return "bookmark3.png";
            } 
        }
        public string SendImage 
        { 
            get
            {
                if (!IsSended)
                {
                    return "Mail1.png";
                }
                return "Mail2.png";
            }
        }
        public bool IsComapnyOrIsCountry
        { 
            get 
            { 
                // Country is the inherited property, not a re-declared one, and this is false only
                // when both it and Company are null or empty.
                return (!string.IsNullOrEmpty(Country)|| !string.IsNullOrEmpty(Company)); 
            } 
        }
        public bool IsProjectsCount { get { return !string.IsNullOrEmpty(ProjectsCount); } }
    }
}
