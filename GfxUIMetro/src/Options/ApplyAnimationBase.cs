/*
 * Exposes a write-only ApplyVisibility property that stores the new Visibility and raises the
 * static AnimateApply event with it, so handlers hear changes made through any instance, including
 * subclasses such as FuncBaseClass.
 */
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Microsoft.Win32;
using ServiceLibrary;
using ServiceLibrary.HelperClasses;
using System.Windows;
using GfxUIMetro.Options;

namespace GfxUIMetro.Options
{
    using System.Windows;

    public class ApplyAnimationBase
    {
        private Visibility _ApplyVisibility;

        public delegate void ApplyAnimationDelegate(Visibility VisibilityState);

        public static event ApplyAnimationDelegate AnimateApply;

        public Visibility ApplyVisibility
        {
            set
            {
                _ApplyVisibility = value;
                AnimateApply(_ApplyVisibility);   
            }
        }
    }
}
