/*
 * A view model wraps a single Branch and has no commands of its own. Its nested provider lists the
 * Branch properties of one side only, inlet or outlet, as fixed by the shared instance used. It
 * accepts only Branch items and gives every accepted item the same seven properties.
 */
using LorsaRa.Common;
using LorsaRa.Common.Collections;
using LorsaRa.Common.MVVM;
using LorsaRa.Common.PropertyDefinitions;
using AlvoNor.Core.Project;
using System.Collections.Generic;

namespace AlvoNor.Core
{
  /// <summary>
  /// Modelova trida pro jednotlive kanaly.
  /// </summary>
  public class BranchFlowViewModel : SimpleViewModelBase<Branch>
  {
    public BranchFlowViewModel(Branch branch) :
      base(branch)
    {
    }

    public override void Clear()
    {
      base.Clear();

      // Once base.Clear() has run, the view model also drops its reference to the branch.
      Model = null;
    }

    protected override void InitCommands()
    {
    }

    /// <summary>
    /// Dovoluje ziskat informace o datech nabizejici Branch.
    /// </summary>
    public class BranchPropertyProvider : PropertyProvider
    {
      /// <summary>
      /// The constructor is protected, so outside code reaches the provider through these two
      /// shared instances or through a subclass.
      /// </summary>
      public static readonly BranchPropertyProvider InputPortPropertyProvider =
        new BranchPropertyProvider(true);

      public static readonly BranchPropertyProvider OutputPortPropertyProvider =
        new BranchPropertyProvider(false);

      /// <summary>
      /// This flag is fixed at construction and selects which half of CreateProperties is used.
      /// </summary>
      private bool _input;

      protected BranchPropertyProvider(bool input)
      {
        _input = input;
      }

      protected override bool DoIsValid(object item)
      {
        // Any item that is not a Branch, null included, is rejected here.
        return item is Branch;
      }

      /// <summary>
      /// The sequence is built lazily. Both sides list the same seven quantities in the same order,
      /// so the inlet and outlet lists line up by position.
      /// </summary>
      protected virtual IEnumerable<IProperty> CreateProperties(bool input)
      {
        if (input)
        {
          yield return Branch.InputTemperatureProperty;
          yield return Branch.InputRelativeHumidityProperty;
          yield return Branch.InputHumidityRatioProperty;
          yield return Branch.InputDewPointTemperatureProperty;
          yield return Branch.InputEnthalpyProperty;
          yield return Branch.InputFlowSpeedProperty;
          yield return Branch.InputNoiseProperty;
        }
        else
        {
          yield return Branch.OutputTemperatureProperty;
          yield return Branch.OutputRelativeHumidityProperty;
          yield return Branch.OutputHumidityRatioProperty;
          yield return Branch.OutputDewPointTemperatureProperty;
          yield return Branch.OutputEnthalpyProperty;
          yield return Branch.OutputFlowSpeedProperty;
          yield return Branch.OutputNoiseProperty;
        }
      }

      protected override void DoPropertiesOf(object item, List<IProperty> properties)
      {
        // The item itself is never read, so every Branch gets the same property list for the side
        // this instance was built for.
        properties.Add(CreateProperties(_input));
      }
    }
  }
}
