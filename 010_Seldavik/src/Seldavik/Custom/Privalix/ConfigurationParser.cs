/*
 * Reads Gateway elements from an XML file into a list of Configuration objects. Ports that are
 * missing or not numeric get defaults, and entries that are invalid or that match an earlier one
 * are dropped. Two entries match when their addresses, MAC addresses or names agree, ignoring
 * case, but a MAC of "- - -" never causes a match. RemoveDuplicateConfigurations uses the same
 * test to prune a new list against a master list. The class also builds the driver information
 * folder path under the common application data directory.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

using Seldavik.Custom.Privalix.Helpers;
using Perception.Win32;



namespace Seldavik.Custom.Privalix
{
    abstract class ConfigurationParser
    {
        /// <summary>
        /// Returns defaultValue when input is null, empty or not an int: "abc" gives defaultValue,
        /// and "8080" gives 8080.
        /// </summary>
        static int ToInt(string input, int defaultValue)
        {
            int foundNumber = defaultValue;
            if (int.TryParse(input, out foundNumber))
            {
                return foundNumber;
            }
            return defaultValue;

        }

        internal static List<Configuration> ParseConfigurationXMLFile(string FullFilePath, IMacResolver resolver)
        {
            List<Configuration> foundConfiguration = new List<Configuration>();
            if (!File.Exists(FullFilePath))
            {
                // no configuration file to parse
                return foundConfiguration;
            }


            using (XmlTextReader ConfigReader = new XmlTextReader(FullFilePath))
            {
                // With no XmlResolver, the reader does not fetch external resources, such as a
                // DTD, that the file refers to.
                ConfigReader.XmlResolver = null;
                while (ConfigReader.Read())
                {
                    // IsStartElement moves to content and checks for a start tag named Gateway, so
                    // each Gateway element is read wherever it sits in the document.
                    if (ConfigReader.IsStartElement("Gateway"))
                    {
                        string name = ConfigReader.GetAttribute("Name");
                        string address = ConfigReader.GetAttribute("Address");
                        // A missing or non-numeric port falls back to 7411 for streaming and 80
                        // for HTTP.
                        int streamingPort = ToInt(ConfigReader.GetAttribute("StreamingPort"), 7411);
                        int httpPort = ToInt(ConfigReader.GetAttribute("HttpPort"), 80);
                        // Constructing the entry triggers the MAC lookup, so every Gateway element
                        // costs one resolver call even if it is dropped afterwards.
                        Configuration currentConfiguration = new Configuration(name, address,streamingPort, httpPort, resolver);
                        // The first entry wins: a later Gateway that matches an earlier one by
                        // address, MAC or name is discarded.
                        if (currentConfiguration.IsValid && !ConfigurationExists(foundConfiguration, currentConfiguration))
                        {
                            foundConfiguration.Add(currentConfiguration);
                        }

                    }
                }
            }
            return foundConfiguration;
        }

        /// <summary>
        /// Removes in place every entry of NewConfigurations that matches any master entry and
        /// leaves the master list unchanged. Walking backwards keeps the indices of unvisited items
        /// valid after each RemoveAt.
        /// </summary>
        internal static void RemoveDuplicateConfigurations(List<Configuration> MasterConfigList, List<Configuration> NewConfigurations)
        {
            for (int i = NewConfigurations.Count - 1; i >= 0; i--)
            {
                if (ConfigurationExists(MasterConfigList, NewConfigurations[i]))
                {
                    NewConfigurations.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// Result is the common application data folder followed by SELDAVIK and then Perception.
        /// </summary>
        static string CommonApplicationData
        {
            get
            {
                return Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "SELDAVIK"), "Perception");
            }
        }

        internal static string DriverInformationFolder
        {
            get
            {
                return Path.Combine(CommonApplicationData, "DriverConfiguration");
            }
        }

        static bool ConfigurationExists(List<Configuration> configs, Configuration newconfig)
        {
            foreach (Configuration knownConfiguration in configs)
            {
                if (CompareConfigurations(knownConfiguration, newconfig))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Checks run in this order: two nulls match, a single null does not, then address, MAC and
        /// name are compared without case, and any one agreement is enough. For example, two
        /// entries with different addresses but the same name still match.
        /// </summary>
        static bool CompareConfigurations(Configuration config1, Configuration config2)
        {
            if ((config1 == null) && (config2 == null))
            {
                return true;
            }
            if ((config1 == null) || (config2 == null))
            {
                return false;
            }
            if (string.Compare(config1.Address, config2.Address, true) == 0)
            {
                return true;
            }
            // Only config1 is tested against "- - -", but equality means config2 holds the same
            // text, so two failed lookups never match on MAC.
            if ((string.Compare(config1.MacAddress, config2.MacAddress, true) == 0) && config1.MacAddress != "- - -")
            {
                return true;
            }
            if (string.Compare(config1.Name, config2.Name, true) == 0)
            {
                return true;
            }

            return false;
        }

    }
}
