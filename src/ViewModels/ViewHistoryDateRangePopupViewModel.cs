/*
 * Backs the popup where the user picks a date and time range for a vehicle's history. Dates and
 * times are held in separate properties, and From and To join each date's day with its time.
 * ExecuteViewHistoryCommand converts that range to UTC and requests SelectedVehicle's history
 * through DataFetcher. On success it broadcasts LocalizableObjectHistoryReceived, and it closes
 * the popup either way.
 */
using System;
using BririTro.Models;
using Xamarin.Forms;
using Rg.Plugins.Popup.Services;
using BririTro.Messages;
using System.Threading.Tasks;

namespace BririTro.ViewModels
{
    public class ViewHistoryDateRangePopupViewModel : BaseViewModel
    {
        LocalizableObject _selectedVehicle;
        public LocalizableObject SelectedVehicle
        {
            get { return _selectedVehicle; }
            set { SetProperty(ref _selectedVehicle, value); }
        }

        DateTime fromDate;
        public DateTime FromDate 
        { 
            get { return fromDate; } 
            set { SetProperty(ref fromDate, value); }
        }

        DateTime toDate;
        public DateTime ToDate
        {
            get { return toDate; }
            set { SetProperty(ref toDate, value); }
        }

        TimeSpan fromTime;
        public TimeSpan FromTime
        {
            get { return fromTime; }
            set { SetProperty(ref fromTime, value); }
        }

        TimeSpan toTime;
        public TimeSpan ToTime
        {
            get { return toTime; }
            set { SetProperty(ref toTime, value); }
        }


        Command _viewHistoryCommand;
        /// <summary>
        /// canExecute returns !IsBusy, and the final lambda selects IsBusy from this view model.
        /// </summary>
        public Command ViewHistoryCommand => _viewHistoryCommand 
            ?? (_viewHistoryCommand = new MyDelegateCommand<ViewHistoryDateRangePopupViewModel>(this,
                    onExecute: async () => await this.ExecuteViewHistoryCommand(),
                    canExecute: () => !IsBusy,
                    p => new { p.IsBusy }
                   ));

        /// <summary>
        /// Only FromDate's calendar day is used, and FromTime replaces its time of day. A FromDate
        /// of 06:30 plus a FromTime of 08:15 gives 08:15 on that day.
        /// </summary>
        public DateTime From { get => this.FromDate.Date + this.FromTime; }
        public DateTime To { get => this.ToDate.Date + this.ToTime; }

        public ViewHistoryDateRangePopupViewModel()
        {
            // The defaults cover the last four hours in local time. At 10:30, FromDate and
            // FromTime become 06:30 the same day. At 02:00 they become 22:00 the previous day,
            // since AddHours crosses midnight.
            ToDate = DateTime.Now;
            ToTime = ToDate.TimeOfDay;
            FromDate = toDate.AddHours(-4);
            FromTime = fromDate.TimeOfDay;
        }

        async Task ExecuteViewHistoryCommand()
        {
            // ToUniversalTime treats the combined values as local time, so the server gets a UTC
            // range like the one ExecuteViewTrack sends. SelectedVehicle must already be set,
            // because its ServerId is read directly.
            var result = await DataFetcher.GetLocalizableObjectHistory(App.AUTHENTICATION_URL, this._selectedVehicle.ServerId, this.From.ToUniversalTime(), this.To.ToUniversalTime());

            if (result.Success)
            {
                // A failed result sends nothing and shows its reason; the popup is closed either
                // way.
                MessagingCenterEx.Send(this, new LocalizableObjectHistoryReceived(result.Content));
            }
            else
            {
                await page.DisplayAlert("ViewHistory Error", result.Reason, "Ok");
            }
            try
            {
                await PopupNavigation.Instance.PopAsync();
            }
            catch { }


        }
    }

}
