/*
 * Runs a ZXing scanner view that reads QR and Data Matrix codes and passes decoded results to the
 * page's view model. Scanning starts when the page appears and stops when it disappears, and a
 * SCANNING_RETRY message restarts it while the page is shown. IsAnalyzing acts as a gate, so one
 * result is handed on per start.
 */
using SOLVATIA.Mobile.Services;
using SOLVATIA.Mobile.ViewModels.PeriodicTasks;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZXing;
using ZXing.Mobile;

namespace SOLVATIA.Mobile.Views.PeriodicTasks
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ScanningPage : ContentPage
    {
        public ScanningPage()
        {
            InitializeComponent();

            Scanner.OnScanResult += OnScanned;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            StartScanning();

            MessagingService.Instance.Subscribe(MessageConstants.SCANNING_RETRY, (t) => StartScanning());
        }

        protected override void OnDisappearing()
        {
            StopScanning();

            MessagingService.Instance.Unsubscribe(MessageConstants.SCANNING_RETRY);

            base.OnDisappearing();
        }

        private void OnScannerSizeChanged(object sender, EventArgs args)
        {
            double side = Scanner.Width;
            // Keeps the scanner square: a width of 300 gives a height request of 300.
            Scanner.HeightRequest = side;
        }

        private void OnResetFocus(object sender, EventArgs args)
        {
            // Stops and restarts the camera, keeping the options already set.
            StopScanning();

            Scanner.IsScanning = true;
            Scanner.IsAnalyzing = true;
        }

        private void OnScanned(Result result)
        {
            // The view model command runs on the main thread.
            Device.BeginInvokeOnMainThread(() => ProcessResult(result));
        }

        private void ProcessResult(Result result)
        {
            // Drops results that arrive after the gate closed, such as a second decode queued
            // before the first was handled.
            if (!Scanner.IsAnalyzing)
            {
                return;
            }

            // Closes the gate before running the command. Only StartScanning or OnResetFocus opens
            // it again.
            Scanner.IsAnalyzing = false;
            (BindingContext as ScanningPageViewModel)?.OnBarcodeScannedCommand.Execute(result);
            Scanner.Result = null;
        }

        private void StartScanning()
        {
            var defaultOptions = MobileBarcodeScanningOptions.Default;
            defaultOptions.PossibleFormats = new List<BarcodeFormat>() { BarcodeFormat.DATA_MATRIX, BarcodeFormat.QR_CODE };

            Scanner.Options = defaultOptions;
            Scanner.IsScanning = true;

            Scanner.IsAnalyzing = true;
        }

        private void StopScanning()
        {
            Scanner.IsAnalyzing = false;
            Scanner.IsScanning = false;
        }
    }
}
