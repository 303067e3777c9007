/*
 * Declares the app's HTTP API as a Refit interface, and Refit generates the client from it. Each
 * method becomes a request with the verb and route named in its attribute. The interface-level
 * Api-Version: 1 header goes on every call, except where a method lists Api-Version: 2, which then
 * replaces it. Each method also sends an Authorization header carrying only the Bearer scheme, so
 * the token itself is not in these attributes. Arguments that fill a {placeholder} go into the
 * path, and on GET calls the rest become query-string parameters. Results are deserialised into
 * the named models, and a non-success status surfaces as a Refit ApiException.
 */
using Refit;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using BradaRio.Core.Models;
using BradaRio.Models;

namespace BradaRio.Services
{
    [Localizable(false)]
    [Headers("Api-Version: 1")]
    public partial interface IIBradaRioService
    {
        [Get("/private/companies")]
        [Headers("Authorization: Bearer")]
        Task<CompaniesListModel> GetCompanies();

        /// <summary>
        /// Page and pagesize are not in the route, so they are sent as query parameters; for
        /// example, page 2 and pagesize 50 give /private/animals?page=2&amp;pagesize=50.
        /// </summary>
        [Headers("Authorization: Bearer")]
        [Get("/private/animals")]
        Task<AnimalPageModel> GetAnimalPage(int page, int pagesize);

        /// <summary>
        /// Uses the same route as the overload below but adds filter as a further query parameter,
        /// so the caller picks the overload by whether it narrows the list.
        /// </summary>
        [Headers("Authorization: Bearer")]
        [Get("/private/animals/linked")]
        Task<LinkedAnimalsPageModel> GetLinkedAnimalPage(string filter, int page, int pagesize);

        [Headers("Authorization: Bearer")]
        [Get("/private/animals/linked")]
        Task<LinkedAnimalsPageModel> GetLinkedAnimalPage(int page, int pagesize);

        /// <summary>
        /// Uses the same route as GetAnimalPage with modifiedSince added to the query; the alias
        /// equals the parameter name, and the date text goes out exactly as the caller formatted
        /// it.
        /// </summary>
        [Get("/private/animals")]
        [Headers("Authorization: Bearer")]
        Task<AnimalPageModel> GetModifiedAnimalPage(int page, int pagesize, [AliasAs("modifiedSince")] string modifiedSince);

        [Get("/private/security")]
        [Headers("Authorization: Bearer", "Api-Version: 2")]
        Task<SecurityPageModel> GetSecurity();

        [Get("/private/alerts")]
        [Headers("Authorization: Bearer", "Api-Version: 1")]
        Task<AlertPageModel> GetAlertPage(int page, int pagesize);

        /// <summary>
        /// Sends the same request as GetAlertPage, but Refit returns the response body as an
        /// unparsed string instead of an AlertPageModel.
        /// </summary>
        [Get("/private/alerts")]
        [Headers("Authorization: Bearer", "Api-Version: 1")]
        Task<string> GetAlertPageRaw(int page, int pagesize);

        [Get("/private/systemstatus")]
        [Headers("Authorization: Bearer")]
        Task<DevicePageModel> GetSystemStatusPage(int page, int pagesize);

        [Get("/private/systemstatus")]
        [Headers("Authorization: Bearer")]
        Task<DevicePageModel> GetModifiedSystemStatusPage(int page, int pagesize, [AliasAs("modifiedSince")] string modifiedSince);

        /// <summary>
        /// AliasAs binds animalId to the {id} placeholder, while the start and end date strings
        /// stay query parameters; this call asks for version 2.
        /// </summary>
        [Get("/private/animals/{id}/behaviour/activity")]
        [Headers("Authorization: Bearer", "Api-Version: 2")]
        Task<ActivityV2PageModel> GetAnimalActivity([AliasAs("id")] int animalId, string startDate, string endDate);

        [Get("/private/animals/{id}/temperatures")]
        [Headers("Authorization: Bearer")]
        Task<TemperaturePageModel> GetAnimalTemperature([AliasAs("id")] int animalId, string startDate, string endDate);

        /// <summary>
        /// Unlike most routes here, this one and /groups have no /private prefix.
        /// </summary>
        [Get("/animals/{id}")]
        [Headers("Authorization: Bearer")]
        Task<AnimalModel> GetAnimal([AliasAs("id")] int animalId);

        [Headers("Authorization: Bearer")]
        [Get("/private/animals/{id}/behaviour/day")]
        Task<BehaviourPageModel> GetAnimalBehaviour([AliasAs("id")] int animalId, string startDate, string endDate);

        [Headers("Authorization: Bearer")]
        [Get("/private/animals/{id}/behaviour/hour")]
        Task<BehaviourPageModel> GetAnimalBehaviourByHour([AliasAs("id")] int animalId, string startDate, string endDate);

        /// <summary>
        /// Both the animal id and the MAC address text are put into the path, which Refit
        /// URL-encodes.
        /// </summary>
        [Post("/private/animals/{id}/linking/{macAddress}")]
        [Headers("Authorization: Bearer")]
        Task<AnimalModel> LinkCowToSensor([AliasAs("id")] int animalId, string macAddress);

