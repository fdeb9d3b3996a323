/*
 * Maps a specification to the view object a report drawing uses, with one shared instance per
 * fixed view. The manipulation-space flag is checked first, so that instance always asks the
 * product helper for the manipulation-space view even though its view is Front. Otherwise Right
 * gives the elevation view and Front gives the delineation view. Any other view, such as Top, is
 * returned as the CameraView value itself.
 */
using LorsaRa.Physics.Flows;
using LorsaRa.Products;
using LorsaRa.Products.HVAC.Units;
using AlvoNor.Products;
using System;
using System.Windows.Data;

namespace AlvoNor.Core.WPF.Report
{
    public class CameraViewConverter : IValueConverter
    {
        public static CameraViewConverter FrontViewConverter = new CameraViewConverter(CameraView.Front, false);
        public static CameraViewConverter RightViewConverter = new CameraViewConverter(CameraView.Right, false);
        public static CameraViewConverter TopViewConverter = new CameraViewConverter(CameraView.Top, false);
        public static CameraViewConverter ManipulationSpaceViewConverter = new CameraViewConverter(CameraView.Front, true);

        private CameraView _view;
        private bool _isManipulationSpaceView;
        /// <summary>
        /// Both settings are set here and never change, so each instance always yields the same
        /// kind of view for the specification it is given.
        /// </summary>
        public CameraViewConverter(CameraView defaultView, bool isManipulationSpaceView)
        {
            _view = defaultView;
            _isManipulationSpaceView = isManipulationSpaceView;
        }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (_isManipulationSpaceView)
                return AlvoNor.Products.Helper.ManipulationSpaceView(value as LorsaRa.Products.Specifications.ISpecification);

            if (_view == CameraView.Right)
                return AlvoNor.Products.Helper.ElevationView(value as LorsaRa.Products.Specifications.ISpecification);

            if (_view == CameraView.Front)
                return AlvoNor.Products.Helper.DelineationView(value as LorsaRa.Products.Specifications.ISpecification);

            return _view;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
