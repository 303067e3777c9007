/*
 * An on-screen keypad grid. Each key appends its label to Text, copies the result into a private
 * Entry and raises TextChanged; the undo key drops the last character and the hide key hides the
 * grid.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BradaRio.Views
{
    public partial class HexadecimalKeyboard : Grid
    {
        public event EventHandler TextChanged;
        public string Text { get; set; }
        private readonly Entry _entry = new Entry();
        public HexadecimalKeyboard()
        {
            InitializeComponent();
        }

        void HexKey_OnClicked(object sender, EventArgs e)
        {
            SetText(Text + ((Button)sender).Text);
        }

        void Undo_OnClicked(object sender, EventArgs e)
        {
            if (!string.IsNullOrEmpty(Text))
            {
                // Guarded so that undo on empty Text does nothing; for example, "3F" becomes "3".
                SetText(Text.Substring(0, Text.Length - 1));
            }
        }

        void HideKeyboard_OnClicked(object sender, EventArgs e)
        {
            IsVisible = false;
        }

        // The entry the keys type into.
        public Entry GetEntry() => _entry;

        // Another input (the scanner's entry) took the focus: the keyboard steps aside.
        public void StopScanner() => IsVisible = false;

        /// <summary>
        /// Removes every TextChanged subscriber at once.
        /// </summary>
        public void Dispose() => TextChanged = null;

        private void SetText(string text)
        {
            // Updates the Entry before listeners are told, so both already hold the new text.
            Text = _entry.Text = text;
            TextChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
