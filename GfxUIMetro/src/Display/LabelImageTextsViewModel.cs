/*
 * Keeps a label and a bound row of ImageText items, and reaches each item's ImageTextViewModel
 * through its DataContext. AddLabelImage configures each item with the ImageClicked delegate
 * before adding it. A selection is shown as a border on an item: SelectItem clears every border
 * and then sets the matching ones, and CurrentSelection reads them back. EnableImage is computed
 * from the item count, so it is raised again whenever the collection is cleared, extended or
 * replaced.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;

namespace GfxUIMetro.Display
{
    public class LabelImageTextsViewModel : BaseViewModel
    {
        private ObservableCollection<ImageText> imageTexts;
        private string labelText;
        private bool isCollapseControl;
        private readonly LabelImageTextsModel labelImageTextsModel;
        
        /// <summary>
        /// Each item gets the delegate value held here at the moment AddLabelImage runs. Assign it
        /// first, because items added earlier keep what they were given.
        /// </summary>
        public ModeListViewModel.ImageClickedDelegate ImageClicked;

        public LabelImageTextsViewModel()
        {
            this.labelImageTextsModel = new LabelImageTextsModel(this);
        }

        public ObservableCollection<ImageText> ImageTexts
        {
            get
            {
                // The collection is created lazily so the loops never see null. The setter can
                // still store null, and the next read then creates a new empty collection.
                return imageTexts ?? (imageTexts = new ObservableCollection<ImageText>());
            }
            set
            {
                imageTexts = value;
                NotifyPropertyChanged("ImageTexts");
                NotifyPropertyChanged("EnableImage");
            }
        }

        public string LabelText
        {
            get { return labelText; }
            set
            {
                labelText = value;
                NotifyPropertyChanged("LabelText");
            }
        }

        private bool IsTextNull
        {
            get { return string.IsNullOrEmpty(LabelText); }
        }

        public Visibility ControlVisibility
        {
            get
            {
                if (false == isCollapseControl)
                {
                    return Visibility.Visible;
                }
                return Visibility.Collapsed;
            }
            set
            {
                // The visibility is kept as a bool, so Hidden counts as visible. For example,
                // setting Hidden leaves isCollapseControl false and the getter returns Visible.
                isCollapseControl = (value == Visibility.Collapsed);
                this.NotifyPropertyChanged("ControlVisibility");
            }
        }

        public LabelImageTextsModel Model
        {
            get { return labelImageTextsModel; }
        }

        private void RemoveAllBorders()
        {
            foreach (var imageText in from imageText in ImageTexts where imageText != null select imageText)
            {
                ViewModel(imageText).RemoveBorder();
            }
        }

        public void IncreaseImagesWidth()
        {
            foreach (var imageText in from imageText in ImageTexts where imageText != null select imageText)
            {
                ViewModel(imageText).IncreaseImageWidth();
            }
        }

        /// <summary>
        /// A null or empty name collapses the whole control. A non-empty name does not show a
        /// control that was collapsed before.
        /// </summary>
        public void SetLabelName(string name)
        {
            LabelText = name;
            if (IsTextNull)
            {
                ControlVisibility = Visibility.Collapsed;
            }
        }

        public void ClearPanel()
        {
            ImageTexts.Clear();
            NotifyPropertyChanged("EnableImage");
        }

        /// <summary>
        /// Items report 0 when they are not selected, so a selected item whose value is 0 cannot be
        /// told apart from no selection. If the items with values 3 and 5 both report as selected,
        /// the loop returns 5, the later one.
        /// </summary>
        public ushort CurrentSelection()
        {
            ushort selectedValue = 0;
            foreach (var imageText in ImageTexts)
            {
                if (imageText != null)
                {
                    var imageTextValue = ViewModel(imageText).GetValueIfCurrentlySelected();
                    if (imageTextValue != 0)
                    {
                        selectedValue = imageTextValue;
                    }
                }
            }
            return selectedValue;
        }

        public void AddLabelImage(string imageSource, string text, ushort value, ushort currentSelectedValue)
        {
            var image = new ImageText();
            // A new ImageText must already carry an ImageTextViewModel as its DataContext, or the
            // as-cast yields null and this call throws. Init runs before Add, so the item is fully
            // set up when it appears in the bound collection.
            ViewModel(image).Init(imageSource, ImageClicked, text, value, currentSelectedValue);
            ImageTexts.Add(image);
            NotifyPropertyChanged("EnableImage");
        }

        public void SelectItem(ushort value)
        {
            // Clearing first removes the border of any item that matched the previous value.
            RemoveAllBorders();
            foreach (var imageText in from imageText in ImageTexts where imageText != null select imageText)
            {
                ViewModel(imageText).SetBorderIfValueEquals(value);
            }
        }

        public void UpdateMaxWidth()
        {
            foreach (var imageText in from imageText in ImageTexts where null != imageText select imageText)
            {
                ViewModel(imageText).UpdateMaxWidth();
            }
        }

        public void CollapseIfTextNull()
        {
            // This collapses each item on its own and leaves the panel's ControlVisibility
            // unchanged.
            if (IsTextNull)
            {
                foreach (var imageText in from imageText in ImageTexts where imageText != null select imageText)
                {
                    ViewModel(imageText).ControlVisibility = Visibility.Collapsed;
                }
            }
        }

        private ImageTextViewModel ViewModel(ImageText imageText)
        {
            return imageText.DataContext as ImageTextViewModel;
        }
        private int ItemsCount
        {
            get { return ImageTexts.Count; }
        }

        public bool EnableImage
        {
            // One item gives false and two items give true.
            get { return ItemsCount > 1; }
        }
    }
}
