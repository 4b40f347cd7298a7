/*
 * Reads the text file once, parses it with both DriverLicense and DriverLicenseEx, and prints each
 * result to the console. Each print step runs only if its parse returned non-null. Both listing
 * methods use reflection to find properties marked with DataElementAttribute, sort them by name
 * and print them as numbered, colored columns; only the first reformats date fields.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using Nautilus;

namespace cs
{
    class Program
    {
        static void Main(string[] args)
        {
            // The path is relative to the current working directory, and ReadAllText throws if the
            // file is absent.
            string value = File.ReadAllText("testdl.txt");

            DriverLicense license = DriverLicense.ParseText(value);
            if (license != null)
            {
                Console.WriteLine("------Basic Usage--------");
                BasicUsage(license);
                Console.WriteLine("------Print All Fields--------");
                PrintAllFields(license);
            }

            DriverLicenseEx licenseEx = DriverLicenseEx.ParseText(value);
            if (licenseEx != null)
            {
                Console.WriteLine("------Print All Found Fields--------");
                PrintAllFoundFields(licenseEx);
            }
        }

        private static void BasicUsage(DriverLicense license)
        {
            Console.WriteLine(license.FirstName);
            Console.WriteLine(license.LastName);
            Console.WriteLine();
        }

        private static void PrintAllFields(DriverLicense license)
        {
            PropertyInfo[] propertyInfos = license.GetType().GetProperties();
            // Keeps only properties that carry at least one DataElementAttribute declared directly
            // on them, since inherit is false.
            var list = (from info in propertyInfos
                        select new {info = info, element = info.GetCustomAttributes(typeof(DataElementAttribute), false)}
                       into v
                        where v.element.Length > 0
                        select v.info).ToList();
            // Ordinal comparison gives a culture-independent order in which uppercase letters sort
            // before lowercase.
            list.Sort((x, y) => string.Compare(x.Name, y.Name, StringComparison.Ordinal));
            for (int i = 0; i < list.Count; i++)
            {
                string name = list[i].Name;
                object value = list[i].GetValue(license, null);

                Console.ForegroundColor = ConsoleColor.White;
                // Left-aligns a 3-wide row number and a 30-wide property name, so the values start
                // in one column.
                Console.Write("{0,-3}{1,-30}", i + 1, name);

                // Labels print in white and values in yellow.
                Console.ForegroundColor = ConsoleColor.Yellow;
                // Non-blank values of properties whose names end in "Date" are read as eight
                // digits in month, day, year order and reprinted with slashes; text that does not
                // match prints unchanged.
                if (name.EndsWith("Date") && !string.IsNullOrWhiteSpace(value.ToString()))
                {
                    DateTime date;
                    var success = DateTime.TryParseExact(value.ToString(), "MMddyyyy", CultureInfo.InvariantCulture,
                        DateTimeStyles.None, out date);
                    Console.WriteLine("{0}", success ? date.ToString("MM/dd/yyyy", CultureInfo.InvariantCulture) : value);
                }
               else
                {
                    Console.WriteLine("{0}", value);
                }
                
            }
        }

        private static void PrintAllFoundFields(DriverLicenseEx license)
        {
            PropertyInfo[] propertyInfos = license.GetType().GetProperties();
            var list = (from info in propertyInfos
                select new {info = info, element = info.GetCustomAttributes(typeof(DataElementAttribute), false) }
                into v
                where v.element.Length > 0
                select v.info).ToList();
            list.Sort((x, y) => string.Compare(x.Name, y.Name, StringComparison.Ordinal));
            for (int i = 0; i < list.Count; i++)
            {
                string name = list[i].Name;
                object value = list[i].GetValue(license, null);

                Console.ForegroundColor = ConsoleColor.White;
                Console.Write("{0,-3}{1,-30}", i + 1, name);

                Console.ForegroundColor = ConsoleColor.Yellow;
                // A null property prints as "N/A" instead of an empty value.
                Console.WriteLine("{0}", value?.ToString() ?? "N/A");
            }
        }
    }
}
