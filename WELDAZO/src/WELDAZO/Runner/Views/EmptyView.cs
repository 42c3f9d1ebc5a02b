using WELDAZO.Runner.UI.NGUI;

namespace WELDAZO.Runner.Views
{
    /// <summary>
    /// A screen with nothing on it: switching to it hides every other screen.
    /// </summary>
    public class EmptyView : BaseUIView
    {
    }
}
