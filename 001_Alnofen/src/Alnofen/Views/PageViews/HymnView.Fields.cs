/*
 * Declares private fields for HymnView's controls: the header labels, the love button, the verse
 * list and its arrows, the save-to-group frame with its group list and name entry, a banner ad and
 * a sheet behaviour. Reference fields stay null until something assigns them, so any code that
 * reads them must run after that assignment.
 */
using Alnofen.Controls;
using DIPS.Xamarin.UI.Controls.Sheet;
using Xamarin.Forms;

namespace Alnofen.Views.PageViews
{
    // The elements that InitializeComponent (HymnView.InitializeComponent.cs) builds, as the generated partial would declare them.
    public partial class HymnView
    {
        private ImageButton BackBtnn;
        private Label songNum;
        private Label HymnTitle;
        private Label Author;
        private ImageButton LoveButton;
        private Label LoveLabel;
        private ListView SongView;
        private ImageButton LeftButtn;
        private ImageButton RightButton;
        private Frame FrameSaveHymn;
        private ListView Thelist;
        private Button AddGroupButton;
        private Frame FrameGroupAdder;
        private Entry GroupNameEntry;
        private Button Cancelbutton;
        private Button SaveBttn;
        private AdBanner BannerAd;
        private SheetBehavior SheetController;
    }
}
