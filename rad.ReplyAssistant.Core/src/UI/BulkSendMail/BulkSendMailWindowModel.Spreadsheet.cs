/*
 * Reads mail recipients from a spreadsheet and passes them on as one batch. The method finds each
 * known column once by its localized header, then walks the rows. Each row becomes a new
 * BulkSendMailRecipient, filled from whichever columns were found. A row with no mail address is
 * dropped, and a kept row without a salutation gets one built from its names. The accepted
 * recipients go to ProcessRecipients in a single call at the end.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Licensing;
using rad.ReplyAssistant.Core.Extensions;
using rad.ReplyAssistant.Core.Localization;
using rad.ReplyAssistant.Core.Model;
using rad.ReplyAssistant.Core.UI.Model;

namespace rad.ReplyAssistant.Core.UI.BulkSendMail
{
    public partial class BulkSendMailWindowModel : ViewModel
    {
        /// <summary>
        /// The caller passes an open XlsFile, and this method changes its ActiveSheet, so the
        /// caller sees that sheet selected afterwards.
        /// </summary>
        private void ReadRecipients( FlexCel.XlsAdapter.XlsFile xls )
        {
            // Accepted rows collect here so that ProcessRecipients runs once for the whole sheet
            // rather than once per row.
            var recipientsToAdd = new List< BulkSendMailRecipient > ();

            // The sheet is set before any lookup or read, so the header searches and cell reads
            // below run with this sheet active.
            xls.ActiveSheet = ConstantTable.GetInt( 1888 );

            // Each index is looked up once, before the loop. A null index makes every row skip
            // that column. If the email header is not found, MailAddress keeps the recipient's
            // starting value, and that value alone decides whether any row is kept.
            int? colFirstName = FindColumnIndex( xls, LRM.ColumnFirstNameHeader );
            int? colLastName = FindColumnIndex( xls, LRM.ColumnLastNameHeader );
            int? colEmail = FindColumnIndex( xls, LRM.ColumnEmailHeader );

            int? colFormalGreetingBorA = FindColumnIndex( xls, LRM.ColumnFormalGreetingOverrideHeader );
            int? colGenderBorA = FindColumnIndex( xls, LRM.ColumnGenderHeader );
            int? colLanguageCode = FindColumnIndex( xls, LRM.ColumnLanguageCodeHeader );
            int? colLanguageName = FindColumnIndex( xls, LRM.ColumnLanguageNameHeader );
            // These headers fill CustomValue3 to CustomValue20 below. The slot is fixed by those
            // assignments, not by the column's place in the sheet, so job title always lands in
            // CustomValue3.
            int? colJobTitle = FindColumnIndex( xls, LRM.ColumnJobTitleBorA );
            int? colDepartment = FindColumnIndex( xls, LRM.ColumnDepartmentBorA );
            int? colCompanyName = FindColumnIndex( xls, LRM.ColumnCompanyNameBorA );
            int? colBusinessPhone = FindColumnIndex( xls, LRM.ColumnBusinessPhoneBorA );
            int? colMobilePhone = FindColumnIndex( xls, LRM.ColumnMobilePhoneBorA );
            int? colWebPage = FindColumnIndex( xls, LRM.ColumnWebPageBorA );
            int? colWorkAddressCity = FindColumnIndex( xls, LRM.ColumnWorkAddressCityBorA );
            int? colWorkAddressCountry = FindColumnIndex( xls, LRM.ColumnWorkAddressCountryBorA );
            int? colWorkAddressPOBox = FindColumnIndex( xls, LRM.ColumnWorkAddressPoBoxBorA );
            int? colWorkAddressPostalCode = FindColumnIndex( xls, LRM.ColumnWorkAddressPostalCodeBorA );
            int? colWorkAddressState = FindColumnIndex( xls, LRM.ColumnWorkAddressStateBorA );
            int? colWorkAddressStreet = FindColumnIndex( xls, LRM.ColumnWorkAddressStreetBorA );
            int? colHomeAddressCity = FindColumnIndex( xls, LRM.ColumnHomeAddressCityBorA );
            int? colHomeAddressCountry = FindColumnIndex( xls, LRM.ColumnHomeAddressCountryBorA );
            int? colHomeAddressPOBox = FindColumnIndex( xls, LRM.ColumnHomeAddressPoBoxBorA );
            int? colHomeAddressPostalCode = FindColumnIndex( xls, LRM.ColumnHomeAddressPostalCodeBorA );
            int? colHomeAddressState = FindColumnIndex( xls, LRM.ColumnHomeAddressStateBorA );
            int? colHomeAddressStreet = FindColumnIndex( xls, LRM.ColumnHomeAddressStreetBorA );

            // Rows run from a start row S in steps of K while the row stays at or below the count
            // N, which is fetched again on each pass. So S, S+K and so on are read up to the last
            // one not above N. If S is above N, no row is read and ProcessRecipients gets an empty
            // list.
            int row = ConstantTable.GetInt( 1892 );
            while ( row <= xls.GetRowCount ( ConstantTable.GetInt( 1916 ) ) )
            {
                // Each row gets a fresh object, so a value from one row never carries into the
                // next.
                BulkSendMailRecipient recipient = new BulkSendMailRecipient ();

                // These fields are set only when their column exists; otherwise they keep their
                // starting values.
                if ( colFirstName != null )
                    recipient.Firstname = GetCellText ( xls, row, colFirstName.Value );

                if ( colLastName != null )
                    recipient.Lastname = GetCellText ( xls, row, colLastName.Value );

                if ( colEmail != null )
                    recipient.MailAddress = GetCellText ( xls, row, colEmail.Value );

                if ( colFormalGreetingBorA != null )
                    recipient.Salutation = GetCellText ( xls, row, colFormalGreetingBorA.Value );

                if ( colGenderBorA != null )
                {
                    // The cell text is compared with the localized words using ordinal comparison
                    // that ignores case.
                    string genderAsString = GetCellText ( xls, row, colGenderBorA.Value );

                    if ( !string.IsNullOrEmpty ( genderAsString ) )
                    {
                        // A cell equal to LRM.GenderValueMaleHe in any letter case gives Male, and
                        // the female word gives Female. An empty cell or other text leaves Gender
                        // as it was, so the name-based guess below can fill it.
                        if ( genderAsString.Equals( LRM.GenderValueMaleHe, StringComparison.OrdinalIgnoreCase ) )
                            recipient.Gender = Gender.Male;
                        else
                        {
                            if ( genderAsString.Equals( LRM.GenderValueFemaleShe, StringComparison.OrdinalIgnoreCase ) )
                                recipient.Gender = Gender.Female;
                        }
                    }
                }

                // Absent optional columns give an empty string. The fields above instead keep the
                // value BulkSendMailRecipient starts with. Columns the recipient has no field for
                // go to its custom values, in this order.
                recipient.CustomValue1 = colLanguageCode != null ? this.GetCellText ( xls, row, colLanguageCode.Value ) : "";

                recipient.CustomValue2 = colLanguageName != null ? this.GetCellText ( xls, row, colLanguageName.Value ) : "";

                recipient.CustomValue3 = colJobTitle != null ? GetCellText ( xls, row, colJobTitle.Value ) : "";
                recipient.CustomValue4 = colDepartment != null ? GetCellText ( xls, row, colDepartment.Value ) : "";
                recipient.CustomValue5 = colCompanyName != null ? GetCellText ( xls, row, colCompanyName.Value ) : "";
                recipient.CustomValue6 = colBusinessPhone != null ? GetCellText ( xls, row, colBusinessPhone.Value ) : "";
                recipient.CustomValue7 = colMobilePhone != null ? GetCellText ( xls, row, colMobilePhone.Value ) : "";
                recipient.CustomValue8 = colWebPage != null ? GetCellText ( xls, row, colWebPage.Value ) : "";
                recipient.CustomValue9 = colWorkAddressCity != null ? GetCellText ( xls, row, colWorkAddressCity.Value ) : "";
                recipient.CustomValue10 = colWorkAddressCountry != null ? GetCellText ( xls, row, colWorkAddressCountry.Value ) : "";
                recipient.CustomValue11 = colWorkAddressPOBox != null ? GetCellText ( xls, row, colWorkAddressPOBox.Value ) : "";
                recipient.CustomValue12 = colWorkAddressPostalCode != null ? GetCellText ( xls, row, colWorkAddressPostalCode.Value ) : "";
                recipient.CustomValue13 = colWorkAddressState != null ? GetCellText ( xls, row, colWorkAddressState.Value ) : "";
                recipient.CustomValue14 = colWorkAddressStreet != null ? GetCellText ( xls, row, colWorkAddressStreet.Value ) : "";
                recipient.CustomValue15 = colHomeAddressCity != null ? GetCellText ( xls, row, colHomeAddressCity.Value ) : "";
                recipient.CustomValue16 = colHomeAddressCountry != null ? GetCellText ( xls, row, colHomeAddressCountry.Value ) : "";
                recipient.CustomValue17 = colHomeAddressPOBox != null ? GetCellText ( xls, row, colHomeAddressPOBox.Value ) : "";
                recipient.CustomValue18 = colHomeAddressPostalCode != null ? GetCellText ( xls, row, colHomeAddressPostalCode.Value ) : "";
                recipient.CustomValue19 = colHomeAddressState != null ? GetCellText ( xls, row, colHomeAddressState.Value ) : "";
                recipient.CustomValue20 = colHomeAddressStreet != null ? GetCellText ( xls, row, colHomeAddressStreet.Value ) : "";

                // This must come after Firstname is filled, because the guess is built from it. It also applies when the gender cell held a value matching
                // neither localized word. It runs even for rows that are dropped below.
                if ( recipient.Gender == Gender.Unknown )
                    recipient.Gender = NameHelper.GetGender ( recipient.Firstname );

                // Only rows with an address are kept. All the field work above is still done for
                // rows that end up dropped.
                if ( !recipient.MailAddress.IsNullOrEmpty () )
                {
                    // A salutation from the sheet is kept as it is. Otherwise the format string
                    // gets the first name and then the last name as arguments, and string.Format
                    // writes a null argument as empty text.
                    if ( recipient.Salutation.IsNullOrEmpty () )
                        recipient.Salutation = string.Format ( LRM.AddressRecipientFromFrequentContactList, recipient.Firstname, recipient.Lastname );

                    recipientsToAdd.Add ( recipient );
                }

                // The loop can end only if this step is positive.
                row += ConstantTable.GetInt( 1912 );

            } // while ( row <= xls.GetRowCount () )

            // This call happens exactly once per read, after every row is done, even when the list
            // is empty.
            ProcessRecipients ( recipientsToAdd );
        }
    }
}
