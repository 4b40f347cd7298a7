/*
 * Checks ParseText against hand-built AAMVA texts: which subfile is read, how elements are trimmed
 * and defaulted, and how a broken header fails.
 */
using System;
using Nautilus;
using Xunit;

namespace Nautilus.Tests
{
    public class DriverLicenseTests
    {
        // A "ZX" subfile at 41 holding a DAC element that is not the licence's, then the "DL" subfile at 52.
        private const string Record = "@\n\u001e\rANSI 636999090002" + "ZX00410011DL00520042"
            + "ZXDACWRONG\r" + "DLDACJANE\nDCS  SAMPLE \nDBB07041990\nZZZ1\nDAZBRO\r";

        [Fact]
        public void ParseTextFillsMandatoryAndOptionalElementsFromTheDlSubfile()
        {
            var license = DriverLicenseEx.ParseText(Record);

            // DAC comes from the DL subfile at offset 52, not from the ZX subfile before it, since
            // Parse jumps straight to the DL entry's offset plus 2. "DCS  SAMPLE " is trimmed, and
            // the unknown ZZZ1 is skipped.
            Assert.Equal("JANE", license.FirstName);
            Assert.Equal("SAMPLE", license.LastName);
            Assert.Equal("07041990", license.BirthDate);
            Assert.Equal("BRO", license.HairColor);
        }

        [Fact]
        public void MissingElementIsEmptyOnDriverLicenseAndNullOnDriverLicenseEx()
        {
            Assert.Equal("", DriverLicense.ParseText(Record).MiddleName);
            Assert.Null(DriverLicenseEx.ParseText(Record).MiddleName);
            Assert.Null(DriverLicenseEx.ParseText(Record).Street2);
        }

        [Fact]
        public void TextThatIsNotAamvaOrHasNoDlSubfileGivesNull()
        {
            Assert.Null(DriverLicense.ParseText("DACJANE"));
            Assert.Null(DriverLicenseEx.ParseText("@\n\u001e\rANSI 636999090001ZX00310010ZXDACJANE\r"));
        }

        [Fact]
        public void HeaderCutShortOrWithoutACountThrows()
        {
            // The 13-character text ends before index 19, where the entry count is read, so
            // Substring throws ArgumentOutOfRangeException, which is an ArgumentException. In the
            // second text, "XX" in the count's place makes int.Parse throw FormatException.
            Assert.ThrowsAny<ArgumentException>(() => DriverLicense.ParseText("@\n\u001e\rANSI 6360"));
            Assert.Throws<FormatException>(() => DriverLicense.ParseText("@\n\u001e\rANSI 6369990900XXDL00310010"));
        }
    }
}
