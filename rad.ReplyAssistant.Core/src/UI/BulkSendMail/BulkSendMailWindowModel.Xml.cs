/*
 * Turns an XML list of contacts into BulkSendMailRecipient objects and passes the finished list on
 * in a single call. Each contact with a non-blank email becomes one recipient. Its last name,
 * first name, twenty custom values and gender are read from named child elements. Gender comes
 * from a single-letter element when that element holds a known letter, and otherwise from the
 * first name through NameHelper.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using rad.ReplyAssistant.Core.Model;
using rad.ReplyAssistant.Core.UI.Model;

namespace rad.ReplyAssistant.Core.UI.BulkSendMail {
    public partial class BulkSendMailWindowModel : ViewModel {
        /// <summary>
        /// XElement.Parse throws on malformed XML and nothing here catches it, so a bad document
        /// reaches the caller and no recipients are processed. Contacts without an email element,
        /// or whose email is empty or whitespace, are dropped without notice.
        /// </summary>
        private void ParseRecipientsXml(string xml) {
            XElement root = XElement.Parse(xml);
            List<BulkSendMailRecipient> recipients = new List<BulkSendMailRecipient>();
            // Only direct children named contact are read. The root's own name is not checked, and
            // contact elements nested deeper are ignored.
            foreach (var element in root.Elements("contact")) {
                var emailElement = element.Element("email");
                if (emailElement != null) {
                    if (!String.IsNullOrWhiteSpace(emailElement.Value)) {
                        // Element returns the first child with that name, so a repeated element
                        // contributes only its first occurrence.
                        var compoundNameElement = element.Element("compoundName");
                        // Element names match case-sensitively, so only the exact spelling
                        // compoundNameprefix is found here.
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
                        // The address is stored as written, surrounding whitespace included; the
                        // check above only rejects a blank value.
                        recipient.MailAddress = emailElement.Value;
                        if (compoundNameElement != null) {
                            recipient.Lastname = compoundNameElement.Value;
                        }
                        // The prefix ("van", "von") is put in front of the family name.
                        if (compoundNamePrefixElement != null) {
                            // With prefix "van" and family name "Dijk" this gives "van Dijk". With
                            // an empty prefix, " Dijk" trims to "Dijk". With no compoundName
                            // element and a last name that is still null or empty, "van " trims to
                            // "van".
                            recipient.Lastname = (compoundNamePrefixElement.Value + " " + recipient.Lastname).Trim();
                        }
                        if (givenNameElement != null) {
                            recipient.Firstname = givenNameElement.Value;
                        }
                        // An absent custom value element becomes an empty string, so all twenty
                        // fields are always assigned. The name fields, by contrast, are only
                        // assigned when their element exists.
                        recipient.CustomValue1 = (clientCustomValue1Element != null ? clientCustomValue1Element.Value : "");
                        recipient.CustomValue2 = (clientCustomValue2Element != null ? clientCustomValue2Element.Value : "");
                        recipient.CustomValue3 = (clientCustomValue3Element != null ? clientCustomValue3Element.Value : "");
                        recipient.CustomValue4 = (clientCustomValue4Element != null ? clientCustomValue4Element.Value : "");
                        recipient.CustomValue5 = (clientCustomValue5Element != null ? clientCustomValue5Element.Value : "");
                        recipient.CustomValue6 = (clientCustomValue6Element != null ? clientCustomValue6Element.Value : "");
                        recipient.CustomValue7 = (clientCustomValue7Element != null ? clientCustomValue7Element.Value : "");
                        recipient.CustomValue8 = (clientCustomValue8Element != null ? clientCustomValue8Element.Value : "");
                        recipient.CustomValue9 = (clientCustomValue9Element != null ? clientCustomValue9Element.Value : "");
                        recipient.CustomValue10 = (clientCustomValue10Element != null ? clientCustomValue10Element.Value : "");
                        recipient.CustomValue11 = (clientCustomValue11Element != null ? clientCustomValue11Element.Value : "");
                        recipient.CustomValue12 = (clientCustomValue12Element != null ? clientCustomValue12Element.Value : "");
                        recipient.CustomValue13 = (clientCustomValue13Element != null ? clientCustomValue13Element.Value : "");
                        recipient.CustomValue14 = (clientCustomValue14Element != null ? clientCustomValue14Element.Value : "");
                        recipient.CustomValue15 = (clientCustomValue15Element != null ? clientCustomValue15Element.Value : "");
                        recipient.CustomValue16 = (clientCustomValue16Element != null ? clientCustomValue16Element.Value : "");
                        recipient.CustomValue17 = (clientCustomValue17Element != null ? clientCustomValue17Element.Value : "");
                        recipient.CustomValue18 = (clientCustomValue18Element != null ? clientCustomValue18Element.Value : "");
                        recipient.CustomValue19 = (clientCustomValue19Element != null ? clientCustomValue19Element.Value : "");
                        recipient.CustomValue20 = (clientCustomValue20Element != null ? clientCustomValue20Element.Value : "");

                        // Only the exact, case-sensitive values "Y" and "F" set a gender, Male and
                        // Female respectively. Any other value, including lowercase letters,
                        // leaves the gender unchanged, so the name-based fallback below decides.
                        if (isStaticAddresselement != null) {
                            if (!String.IsNullOrWhiteSpace(isStaticAddresselement.Value)) {
                                if (isStaticAddresselement.Value.Equals("Y")) {
                                    recipient.Gender = Gender.Male;
                                } else if (isStaticAddresselement.Value.Equals("F")) {
                                    recipient.Gender = Gender.Female;
                                }
                            }
                        }

                        // The test compares against the enum's zero value. A gender set above is
                        // kept unless it equals that zero value itself, in which case the first
                        // name decides.
                        if (recipient.Gender == default(Gender)) {
                            // The given name may be unset when its element was absent.
                            recipient.Gender = NameHelper.GetGender(recipient.Firstname);
                        }

                        recipients.Add(recipient);
                    }
                }
            }
            // Called once with the full list in document order, after every contact has been read,
            // and also when the list is empty.
            ProcessRecipients(recipients);
        }
    }
}
