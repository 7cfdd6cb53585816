// Stand-in for the Bluetooth stack's managed API (wbtapiM): the Windows icon utilities.
// It reads icons from the system files through the shell; the numbers it is given are icon resource ids.
// Where a file holds no such icon, the Load* calls give the system's application icon so the window still gets one.
namespace wbtapiM
{
    using System;
    using System.Drawing;
    using System.Drawing.Imaging;
    using System.Runtime.InteropServices;

    public class WBTOSUtils
    {
        [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
        private static extern uint ExtractIconEx(string file, int iconIndex, IntPtr[] large, IntPtr[] small, uint icons);

        [DllImport("user32.dll")]
        private static extern bool DestroyIcon(IntPtr hIcon);

        private static readonly string s_system32 = Environment.GetEnvironmentVariable("windir") + "\\system32\\";

        private static IntPtr ExtractIcon(string file, int id)
        {
            IntPtr[] large = new IntPtr[1];
            ExtractIconEx(file, -id, large, null, 1);
            return large[0];
        }

        public bool ExtractIconToBitmap(int index, string moduleFile, string bmpPath)
        {
            IntPtr hIcon = ExtractIcon(moduleFile, index);
            if (hIcon == IntPtr.Zero)
                return false;
            try
            {
                using (Icon icon = Icon.FromHandle(hIcon))
                using (Bitmap bmp = icon.ToBitmap())
                    bmp.Save(bmpPath, ImageFormat.Bmp);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
            finally
            {
                DestroyIcon(hIcon);
            }
        }

        public IntPtr LoadIconFromPath(string file, uint index)
        {
            IntPtr hIcon = ExtractIcon(file, (int)index);
            return hIcon != IntPtr.Zero ? hIcon : SystemIcons.Application.Handle;
        }

        public IntPtr LoadIconFromDDORes(uint index)
        {
            return LoadIconFromPath(s_system32 + "DDORes.dll", index);
        }

        public IntPtr LoadIconFrombthProps(uint index)
        {
            return LoadIconFromPath(s_system32 + "bthprops.cpl", index);
        }

        public IntPtr LoadIconFromMainCPL(uint index)
        {
            return LoadIconFromPath(s_system32 + "main.cpl", index);
        }
    }
}
