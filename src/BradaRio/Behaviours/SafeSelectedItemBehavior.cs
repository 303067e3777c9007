/*
 * Declares a Xamarin.Forms behaviour that can be attached to a Picker. Its static setter, its
 * attach and detach overrides and all of its event handlers have empty bodies, so attaching it
 * adds nothing to the Picker's own behaviour.
 */
using System;
using BradaRio.Models;
using BradaRio.ViewModels;
using System.ComponentModel;
using System.Collections.Specialized;
using BradaRio.CustomControls;
using Splat;
using ReactiveUI;

namespace BradaRio.Behaviours
{
    /// <summary>
    /// Because it is typed to Picker, Xamarin.Forms refuses to attach it to anything other than a
    /// Picker or a subclass of Picker.
    /// </summary>
    public class SafeSelectedItemBehavior : Xamarin.Forms.Behavior<Xamarin.Forms.Picker>
    {
        public static void SetSafeSelectedItem(Xamarin.Forms.BindableObject view, object value)
        {
        }

        protected override void OnDetachingFrom( Xamarin.Forms.Picker bindable)
        {
        }

        protected override void OnAttachedTo( Xamarin.Forms.Picker bindable)
        {
        }

        void _Picker_SelectedIndexChanged(object sender, EventArgs e)
        {
        }

        void Picker_BindingContextChanged(object sender, EventArgs e)
        {
        }

        void Bindable_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
        }

        void NotifyCollectionChanged_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
        }

        void AttachINotifyCollectionChangedHandler()
        {
        }

        void Refresh()
        {
        }
    }
}
