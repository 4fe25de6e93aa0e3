/*
 * Holds a person's name parts, gender and contact details. Firstname, Lastname and Gender can only
 * be set in the constructors. Fullname is composed once there and is not rebuilt when Title
 * changes later.
 */
using System;

namespace rad.ReplyAssistant.Core.Model
{
    public class Contact
    {
        public Contact()
        {
        }

        public Contact(string firstname, string lastname, Gender gender)
        {
            Firstname = firstname;
            Lastname = lastname;
            Gender = gender;

            // A null or empty part still keeps the separating space. ("Hans", "Berg") gives "Hans
            // Berg", while ("Hans", null) gives "Hans " with a trailing space.
            Fullname = $"{Firstname} {Lastname}";
        }

        public Contact(string title, string firstname, string lastname, Gender gender)
        {
            Firstname = firstname;
            Lastname = lastname;
            Gender = gender;
            Title = title;

            // A null or empty title drops the prefix. ("", "Hans", "Berg") gives "Hans Berg", and
            // ("Dr.", "Hans", "Berg") gives "Dr. Hans Berg".
            if (String.IsNullOrEmpty(Title))
            {
                Fullname = $"{Firstname} {Lastname}";
            }
            else
            {
                Fullname = $"{Title} {Firstname} {Lastname}";
            }
        }

        public Gender Gender
        {
            get;
            private set;
        }

        public string Title { get; set; }
        public string Firstname { get; private set; }
        public string Lastname { get; private set; }
        /// <summary>
        /// Because this has a public setter, it can diverge from the name parts it was built from.
        /// </summary>
        public string Fullname { get; set; }
        public string ContactItemEntryId { get; set; }
        public string EmailAddress { get; set; }
        public string Source { get; set; }
        public int Rating { get; set; }		
        /// <summary>
        /// A lower-case name particle such as "van" in "Hans van Berg", as NameDetector finds it.
        /// </summary>
        public string Predicate { get; set; }

        public override string ToString()
        {
            // Gender, Source, Rating and Predicate are left out of this text.
            return $"Firstname: {Firstname}, Lastname: {Lastname}, Title: {Title} Fullname: {Fullname}, EmailAddress: {EmailAddress}, ContactItemEntryId: {ContactItemEntryId}";
        }
    }
}
