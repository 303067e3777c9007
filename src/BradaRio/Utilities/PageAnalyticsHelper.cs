/*
 * Times the stages of showing a page and sends them as one App Center event named after the page.
 * The expected order is StartViewModelConstructor, FinishedViewModelConstructor,
 * FinishedConstructor, optionally DataReady, then FinishedAppearing or FinishedDisappearing
 * through LogExit. LogEnterRelativeTime together with LogAppearing is another way to set the view
 * creation time and start the watching time. Each Finished step reads a stopwatch that the step
 * before it created, so calling the steps out of order hits a null stopwatch.
 */
using System;
using System.Diagnostics;

namespace BradaRio.Utilities
{
    public class PageAnalyticsHelper
    {
        private string _pageName;

        private Stopwatch _viewModelStopwatch;
        private Stopwatch _pageStopwatch;
        private Stopwatch _pageWatchingStopwatch;

        private long _constructorTime;
        private long _viewCreationTime;
        private long _dataReadyTime;

        private int _dataNumItems;

        public PageAnalyticsHelper(string pageName)
        {
            _pageName = pageName;
        }

        /// <summary>
        /// Started once, when the type is first used, and shared by all instances; its readings are
        /// milliseconds since then.
        /// </summary>
        private static readonly Stopwatch Clock = Stopwatch.StartNew();

        public long LogEnterRelativeTime => Clock.ElapsedMilliseconds;

        public PageAnalyticsHelper(Type pageType, Type viewModelType) : this($"{pageType.Name} ({viewModelType.Name})")
        {
        }

        public void LogAppearing(long enterRelativeTime)
        {
            // Example: entering at 1200 ms and appearing at 1450 ms gives a view creation time of
            // 250 ms.
            _viewCreationTime = LogEnterRelativeTime - enterRelativeTime;
            _pageWatchingStopwatch = Stopwatch.StartNew();
        }

        public void LogExit() => FinishedDisappearing();
        
        public void StartViewModelConstructor()
        {
            _viewModelStopwatch = Stopwatch.StartNew();
        }
        
        public void FinishedViewModelConstructor()
        {
            _constructorTime = _viewModelStopwatch.ElapsedMilliseconds;
            
            _pageStopwatch = Stopwatch.StartNew();
        }
        
        public void FinishedConstructor()
        {
            // Overwrites any value LogAppearing set.
            _viewCreationTime = _pageStopwatch.ElapsedMilliseconds;
            
            _pageWatchingStopwatch = Stopwatch.StartNew();
        }
        
        public void FinishedAppearing(bool withoutDataReady = false)
        {
            _pageWatchingStopwatch.Stop();

            // Sends the event only when the caller says no DataReady will follow; otherwise the
            // event is left to FinishedDisappearing.
            if (withoutDataReady)
            {
                App.AppCenter.TrackEvent(_pageName, new System.Collections.Generic.Dictionary<string, string>
                {
                    { "ViewModelCreationTime", $"{_constructorTime} in ms" },
                    { "ViewCreationTime", $"{_viewCreationTime} in ms" },
                    { "PageCreationTime", $"{_constructorTime + _viewCreationTime} in ms" },
                    { "ViewWatchingTime", $"{_pageWatchingStopwatch.ElapsedMilliseconds} in ms" },
                });
            }
        }
        
        public void DataReady(int numItems)
        {
            // Time since FinishedConstructor or LogAppearing started the watching stopwatch, or
            // its frozen value once it has been stopped.
            _dataReadyTime = _pageWatchingStopwatch.ElapsedMilliseconds;
            _dataNumItems = numItems;
        }

        public void FinishedDisappearing()
        {
            // Tolerates a page that never started the watching stopwatch; its entry then reads "
            // in ms" with no number.
            if (_pageWatchingStopwatch != null && _pageWatchingStopwatch.IsRunning)
            {
                _pageWatchingStopwatch.Stop();
            }
            
            // PageCreationTime is the sum of the two times; for example, 120 ms plus 250 ms gives
            // 370 ms.
            App.AppCenter.TrackEvent(_pageName, new System.Collections.Generic.Dictionary<string, string>
            {
                { "ViewModelCreationTime", $"{_constructorTime} in ms" },
                { "ViewCreationTime", $"{_viewCreationTime} in ms" },
                { "PageCreationTime", $"{_constructorTime + _viewCreationTime} in ms" },
                { "DataReadyTime", $"{_dataReadyTime} in ms" },
                { "ViewWatchingTime", $"{_pageWatchingStopwatch?.ElapsedMilliseconds} in ms" },
                { "AmountData", $"{_dataNumItems}" }
            });
        }
    }
}
