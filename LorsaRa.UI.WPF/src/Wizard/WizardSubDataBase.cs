/*
 * Base for a page view model that belongs to a wizard of type T. It requires a non-null parent and
 * exposes it as ParentData. It lists ParentDataProperty among its available properties and
 * registers no commands of its own.
 */
using System.Collections.Generic;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.UI.WPF.MVVM;

namespace LorsaRa.UI.WPF.Wizard
{
 public abstract class WizardSubDataBase<T> : ViewModelBase<object>, IHaveAvailableProperties where T : WizardDataBase
 {
  public static readonly IProperty ParentDataProperty = LorsaRa.Common.PropertyDefinitions.Helper.PropertyOf<WizardSubDataBase<T>>("ParentData");

  public WizardSubDataBase(T parentData)
  {
   Common.ValidationHelper.ValidateNonNullArgument(parentData, "parentData");
   _parentData = parentData;
  }

  public virtual IEnumerable<IProperty> AvailableProperties
  {
   get
   {
    yield return ParentDataProperty;
   }
  }

  public T ParentData
  {
   get
   {
    return _parentData;
   }
  }

  protected override void InitCommands()
  {
  }

  private T _parentData;
 }
}
