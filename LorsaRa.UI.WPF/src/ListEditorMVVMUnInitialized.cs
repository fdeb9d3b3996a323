namespace LorsaRa.UI.WPF
{
    /// <summary>
    /// Визуальный редактор списка элементов.
    /// </summary>
    /// <remarks>Датаконтекст должны устанавливать уже сами.</remarks>
    public class ListEditorMVVMUnInitialized : MVVM.ViewHost
    {
        public ListEditorMVVMUnInitialized()
            : base()
        {
            // Only the shared template is applied; without a view model set through DataContext or
            // ViewModel, the template has nothing to bind to.
            ContentTemplate = System.Windows.Application.Current.FindResource(new System.Windows.ComponentResourceKey(typeof(Helper), "ListEditorView")) as System.Windows.DataTemplate;
        }
    }
}
