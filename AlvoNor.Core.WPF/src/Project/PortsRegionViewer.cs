/*
 * A lookless WPF control that takes a sequence of connection ports through the Ports dependency
 * property and exposes a read-only AllPortsHaveSameRegion flag, which is recomputed each time
 * Ports changes. Nested value converters serve bindings on the same ports. AirFlowPortsConverter
 * narrows a port sequence to air-flow ports. PortsRegionConverter narrows by an air or water
 * predicate and hands the first matching port to PortRegionConverter, which produces its region
 * text. All converters are one-way.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using LorsaRa.Common;
using LorsaRa.Common.Collections;
using LorsaRa.Common.Connections;
using LorsaRa.Math.Geometry;
using LorsaRa.Math.LinearAlgebra;
using System;
using System.Windows.Data;
using LorsaRa.Modelling;
using LorsaRa.Physics.Flows.Connections;

namespace AlvoNor.Core.WPF.Project;

public partial class PortsRegionViewer
    : Control
{
    #region Construction

    /// <summary>
    /// Runs once, before any instance exists, so both dependency properties are registered first.
    /// Overriding the default style key makes the control take its template from a theme style
    /// keyed by this type.
    /// </summary>
    static PortsRegionViewer()
    {
        // lookless control
        DefaultStyleKeyProperty.OverrideMetadata(typeof(PortsRegionViewer),
            new FrameworkPropertyMetadata(typeof(PortsRegionViewer)));

        // The change callback keeps AllPortsHaveSameRegion in step with every new Ports value.
        PortsProperty = DependencyProperty.Register("Ports", typeof(IEnumerable<IConnectionPort>), typeof(PortsRegionViewer),
            new PropertyMetadata(OnPortsChanged));

        // note: this is a readonly dp
        AllPortsHaveSameRegionPropertyKey = DependencyProperty.RegisterReadOnly("AllPortsHaveSameRegion",
            typeof(bool), typeof(PortsRegionViewer),
            new PropertyMetadata());
    }

    public static DependencyProperty PortsProperty;
    /// <summary>
    /// SetValue needs this key, because the property is read-only. Readers use the key's
    /// DependencyProperty instead.
    /// </summary>
    public static DependencyPropertyKey AllPortsHaveSameRegionPropertyKey;
    #endregion

    #region Private Properties

    private IEnumerable<IConnectionPort>? Ports
    {
        get { return (IEnumerable<IConnectionPort>?)GetValue(PortsProperty); }
        set { SetValue(PortsProperty, value); }
    }
    #endregion

    #region Public Properties

    /// <summary>
    /// The default is false, from the empty PropertyMetadata, until Ports is first set.
    /// </summary>
    public bool AllPortsHaveSameRegion
    {
        get { return (bool)GetValue(AllPortsHaveSameRegionPropertyKey.DependencyProperty); }
        set { SetValue(AllPortsHaveSameRegionPropertyKey, value); }
    }
    #endregion

    #region Private Static Methods

    /// <summary>
    /// The callback is registered only for this type, so the cast succeeds. A null Ports value, or
    /// a value that is not a port sequence, reaches the helper as null.
    /// </summary>
    private static void OnPortsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        (d as PortsRegionViewer)!.AllPortsHaveSameRegion = DoAllPortsHaveSameRegion(e.NewValue as IEnumerable<IConnectionPort>);
    }

    #endregion

    #region Nested Converters

    public partial class PortRegionConverter
        : IValueConverter
    {
        /// <summary>
        /// ConvertBack throws, so bindings that use this converter must be one-way.
        /// </summary>
        public static PortRegionConverter Instance = new();
        public object? ConvertBack(object? value, Type? targetType, object? parameter, System.Globalization.CultureInfo? culture)
        {
            throw new NotImplementedException();
        }
    }

    #endregion

    private static Tolerances _tolerances = new Tolerances(.005, 0, 0);

    public class PortsRegionConverter
        : IValueConverter
    {
        public static PortsRegionConverter Instance =
            new PortsRegionConverter(p => p.IsAirFlowPort());

        public static PortsRegionConverter WaterInstance =
            new PortsRegionConverter(p => p.IsWaterFlowPort());

        private Predicate<IConnectionPort> _portPredicate;
        private PortsRegionConverter(Predicate<IConnectionPort> portPredicate)
        {
            _portPredicate = portPredicate;
        }

        /// <summary>
        /// A value that is not a port sequence passes through unchanged, so null returns null. The
        /// filter is lazy and is evaluated when IsNullOrEmpty and First enumerate it. For example,
        /// with Instance and the ports [water, air], the result is the region of the air port. If
        /// no port matches, the result is null.
        /// </summary>
        public object? Convert(object? value, Type? targetType, object? parameter, System.Globalization.CultureInfo? culture)
        {
            if (!(value is IEnumerable<IConnectionPort> ports))
                return value;
            if (_portPredicate != null)
                ports = ports.Where(p => _portPredicate(p));
            // assume first one has the same as all others
            if (!ports.IsNullOrEmpty())
                return PortRegionConverter.Instance.Convert(ports.First(), typeof(string), null,
                    System.Globalization.CultureInfo.CurrentCulture);
            return null;
        }

        public object? ConvertBack(object? value, Type? targetType, object? parameter, System.Globalization.CultureInfo? culture)
        {
            throw new NotImplementedException();
        }
    }

    public class AirFlowPortsConverter
        : IValueConverter
    {
        public static AirFlowPortsConverter Instance = new AirFlowPortsConverter();

        /// <summary>
        /// Returns a lazy filtered sequence, so each enumeration by the binding target re-applies
        /// IsAirFlowPort to the current ports.
        /// </summary>
        public object? Convert(object? value, Type? targetType, object? parameter, System.Globalization.CultureInfo? culture)
        {
            if (!(value is IEnumerable<IConnectionPort> ports))
                return value;
            return ports.Where(p => p.IsAirFlowPort());
        }

        public object? ConvertBack(object? value, Type? targetType, object? parameter, System.Globalization.CultureInfo? culture)
        {
            throw new NotImplementedException();
        }
    }
}
