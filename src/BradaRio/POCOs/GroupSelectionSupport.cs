/*
 * LocalizationResources loads every string of a resource table for the current UI culture on a
 * background scheduler and emits it once as a dictionary. UserResources and ApplicationResources
 * each choose the table. RealLocalizationService merges two such dictionaries and registers itself
 * in Splat. CowSelectionPage lists the animals of the group held in the static AppContext.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reactive.Linq;
using System.Resources;
using BradaRio.Models;
using BradaRio.POCOs;
using Splat;
using Xamarin.Forms;

// The types GroupSelectionPage uses: the farm whose groups it lists, the current farm and group, and the translations it loads.
namespace BradaRio.POCOs
{
    public class FarmModel
    {
        public IList<GroupModel> Groups { get; set; } = new List<GroupModel>();
    }

    public class StorageProviderFactory
    {
    }
}

namespace BradaRio
{
    public static class AppContext
    {
        public static FarmModel CurrentFarm { get; set; }

        /// <summary>
        /// Static and shared by all pages. CowSelectionPage reads it only in its constructor, so it
        /// must be set before that page is created.
        /// </summary>
        public static GroupModel CurrentGroup { get; set; }
    }
}

namespace BradaRio.Resources
{
    // The strings of a resource table in the current UI language, as a dictionary.
    public abstract class LocalizationResources
    {
        private readonly ResourceManager _resources;

        protected LocalizationResources(ResourceManager resources) => _resources = resources;

        /// <summary>
        /// Observable.Start runs the lookup on the default scheduler and emits a single value. With
        /// createIfNotExists and tryParents true, GetResourceSet loads the table and may fall back
        /// to a parent culture. A null set gives an empty dictionary, and non-string entries map to
        /// null.
        /// </summary>
        public IObservable<IDictionary<string, string>> GetLocalization() => Observable.Start(() =>
            (IDictionary<string, string>)(_resources.GetResourceSet(CultureInfo.CurrentUICulture, true, true)?.Cast<DictionaryEntry>()
                .ToDictionary(e => (string)e.Key, e => e.Value as string) ?? new Dictionary<string, string>()));
    }

    public class UserResources : LocalizationResources
    {
        public UserResources(StorageProviderFactory storage, Views.RealProvisioningService provisioning)
            : base(Translations.Translations.ResourceManager)
        {
        }
    }

    public class ApplicationResources : LocalizationResources
    {
        public ApplicationResources(StorageProviderFactory storage, Views.RealProvisioningService provisioning)
            : base(Translations.AppResources.ResourceManager)
        {
        }
    }
}

namespace BradaRio.Views
{
    public class RealProvisioningService
    {
    }

    public class UserDialogsWrapper
    {
    }

    public class ErrorWins
    {
        public static ErrorWins Instance { get; } = new ErrorWins();
    }

    // The loaded translations; registered so that others can look strings up.
    public class RealLocalizationService
    {
        public RealLocalizationService(UserDialogsWrapper dialogs, IDictionary<string, string> translations, IDictionary<string, string> growlTranslations, ErrorWins errors)
        {
            // Keys in translations win: growl entries are added only for keys not already present,
            // so ToDictionary never meets a duplicate. For example a key present in both keeps the
            // first dictionary's text.
            Translations = translations.Concat(growlTranslations.Where(t => !translations.ContainsKey(t.Key))).ToDictionary(t => t.Key, t => t.Value);
            // Registered as a constant during construction, so Splat resolves the most recently
            // built instance.
            Locator.CurrentMutable.RegisterConstant(this);
        }

        public IDictionary<string, string> Translations { get; }
    }

    public static class ConditionalExtensions
    {
        /// <summary>
        /// Evaluates the condition once and then runs only the chosen branch. For example
        /// 5.IfThen(x =&gt; x &gt; 3, x =&gt; "big", x =&gt; "small") gives big.
        /// </summary>
        public static TResult IfThen<T, TResult>(this T value, Func<T, bool> condition, Func<T, TResult> then, Func<T, TResult> otherwise) =>
            condition(value) ? then(value) : otherwise(value);
    }

    // The animals of the current group.
    public class CowSelectionPage : ContentPage
    {
        public CowSelectionPage()
        {
            // With no current group, both reads give null, leaving an untitled, empty list.
            Title = AppContext.CurrentGroup?.GroupLabel;
            Content = new ListView { ItemsSource = AppContext.CurrentGroup?.Animals };
        }
    }
}
