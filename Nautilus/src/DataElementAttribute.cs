using System;

namespace Nautilus
{
    /// <summary>
    /// Marks a licence property with the three-letter AAMVA ID of the data element it holds, e.g. "DAC".
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class DataElementAttribute : Attribute
    {
        public DataElementAttribute(string id)
        {
            Id = id;
        }

        public string Id { get; }
    }
}
