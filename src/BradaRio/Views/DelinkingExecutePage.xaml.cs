/*
 * Confirmation page for delinking a cow: Agree runs the view model's DelinkCow command, Cancel
 * goes back one page, and the ok-save element's selection signal goes back two pages. Dispose only
 * raises Disposed for IDisposedCallback listeners.
 */
using System;
using System.Reactive;
using BradaRio.Utilities;
using BradaRio.ViewModels;
using ReactiveUI;
using Xamarin.Forms.Xaml;

namespace BradaRio.Views
{
    public partial class DelinkingExecutePage : IDisposable, IDisposedCallback
    {
        public event EventHandler Disposed;

        public DelinkingExecutePage(DelinkingExecuteViewModel viewModel)
        {
            BindingContext = viewModel;
            InitializeComponent();

            BtnAgree.Clicked += BtnAgree_OnClicked;
            BtnCancel.Clicked += BtnCancel_OnClicked;

            // Two GoBack calls leave both this page and the page that pushed it.
            DelinkingExecuteVmOkSave.SelectedObservable.Subscribe(_ =>
            {
                Nav.GoBack();
                Nav.GoBack();
            });
        }

        private void BtnAgree_OnClicked(object sender, EventArgs e)
        {
            var viewModel = (DelinkingExecuteViewModel) BindingContext;
            viewModel.DelinkCow.Execute().Subscribe(_ => { }, _ => { }); // errors arrive through ThrownExceptions
        }

        private void BtnCancel_OnClicked(object sender, EventArgs e)
        {
            Nav.GoBack();
        }

        public void Dispose()
        {
            Disposed?.Invoke(this, EventArgs.Empty);
        }
    }
}
