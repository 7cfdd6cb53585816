/*
 * Keeps the display icons on a canvas arranged after one is dragged. Recalculate pushes the
 * dragged icon out of overlapping active icons and snaps unattached active icons onto the group
 * connected to MonitorControl.Primary. It then clears new overlaps, lines inactive icons up right
 * of the active ones, and rescales and centres everything. attachedMonitorList is shared working
 * state: CheckAttachments fills it with the icons connected to the primary, and
 * UpdateInactiveOtherThan reuses it for the placed inactive icons. Layout is computed on RealRect,
 * and canvas sizes are RealRect sizes divided by ScaleFactor.
 */
using System;
using System.Windows.Controls;
using Media = System.Windows.Media;
using Input = System.Windows.Input;
using Windows = System.Windows;
using System.Collections.Generic;
using System.Linq;

namespace GfxUIMetro.Display
{
    public class MonitorPositions
    {
        /// <summary>
        /// The uint maximum, used as the starting value of the smallest and largest searches below;
        /// a coordinate beyond it would never be picked.
        /// </summary>
        private const double MaxValue = uint.MaxValue;

        private readonly MonitorModeList[] monitorModeListArray;
        private readonly System.Collections.Generic.List<MonitorControl> attachedMonitorList = new System.Collections.Generic.List<MonitorControl>();
        private readonly System.Windows.Controls.Canvas monitorCanvas;

        /// <summary>
        /// Recomputed on every read, so each loop below sees the active set as it is at that
        /// moment.
        /// </summary>
        public MonitorModeList[] ActiveMonitorModeListArray 
        {
            get 
            {
                return Utils.GetActiveMonitorsFrom(monitorModeListArray);
            } 
        }

        public System.Collections.Generic.List<MonitorControl> AttachedMonitorList
        {
            get { return attachedMonitorList; }
        }

        public MonitorPositions(MonitorModeList[] monitorModeListArray, System.Windows.Controls.Canvas canvas)
        {
            this.monitorModeListArray = monitorModeListArray;
            monitorCanvas = canvas;
        }

        public void Recalculate(MonitorControl movedMonitor)
        {
            if (null == movedMonitor)
            {
                return;
            }

            // The dragged icon is pushed clear first, so attachment distances are measured from a
            // position that overlaps nothing.
            RemoveIntersection(movedMonitor);
            CheckAttachments();
            // Snapping in CheckAttachments can create new overlaps, so every active icon is pushed
            // clear again.
            foreach (MonitorModeList monitorModeList in ActiveMonitorModeListArray)
            {
                RemoveIntersection(monitorModeList.MonitorControl);
            }

            // Inactive icons are placed only after the active layout is settled, because the first
            // of them goes against the rightmost active icon. Scaling and centring come last so
            // they cover every icon.
            PositionInactiveDisplaysNextToActive();
            AlignMonitors();
            movedMonitor.UpdateMonitorPosition(movedMonitor.GetTopLeft());
            foreach (MonitorModeList activeMonitorModeList in ActiveMonitorModeListArray)
            {
                activeMonitorModeList.MonitorControl.UpdatePositionData();
            }
        }

        private void PositionInactiveDisplaysNextToActive()
        {
            MonitorControl leftMostInactive = PlaceLeftMostInactiveNextToRightMostActive();
            if (null != leftMostInactive)
            {
                UpdateInactiveOtherThan(leftMostInactive);
            }
        }

        private void UpdateInactiveOtherThan(MonitorControl leftMostInactive)
        {
            MonitorControl inactive;
            // From here the list holds placed inactive icons rather than attached active ones.
            // Each pass places the leftmost unplaced inactive icon beside the previous one, so the
            // row keeps their earlier left-to-right order. The loop ends because every pass adds
            // an icon that LeftMostInactiveFrom then excludes.
            MonitorControl reference = leftMostInactive;
            AttachedMonitorList.Clear();
            AttachedMonitorList.Add(reference);
            while (null != (inactive = LeftMostInactiveFrom(monitorModeListArray, AttachedMonitorList)))
            {
                inactive.PlaceNextTo(reference);
                AttachedMonitorList.Add(inactive);
                reference = inactive;
            }
        }

