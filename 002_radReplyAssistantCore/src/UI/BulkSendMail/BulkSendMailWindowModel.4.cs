using System;
using System.Collections.Generic;
using System.Xml.Linq;
using rad.ReplyAssistant.Core.Model;
using rad.ReplyAssistant.Core.UI.Model;

namespace rad.ReplyAssistant.Core.UI.BulkSendMail {
    public partial class BulkSendMailWindowModel : ViewModel {
        /// <summary>
        /// Throws XmlException on malformed input. Nothing is caught here, so a parse error leaves
        /// ProcessRecipients uncalled.
        /// </summary>
        private void ParseRecipientsXml(string d) {
            XElement root = XElement.Parse(d);
            List<BulkSendMailRecipient> recipients = new List<BulkSendMailRecipient>();
            // Only direct children of the root named "contact" are read. XML names are
            // case-sensitive, so "Contact" is ignored.
            foreach (var element in root.Elements("contact")) {
                var emailElement = element.Element("email");
                // A contact with no email element, or one that is empty or whitespace, is skipped
                // without notice.
                if (emailElement != null) {
                    if (!String.IsNullOrWhiteSpace(emailElement.Value)) {
                        var compoundNameElement = element.Element("compoundName");
                        // Element lookup is exact and case-sensitive, so the input must spell this
                        // name exactly as written here.
                        var compoundNamePrefixElement = element.Element("compoundNameprefix");
                        var givenNameElement = element.Element("givenName");
                        var isStaticAddresselement = element.Element("isStaticAddress");

                        var clientCustomValue1Element = element.Element("clientCustomValue1");
                        var clientCustomValue2Element = element.Element("clientCustomValue2");
                        var clientCustomValue3Element = element.Element("clientCustomValue3");
                        var clientCustomValue4Element = element.Element("clientCustomValue4");
                        var clientCustomValue5Element = element.Element("clientCustomValue5");
                        var clientCustomValue6Element = element.Element("clientCustomValue6");
                        var clientCustomValue7Element = element.Element("clientCustomValue7");
                        var clientCustomValue8Element = element.Element("clientCustomValue8");
                        var clientCustomValue9Element = element.Element("clientCustomValue9");
                        var clientCustomValue10Element = element.Element("clientCustomValue10");
                        var clientCustomValue11Element = element.Element("clientCustomValue11");
                        var clientCustomValue12Element = element.Element("clientCustomValue12");
                        var clientCustomValue13Element = element.Element("clientCustomValue13");
                        var clientCustomValue14Element = element.Element("clientCustomValue14");
                        var clientCustomValue15Element = element.Element("clientCustomValue15");
                        var clientCustomValue16Element = element.Element("clientCustomValue16");
                        var clientCustomValue17Element = element.Element("clientCustomValue17");
                        var clientCustomValue18Element = element.Element("clientCustomValue18");
                        var clientCustomValue19Element = element.Element("clientCustomValue19");
                        var clientCustomValue20Element = element.Element("clientCustomValue20");

                        BulkSendMailRecipient recipient = new BulkSendMailRecipient();
                        // The address is stored as given, with no trimming or format check.
                        // Duplicate addresses are all kept.
                        recipient.Email = emailElement.Value;
                        // A missing name element leaves the property unset, whereas missing custom
                        // values become empty strings.
                        if (compoundNameElement != null) {
                            recipient.CompoundName = compoundNameElement.Value;
                        }
                        if (compoundNamePrefixElement != null) {
                            recipient.CompoundNamePrefix = compoundNamePrefixElement.Value;
                        }
                        if (givenNameElement != null) {
                            recipient.GivenName = givenNameElement.Value;
                        }
                        // A missing custom value becomes "", so every recipient has all twenty
                        // set. A present but empty element also gives "".
                        recipient.ClientCustomValue1 = (clientCustomValue1Element != null ? clientCustomValue1Element.Value : "");
                        recipient.ClientCustomValue2 = (clientCustomValue2Element != null ? clientCustomValue2Element.Value : "");
                        recipient.ClientCustomValue3 = (clientCustomValue3Element != null ? clientCustomValue3Element.Value : "");
                        recipient.ClientCustomValue4 = (clientCustomValue4Element != null ? clientCustomValue4Element.Value : "");
                        recipient.ClientCustomValue5 = (clientCustomValue5Element != null ? clientCustomValue5Element.Value : "");
                        recipient.ClientCustomValue6 = (clientCustomValue6Element != null ? clientCustomValue6Element.Value : "");
                        recipient.ClientCustomValue7 = (clientCustomValue7Element != null ? clientCustomValue7Element.Value : "");
                        recipient.ClientCustomValue8 = (clientCustomValue8Element != null ? clientCustomValue8Element.Value : "");
                        recipient.ClientCustomValue9 = (clientCustomValue9Element != null ? clientCustomValue9Element.Value : "");
                        recipient.ClientCustomValue10 = (clientCustomValue10Element != null ? clientCustomValue10Element.Value : "");
                        recipient.ClientCustomValue11 = (clientCustomValue11Element != null ? clientCustomValue11Element.Value : "");
                        recipient.ClientCustomValue12 = (clientCustomValue12Element != null ? clientCustomValue12Element.Value : "");
                        recipient.ClientCustomValue13 = (clientCustomValue13Element != null ? clientCustomValue13Element.Value : "");
                        recipient.ClientCustomValue14 = (clientCustomValue14Element != null ? clientCustomValue14Element.Value : "");
                        recipient.ClientCustomValue15 = (clientCustomValue15Element != null ? clientCustomValue15Element.Value : "");
                        recipient.ClientCustomValue16 = (clientCustomValue16Element != null ? clientCustomValue16Element.Value : "");
                        recipient.ClientCustomValue17 = (clientCustomValue17Element != null ? clientCustomValue17Element.Value : "");
                        recipient.ClientCustomValue18 = (clientCustomValue18Element != null ? clientCustomValue18Element.Value : "");
                        recipient.ClientCustomValue19 = (clientCustomValue19Element != null ? clientCustomValue19Element.Value : "");
                        recipient.ClientCustomValue20 = (clientCustomValue20Element != null ? clientCustomValue20Element.Value : "");

                        // Only the exact, case-sensitive values "Y" and "F" set a gender. Any
                        // other value, or a missing flag, leaves the default so the name-based
                        // guess below runs.
                        if (isStaticAddresselement != null) {
                            if (!String.IsNullOrWhiteSpace(isStaticAddresselement.Value)) {
                                if (isStaticAddresselement.Value.Equals("Y")) {
                                    recipient.Gender = Gender.Male;
                                } else if (isStaticAddresselement.Value.Equals("F")) {
                                    recipient.Gender = Gender.Female;
                                }
                            }
                        }

                        // The guess runs only while gender is still at its default value. A gender
                        // set from the flag is never overwritten.
                        if (recipient.Gender == default(Gender)) {
                            // The names passed may be unset when their elements were absent.
                            recipient.Gender = Service.Name.GetGenderByCompoundNameOrGivenName(ViewModel, recipient.GivenName, recipient.CompoundName);
                        }

                        recipients.Add(recipient);
                    }
                }
            }
            // Called once with the whole list, even when no contact qualified and the list is
            // empty.
            ProcessRecipients(recipients);
        }
    }
}
