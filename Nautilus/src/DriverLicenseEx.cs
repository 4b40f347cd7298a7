/*
 * Extends the licence with the optional "DL" elements and parses into that wider type. The base
 * parser finds its DataElement properties through typeof(T).GetProperties(), which also returns
 * inherited public properties, so a single pass over the subfile fills base and derived elements
 * alike. The only change in parsing is that absent elements stay null instead of "", so a caller
 * can tell an element that is present but empty from one that is missing.
 */
namespace Nautilus
{
    /// <summary>
    /// A DriverLicense with the optional elements of the "DL" subfile too.
    /// </summary>
    public class DriverLicenseEx : DriverLicense
    {
        /// <summary>
        /// These Ids must differ from the base ones, because ParseSubfile keys one dictionary by
        /// Id. With a duplicate Id, whichever property GetProperties returns later would take the
        /// element, and the other would keep the missing value.
        /// </summary>
        [DataElement("DAH")]
        public string Street2 { get; set; }

        [DataElement("DAZ")]
        public string HairColor { get; set; }

        [DataElement("DCI")]
        public string PlaceOfBirth { get; set; }

        [DataElement("DCJ")]
        public string AuditInformation { get; set; }

        [DataElement("DCK")]
        public string InventoryControlNumber { get; set; }

        [DataElement("DBN")]
        public string AliasLastName { get; set; }

        [DataElement("DBG")]
        public string AliasFirstName { get; set; }

        [DataElement("DBS")]
        public string AliasSuffix { get; set; }

        [DataElement("DCU")]
        public string NameSuffix { get; set; }

        [DataElement("DCE")]
        public string WeightRange { get; set; }

        [DataElement("DCL")]
        public string Race { get; set; }

        [DataElement("DCM")]
        public string StandardVehicleClass { get; set; }

        [DataElement("DCN")]
        public string StandardEndorsement { get; set; }

        [DataElement("DCO")]
        public string StandardRestriction { get; set; }

        [DataElement("DCP")]
        public string VehicleClassDescription { get; set; }

        [DataElement("DCQ")]
        public string EndorsementDescription { get; set; }

        [DataElement("DCR")]
        public string RestrictionDescription { get; set; }

        [DataElement("DDA")]
        public string ComplianceType { get; set; }

        [DataElement("DDB")]
        public string CardRevisionDate { get; set; }

        [DataElement("DDC")]
        public string HazmatEndorsementExpirationDate { get; set; }

        [DataElement("DDD")]
        public string LimitedDurationIndicator { get; set; }

        [DataElement("DAW")]
        public string WeightPounds { get; set; }

        [DataElement("DAX")]
        public string WeightKilograms { get; set; }

        [DataElement("DDH")]
        public string Under18Until { get; set; }

        [DataElement("DDI")]
        public string Under19Until { get; set; }

        [DataElement("DDJ")]
        public string Under21Until { get; set; }

        [DataElement("DDK")]
        public string OrganDonor { get; set; }

        [DataElement("DDL")]
        public string Veteran { get; set; }

        /// <summary>
        /// Parses the text; every element that it lacks, inherited ones too, is left null (not found).
        /// </summary>
        public static new DriverLicenseEx ParseText(string text)
        {
            // Passing null as the missing value makes ParseSubfile start every DataElement
            // property at null before the subfile overwrites it. The new modifier hides the base
            // ParseText, so DriverLicense.ParseText on the same text still returns the base type
            // with "" for absent elements.
            return Parse<DriverLicenseEx>(text, null);
        }
    }
}
