/*
 * Pushes and pops pages on the detail page's navigation when the main page is a MasterDetailPage
 * with a detail, else on the main page's. NavigateTo is deferred: each subscription builds a new
 * page and view model and pushes them.
 */
using System;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace BradaRio.Views
{
    // Page navigation: NavigateTo makes the page and its view model from the named arguments.
    public static class Nav
    {
        private static INavigation Navigation =>
            (Application.Current.MainPage as MasterDetailPage)?.Detail?.Navigation ?? Application.Current.MainPage.Navigation;

        public static IObservable<Unit> NavigateTo<TPage, TVm>(object arguments) where TPage : Page
        {
            return Observable.FromAsync(() =>
            {
                var page = (Page) Create(typeof(TPage), arguments);
                page.BindingContext = Create(typeof(TVm), arguments);
                return Navigation.PushAsync(page);
            });
        }

        public static Task GoBack() => Navigation.PopAsync();

        public static Task Push(Page page) => Navigation.PushAsync(page);

        private static object Create(Type type, object arguments)
        {
            // Matching is exact and case-sensitive: new { cowId = 5 } fills a parameter named
            // cowId, not one named CowId.
            var values = arguments.GetType().GetProperties().ToDictionary(p => p.Name, p => p.GetValue(arguments));
            // Takes the first constructor, public or not, whose parameters are all supplied or
            // defaulted; First throws when none qualifies.
            var ctor = type.GetConstructors(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                .First(c => c.GetParameters().All(p => values.ContainsKey(p.Name) || p.HasDefaultValue));
            return ctor.Invoke(ctor.GetParameters().Select(p => values.TryGetValue(p.Name, out var v) ? v : p.DefaultValue).ToArray());
        }
    }
}
