/*
 * Splits a dotted version string in the constructor and parses its first segment as a decimal each
 * time MajorVersion is read. For example, "2.5.1" gives (true, 2) and "beta.1" gives (false, 0).
 */
using System;

namespace Belvabex.Common.App.Core.Helper
{
    public class VersionNumberParser
    {
        string[] splitVersionNumbers { get; }

        public VersionNumberParser(string versionNumber)
        {
            // A null string fails here; an empty string is accepted and later gives (false, 0).
            if (versionNumber == null)
            {
                throw new ArgumentException("Version number is null");
            }
            splitVersionNumbers = versionNumber.Split('.');
        }

        public (bool Success, decimal VersionNumber) MajorVersion
        {
            get
            {
                var parseResult = decimal.TryParse(splitVersionNumbers[0], out decimal result);
                return (Success: parseResult, VersionNumber: result);
            }
        }
    }
}
