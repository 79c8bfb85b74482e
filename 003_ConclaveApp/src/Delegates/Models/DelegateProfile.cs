/*
 * Pairs one delegate's record with a list of project details.
 */
using System.Collections.Generic;

namespace ConclaveApp.Delegates.Models
{
    public class DelegateProfile
    {
        public DelegatesModel Delegates { get; set; }
        public List<ProjectDetail> ProjectDetails { get; set; }
    }        
}
