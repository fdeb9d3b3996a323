using System.Linq;
using AlvoNor.Core.Project;
using AlvoNor.Core.Project.Tree;
using LorsaRa.Common.Collections;
using LorsaRa.Common;

namespace AlvoNor.Core.WPF.Project
{
    public partial class ProjectViewModel
    {
        /// <summary>
        /// An item chosen in the tree selects its unit, and its component (none for a unit item).
        /// </summary>
        private void OnTreeViewModelPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            var item = TreeViewModel?.SelectedItem;
            if (e.PropertyName != nameof(TreeViewModel.SelectedItem) || item == null)
            {
                return;
            }
            SelectedUnit = item.UnitItem?.UnitData;
            SelectedProduct = item is UnitItem ? null : (item as ProductItem)?.Product;
        }

        /// <summary>
        /// Computes the selected component on its own: a copy of its unit computed in the current
        /// context and in the one paired with it (two contexts mark a custom computation) is kept on
        /// the component, where its report item reads it; then the component's details are shown.
        /// </summary>
        private void OnCustomComputation()
        {
            var current = Model.Contexts.Current;
            var paired = current.Id.Contains("Winter") ? Core.Contexts.SummerContextId : Core.Contexts.WinterContextId;
            var contexts = new[] { current }.Concat(Model.Contexts.Where(c => c.Id == paired)).ToArray();
            var unitData = new UnitData(SelectedUnit.Unit.CloneOrDefault(), contexts, current.Id);
            SelectedProduct.SetValue(Core.Helper.CustomComputationUnitDataProperty, unitData);
            OnComponentProperties();
        }
    }
}
