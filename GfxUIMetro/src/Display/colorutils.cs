/*
 * Holds the color data kept for each display and copied for backup. CColorData keeps one CColor
 * slot per channel plus one extra slot, and its Clone deep-copies each slot through CColor.Clone.
 * CColor's copy includes only the feature groups that its support flags enable. DisplaySettings
 * and the shared base class carry request flags, and DisplaySettings raises StatesChanged whenever
 * a display instance is stored.
 */
namespace GfxUIMetro.Display
{
    using System;
    using System.Diagnostics;
    using System.Windows.Media;
    using ServiceLibrary;
    using ServiceLibrary.HelperClasses;

    public class ColorUtils
    {
        public class FuncBaseClass
        {
            uint _isServiceReq = 0;
            public uint IsServiceReq
            {
                // Stores any bit mask; it writes a debug line only when the PARAMS_REQUEST bit is
                // among the set bits.
                set { _isServiceReq = value; if ((_isServiceReq & (uint)enumrUpdate.PARAMS_REQUEST) > 0) Debug.WriteLine("Requested"); }
                get { return _isServiceReq; }
            }
        }

        public class DisplaySettings : FuncBaseClass
        {
            public delegate void StateChangedDelegate(object aService);
            public uint previousPath = 0;
            public uint currentPath;
            public CColorData colorData = new CColorData();
            public int OnlyDispSettingsChanged = -1;
            public event StateChangedDelegate StatesChanged;
            object _displayInstance;
            
            public object DisplayInstance
            {
                // Set-only. Each assignment raises StatesChanged with the new value, even if it is
                // unchanged, and does nothing more when no handler is subscribed.
                set
                {
                    _displayInstance = value;
                    StatesChanged?.Invoke(_displayInstance);
                }
            }
        }
        
        public class CColorData : FuncBaseClass, ICloneable
        {
            /// <summary>
            /// The length is NumColors + 1, so with three channels the array has four slots,
            /// indexes 0 to 3. The constructor and Clone both loop with &lt;= so that every slot is
            /// filled.
            /// </summary>
            public CColor[] colors = new CColor[(int)CColor.Colors.NumColors + 1];

            public CColorData()
            {
                for (int index = 0; index <= (int)CColor.Colors.NumColors; index++)
                    colors[index] = new CColor();
            }

            public object Clone()
            {
                CColorData colorD = new CColorData();
                colorD.IsServiceReq = this.IsServiceReq;
                for (int index = 0; index <= (int)CColor.Colors.NumColors; index++)
                    colorD.colors[index] = (CColor)this.colors[index].Clone();

                return colorD;
            }
        }

        public class CColor : ColorInfo, ICloneable
        {
            private uint _isServiceReq = 0;
            public const int GAMUTEXPANSIONDEFAULT = 5;

            public enum Colors
            {
                Red,
                Green,
                Blue,
                NumColors
            }

            /// <summary>
            /// CColor does not derive from FuncBaseClass, so this is a plain store with no debug
            /// output.
            /// </summary>
            public uint IsServiceReq
            {
                set { this._isServiceReq = value; }
                get { return this._isServiceReq; }
            }
            private uint _isHLSServiceReq = 0;
            public uint IsHLSServiceReq
            {
                set { this._isHLSServiceReq = value; }
                get { return this._isHLSServiceReq; }
            }
            private uint _isWGServiceReq = 0;
            public uint IsWGServiceReq
            {
                set { this._isWGServiceReq = value; }
                get { return this._isWGServiceReq; }
            }

            /// <summary>
            /// Clones the gamma group (device, Gamma, Brightness, Contrast and ramp) only when
            /// bGammaSupport is true, and Hue and Saturation only when bHLSSupport is true.
            /// Otherwise those members keep what the new instance starts with, plus the fresh
            /// GammaRamp. The request flags, the support flags and selectedColor are copied in
            /// every case.
            /// </summary>
            public object Clone()
            {
                CColor newObj = new CColor();
                newObj.gammaRamp = new GammaRamp();
                newObj.IsServiceReq = this.IsServiceReq;
                newObj.IsHLSServiceReq = this.IsHLSServiceReq;
                newObj.IsWGServiceReq = this.IsWGServiceReq;
                newObj.bGammaSupport = this.bGammaSupport;
                newObj.bHLSSupport = this.bHLSSupport;
                newObj.selectedColor = this.selectedColor;

                if (this.bGammaSupport == true)
                {
                    newObj.device = (CDevice)this.device.Clone();
                    newObj.Gamma = (ColorFeature)this.Gamma.Clone();
                    newObj.Brightness = (ColorFeature)this.Brightness.Clone();
                    newObj.Contrast = (ColorFeature)this.Contrast.Clone();
                    newObj.gammaRamp = (GammaRamp)this.gammaRamp.Clone();
                }

                if (this.bHLSSupport == true)
                {
                    newObj.Hue = (ColorFeature)this.Hue.Clone();
                    newObj.Saturation = (ColorFeature)this.Saturation.Clone();
                }

                // Cloned only when present, so a null gamutExpansion stays null in the copy.
                if (this.gamutExpansion != null)
                {
                    newObj.gamutExpansion = (GamutExpansion)this.gamutExpansion.Clone();
                }
                return newObj;
            }
        }
    }
}
