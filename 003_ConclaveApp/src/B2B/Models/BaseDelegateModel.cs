/*
 * Holds the fields common to delegate models; subclasses such as DelegateModel hide them with
 * their own re-declared properties.
 */
namespace ConclaveApp.B2B.Models
{
    public abstract class BaseDelegateModel
    {
        public string FullName { get; set; }
        public string Designation { get; set; }
        public string Company { get; set; }
        public string Image { get; set; }
        public string Country { get; set; }
        public string Id { get; set; }
    }
}
