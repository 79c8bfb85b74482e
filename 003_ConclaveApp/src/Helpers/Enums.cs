namespace ConclaveApp.Helpers
{
    /// <summary>
    /// Holder for app-wide enums (imported with using static).
    /// </summary>
    public static class Enums
    {
    }
}
