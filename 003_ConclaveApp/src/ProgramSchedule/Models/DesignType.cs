/*
 * Three design variants, numbered 0 to 2 in declared order.
 */
namespace ConclaveApp.ProgramSchedule.Models
{
    public enum DesignType
    {
        Design0,
        Design1,
        Design2,
    }
}
