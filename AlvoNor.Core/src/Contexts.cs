/*
 * Six fixed string ids name the climate contexts, and CreateContexts builds the selectable context
 * list from them. Each id property returns a constant literal, and CreateContexts pairs that same
 * id with its display text. The combined winter/summer text is formatted from both localized
 * resources, winter and summer use resource values, and the three variants without recuperation
 * carry invariant text equal to their id.
 */
using LorsaRa.Common.Collections;
using LorsaRa.Common.Contexts;

namespace AlvoNor.Core
{
  /// <summary>
  /// Povolené string kontexty.
  /// </summary>
  public static class Contexts
  {
    /// <summary>
    /// The ids are properties rather than constants, and each literal must match the id passed in
    /// CreateContexts for lookups by id to find the context.
    /// </summary>
    public static string SummerContextId
    {
      get
      {
        return "Summer";
      }
    }

    public static string WinterContextId
    {
      get
      {
        return "Winter";
      }
    }

    public static string WinterSummerContextId
    {
      get
      {
        return "WinterSummer";
      }
    }

    public static string SummerWithoutRecuperationContextId
    {
      get
      {
        return "SummerWithoutRecuperation";
      }
    }

    public static string WinterWithoutRecuperationContextId
    {
      get
      {
        return "WinterWithoutRecuperation";
      }
    }

    public static string WinterWithoutRecuperationAndDirectEvaporationId
    {
      get
      {
        return "WinterWithoutRecuperationAndDirectEvaporation";
      }
    }

    /// <summary>
    /// Creates basic contexts list.
    /// </summary>
    /// <returns>Returns list of contexts.</returns>
    public static IContext<string>[] CreateContexts()
    {
      // The array is created as MultiCultureContext<string>[] and returned as IContext<string>[].
      // Through array covariance, storing any other IContext<string> type into the returned array
      // throws ArrayTypeMismatchException. The combined winter/summer context comes first.
      return new MultiCultureContext<string>[]
        {
          // Zakladni kontexty.
          new MultiCultureContext<string>(WinterSummerContextId,
            new MultiCulture<string>(string.Format("{0} / {1}",
              Properties.Resources.Winter, Properties.Resources.Summer))),
          new MultiCultureContext<string>(WinterContextId,
            new ResourceValue<string>("Winter")),
          new MultiCultureContext<string>(SummerContextId,
            new ResourceValue<string>("Summer")),
          new MultiCultureContext<string>(WinterWithoutRecuperationContextId,
            LorsaRa.Common.Collections.Helper.Invariant("WinterWithoutRecuperation")),
          new MultiCultureContext<string>(SummerWithoutRecuperationContextId,
            LorsaRa.Common.Collections.Helper.Invariant("SummerWithoutRecuperation")),
          new MultiCultureContext<string>(WinterWithoutRecuperationAndDirectEvaporationId,
            LorsaRa.Common.Collections.Helper.Invariant("WinterWithoutRecuperationAndDirectEvaporation")),
        };
    }
  }
}
