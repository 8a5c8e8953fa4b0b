/*
 * A ListView behaviour that scrolls the list to make each newly selected item visible, subscribing
 * on attach and unsubscribing on detach so a detached list keeps no handler.
 */
using System;
using System.Linq;
using Xamarin.Forms;

namespace BririTro.Behaviours
{
    public class SelectedItem : Behavior<ListView>
    {
        protected override void OnAttachedTo(ListView bindable)
        {
            bindable.ItemSelected += HandleItemSelected;
        }

        protected override void OnDetachingFrom(ListView bindable)
        {
            bindable.ItemSelected -= HandleItemSelected;
        }

        void HandleItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            var listView = (ListView)sender;
            // Deselection (null) and items absent from the current ItemsSource are skipped; any
            // exception ScrollTo throws is caught and dropped.
            if (e.SelectedItem != null && listView.ItemsSource.Cast<object>().Contains(e.SelectedItem))
            {
                try
                {
                    listView.ScrollTo(e.SelectedItem, ScrollToPosition.MakeVisible, true);
                }
                catch(Exception ex)
                {
                }
            }
        }
    }
}
