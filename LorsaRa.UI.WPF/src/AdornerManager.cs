/*
 * Keeps at most one adorner shown through the shared Instance. SetAdorner first removes the
 * previous adorner from the layer it was added to, then adds the new adorner to its adorned
 * element's adorner layer.
 */
using System.Windows.Documents;
using System.Windows.Media;

namespace LorsaRa.UI.WPF
{
  public class AdornerManager
  {
    #region Definitions

    #region Static members

    public static readonly AdornerManager Instance = new AdornerManager();

    #endregion

    #region Fields

    private Adorner _currentAdorner;
    private AdornerLayer _adornerLayer;

    #endregion

    #endregion

    #region Methods 

    public void SetAdorner(Adorner adorner)
    {
      RemoveAdorner();

      _currentAdorner = adorner;
      // When the element has no adorner layer, the adorner is remembered but never shown.
      _adornerLayer = AdornerLayer.GetAdornerLayer(adorner.AdornedElement);

      if (_adornerLayer != null)
        _adornerLayer.Add(adorner);
    }

    public void RemoveAdorner()
    {
      if (_currentAdorner != null)
      {
        if(_adornerLayer != null)
        {
          _adornerLayer.Remove(_currentAdorner);
          _adornerLayer = null;
        }

        _currentAdorner = null;
      }
    }

    #endregion
  }
}
