/*
 * A view model for picking a subset of an observable IProperty collection. It exposes a collection
 * view over the model and a separate SelectedProperties collection. Select-all and select-none
 * commands fill or empty that selection. OK and Cancel navigate back, passing true or false, and
 * neither of them alters the selection.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using LorsaRa.Common.Collections;
using LorsaRa.Common.MVVM;
using LorsaRa.Common.PropertyDefinitions;

namespace LorsaRa.UI.WPF.PropertyDefinitions
{
  public class PropertiesSelectorViewModel : SimpleViewModelBase<ObservableCollection<IProperty>>
  {
    public PropertiesSelectorViewModel(ObservableCollection<IProperty> model)
      :base(model)
    {
      // With a null model no view is built here; the view stays null until OnModelChanged receives
      // a non-null model.
      if (model != null)
        _propertiesView = Helper.CreateView(model, null, null, null, false, true, false, false);
    }

    protected override void InitCommands()
    {
      // The select-all command is enabled only while the model has items, and the select-none
      // command only while something is selected.
      Commands.Add(OnSelectAll, OnCanSelectAll, "SelectAll", ResourceValue<string>.GetValue("SelectAll"), null);
      Commands.Add(OnSelectNone, OnCanSelectNone, "SelectNone", ResourceValue<string>.GetValue("SelectNone"), null);
      Commands.Add(OnOk, null, "OK", ResourceValue<string>.GetValue("OK"), null);
      Commands.Add(OnCancel, null, "Cancel", ResourceValue<string>.GetValue("Cancel"), null);
    }

    public ObservableCollection<IProperty> SelectedProperties
    {
      get
      {
        return _selectedProperties;
      }
    }
    private ObservableCollection<IProperty> _selectedProperties = new ObservableCollection<IProperty>();

    public ICollectionView PropertiesView
    {
      get
      {
        return _propertiesView;
      }
      set
      {
        // The second argument tells SetValue whether the reference actually changed.
        SetValue("PropertiesView", _propertiesView != value,
            value, ref _propertiesView);
      }
    }
    private ICollectionView _propertiesView;
    
    /// <summary>
    /// Replacing the model rebuilds the view with the same arguments as the constructor except the
    /// last flag, which is true here; a null model clears the view.
    /// </summary>
    protected override void OnModelChanged(ObservableCollection<IProperty> newValue, ObservableCollection<IProperty> oldValue)
    {
      base.OnModelChanged(newValue, oldValue);
      if (newValue != null)
        PropertiesView = Helper.CreateView(newValue, null, null, null, false, true, false, true);
      else
        PropertiesView = null;
    }

    private bool OnCanSelectAll()
    {
      return !LorsaRa.Common.Collections.Helper.IsNullOrEmpty(Model);
    }

    private void OnSelectAll()
    {
      // SelectedProperties keeps its own instance and is filled from the model, so bindings to it
      // stay attached.
      if (Model != null)
        SelectedProperties.SetFrom(Model);
    }

    private bool OnCanSelectNone()
    {
      return SelectedProperties.Count > 0;
    }

    private void OnSelectNone()
    {
      SelectedProperties.Clear();
    }

    private void OnCancel()
    {
      NavigateBack(false);
    }

    private void OnOk()
    {
      NavigateBack(true);
    }
  }
}