        private MonitorControl PlaceLeftMostInactiveNextToRightMostActive()
        {
            MonitorControl leftMostInactive = LeftMostInactiveFrom(monitorModeListArray, null);
            if (null == leftMostInactive)
            {
                return null;
            }

            MonitorControl rightMostActive = RightMostActiveFrom(ActiveMonitorModeListArray);
            leftMostInactive.PlaceNextTo(rightMostActive);
            return leftMostInactive;
        }

       
        /// <summary>
        /// The strict comparison keeps the first icon on ties; with no active icons the method
        /// returns null.
        /// </summary>
        private MonitorControl RightMostActiveFrom(System.Collections.Generic.IEnumerable<MonitorModeList> activeMonitorModeListArray)
        {
            double mostRight = -MaxValue;
            MonitorControl monitor = null;
            double right;
            foreach (MonitorModeList monitorModeList in activeMonitorModeListArray)
            {
                right = monitorModeList.MonitorControlRight;
                if (right > mostRight)
                {
                    mostRight = right;
                    monitor = monitorModeList.MonitorControl;
                }
            }
            return monitor;
        }

        /// <summary>
        /// Inactive means IsPathValid is false. A null attachedList excludes nothing, and ties keep
        /// the first icon found.
        /// </summary>
        private MonitorControl LeftMostInactiveFrom(System.Collections.Generic.IEnumerable<MonitorModeList> monitorModeLists, System.Collections.Generic.List<MonitorControl> attachedList)
        {
            double mostLeft = MaxValue;
            MonitorControl monitor = null;
            double left;
            foreach (MonitorModeList monitorModeList in monitorModeLists)
            {
                if (!monitorModeList.MonitorControl.IsPathValid)
                {
                    if (null == attachedList || !attachedList.Contains(monitorModeList.MonitorControl))
                    {
                        left = monitorModeList.MonitorControlLeft;
                        if (left < mostLeft)
                        {
                            mostLeft = left;
                            monitor = monitorModeList.MonitorControl;
                        }
                    }
                }
            }
            return monitor;
        }

        private void RemoveIntersection(MonitorControl movedMonitor)
        {
            GfxRect intersection;
            foreach (MonitorModeList activeMonitorModeList in ActiveMonitorModeListArray)
            {
                if (movedMonitor != activeMonitorModeList.MonitorControl)
                {
                    intersection = activeMonitorModeList.MonitorControl.RealRect.GetIntersectionWith(movedMonitor.RealRect);
                    if (!intersection.IsEmpty)
                    {

                        //Compute shortest distance to push away moved monitor     
                        double shortestDistanceHorizontal;
                        double left = activeMonitorModeList.MonitorControl.RealRect.Left;
                        double movedRight = movedMonitor.RealRect.Right;                        
                        double right = activeMonitorModeList.MonitorControl.RealRect.Right;
                        double movedLeft = movedMonitor.RealRect.Left;                        

                        // distance1 is the shift that puts the dragged right edge on the other's
                        // left edge, and distance2 the shift that puts its left edge on the
                        // other's right edge; the smaller magnitude is kept. The vertical pair
                        // works the same way. For other (0, 0, 100, 100) and dragged (80, 10, 100,
                        // 100): horizontal -180 or 20 gives 20, and vertical -110 or 90 gives 90.
                        double distance1 = left - movedRight;
                        double distance2 = right - movedLeft;

                        shortestDistanceHorizontal = Math.Abs(distance1) < Math.Abs(distance2) ? distance1 : distance2;

                        double shortestDistanceVertical;
                        double top = activeMonitorModeList.MonitorControl.RealRect.Top;
                        double movedBottom = movedMonitor.RealRect.Bottom;
                        double bottom = activeMonitorModeList.MonitorControl.RealRect.Bottom;
                        double movedTop = movedMonitor.RealRect.Top;

                        double distance3 = top - movedBottom;
                        double distance4 = bottom - movedTop;

                        shortestDistanceVertical = Math.Abs(distance3) < Math.Abs(distance4) ? distance3 : distance4;
                        
                        //Compare the horizontal and vertical values
                        if(Math.Abs(shortestDistanceVertical) >= movedMonitor.RealRect.Height || Math.Abs(shortestDistanceVertical) >= activeMonitorModeList.MonitorControl.RealRect.Height )
                        {
                            if (Utils.IsZero(shortestDistanceHorizontal))
                                shortestDistanceVertical = 0;
                            else
                            {
                                if (Math.Abs(shortestDistanceHorizontal) < Math.Abs(shortestDistanceVertical))
                                    shortestDistanceVertical = 0;
                                else
                                    shortestDistanceHorizontal = 0;
                            }
                        }
                        else
                        {
                            if (Math.Abs(shortestDistanceHorizontal) < Math.Abs(shortestDistanceVertical))
                                shortestDistanceVertical = 0;
                            else
                                shortestDistanceHorizontal = 0;
                        }
                        
                        // Only one axis survives the branches above: the one with the smaller
                        // push, or the vertical one on a tie. Neither survives when the vertical
                        // push reaches a full icon height and the horizontal one is zero. In the
                        // example 20 is below 90, so Reposition gets (20, 0).
                        Windows.Point pathPosition = movedMonitor.Reposition(shortestDistanceHorizontal, shortestDistanceVertical);
                        movedMonitor.UpdateMonitorPosition(pathPosition);                       
                    }
                }
            }
        }

