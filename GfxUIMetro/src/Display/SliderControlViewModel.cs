/*
 * Backs a slider that picks one string from a list: SliderControlModel holds the items, and the
 * view model exposes the slider's value as an index into them. The two objects reference each
 * other. Replacing ItemsSrc makes the view model raise change notices for the values that depend
 * on the item count: the maximum, enablement and foreground color. Moving the slider runs
 * SelectionChangedCommand, which calls the SliderSelectionChanged delegate set by its owner.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using ServiceLibrary.MsgDispatcher;

namespace GfxUIMetro.Display
{
    public class SliderControlViewModel : BaseViewModel
    {
        private double sliderMinimum = 0;
        private double sliderValue;
        private string labelText;
        private Visibility controlVisibility;
        private TickPlacement tickPosition;
        /// <summary>
        /// Must be assigned before the command runs, since SelectionChanged calls it without a null
        /// check.
        /// </summary>
        public ModeListViewModel.SliderSelectionChangedDelegate SliderSelectionChanged;
        private GfxICommand selectionChangedCommand;
        private readonly SliderControlModel sliderControlModel;

        public double SliderMinimum
        {
            get { return sliderMinimum; }
            set
            {
                sliderMinimum = value;
                NotifyPropertyChanged("SliderMinimum");
            }
        }
        public TickPlacement TickPosition
        {
            get { return tickPosition; }
            set
            {
                tickPosition = value;
                NotifyPropertyChanged("TickPosition");
            }
        }

        public double SliderValue
        {
            get { return sliderValue; }
            set
            {
                sliderValue = value;
                var itemsCount = ItemsCount;
                // The value is stored even with no items, but no notice is raised then; ValueText
                // is notified only for in-range values, so with 3 items a value of 3 raises the
                // SliderValue notice alone.
                if (0 >= itemsCount) return;
                NotifyPropertyChanged("SliderValue");
                if (SliderValue < itemsCount)
                {
                    NotifyPropertyChanged("ValueText");
                }
            }
        }

        public string LabelText
        {
            get { return labelText; }
            set
            {
                labelText = value;
                // An empty label collapses the control; the value must not be null, since Equals
                // is called on it.
                ControlVisibility = labelText.Equals("") ? Visibility.Collapsed : Visibility.Visible;
                NotifyPropertyChanged("LabelText");
            }
        }

        public Visibility ControlVisibility
        {
            get { return controlVisibility; }
            set
            {
                if (value == controlVisibility) return;
                controlVisibility = value;
                NotifyPropertyChanged("ControlVisibility");
            }
        }

        public string ValueText
        {
            get
            {
                // A single space is returned when the value is outside the items, as with an empty
                // list.
                var reply = " ";
                if (0 <= SliderValue && (int)SliderValue < ItemsCount)
                {
                    reply = sliderControlModel.ItemsSrc[(int) SliderValue];
                }
                return reply;
            }
        }
        public bool EnableSlider
        {
            // Needs at least two items, matching the count test in SetForeground.
            get { return ItemsCount > 1; }
        }
        public ICommand SelectionChangedCommand
        {
            get
            {
                return selectionChangedCommand ??
                       (selectionChangedCommand =
                        new GfxICommand(p =>SelectionChanged()));
            }
        }

        public SliderControlViewModel()
        {
            // The model's constructor already calls NotifyItemDependents on this instance before
            // this field is assigned, so that method must not read the model.
            sliderControlModel = new SliderControlModel(this);
        }

        public double ItemsSrcMax
        {
            get
            {
                double reply = 0;
                // Reading the maximum also sets tick placement when items exist; four items give a
                // maximum of 3, and an empty list gives 0.
                if (ItemsCount > 0)
                {
                    TickPosition = TickPlacement.BottomRight;
                    reply = ItemsCount - 1;
                }
                return reply;
            }
        }
        private int ItemsCount
        {
            get { return sliderControlModel.ItemsSrc.Count; }
        }
        public SliderControlModel Model
        {
            get
            {
                return sliderControlModel;
            }
        }
        private void SelectionChanged()
        {
            SliderSelectionChanged();
        }

        /// <summary>
        /// Called by the ItemsSrc setter so bindings reread every value derived from the item
        /// count.
        /// </summary>
        public void NotifyItemDependents()
        {
            NotifyPropertyChanged("ItemsSrcMax");
            NotifyPropertyChanged("EnableSlider");
            NotifyPropertyChanged("SetForeground");
        }
        public Color SetForeground
        {
            get
            {
                var color = ItemsCount > 1
                            ? (Color) ColorConverter.ConvertFromString("#00396F")
                            : (Color) ColorConverter.ConvertFromString("#939598");
                return color;
            }
        }
    }

    public class SliderControlModel
    {
        private readonly SliderControlViewModel viewModel;
        private ObservableCollection<string> itemsSrc;

        public ObservableCollection<string> ItemsSrc
        {
            get { return itemsSrc; }
            set
            {
                itemsSrc = value;
                viewModel.NotifyItemDependents();
            }
        }
        public int SelectedIndex
        {
            // The slider value is a double and the cast truncates it, so 2.7 reads as index 2;
            // setting goes through SliderValue's notice rules.
            get { return (int)viewModel.SliderValue;}
            set { viewModel.SliderValue = value;}
        }

        public SliderControlModel(SliderControlViewModel sliderControlViewModel)
        {
            viewModel = sliderControlViewModel;
            ItemsSrc = new ObservableCollection<string>();
        }
    }
}
