namespace Perception.Driver.CommonApi.Helpers
{
    using System;

    /// <summary>
    /// Version
    /// </summary>
    public struct Version
    {
        /// <summary> Major version </summary>
        public int Major;
        /// <summary> Minor version </summary>
        public int Minor;
        /// <summary> Combined build and revision number </summary>
        public int Build;

        /// <summary>
        /// Constructor from a string given e.g. 01.02.03.04
        /// </summary>
        /// <param name="strVersion"></param>
        public Version(string strVersion)
        {
            Major = 0;
            Minor = 0;
            Build = 0;
            if (String.IsNullOrEmpty(strVersion) == true)
            {
                // keep 0.0.0.0
                return;
            }

            string[] parts = strVersion.Split('.');

            if (parts.Length >= 1)
            {
                Major = ParsePart(parts[0]);
            }

            if (parts.Length >= 2)
            {
                Minor = ParsePart(parts[1]);
            }

            if (parts.Length >= 4)
            {
                // combine the 3rd and the 4th build version number 
                // to a single number
                // e.g. .3.4 => 300004
                //      .37.12 => 3700012
                Build = ParsePart(parts[2]);
                Build *= 100000;
                Build += ParsePart(parts[3]);
            }
        }

        /// <summary>
        /// parses a part string to an integer
        /// </summary>
        /// <param name="part">part string</param>
        /// <returns>int value if parse works, -1 otherwise</returns>
        private static int ParsePart(string part)
        {
            int iVal = 0;
            if (Int32.TryParse(part, out iVal) == false)
            {
                // not convertible - assume no valid value
                iVal = -1;
            }

            return iVal;
        }
    }
}
