/*
 * Checks SelectionService's rules over an IRoiOwner's region list. Moving or turning one selected
 * cover box applies the same delta to the other selected cover boxes. SelectAll and ClearSelection
 * set the IsSelected flags. CurrentSelection lists only the selected RoiParameter items in list
 * order and returns empty when the list is null.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using Apps.Interface;
using LanvoTo.ImageView;
using Xunit;

namespace Tests.PcUI
{
    /// <summary>
    /// The selection rules of the image view's regions (SelectionService). The view itself is a
    /// WPF control, so the owner here is a plain IRoiOwner holding the region list.
    /// </summary>
    public class SelectionServiceTests
    {
        /// <summary>
        /// A minimal owner: the list holds plain objects, so non-region entries can be mixed in.
        /// </summary>
        private class RoiOwner : IRoiOwner
        {
            public ObservableCollection<object> RoiList { get; set; } = new ObservableCollection<object>();
            /// <summary>
            /// Multi-selection is switched on for every owner in these tests.
            /// </summary>
            public bool IsSelectMulRoiEnable { get; set; } = true;
        }

        /// <summary>
        /// Builds a 10 × 10 cover box at (x, y) with the given selection state and angle.
        /// </summary>
        private static DorderixCoverRoiParameter Cover(bool selected, double x, double y, double angle = 0)
        {
            return new DorderixCoverRoiParameter { IsSelected = selected, OriginPoint = new Point(x, y), Angle = angle, Width = 10, Height = 10 };
        }

        [Fact]
        public void MovingOneSelectedBoxMovesTheOtherSelectedBoxesOnly()
        {
            var owner = new RoiOwner();
            var dragged = Cover(true, 1, 1);
            var other = Cover(true, 10, 20);
            var unselected = Cover(false, 30, 30);
            var line = new DorderixLineRoiParameter { IsSelected = true, StartPoint = new Point(0, 0), EndPoint = new Point(5, 5) };
            // The line region and the string are in the list so the test can show they are
            // skipped.
            foreach (var roi in new object[] { dragged, other, unselected, line, "not a region" })
                owner.RoiList.Add(roi);

            // The delta (5, -3) is applied to the other selected cover boxes; dragged is passed as
            // the one to leave out.
            new SelectionService(owner).ChangeSelectedCoverRoiPosition(5, -3, dragged);

            // (10, 20) moved by (5, -3) gives (15, 17).
            Assert.Equal(new Point(15, 17), other.OriginPoint);
            // The dragged box itself keeps its position.
            Assert.Equal(new Point(1, 1), dragged.OriginPoint);
            Assert.Equal(new Point(30, 30), unselected.OriginPoint);
            // A selected line region is not a cover box, so it does not move.
            Assert.Equal(new Point(0, 0), line.StartPoint);
        }

        [Fact]
        public void TurningOneSelectedBoxTurnsTheOtherSelectedBoxesOnly()
        {
            var owner = new RoiOwner();
            var turned = Cover(true, 0, 0, 30);
            var other = Cover(true, 0, 0, -20);
            var unselected = Cover(false, 0, 0, 5);
            foreach (var roi in new object[] { turned, other, unselected })
                owner.RoiList.Add(roi);

            // The other selected box turns by 10 degrees: -20 + 10 gives -10, while the turned box
            // keeps 30.
            new SelectionService(owner).ChangeSelectedCoverRoiAngle(10, turned);

            Assert.Equal(-10, other.Angle);
            Assert.Equal(30, turned.Angle);
            Assert.Equal(5, unselected.Angle);
        }

        [Fact]
        public void SelectAllThenClearSelection()
        {
            var owner = new RoiOwner();
            var a = Cover(false, 0, 0);
            var b = new DorderixPointRoiParameter();
            owner.RoiList.Add(a);
            owner.RoiList.Add(b);
            var service = new SelectionService(owner);

            service.SelectAll();
            // Both items are selected, including the point region, and they are listed in list
            // order.
            Assert.Equal(new RoiParameter[] { a, b }, service.CurrentSelection);

            service.ClearSelection();
            Assert.Empty(service.CurrentSelection);
            // Clearing resets the IsSelected flag of each region, not just the returned list.
            Assert.False(a.IsSelected || b.IsSelected);
        }

        [Fact]
        public void CurrentSelectionSkipsOtherObjectsAndAMissingList()
        {
            var owner = new RoiOwner();
            var selected = Cover(true, 0, 0);
            owner.RoiList.Add("label");
            owner.RoiList.Add(selected);
            owner.RoiList.Add(Cover(false, 0, 0));
            var service = new SelectionService(owner);

            // The string label and the unselected box are skipped, leaving one item.
            Assert.Same(selected, service.CurrentSelection.Single());

            owner.RoiList = null;
            // A null list yields an empty selection instead of throwing.
            Assert.Empty(service.CurrentSelection);
        }
    }
}
