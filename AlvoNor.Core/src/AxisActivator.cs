using LorsaRa.Common;
using LorsaRa.Common.Collections;
using LorsaRa.Common.Containments;
using LorsaRa.Common.XML;
using LorsaRa.Math;
using LorsaRa.Math.Functions.Interpolations;
using LorsaRa.Math.LinearAlgebra;
using System.Linq;

namespace AlvoNor.Core
{
  /// <summary>
  /// Vlastní activator pro Axis.
  /// Opravuje problém, který se projevoval u staré knihovny
  /// mylně používán výstup v rozsahu 0 ... 1
  /// </summary>
  public class AxisActivator : LorsaRa.Math.Axis.Activator
  {
    /// <summary>
    /// Runs the base deserialization first so the axis range and function are filled before the
    /// correction reads them.
    /// </summary>
    public override void FillProperties(IDeserializationData data, object item)
    {
      base.FillProperties(data, item);
      TryFixAxis(item as Axis);
    }

    /// <summary>
    /// Vezme osu funkci a zkouší zjistit,
    /// jestli se nepletou rozsahy vstupu a výstupu.
    /// To je prasárna, ale je to potřeba,
    /// protože původní data nesouhlasí.
    /// </summary>
    /// <param name="axis">Osa k opravení.</param>
    private static void TryFixAxis(Axis axis)
    {
      // Net nullova osa, pro sichr sichr.
      if (axis == null) return;

      Interpolation function = axis.Function as Interpolation;

      // pokud neni nastaven typ funkce, nastavi se lienarni spline function
      if (function == null || LorsaRa.Common.Collections.Helper.IsNullOrEmpty(function.Points))
      {
        // Default function maps the axis range linearly onto 0..1, e.g. a range of 10..40 gives
        // points (10,0) and (40,1).
        function = new LinearSplineInterpolation(new Vector2[]
          {
            new Vector2(axis.Range.FromValue, 0),
            new Vector2(axis.Range.ToValue, 1)
          }
        );

        axis.Function = function;
      }
      // Sranda s indexama kvoli Legacy datam.
      else if (function.Points.Last().X1 == 1)
      {
        // puvodni funkce definovala vstup od 0 do 1
        // prevede se na stupnice napriclad 10 ... 40 stupnu celsia
        double length = axis.Range.Length();

        // Rescales each input from 0..1 onto the range; with range 10..40 an X1 of 0.5 becomes 10
        // + 0.5 * 30 = 25, and the output X2 is kept.
        for (int i = 0; i < function.Points.Count; i++)
        {
          Vector2 point = function.Points[i];

          function.Points[i] = new Vector2(axis.Range.FromValue +
            point.X1 * length, point.X2);
        }
      }
    }
  }
}
