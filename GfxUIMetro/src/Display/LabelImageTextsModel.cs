/*
 * Gives callers a narrow front onto a LabelImageTextsViewModel. Every member forwards straight to
 * the view model passed in, so selection, visibility, clearing and adding images all act on that
 * view model's item collection. The view model builds its own instance and passes itself, so both
 * objects share one state.
 */
using System.Windows;

namespace GfxUIMetro.Display
{
    public class LabelImageTextsModel
    {
        readonly LabelImageTextsViewModel viewModel;

        public LabelImageTextsModel(LabelImageTextsViewModel viewModel)
        {
            this.viewModel = viewModel;
        }

        /// <summary>
        /// Reading returns the last selected item value, or 0 if none is selected. Writing moves
        /// the border to the items matching the value.
        /// </summary>
        public ushort SelectedValue
        {
            get
            {
                return viewModel.CurrentSelection();
            }
            set
            {
                viewModel.SelectItem(value);
            }
        }

        /// <summary>
        /// This property is write-only. Only Collapsed hides the control, and any other value shows
        /// it.
        /// </summary>
        public Visibility ControlVisibility
        {
            set
            {
                viewModel.ControlVisibility = value;
            }
        }

        public void Clear()
        {
            viewModel.ClearPanel();
        }

        public void Add(string imageSource, string text, ushort value, ushort currentValue)
        {
            viewModel.AddLabelImage(imageSource, text, value, currentValue);
        }

        public void IncreaseScalingImagesWidth()
        {
            viewModel.IncreaseImagesWidth();
        }

        public void CollapseIfTextNull()
        {
            viewModel.CollapseIfTextNull();
        }
    }
}
