using System;
using System.Collections.Generic;
using System.Reflection;

namespace Nautilus
{
    /// <summary>
    /// The mandatory elements of the "DL" subfile of an AAMVA DL/ID barcode text. Dates stay MMDDCCYY.
    /// </summary>
    public class DriverLicense
    {
        [DataElement("DCA")]
        public string VehicleClass { get; set; }

        [DataElement("DCB")]
        public string Restrictions { get; set; }

        [DataElement("DCD")]
        public string Endorsements { get; set; }

        [DataElement("DBA")]
        public string ExpirationDate { get; set; }

        [DataElement("DCS")]
        public string LastName { get; set; }

        [DataElement("DAC")]
        public string FirstName { get; set; }

        [DataElement("DAD")]
        public string MiddleName { get; set; }

        [DataElement("DBD")]
        public string IssueDate { get; set; }

        [DataElement("DBB")]
        public string BirthDate { get; set; }

        [DataElement("DBC")]
        public string Sex { get; set; }

        [DataElement("DAY")]
        public string EyeColor { get; set; }

        [DataElement("DAU")]
        public string Height { get; set; }

        [DataElement("DAG")]
        public string Street { get; set; }

        [DataElement("DAI")]
        public string City { get; set; }

        [DataElement("DAJ")]
        public string State { get; set; }

        [DataElement("DAK")]
        public string PostalCode { get; set; }

        [DataElement("DAQ")]
        public string CustomerId { get; set; }

        [DataElement("DCF")]
        public string DocumentDiscriminator { get; set; }

        [DataElement("DCG")]
        public string Country { get; set; }

        [DataElement("DDE")]
        public string LastNameTruncation { get; set; }

        [DataElement("DDF")]
        public string FirstNameTruncation { get; set; }

        [DataElement("DDG")]
        public string MiddleNameTruncation { get; set; }

        /// <summary>
        /// Parses the text; an element that it lacks is left as "". Returns null for text that is not AAMVA
        /// or has no "DL" subfile.
        /// </summary>
        public static DriverLicense ParseText(string text)
        {
            return Parse<DriverLicense>(text, "");
        }

        /// <summary>
        /// Fills every DataElement property of a new T from the "DL" subfile, or with missing where the
        /// text lacks the element.
        /// </summary>
        protected static T Parse<T>(string text, string missing) where T : DriverLicense, new()
        {
            // "@", data element separator (LF), record separator, segment terminator (CR), file type.
            const string header = "@\n\u001e\rANSI ";
            if (!text.StartsWith(header, StringComparison.Ordinal))
            {
                return null;
            }

            // Then the IIN (6 digits), the AAMVA and jurisdiction versions (2 each), the number of entries
            // (2), and a 10-character designator an entry: subfile type, 4-digit offset, 4-digit length.
            var entries = int.Parse(text.Substring(header.Length + 10, 2));
            for (var i = 0; i < entries; i++)
            {
                var designator = text.Substring(header.Length + 12 + i * 10, 10);
                if (designator.StartsWith("DL", StringComparison.Ordinal))
                {
                    // The subfile repeats its type "DL" at its offset, then its elements up to CR.
                    return ParseSubfile<T>(text, int.Parse(designator.Substring(2, 4)) + 2, missing);
                }
            }

            return null;
        }

        private static T ParseSubfile<T>(string text, int start, string missing) where T : DriverLicense, new()
        {
            var license = new T();
            var properties = new Dictionary<string, PropertyInfo>();
            foreach (var property in typeof(T).GetProperties())
            {
                var element = property.GetCustomAttribute<DataElementAttribute>(false);
                if (element != null)
                {
                    properties[element.Id] = property;
                    property.SetValue(license, missing);
                }
            }

            var end = text.IndexOf('\r', start);
            var subfile = text.Substring(start, (end < 0 ? text.Length : end) - start);
            foreach (var element in subfile.Split('\n'))
            {
                PropertyInfo property;
                if (element.Length >= 3 && properties.TryGetValue(element.Substring(0, 3), out property))
                {
                    property.SetValue(license, element.Substring(3).Trim());
                }
            }

            return license;
        }
    }
}
