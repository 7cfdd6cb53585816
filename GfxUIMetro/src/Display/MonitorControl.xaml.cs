/*
 * A draggable canvas tile that stands for one monitor and wraps a Monitor model for its primary,
 * power, ordinal, name and position state. Coordinates live in two spaces: canvas units for layout
 * and real desktop pixels in RealRect, linked by the shared ScaleFactor. A drag updates canvas
 * position with edge snapping against sibling tiles. When the drag completes, the position is
 * copied to RealRect and then handed to the parent panel for recalculation and apply. The static
 * Primary field is shared by all tiles, and UpdatePositionData measures every tile's offset from
 * it, so a primary must be chosen first. Images and swap/power visibility follow the operating
 * mode read from Monitor.CurrentSelectedOpMode.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using ServiceLibrary;
using System;
using System.Windows.Media.Effects;
using System.Windows.Media.Imaging;
using GfxMetroLib.HelperClasses;

namespace GfxUIMetro.Display
{
    /// <summary>
    /// Interaction logic for MonitorControl.xaml
    /// </summary>
    public partial class MonitorControl : UserControl
    {
        // DATA
        #region Data
        private readonly MonitorControlsInPanel mcipParent;
        /// <summary>
        /// The mode list that is told whenever a tile whose device is on finishes a click or drag.
        /// </summary>
        public readonly MonitorModeList mmlParent;
        /// <summary>
        /// Set only by SetDraggable; it gates both moving the tile and the position update and
        /// apply when a drag completes.
        /// </summary>
        private bool draggable;

        public readonly Monitor monitor;
        /// <summary>
        /// Shared by every tile; the last control to claim primary wins, and UpdatePositionData
        /// reads it.
        /// </summary>
        public static MonitorControl Primary;
        
        /// <summary>
        /// Position and size in real desktop pixels; the canvas position is this divided by
        /// ScaleFactor.
        /// </summary>
        public GfxRect RealRect;
        #endregion

        #region property


        public void SetPrimaryDevice(bool bIsPrimary)
        {
            this.monitor.ImpOrdinal = Imp_Ordinal.IMP_PRIMARY;
            if (bIsPrimary)
            {
                Primary = this;
            }
        }

        public bool IsPrimary
        {
            get { return monitor.BIsPrimary; }
        }

        public bool IsPathValid
        {
            get { return monitor.BIsDeviceOn; }
        }

        /// <summary>
        /// Claims the shared Primary only when the monitor reports itself primary; when false is
        /// returned, Primary keeps whatever control it pointed to before.
        /// </summary>
        public bool UpdatePrimary()
        {
            bool statusOfPrimaryUpdate = false;

            if (IsPrimary)
            {
                Primary = this;
                statusOfPrimaryUpdate = true;
            }
            
            return statusOfPrimaryUpdate;
        }

        public void UpdatePathInfo(CPathInfo cPathInfo)
        {
            monitor.PathInfo = cPathInfo;
        }

        public String Identity
        {
            get { return text.Text; }
            set { text.Text = value; }
        }

        /// <summary>
        /// A tolerance of zero means snapping is off, and turning it on restores 10 canvas units.
        /// </summary>
        public bool SnappingEnabled
        {
            get { return !Utils.IsZero(SnapTolerance); }
            set { SnapTolerance = (!value ? 0 : 10); }
        }

        public double SnapTolerance { get; set; }

        /// <summary>
        /// Real pixels per canvas unit; it multiplies canvas values into RealRect and divides real
        /// values back onto the canvas.
        /// </summary>
        public static double ScaleFactor { get; set; }

        public Imp_Ordinal ImpOrdinal
        {
            get { return monitor.ImpOrdinal; }
            set { monitor.ImpOrdinal = value; }
        }

        #endregion

        #region Constructor

        // CONSTRUCTOR
        public MonitorControl(MonitorModeList parent, MonitorControlsInPanel mcipParent, CPathInfo pathInfo)
        {
            // Default tolerance; InitMonitorControl later lowers it to 3.
            SnapTolerance = 10;
            mmlParent = parent;
            this.mcipParent = mcipParent;

            monitor = new Monitor(pathInfo);
            
            InitializeComponent();
            Loaded += MonitorControlLoaded;

            draggable = false;
            imgSwap.Effect = new DropShadowEffect();
            imgPower.Effect = new DropShadowEffect();
        }

        private void MonitorControlLoaded(object sender, RoutedEventArgs e)
        {
            // Unsubscribing makes the handlers below attach only once even if the control is
            // loaded again.
            Loaded -= MonitorControlLoaded;
            thumbDragger.DragDelta += OnDragDelta;
            thumbDragger.DragCompleted += ThumbDraggerDragCompleted;
            imgPower.MouseDown += PowerBtnClick;

            if (!SnappingEnabled)
            {
                SnapTolerance = 0;
            }
        }

        #endregion

        #region Button Click events
        private void PowerBtnClick(object sender, RoutedEventArgs e)
        {
            PowerBtnClicked();
        }

        private void SwapBtnClick(object sender, RoutedEventArgs e)
        {
            SwapBtnClicked();
        }
        #endregion

        #region Dragger
        /// <summary>
        /// Copies the tile's current canvas position into RealRect on press, so RealRect matches
        /// the tile even when the drag never moves it.
        /// </summary>
        private void OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            Point currentPosition = new Point(Canvas.GetLeft(this), Canvas.GetTop(this));
            UpdateMonitorPosition(currentPosition);
        }

        public void SetBorder()
        {
            BorderBrush = Brushes.White;
            BorderThickness = new Thickness(5);
        }

        public void RemoveBorder()
        {
            BorderBrush = Brushes.Transparent;
            BorderThickness = new Thickness(0);
        }
        
        /// <summary>
        /// Order matters: RealRect is refreshed before the panel recalculates positions from it,
        /// and only then is the apply animated. The mode list is notified for any tile whose device
        /// is on, draggable or not.
        /// </summary>
        private void ThumbDraggerDragCompleted(object sender, DragCompletedEventArgs e)
        {
            if(draggable)
            {
                Point currentPosition = new Point(Canvas.GetLeft(this), Canvas.GetTop(this));
                UpdateMonitorPosition(currentPosition);
                mcipParent.MonitorPositionsRecalculate(this);
                mcipParent.parent.parent.AnimateApply();
            }
            if (this.monitor.BIsDeviceOn)
            {
                mmlParent.DeviceClicked();
            }
        }

        /// <summary>
        /// X and Y are snapped independently from the proposed position; an unset Canvas.Left or
        /// Top reads as NaN and is treated as 0. For example, left 100 plus a change of 7 proposes
        /// 107; a sibling at left 110 with tolerance 10 gives |107 - 110| = 3, so the tile snaps to
        /// 110.
        /// </summary>
        private void OnDragDelta(object sender, DragDeltaEventArgs e)
        {

            if (draggable)
            {
                Canvas canvas = Parent as Canvas;

                double left = Canvas.GetLeft(this);
                double top = Canvas.GetTop(this);
                Point delta = new Point(e.HorizontalChange, e.VerticalChange);
                left = (double.IsNaN(left) ? 0 : left);
                top = (double.IsNaN(top) ? 0 : top);

                double newXPos = 0;
                if (GetSnapDistanceX(canvas, this, (left + delta.X), ref newXPos))
                {
                    Canvas.SetLeft(this, newXPos);
                }
                else
                {
                    Canvas.SetLeft(this, left + delta.X);
                }

                double newYPos = 0;
                if (GetSnapDistanceY(canvas, this, (top + delta.Y), ref newYPos))
                {
                    Canvas.SetTop(this, newYPos);
                }
                else
                {
                    Canvas.SetTop(this, top + delta.Y);
                }
            }
        }

        /// <summary>
        /// Three alignments are tested in order: left edge to the sibling's left edge, left edge to
        /// the sibling's right edge, and right edge to the sibling's left edge. The first sibling
        /// in Children order that matches any of them wins. Example: width 200 proposed at 95 next
        /// to a sibling at 300, width 150: only |295 - 300| = 5 &lt; 10 holds, so left becomes 100.
        /// </summary>
        private bool GetSnapDistanceX(Canvas canvas, MonitorControl item, double newXPos, ref double left)
        {
            foreach (UIElement element in canvas.Children)
            {
                if (element is MonitorControl)
                {
                    Control control = (Control)element;
                    if (control != item)
                    {
                        double childXPosition = Canvas.GetLeft(control);
                        double childXPositionAdded = childXPosition + control.Width; // Reverse snapX
                        double xPosAdded = newXPos + item.Width;

                        if (Math.Abs(newXPos - childXPosition) < SnapTolerance)
                        {
                            left = childXPosition;
                            return true;
                        }
                        else if (Math.Abs(newXPos - childXPositionAdded) < SnapTolerance)
                        {
                            left = childXPositionAdded;
                            return true;
                        }
                        else if (Math.Abs(xPosAdded - childXPosition) < SnapTolerance)
                        {
                            left = childXPosition - item.Width;
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Same three tests as the X version, applied to top and bottom edges using heights.
        /// </summary>
        private bool GetSnapDistanceY(Canvas canvas, MonitorControl item, double newYPos, ref double top)
        {
            foreach (UIElement element in canvas.Children)
            {
                if (element is MonitorControl)
                {
                    Control control = (Control)element;
                    if (control != item)
                    {
                        double childYPosition = Canvas.GetTop(control);
                        double childYPositionAdded = childYPosition + control.Height; // Reverse snapY
                        double yPosAdded = newYPos + item.Height;

                        if (Math.Abs(newYPos - childYPosition) < SnapTolerance)
                        {
                            top = childYPosition;
                            return true;
                        }
                        else if (Math.Abs(newYPos - childYPositionAdded) < SnapTolerance)
                        {
                            top = childYPositionAdded;
                            return true;
                        }
                        else if (Math.Abs(yPosAdded - childYPosition) < SnapTolerance)
                        {
                            top = childYPosition - item.Height;
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Converts canvas units to real pixels, rounding to an integer: canvas 112.5 with
        /// ScaleFactor 8 gives 900.
        /// </summary>
        public void UpdateMonitorPosition(Point newPosition)
        {
            RealRect.X = Convert.ToInt32(newPosition.X * ScaleFactor);
            RealRect.Y = Convert.ToInt32(newPosition.Y * ScaleFactor);
        }
        
        /// <summary>
        /// Stores the offset from the shared Primary: a tile at real X 1920 with the primary at 0
        /// stores 1920, and with the roles reversed it stores -1920.
        /// </summary>
        public void UpdatePositionData()
        {
            monitor.SetPositionData((int)(RealRect.X - Primary.RealRect.X), (int)(RealRect.Y - Primary.RealRect.Y));
        }

        #endregion

        #region monitor states/operations
        public Point GetTopLeft()
        {
            
            return new Point(Canvas.GetLeft(this), Canvas.GetTop(this));
        }

        /// <summary>
        /// Takes deltas in real pixels and moves by their canvas equivalent, for example 800 / 8 =
        /// 100 units; RealRect is not updated here.
        /// </summary>
        public Point Reposition(double horizontalMove, double verticalMove)
        {
            Canvas.SetLeft(this, ScaledValue(horizontalMove, Canvas.GetLeft(this)));
            Canvas.SetTop(this, ScaledValue(verticalMove, Canvas.GetTop(this)));
            return new Point(Canvas.GetLeft(this), Canvas.GetTop(this));
        }

        internal static double ScaledValue(double delta, double currentValue)
        {
            // WPF works in 96 dpi, GetMonitorsResolution works in resolution
            // e.g. 1680 x 1050, so we've sscaled it down to fit WPF canvas

            return currentValue + (delta / ScaleFactor);
        }

        /// <summary>
        /// The panel performs the power toggle; this control changes none of its own state here.
        /// </summary>
        internal void PowerBtnClicked()
        {
            mcipParent.Toggle(this);
        }

        private void SwapBtnClicked()
        {
            mcipParent.SwapPrimaryAnd(this);
            mcipParent.parent.parent.AnimateApply();
        }

      
        /// <summary>
        /// Expects index to be valid for topology.PathInfo, because the primary check indexes it
        /// before InitRealRect's bound test. Runs SetDraggable after the monitor is initialised
        /// from the topology's op mode. It leaves the snap tolerance at 3, then sizes and places
        /// the tile last.
        /// </summary>
        public void InitMonitorControl(CTopology topology, int index)
        {
            monitor.InitMonitor(topology.OpMode);

            SetDraggable();

            if (Imp_Ordinal.IMP_PRIMARY == topology.PathInfo[index].EImpOrdinal)
            {
                SetPrimaryDevice(true);
            }

            UpdateDeviceName();
            SnapTolerance = 3;

            InitRealRect(topology, index);
        }

        /// <summary>
        /// An out-of-range index leaves RealRect and placement untouched. Example: a 1920 by 1080
        /// mode at (1920, 0) with ScaleFactor 10 becomes a 192 by 108 tile at canvas (192, 0).
        /// </summary>
        public void InitRealRect(CTopology topology, int index)
        {
            if (index < topology.PathInfo.Count)
            {
                RealRect = new GfxRect(topology.PathInfo[index].Position.ILeft, topology.PathInfo[index].Position.ITop,
                                       topology.PathInfo[index].currentMode.U16HzRes,
                                       topology.PathInfo[index].currentMode.U16VtRes);
                InitSizeAndPosition();
            }
        }

        private void InitSizeAndPosition()
        {
            SetImageSizes();

            Canvas.SetLeft(this, RealRect.Left / ScaleFactor);
            Canvas.SetTop(this, RealRect.Top / ScaleFactor);
        }

        public void SetSize(double width, double height)
        {
            Width = width;
            Height = height;
        }

        public void UpdateDeviceName()
        {
            Identity = monitor.DeviceName;
        }
        #endregion

        #region setting GUI

        /// <summary>
        /// The tile's size is the mode's resolution divided by ScaleFactor.
        /// </summary>
        private void SetImageSizes()
        {
            Width = RealRect.Width / ScaleFactor;
            Height = RealRect.Height / ScaleFactor;
        }

        /// <summary>
        /// Images load from the GfxRes resource assembly through relative pack URIs.
        /// </summary>
        public void SetDeviceImagesOn()
        {
            BitmapImage deviceOnImage = new BitmapImage(new Uri("/GfxRes;component/Resources/Images/deviceon.png", UriKind.Relative));
            imgDevice.Source = deviceOnImage;

            imgContent.Visibility = Visibility.Visible;

            BitmapImage greenImage = new BitmapImage(new Uri("/GfxRes;component/Resources/Images/greenbutton.png", UriKind.Relative));
            imgPower.Source = greenImage;
        }

        /// <summary>
        /// An off device shows no swap button or content image and loses any selection border.
        /// </summary>
        public void SetDeviceImagesOff()
        {
            BitmapImage deviceOffImage = new BitmapImage(new Uri("/GfxRes;component/Resources/Images/deviceoff.png", UriKind.Relative));
            imgDevice.Source = deviceOffImage;

            //no swap button
            imgSwap.Visibility = Visibility.Collapsed;
            
            //no content
            imgContent.Visibility = Visibility.Collapsed;

            BitmapImage redImage = new BitmapImage(new Uri("/GfxRes;component/Resources/Images/redbutton.png", UriKind.Relative));
            imgPower.Source = redImage;

            RemoveBorder();
        }

        public void SetContentImagesForPrimary()
        {
            BitmapImage image = new BitmapImage(new Uri("/GfxRes;component/Resources/Images/edpri.png", UriKind.Relative));

            imgContent.Visibility = Visibility.Visible;
            imgContent.Source = image;
            imgContent.Width = imgContent.Height = 60;

            imgSwap.Visibility = Visibility.Collapsed;
        }

        public void SetContentImagesForClone()
        {
            BitmapImage image = new BitmapImage(new Uri("/GfxRes;component/Resources/Images/clonepri.png", UriKind.Relative));
            
            imgContent.Visibility = Visibility.Visible;
            imgContent.Source = image;
            imgContent.Width = imgContent.Height = 60;

            imgSwap.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Only enables swap; the caller decides its visibility, and
        /// SetImagesAndVisibilityBasedOnOpMode makes it visible first.
        /// </summary>
        public void SetContentImagesForNonPrimary()
        {
            BitmapImage image = new BitmapImage(new Uri("/GfxRes;component/Resources/Images/edsec.png", UriKind.Relative));

            imgContent.Visibility = Visibility.Visible;
            imgContent.Source = image;
            imgContent.Width = imgContent.Height = 60;
            imgSwap.IsEnabled = true;
        }

        /// <summary>
        /// Decision order: a device that is off gets the off images. In extended mode the primary
        /// gets the primary image and every other tile gets the swap button. Clone mode gets the
        /// clone image, and any other mode is treated as single and shows the primary image.
        /// </summary>
        public void SetImagesAndVisibilityBasedOnOpMode()
        {
            if (monitor.BIsDeviceOn)
            {
                SetDeviceImagesOn();
                imgContent.Visibility = Visibility.Visible;
                imgSwap.Visibility = Visibility.Collapsed;

                if (Monitor.CurrentSelectedOpMode.IsExtended)
                {
                    if (IsPrimary)
                    {
                        SetContentImagesForPrimary();
                    }
                    else
                    {
                        imgSwap.Visibility = Visibility.Visible;
                        SetContentImagesForNonPrimary();
                    }
                }
                else if (Monitor.CurrentSelectedOpMode.IsClone)
                {
                    SetContentImagesForClone();
                }
                else // Single
                {
                    SetContentImagesForPrimary();
                }
            }
            else
            {
                SetDeviceImagesOff();
                imgSwap.Visibility = Visibility.Collapsed;
                imgContent.Visibility = Visibility.Collapsed;
            }
        }


        internal void SetDraggable()
        {
            // Only extended mode with the device on allows dragging, and the cursor is updated to
            // match.
            draggable = Monitor.CurrentSelectedOpMode.IsExtended && IsPathValid;
            SetThumbDraggerCursor();
        }

        private void SetThumbDraggerCursor()
        {
            thumbDragger.Cursor = draggable ? Cursors.SizeAll : Cursors.Arrow;
        }
        #endregion

        #region donno what
        /// <summary>
        /// Records the requested view type and powers the device on through the same toggle as the
        /// button, only when it is off, so an active device is never toggled off here.
        /// </summary>
        public void SetOpModeAndMakeActiveIfInactive(eViewType opMode, bool makeActive)
        {
            monitor.LastSetOpMode.ViewType = opMode;

            if (makeActive && !monitor.BIsDeviceOn)
            {
                PowerBtnClicked();
            }
        }

        /// <summary>
        /// call this function only when the new primary display has been 
        /// selected, but we have not yet issued a setConfig()
        /// </summary>
        public void SetAsActivePrimaryDevice()
        {
            // The device is marked on before it becomes the shared Primary.
            monitor.BIsDeviceOn = true;
            SetPrimaryDevice(true);
        }

        internal void CollapsePowerButton()
        {
            imgPower.Visibility = Visibility.Collapsed;
        }

        #endregion

        /// <summary>
        /// Places this tile flush against the right edge of the other tile, top-aligned, then syncs
        /// RealRect: a neighbour at canvas left 50 with width 192 puts this tile at 242.
        /// </summary>
        public void PlaceNextTo(MonitorControl monitorControl)
        {
            Canvas.SetLeft(this, Canvas.GetLeft(monitorControl) + monitorControl.Width);
            Canvas.SetTop(this, Canvas.GetTop(monitorControl));
            UpdateMonitorPosition(GetTopLeft());
        }
    }
}
