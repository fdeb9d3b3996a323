/*
 * Shows the shared ListEditorView data template found in application resources and gives it a new
 * ListEditorViewModel as its view model.
 */
namespace LorsaRa.UI.WPF
{
    /// <summary>
    /// Визуальный редактор списка элементов.
    /// </summary>
    public class ListEditorMVVM : MVVM.ViewHost
    {
        public ListEditorMVVM()
            : base()
        {
            ContentTemplate = System.Windows.Application.Current.FindResource(new System.Windows.ComponentResourceKey(typeof(Helper), "ListEditorView")) as System.Windows.DataTemplate;
            ViewModel = new ListEditorViewModel();
        }
    }
}