        private void CheckAttachments()
        {
            GetAttachments();
            // One pass runs per active icon not connected to the primary. Each pass snaps the
            // unattached icon needing the smallest move, then rebuilds the attached set, which may
            // take in icons joined through it. The count is fixed up front, so the loop ends even
            // if a snap leaves an icon unattached.
            int unattachedTaken = ActiveMonitorModeListArray.Length - AttachedMonitorList.Count;
            while (0 < unattachedTaken)
            {
                double distance = MaxValue;
                MonitorControl attachMonitor = null;
                double tempPointDistance;
                Windows.Point attachPoint = new Windows.Point();
                Utils utility = new Utils();

                foreach (MonitorModeList monitorModeList in ActiveMonitorModeListArray)
                {
                    if (!AttachedMonitorList.Contains(monitorModeList.MonitorControl))
                    {
                        Windows.Point attachmentMove = GetAttachmentMove(monitorModeList.MonitorControl);
                        tempPointDistance = utility.GetDeltaDistance(attachmentMove);
                        if (tempPointDistance < distance)
                        {
                            attachMonitor = monitorModeList.MonitorControl;
                            distance = tempPointDistance;
                            attachPoint.X = attachmentMove.X;
                            attachPoint.Y = attachmentMove.Y;
                        }
                    }
                }

                if (null != attachMonitor)
                {
                    System.Windows.Point pathPosition = attachMonitor.Reposition((-1) * attachPoint.X, (-1) * attachPoint.Y);
                    attachMonitor.UpdateMonitorPosition(pathPosition);

                    GetAttachments();
                }
                unattachedTaken--;
            }
        }

        private void GetAttachments()
        {
            // Rebuilt from scratch each time, starting with the primary and adding every active
            // icon reachable from it through attached icons.
            AttachedMonitorList.Clear();
            AttachedMonitorList.Add(MonitorControl.Primary);
            GetAttachments(MonitorControl.Primary);
        }

        private void GetAttachments(MonitorControl referenceMonitor)
        {
            // The reference rectangle is grown by ExpandByOne, and an icon counts as attached when
            // the intersection is non-empty and neither its width nor its height is zero.
            // The Contains check skips listed icons, the reference included, which ends the
            // depth-first recursion.
            GfxRect expandedReference = referenceMonitor.RealRect.ExpandByOne();
            GfxRect attachment;
            foreach (MonitorModeList activeMonitorModeList in ActiveMonitorModeListArray)
            {
                attachment = expandedReference.GetIntersectionWith(activeMonitorModeList.MonitorControl.RealRect);

                if (!attachment.IsEmpty
                    && !Utils.IsZero(attachment.Width)
                    && !Utils.IsZero(attachment.Height)
                    && !AttachedMonitorList.Contains(activeMonitorModeList.MonitorControl))
                {
                    AttachedMonitorList.Add(activeMonitorModeList.MonitorControl);
                    GetAttachments(activeMonitorModeList.MonitorControl);
                }
            }
        }

        private Windows.Point GetAttachmentMove(MonitorControl referenceMonitor)
        {
            Windows.Point point;
            point = new Windows.Point();
            // Returns the GetMinDistanceToAttach offset to whichever attached icon is nearest by
            // Utils.GetDeltaDistance. It returns (0, 0) when no candidate falls below MaxValue.
            double distance = MaxValue;
            Utils utility = new Utils();

            foreach (MonitorControl monitor in AttachedMonitorList)
            {
                Windows.Point detachedMinDistance = monitor.RealRect.GetMinDistanceToAttach(referenceMonitor.RealRect);
                double tempMinDistance = utility.GetDeltaDistance(detachedMinDistance);
                if (tempMinDistance < distance)
                {
                    distance = tempMinDistance;
                    point.X = detachedMinDistance.X;
                    point.Y = detachedMinDistance.Y;
                }
            }

            return point;
        }

