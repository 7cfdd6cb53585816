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
        
        public ModeListViewModel.ImageClickedDelegate DelegateMethod;

        public LabelImageTextsViewModel()
        {
            this.labelImageTextsModel = new LabelImageTextsModel(this);
        }

        public ObservableCollection<ImageText> ImageTexts
        {
            get
            {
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
            foreach (var children in from children in ImageTexts where children != null select children)
            {
                ViewModel(children).RemoveBorder();
            }
        }

        public void IncreaseImagesWidth()
        {
            foreach (var children in from children in ImageTexts where children != null select children)
            {
                ViewModel(children).IncreaseImageWidth();
            }
        }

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

        public ushort CurrentSelection()
        {
            ushort selectedValue = 0;
            foreach (var children in ImageTexts)
            {
                if (children != null)
                {
                    var childrenValue = ViewModel(children).GetValueIfCurrentlySelected();
                    if (childrenValue != 0)
                    {
                        selectedValue = childrenValue;
                    }
                }
            }
            return selectedValue;
        }

        public void AddLabelImage(string imageSource, string str, ushort value, ushort currentSelectedValue)
        {
            var image = new ImageText();
            ViewModel(image).Init(imageSource, DelegateMethod, str, value, currentSelectedValue);
            ImageTexts.Add(image);
            NotifyPropertyChanged("EnableImage");
        }

        public void SelectItem(ushort value)
        {
            RemoveAllBorders();
            foreach (var children in from children in ImageTexts where children != null select children)
            {
                ViewModel(children).SetBorderIfValueEquals(value);
            }
        }

        public void UpdateMaxWidth()
        {
            foreach (var children in from children in ImageTexts where null != children select children)
            {
                ViewModel(children).UpdateMaxWidth();
            }
        }

        public void CollapseIfTextNull()
        {
            if (IsTextNull)
            {
                foreach (var children in from children in ImageTexts where children != null select children)
                {
                    ViewModel(children).ControlVisibility = Visibility.Collapsed;
                }
            }
        }

        private ImageTextViewModel ViewModel(ImageText children)
        {
            return children.DataContext as ImageTextViewModel;
        }
        private int ItemsCount
        {
            get { return ImageTexts.Count; }
        }

        public bool EnableImage
        {
            get { return ItemsCount > 1; }
        }
    }
}
