// Stand-in for DLToolkit's FlowListView: the app only calls Init; no flow list is shown.
namespace DLToolkit.Forms.Controls
{
    public class FlowListView
    {
        public static bool IsInitialized { get; private set; }

        public static void Init() => IsInitialized = true;
    }
}