        [Post("/private/animals/{id}/delinking")]
        [Headers("Authorization: Bearer")]
        Task<AnimalModel> DelinkCow([AliasAs("id")] int animalId);

        [Headers("Authorization: Bearer")]
        [Get("/private/notificationsettings")]
        Task<List<NotificationSettingsDto>> GetNotificationSettings();

        [Headers("Authorization: Bearer")]
        [Post("/private/notificationsettings")]
        Task<NotificationSettingsDto> PostNotificationSettings(NotificationSettingsDto body);

        /// <summary>
        /// Replaces the settings stored under installationId and returns no value, so the caller
        /// learns of a failure only through the exception.
        /// </summary>
        [Headers("Authorization: Bearer")]
        [Put("/private/notificationsettings/{installationId}")]
        Task PutNotificationSettings([AliasAs("installationId")]string installationId, NotificationSettingsDto body);

        [Headers("Authorization: Bearer")]
        [Delete("/private/notificationsettings/{installationId}")]
        Task DeleteNotificationSettings([AliasAs("installationId")]string installationId);

        /// <summary>
        /// Takes a long group id; the hour and day variants share their parameters and differ only
        /// in the last route segment.
        /// </summary>
        [Get("/private/nutrition/groupOverview/{groupId}/hour")]
        [Headers("Authorization: Bearer")]
        Task<NutritionPageModel> GetNutritionByHour([AliasAs("groupId")] long groupId, string startDate, string endDate);

        [Get("/private/nutrition/groupOverview/{groupId}/day")]
        [Headers("Authorization: Bearer")]
        Task<NutritionPageModel> GetNutritionByDay([AliasAs("groupId")] long groupId, string startDate, string endDate);

        [Get("/private/groups/{groupId}/events")]
        [Headers("Authorization: Bearer")]
        Task<GroupEventsPageModel> GetGroupEvents([AliasAs("groupId")] long groupId, string startDate, string endDate);

        [Headers("Authorization: Bearer")]
        [Get("/private/animals/{animalId}/events")]
        Task<CowEventsPageModel> GetAnimalEvents([AliasAs("animalId")] long animalId, string startDate, string endDate);

        [Headers("Authorization: Bearer")]
        [Get("/private/animals/{animalId}/groupEvents")]
        Task<GroupEventsPageModel> GetAnimalGroupEvents([AliasAs("animalId")] long animalId, string startDate, string endDate);

        [Headers("Authorization: Bearer")]
        [Get("/private/nutrition/behaviorAroundEvent/{eventName}")]
        Task<BehaviorAroundEventPageModel> GetBehaviorAroundEvent([AliasAs("eventName")] string eventName, string startDate, string endDate);

        [Headers("Authorization: Bearer")]
        [Get("/private/groups")]
        Task<List<GroupModel>> GetGroups();

        [Get("/groups")]
        [Headers("Authorization: Bearer")]
        Task<PhysicalGroupPageModel> GetPhysicalGroups();

        [Get("/private/settings")]
        [Headers("Authorization: Bearer")]
        Task<SettingsPageModel> GetSettings();

        /// <summary>
        /// Both bounds are free-form strings sent as query parameters, formatted by the caller.
        /// </summary>
        [Get("/private/fmc/commands/betweenDates")]
        [Headers("Authorization: Bearer")]
        Task<IList<FmcCommandModel>> GetFindMyCowCommandsBetweenDates(string activeAfter, string activeBefore);

        /// <summary>
        /// Returns no value; awaiting it only waits for the server's status.
        /// </summary>
        [Post("/private/fmc/commands")]
        [Headers("Authorization: Bearer")]
        Task PostNewFindMyCowCommands(IList<FmcNewCommandModel> newCommands);

        [Post("/private/fmc/actionlog")]
        [Headers("Authorization: Bearer")]
        Task PostNewFindMyCowCommandEvents(IList<FmcCommandActionLogModel> events);

        [Post("/private/fmc/reasons")]
        [Headers("Authorization: Bearer")]
        Task<FmcReasonDto> CreateFindMyCowCommandReason(string reason);

        [Headers("Authorization: Bearer")]
        [Get("/private/fmc/reasons")]
        Task<IList<FmcReasonDto>> GetFindMyCowCommandReasons();

        [Delete("/private/fmc/reasons/{id}")]
        [Headers("Authorization: Bearer")]
        Task DeleteFindMyCowCommandReason([AliasAs("id")]long id);

        /// <summary>
        /// The two overloads share a route, and the second adds filter to the query alongside page
        /// and pagesize.
        /// </summary>
        [Headers("Authorization: Bearer")]
        [Get("/private/devices/linkable")]
        Task<LinkableDevicesDto> GetLinkableDevicesPage(int page, int pagesize);

        [Get("/private/devices/linkable")]
        [Headers("Authorization: Bearer")]
        Task<LinkableDevicesDto> GetLinkableDevicesPage(string filter, int page, int pagesize);
    }
}
