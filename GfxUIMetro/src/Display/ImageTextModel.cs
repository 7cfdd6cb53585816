/*
 * Holds a ushort value and flags it as selected when Init is given an equal current selection, so
 * ValueIfCurrentlySelected returns it or 0.
 */
namespace GfxUIMetro.Display
{
    public class ImageTextModel
    {
        public ushort Value { get; set; }

        internal bool IsCurrentlySelected;
        internal bool ValueEquals(ushort val)
        {
            return (Value == val);
        }

        public ushort ValueIfCurrentlySelected()
        {
            ushort retval = 0;
            if (IsCurrentlySelected)
            {
                retval = Value;
            }
            return retval;
        }

        public void Init(ushort val, ushort currentSelectedValue)
        {
            Value = val;
            // Init only sets the flag and never clears it.
            if(ValueEquals(currentSelectedValue))
                IsCurrentlySelected = true;
        }
    }
}
