/*
 * Builds ProgramSchedule request URLs from an event id and hands them to NewClient.GetDataAsync,
 * returning the pending task for the schedule model and bookmark save.
 */
using ConclaveApp.Helpers;
using ConclaveApp.ProgramSchedule.Models;
using System.Threading.Tasks;

namespace ConclaveApp.ProgramSchedule
{
    static class ApiCalls
    {
        internal static Task<ProgramScheduleModel> GetModelData(long EventId,bool IsBookMarkChecked)
        {
            // The bool is concatenated directly, so it appears in the query as "True" or "False".
            return NewClient.GetDataAsync<ProgramScheduleModel>("ProgramSchedule/GetProgramSchedule?EventId=" + EventId + "&IsFavourite=" + IsBookMarkChecked);
        }

        internal static string GetFinalScheduleLink(long EventId)
        {
            // Waits synchronously on the request so the caller receives the link string itself
            // rather than a task.
            return NewClient.GetDataAsync<string>($"ProgramSchedule/GetProgramSchedulepdf?EventId={EventId}&CallFromAPP=true").GetAwaiter().GetResult();
        }

        internal static Task SaveBookMarkProgramSchedule(long EventId, int ProgrammeId)
        {
            return NewClient.GetDataAsync<object>($"ProgramSchedule/SaveFavouriteBookMark?EventId={EventId}&ProgrammeSessionId={ProgrammeId}");
        }
    }
}
