/*
 * Gives typed access to English UI texts from the Strings resource: menu titles, the logout alert
 * and yes/no words. Each property looks up its key on every read, so the current UI culture at
 * read time decides the language. nameof keeps the key identical to the property name. A key
 * missing from the resource gives null rather than an exception.
 */
using System.Resources;

namespace BradaRio
{
    // Strongly typed access to Strings.resx (English).
    public static class Strings
    {
        /// <summary>
        /// The base name is the type's full name, so the embedded resource has to be named after
        /// this class in this assembly. TranslationExtension.Translate also searches this manager,
        /// third in its order.
        /// </summary>
        public static ResourceManager ResourceManager { get; } = new ResourceManager(typeof(Strings).FullName, typeof(Strings).Assembly);

        /// <summary>
        /// Renaming any of these properties changes the key it asks for, so the resx entry has to
        /// be renamed with it.
        /// </summary>
        public static string Label_Menu_FindMyCow_Title => ResourceManager.GetString(nameof(Label_Menu_FindMyCow_Title));
        public static string Label_Menu_DeviceList_Title => ResourceManager.GetString(nameof(Label_Menu_DeviceList_Title));
        public static string Label_Menu_DelinkingList_Title => ResourceManager.GetString(nameof(Label_Menu_DelinkingList_Title));
        public static string Label_Menu_LinkingList_Title => ResourceManager.GetString(nameof(Label_Menu_LinkingList_Title));
        public static string Label_Menu_Group_Nutrition_List => ResourceManager.GetString(nameof(Label_Menu_Group_Nutrition_List));
        public static string Label_Menu_Settings_Title => ResourceManager.GetString(nameof(Label_Menu_Settings_Title));
        public static string Label_Menu_About_Title => ResourceManager.GetString(nameof(Label_Menu_About_Title));
        public static string Label_Menu_Input_Title => ResourceManager.GetString(nameof(Label_Menu_Input_Title));
        public static string Label_Menu_BehaviourAroundEvent_Title => ResourceManager.GetString(nameof(Label_Menu_BehaviourAroundEvent_Title));
        public static string Label_Menu_SwitchCompany_Title => ResourceManager.GetString(nameof(Label_Menu_SwitchCompany_Title));
        public static string Label_Menu_Logout_Title => ResourceManager.GetString(nameof(Label_Menu_Logout_Title));
        /// <summary>
        /// The logout alert reads its title and text from these two keys.
        /// </summary>
        public static string Alert_Logout_Title => ResourceManager.GetString(nameof(Alert_Logout_Title));
        public static string Alert_Logout_Description => ResourceManager.GetString(nameof(Alert_Logout_Description));
        public static string Word_Yes => ResourceManager.GetString(nameof(Word_Yes));
        public static string Word_No => ResourceManager.GetString(nameof(Word_No));
    }
}
