using System.Runtime.CompilerServices;

namespace rad.ReplyAssistant.Core.Localization
{
    /// <summary>
    /// Texts of the string table for the mail-merge import (spreadsheet column headers and
    /// values), as properties named like their keys.
    /// </summary>
    public static class LRM
    {
        public static string ColumnFirstNameHeader { get { return Get(); } }

        public static string ColumnLastNameHeader { get { return Get(); } }

        public static string ColumnEmailHeader { get { return Get(); } }

        public static string ColumnFormalGreetingOverrideHeader { get { return Get(); } }

        public static string ColumnGenderHeader { get { return Get(); } }

        public static string ColumnLanguageCodeHeader { get { return Get(); } }

        public static string ColumnLanguageNameHeader { get { return Get(); } }

        public static string ColumnJobTitleBorA { get { return Get(); } }

        public static string ColumnDepartmentBorA { get { return Get(); } }

        public static string ColumnCompanyNameBorA { get { return Get(); } }

        public static string ColumnBusinessPhoneBorA { get { return Get(); } }

        public static string ColumnMobilePhoneBorA { get { return Get(); } }

        public static string ColumnWebPageBorA { get { return Get(); } }

        public static string ColumnWorkAddressCityBorA { get { return Get(); } }

        public static string ColumnWorkAddressCountryBorA { get { return Get(); } }

        public static string ColumnWorkAddressPoBoxBorA { get { return Get(); } }

        public static string ColumnWorkAddressPostalCodeBorA { get { return Get(); } }

        public static string ColumnWorkAddressStateBorA { get { return Get(); } }

        public static string ColumnWorkAddressStreetBorA { get { return Get(); } }

        public static string ColumnHomeAddressCityBorA { get { return Get(); } }

        public static string ColumnHomeAddressCountryBorA { get { return Get(); } }

        public static string ColumnHomeAddressPoBoxBorA { get { return Get(); } }

        public static string ColumnHomeAddressPostalCodeBorA { get { return Get(); } }

        public static string ColumnHomeAddressStateBorA { get { return Get(); } }

        public static string ColumnHomeAddressStreetBorA { get { return Get(); } }

        public static string GenderValueMaleHe { get { return Get(); } }

        public static string GenderValueFemaleShe { get { return Get(); } }

        public static string AddressRecipientFromFrequentContactList { get { return Get(); } }

        /// <summary>
        /// The text of the key named like the calling property, in the current culture, else the
        /// fallback culture, else the key.
        /// </summary>
        private static string Get([CallerMemberName] string key = null)
        {
            return LocalizationManager.Manager.GetString(key);
        }
    }
}
