// Stand-in for Refractored.XamForms.PullToRefresh.Droid: Init only (the app uses no PullToRefreshLayout).
namespace Refractored.XamForms.PullToRefresh.Droid
{
    public class PullToRefreshLayoutRenderer
    {
        public static void Init()
        {
        }
    }
}

