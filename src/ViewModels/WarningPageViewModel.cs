/*
 * Presents the warnings list that App loads and forwards a tapped warning to other subscribers.
 * The constructor wires two listeners: one copies app's IsFetchingWarnings into IsBusy, the other
 * replaces Warnings and stamps LastUpdate whenever App sends WarningsLoaded. Selecting an item
 * sends a WarningSelected message.
 */
using BririTro.Messages;
using BririTro.Models;
using BririTro.Views;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace BririTro.ViewModels
{
    public class WarningPageViewModel : BaseViewModel
    {
        /// <summary>
        /// Holds DateTime.MinValue, not null, until the first WarningsLoaded message arrives.
        /// </summary>
        DateTime? _lastUpdate = DateTime.MinValue;
        private ObservableCollection<Warning> _warnings;
        private Command selectedCommand;

        public WarningPageViewModel()
        {
            app.PropertyChanged += (object o, PropertyChangedEventArgs e) =>
            {
                // Other property changes on app are ignored, so IsBusy tracks only the fetch flag.
                if (e.PropertyName == nameof(app.IsFetchingWarnings))
                    IsBusy = app.IsFetchingWarnings;
            };

            MessagingCenterEx.Subscribe<App, WarningsLoaded>(this, (App sender, WarningsLoaded args) =>
            {
                // Each load swaps in a whole new collection built from args.Warnings.
                Warnings = new ObservableCollection<Warning>(args.Warnings);
                // Records local time of receipt, not a time carried by the message.
                LastUpdate = DateTime.Now;
            });
        }

        private async Task ExecuteSelectedCommand(Warning selectedItem)
        {
            MessagingCenterEx.Send(this, new WarningSelected(selectedItem));
        }

        public ObservableCollection<Warning> Warnings
        {
            get => _warnings;
            set => SetProperty(ref _warnings, value);
        }

        public DateTime? LastUpdate
        {
            get => _lastUpdate;
            set => SetProperty(ref _lastUpdate, value);
        }

        /// <summary>
        /// Built on first access and cached, so bindings share one command instance.
        /// </summary>
        public Command SelectedCommand => selectedCommand ?? (selectedCommand = new Command<Warning>(async (Warning selectedItem) =>
        {
            await ExecuteSelectedCommand(selectedItem);
        }));
    }
}
