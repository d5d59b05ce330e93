/*
 * Items control whose generated item containers are ContainerItem instances, with a
 * DrawSubstituteComplete event that code in this assembly raises through CompleteDrawSubstitute,
 * passing the data in ObjectEventArgs.Param.
 */
using Apps.UIHelper.Extern;
using System.Windows;
using System.Windows.Controls;

namespace VMBaseControls.Base.ImageView
{
    public class ROIItemsPage : ImageViewItemsPage
    {
        static ROIItemsPage()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ROIItemsPage), new FrameworkPropertyMetadata(typeof(ROIItemsPage)));
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new ContainerItem();
        }

        public event Apps.UIHelper.Extern.ObjectEventHandler DrawSubstituteComplete;

        internal void CompleteDrawSubstitute(object data)
        {
            // With no subscribers nothing is raised.
            DrawSubstituteComplete?.Invoke(this, new ObjectEventArgs() { Param = data });
        }
    }
}
