using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BradaRio.Views
{
    public partial class HexadecimalKeyboard : Grid
    {
        public event EventHandler TextChanged;
        public string Text { get; set; }
        public HexadecimalKeyboard()
        {
            InitializeComponent();
        }

        void HexKey_OnClicked(object sender, EventArgs e)
        {
        }

        void Undo_OnClicked(object sender, EventArgs e)
        {
        }

        void HideKeyboard_OnClicked(object sender, EventArgs e)
        {
        }
    }
}
