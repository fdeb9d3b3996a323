/*
 * A ViewHost that switches on AutoClearViewModel when it is constructed.
 */
namespace LorsaRa.UI.WPF.MVVM;

public class AutoClearViewHost : ViewHost
{
    public AutoClearViewHost()
        => AutoClearViewModel = true;
}
