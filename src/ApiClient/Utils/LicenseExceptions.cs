/*
 * Exceptions for licence problems. ProvideLicenseException carries the licence type and serial
 * values alongside its message, and InvalidLicenseException carries only a message.
 */
using System;

namespace TELVILIO.Licensing
{
    public enum LicenseType
    {
        Client,
        Development
    }

    public class ProvideLicenseException : Exception
    {
        /// <summary>
        /// The three values are set once here; the property setters are private.
        /// </summary>
        public ProvideLicenseException(LicenseType licenseType, string preserial, string serialNo, string message)
            : base(message)
        {
            LicenseType = licenseType;
            Preserial = preserial;
            SerialNo = serialNo;
        }

        public LicenseType LicenseType { get; private set; }

        public string Preserial { get; private set; }

        public string SerialNo { get; private set; }
    }

    public class InvalidLicenseException : Exception
    {
        public InvalidLicenseException(string message)
            : base(message)
        {
        }
    }
}
