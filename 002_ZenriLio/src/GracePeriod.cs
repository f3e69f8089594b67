/*
 * Records the grace window of one serial number for XmlSerializer, storing the dates as attributes
 * through string proxy properties.
 */
using System;
using System.Xml.Serialization;

namespace ZenriLio
{
    [Serializable]
    public class GracePeriod
    {
        [XmlAttribute("serial")]
        public string SerialNumber { get; set; }

        /// <summary>Grace start date.</summary>
        [XmlIgnore]
        public DateTime StartDate { get; set; }

        /// <summary>For xml attribute only.</summary>
        [XmlAttribute("start")]
        public string XmlStartDate
        {
            // The short date uses the current culture and drops the time of day, so a round trip
            // keeps only the date.
            get { return StartDate.ToShortDateString(); }
            // Parse also uses the current culture and throws FormatException on text it cannot
            // read.
            set { StartDate = DateTime.Parse(value); }
        }

        /// <summary>Grace expire date.</summary>
        [XmlIgnore]
        public DateTime ExpireDate { get; set; }

        /// <summary>For xml attribute only.</summary>
        [XmlAttribute("expire")]
        public string XmlExpireDate
        {
            get { return ExpireDate.ToShortDateString(); }
            set { ExpireDate = DateTime.Parse(value); }
        }
    }
}
