/*
 * Carries the direction of a spin as routed event data, along with a flag telling whether the
 * mouse wheel produced it.
 */
using System.Windows;

namespace IXRANEX.Controls
{
  public class SpinEventArgs : RoutedEventArgs
  {
    public SpinDirection Direction { get; private set; }

    /// <summary>
    /// Stays false unless set through one of the two constructors that take usingMouseWheel.
    /// </summary>
    public bool UsingMouseWheel { get; private set; }

    public SpinEventArgs( SpinDirection direction )
    {
      Direction = direction;
    }

    public SpinEventArgs( RoutedEvent routedEvent, SpinDirection direction )
      : base( routedEvent )
    {
      Direction = direction;
    }

    public SpinEventArgs( SpinDirection direction, bool usingMouseWheel )
    {
      Direction = direction;
      UsingMouseWheel = usingMouseWheel;
    }

    public SpinEventArgs( RoutedEvent routedEvent, SpinDirection direction, bool usingMouseWheel )
      : base( routedEvent )
    {
      Direction = direction;
      UsingMouseWheel = usingMouseWheel;
    }
  }
}
