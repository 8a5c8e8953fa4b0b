/*
 * Backs the popup shown for a vehicle picked on the map, offering two actions on SelectedVehicle.
 * ViewTrack fetches the vehicle's last two days of history through DataFetcher, broadcasts it as
 * LocalizableObjectHistoryReceived and closes the popup. ViewHistory opens
 * ViewHistoryDateRangePopup so the user can choose the range. Both actions check and set the
 * shared IsBusy, so a tap while either one runs does nothing. Both also call ChangeCanExecute so
 * bound controls re-query their state.
 */
using System;
using BririTro.Models;
using Xamarin.Forms;
using Rg.Plugins.Popup.Services;
using BririTro.Messages;
using BririTro.Views;
using System.Threading.Tasks;

namespace BririTro.ViewModels
{
    public class LocalizableObjectMapPinPopupViewModel : BaseViewModel
    {
        /// <summary>
        /// ExecuteViewTrack reads _selectedVehicle.ServerId directly, so this must be set before
        /// that command runs.
        /// </summary>
        LocalizableObject _selectedVehicle;
        public LocalizableObject SelectedVehicle
        {
            get { return _selectedVehicle; }
            set { SetProperty(ref _selectedVehicle, value); }
        }

        Command viewTrackCommand;
        public Command ViewTrackCommand => viewTrackCommand 
            ?? (viewTrackCommand = new Command(async () => await ExecuteViewTrack()));

        Command viewHistoryCommand;
        public Command ViewHistoryCommand => viewHistoryCommand 
            ?? (viewHistoryCommand = new Command(async () => await ExecuteViewHistory()));

        async Task ExecuteViewHistory()
        {

            // This is the same busy guard as in ExecuteViewTrack, written as a wrapping if instead
            // of an early return.
            if (!IsBusy)

            { 

                IsBusy = true;
                ViewHistoryCommand.ChangeCanExecute();

                try
                {
                    try
                    {
                        // The date-range popup is given the vehicle, and a tap on its background
                        // closes it.
                        ViewHistoryDateRangePopup popup = new ViewHistoryDateRangePopup(SelectedVehicle);
                        popup.CloseWhenBackgroundIsClicked = true;
                        // PushAsync is queued on the UI thread and not awaited, so the following
                        // lines run without waiting for the popup to appear.
                        Xamarin.Forms.Device.BeginInvokeOnMainThread(async () => await PopupNavigation.Instance.PushAsync(popup, true).ConfigureAwait(false));

                        try
                        {
                            await PopupNavigation.Instance.PopAsync();
                        }
                        catch { }

                    }
                    catch (ServerResponseErrorException e)
                    {
                        await page.DisplayAlert("ViewHistory Error", e.Message, "Ok");
                    }

                }
                finally
                {
                    IsBusy = false;
                    ViewHistoryCommand.ChangeCanExecute();
                }
            }

        }

        async Task ExecuteViewTrack()
        {
            if (IsBusy)
                return;

            IsBusy = true;
            ViewTrackCommand.ChangeCanExecute();

            try
            {
                try
                {
                    // The window ends now in UTC and spans two days, so a call at 12:00 UTC asks
                    // for everything since 12:00 UTC two days earlier.
                    var dateTimeTo = DateTime.UtcNow;
                    var dateTimeFrom = dateTimeTo.AddDays(-2);
                    var result = await DataFetcher.GetLocalizableObjectHistory(App.AUTHENTICATION_URL, this._selectedVehicle.ServerId, dateTimeFrom, dateTimeTo);
                    // A failed result reports its Reason in an alert instead of throwing; a
                    // ServerResponseErrorException from the call is caught below and shown the
                    // same way.
                    if (result.Success)
                    {
                        MessagingCenterEx.Send(this, new LocalizableObjectHistoryReceived(result.Content));
                    }
                    else
                    {
                        await page.DisplayAlert("ViewTrace Error", result.Reason, "Ok");
                    }
                    try
                    {
                        // The popup is closed whether or not the request succeeded, after any
                        // error is shown; errors from closing are ignored.
                        await PopupNavigation.Instance.PopAsync();
                    }
                    catch { }


                }
                catch (ServerResponseErrorException e)
                {
                    await page.DisplayAlert("ViewTrace Error", e.Message, "Ok");
                }

            }
            finally
            {
                // The finally runs on every path, including exceptions other than
                // ServerResponseErrorException, so the busy guard is released.
                IsBusy = false;
                ViewTrackCommand.ChangeCanExecute();
            }

        }

    }

}
