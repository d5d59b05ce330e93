/*
 * Lets the user drag an element about its parent Canvas with the left mouse button. On press it
 * records where the element was grabbed and captures the mouse. Each move then sets Canvas.Left
 * and Canvas.Top so that grab point stays under the pointer, and release ends the drag.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;

namespace LanvoTo.ImageView
{
    /// <summary>
    /// Behaviour that lets the user drag an element (such as a caliper label) about its Canvas.
    /// </summary>
    public class CanvasMoving : Behavior<FrameworkElement>
    {
        private Point grab;
        private bool moving;

        protected override void OnAttached()
        {
            AssociatedObject.MouseLeftButtonDown += OnDown;
            AssociatedObject.MouseMove += OnMove;
            AssociatedObject.MouseLeftButtonUp += OnUp;
        }

        protected override void OnDetaching()
        {
            AssociatedObject.MouseLeftButtonDown -= OnDown;
            AssociatedObject.MouseMove -= OnMove;
            AssociatedObject.MouseLeftButtonUp -= OnUp;
        }

        private void OnDown(object sender, MouseButtonEventArgs e)
        {
            grab = e.GetPosition(AssociatedObject);
            // The drag starts only if capture succeeds. Capture keeps MouseMove arriving even when
            // the pointer runs ahead of the element.
            moving = AssociatedObject.CaptureMouse();
            e.Handled = true;
        }

        private void OnMove(object sender, MouseEventArgs e)
        {
            // Only a direct Canvas parent is moved. Under any other parent the moves are ignored.
            var canvas = AssociatedObject.Parent as Canvas;
            if (!moving || canvas == null)
                return;
            // For example, a grab at (5,3) with the pointer at (100,50) on the canvas gives Left
            // 95 and Top 47.
            Point p = e.GetPosition(canvas);
            Canvas.SetLeft(AssociatedObject, p.X - grab.X);
            Canvas.SetTop(AssociatedObject, p.Y - grab.Y);
        }

        private void OnUp(object sender, MouseButtonEventArgs e)
        {
            if (!moving)
                return;
            moving = false;
            AssociatedObject.ReleaseMouseCapture();
            e.Handled = true;
        }
    }
}
