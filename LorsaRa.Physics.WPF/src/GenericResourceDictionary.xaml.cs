/*
 * Code-behind for the generic resource dictionary, holding an event handler that keeps two sibling
 * QualifiedDoubleEditor controls in step.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using LorsaRa.UI.WPF;

namespace LorsaRa.Physics.WPF
{
    public partial class GenericResourceDictionary : ResourceDictionary
    {
        /// <summary>
        /// After the sender pushes its value to the source, this re-reads the sibling's PlainValue
        /// from its source. The sender's parent must be a Panel whose first other child is a
        /// QualifiedDoubleEditor.
        /// </summary>
        private void OnCircleEditorSourceUpdated(object sender, DataTransferEventArgs e)
        {
            var editor = sender as QualifiedDoubleEditor;

            BindingExpression angularVelocityCenterB = ((editor.Parent as Panel).Children.Cast<UIElement>().Where(c => c != editor).First() as QualifiedDoubleEditor).GetBindingExpression(QualifiedDoubleEditor.PlainValueProperty);

            // UpdateTarget pulls the source value into the sibling, so it shows whatever the
            // source holds after the sender's write.
            angularVelocityCenterB.UpdateTarget();
        }
    }
}