        private void ResizeMonitors()
        {
            GfxRect primary = MonitorControl.Primary.RealRect;
            // The arrangement is the union of the primary and every icon's RealRect, inactive
            // icons included.
            GfxRect arrangement = new GfxRect(primary.X, primary.Y, primary.Width, primary.Height);
            foreach (MonitorModeList monitorModeList in monitorModeListArray)
            {
                arrangement = arrangement.UnionWith(monitorModeList.MonitorControl.RealRect);
            }

            double oldScaleFactor = MonitorControl.ScaleFactor;
            // The scale is the larger ratio, so the arrangement fits both ways; with two or fewer
            // icons only 80% of the canvas width is used. A 3840 by 1080 arrangement on a 600 by
            // 300 canvas with two icons gives 3840 / 480 = 8 against 3.6. The scale is therefore
            // 8, and a 1920-wide icon becomes 240.
            double canvasScaleFactorWidthRatio = monitorModeListArray.Length > 2 ? 1 : 0.8;
            double widthRatio = arrangement.Width / (monitorCanvas.ActualWidth * canvasScaleFactorWidthRatio);
            double heightRatio = arrangement.Height / (monitorCanvas.ActualHeight * 1);
            MonitorControl.ScaleFactor = widthRatio > heightRatio ? widthRatio : heightRatio;

            if (oldScaleFactor != MonitorControl.ScaleFactor)
            {
                foreach (MonitorModeList monitorModeList in monitorModeListArray)
                {
                    monitorModeList.MonitorControl.SetSize(monitorModeList.MonitorControl.RealRect.Width / MonitorControl.ScaleFactor, monitorModeList.MonitorControl.RealRect.Height / MonitorControl.ScaleFactor);
                    // Positions are scaled by old / new, so the layout keeps its proportions;
                    // nothing moves when the scale is unchanged.
                    Canvas.SetLeft(monitorModeList.MonitorControl, Canvas.GetLeft(monitorModeList.MonitorControl) * oldScaleFactor / MonitorControl.ScaleFactor);
                    Canvas.SetTop(monitorModeList.MonitorControl, Canvas.GetTop(monitorModeList.MonitorControl) * oldScaleFactor / MonitorControl.ScaleFactor);
                    monitorModeList.MonitorControl.UpdateMonitorPosition(monitorModeList.MonitorControl.GetTopLeft());
                }
            }
        }

        private void AlignMonitors()
        {
            // ActualWidth and ActualHeight stay 0 until the canvas is laid out. Returning here
            // also keeps ResizeMonitors from dividing by zero.
            if (0 == monitorCanvas.ActualWidth || 0 == monitorCanvas.ActualHeight)
            {
                return;
            }
            ResizeMonitors();

            GfxRect primary = MonitorControl.Primary.RealRect;
            GfxRect arrangement = new GfxRect(primary.X, primary.Y, primary.Width, primary.Height);
            foreach (MonitorModeList monitorModeList in monitorModeListArray)
            {
                arrangement = arrangement.UnionWith(monitorModeList.MonitorControl.RealRect);
            }

            // Moves the arrangement's centre, (Right + Left) / 2 in canvas units, onto the canvas
            // centre. A 600-wide canvas with an arrangement from 0 to 3840 at scale 8 gives (600 -
            // 480) / 2 = 60.
            double xoffset = (monitorCanvas.ActualWidth - (arrangement.Right + arrangement.Left) / MonitorControl.ScaleFactor) / 2;
            double yoffset = (monitorCanvas.ActualHeight - (arrangement.Bottom + arrangement.Top) / MonitorControl.ScaleFactor) / 2;

            if (0 != xoffset || 0 != yoffset)
            {
                foreach (MonitorModeList monitorModeList in monitorModeListArray)
                {
                    Canvas.SetLeft(monitorModeList.MonitorControl, Canvas.GetLeft(monitorModeList.MonitorControl) + xoffset);
                    Canvas.SetTop(monitorModeList.MonitorControl, Canvas.GetTop(monitorModeList.MonitorControl) + yoffset);
                    monitorModeList.MonitorControl.UpdateMonitorPosition(monitorModeList.MonitorControl.GetTopLeft());
                }
            }
        }
    }
}
