/*
 * Holds the list of mainframes being edited and reads and writes it as XML. Load opens either a
 * packed storage file, taking System/HardwareConfiguration/HardwareConfiguration.xml from it, or a
 * plain XML file. It adds each Mainframe element through AddMainframe, which rejects and reports
 * entries whose network name or serial number repeats an existing one. Save writes the list under
 * a Mainframes root element. Unsaved changes are tracked by a list-level flag combined with each
 * mainframe's own Dirty flag.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using Perception.Win32;
using Perception.NSS;
using Perception.Common;
using System.Runtime.InteropServices;
using ConfigurationManager.Properties;
using System.Windows.Forms;

namespace ConfigurationManager
{
    public class Configuration
    {
        /// <summary>
        /// Set when mainframes are added or removed; edits inside a mainframe are tracked by that
        /// mainframe's Dirty flag instead.
        /// </summary>
        bool m_bDirty;
        List<Mainframe> m_Mainframes;

        internal Configuration()
        {
            m_Mainframes = new List<Mainframe>();
        }

        internal bool MainframeExists( Mainframe mf )
        {
            if ( mf == null )
            {
                return false;
            }

            // Checks the name first, then the serial, both ignoring case, and stops at the first
            // conflict after showing one message. Two null names or two null serials also count as
            // a match.
            foreach ( Mainframe mainframe in m_Mainframes )
            {
                if ( string.Equals( mainframe.NetworkName, mf.NetworkName, StringComparison.OrdinalIgnoreCase ) )
                {
                    string strMessage = string.Format( Resources.IDS_MESSAGE_DUPLICATED_NAME, mf.NetworkName );

                    PerceptionMessageBox.Show( strMessage, Application.ProductName,
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Asterisk );
                    return true;
                }

                if ( string.Equals( mainframe.SerialNumber, mf.SerialNumber, StringComparison.OrdinalIgnoreCase ) )
                {
                    // The message names the existing mainframe that already holds the serial
                    // number.
                    string strMessage = string.Format( Resources.IDS_MESSAGE_DUPLICATED_SERIAL, mainframe.NetworkName, mf.SerialNumber );

                    PerceptionMessageBox.Show( strMessage, Application.ProductName,
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Asterisk );
                    return true;
                }
            }

            return false;
        }

        internal bool AddMainframe( Mainframe mf )
        {
            if ( MainframeExists( mf ) )
            {
                return false;
            }

            m_Mainframes.Add( mf );
            // Load adds through this method, so a freshly loaded configuration with at least one
            // mainframe reports itself dirty.
            m_bDirty = true;
            return true;
        }

        public Mainframe[] Mainframes
        {
            get
            {
                // Returns a copy, so changing the array does not change the configuration; use
                // AddMainframe or RemoveMainframe instead.
                return m_Mainframes.ToArray();
            }
            set
            {
                // Replaces the whole list without touching the dirty flag. Each incoming mainframe
                // is checked against those already kept, so later duplicates within the array are
                // dropped with a message, and null leaves the list empty.
                m_Mainframes = new List<Mainframe>();

                if ( value == null )
                {
                    return;
                }

                foreach ( Mainframe mainframe in value )
                {
                    if ( !MainframeExists( mainframe ) )
                    {
                        m_Mainframes.Add( mainframe );
                    }
                }
            }
        }

        internal void RemoveMainframe( Mainframe mainframe )
        {
            // Marks the configuration dirty even when the mainframe was not in the list.
            m_Mainframes.Remove( mainframe );
            m_bDirty = true;
        }

        /// <summary>
        /// Reading gives true if the list or any mainframe changed. Writing sets the same value on
        /// the list and on every mainframe, so setting false clears all pending changes.
        /// </summary>
        internal bool IsDirty
        {
            get
            {
                if ( m_bDirty )
                {
                    return true;
                }

                foreach ( Mainframe mainframe in m_Mainframes )
                {
                    if ( mainframe.Dirty )
                    {
                        return true;
                    }
                }

                return false;
            }
            set
            {
                m_bDirty = value;

                foreach ( Mainframe mainframe in m_Mainframes )
                {
                    mainframe.Dirty = value;
                }
            }
        }

        internal void RemoveAllMainframes()
        {
            m_Mainframes.Clear();
            // Clearing counts as a clean state, unlike RemoveMainframe.
            m_bDirty = false;
        }

        internal void Save( string strFilename )
        {
            XmlDocument xmlDoc = new XmlDocument();

            XmlElement xmlElementConfig = xmlDoc.CreateElement( "Mainframes" );
            xmlDoc.AppendChild( xmlElementConfig );

            if ( m_Mainframes != null )
            {
                foreach ( Mainframe mainframe in m_Mainframes )
                {
                    // Each mainframe appends its own content under the root element.
                    mainframe.Save( xmlDoc, xmlElementConfig );
                }
            }

            // Always writes plain XML, never the packed storage format, and overwrites any
            // existing file.
            xmlDoc.Save( strFilename );

            // Only the list-level flag is cleared. Mainframes keep their Dirty flags, so IsDirty
            // can stay true until it is set to false.
            m_bDirty = false;
        }

        internal static Configuration Load( string strFilename )
        {
            Configuration configuration = new Configuration();
            Stream stream = null;

            try
            {
                // A null stream means no configuration was found; the user has already been told,
                // and an empty configuration is returned.
                stream = GetConfigFromFile( strFilename );

                if ( stream == null )
                {
                    return configuration;
                }

                // Both the plain file and the copied memory stream are read from their first byte.
                stream.Position = 0;

                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.Load( stream );

                // Matches Mainframe elements at any depth below any Mainframes element.
                XmlNodeList mainframeList = xmlDoc.SelectNodes( "//Mainframes//Mainframe" );

                if ( mainframeList != null )
                {
                    foreach ( XmlNode mainframeNode in mainframeList )
                    {
                        configuration.AddMainframe( new Mainframe( mainframeNode ) );
                    }
                }

                stream.Dispose();
            }
            catch ( Exception exception )
            {
                // Any read or parse failure is reported this way, and the mainframes added before
                // it stay in the returned configuration.
                percLib32.PERC_ASSERT_FAILURE_EXCEPTION( exception );
            }
            finally
            {
                if ( stream != null )
                {
                    stream.Close();
                }
            }

            return configuration;
        }

        internal static XmlNode GetOrCreateNode( string strName, XmlDocument xmlDoc, XmlNode xmlNodeParent )
        {
            if ( xmlNodeParent == null )
            {
                return null;
            }

            // strName is evaluated as an XPath relative to the parent, so a plain element name
            // finds an existing direct child. When none exists a new element is appended, so
            // repeated calls return the same node.
            XmlNode xmlNode = xmlNodeParent.SelectSingleNode( strName );

            if ( xmlNode == null )
            {
                xmlNode = xmlDoc.CreateElement( strName );
                xmlNodeParent.AppendChild( xmlNode );
            }

            return xmlNode;
        }

        internal static Stream GetConfigFromFile( string FileName )
        {
            Stream config = null;

            try
            {
                NSSFiles nssfile = new NSSFiles();

                if ( nssfile == null )
                {
                    return null;
                }

                INSSStorage NSSRootStorage = null;
                // A file that does not open as packed storage leaves the root null and is read as
                // plain XML.
                nssfile.OpenStorage( FileName, nssFlags.Read | nssFlags.Compression, out NSSRootStorage );

                //Check whether it is a NSS file or normal file
                if ( NSSRootStorage != null )
                {
                    INSSStorage SystemFolders = null;
                    NSSRootStorage.OpenStorage( @"System", nssFlags.Read | nssFlags.Compression, out SystemFolders );

                    if ( SystemFolders == null )
                    {
                        // Each missing level returns null, and the finally block still runs and
                        // shows the no-configuration message for this file.
                        return null;
                    }

                    INSSStorage config_Folders = null;
                    SystemFolders.OpenStorage( "HardwareConfiguration", nssFlags.Read | nssFlags.Compression,
                        out config_Folders );

                    if ( config_Folders == null )
                    {
                        return null;
                    }

                    INSSStream config_Stream = null;
                    config_Folders.OpenStream( "HardwareConfiguration.xml", nssFlags.Read | nssFlags.Compression,
                        out config_Stream );

                    if ( config_Stream == null )
                    {
                        return null;
                    }

                    config = ConvertIStreamToPersistStream( config_Stream );
                    nssfile = null;
                }
                else//Old style
                {
                    // Plain files are opened read-only; the caller owns and closes the returned
                    // stream.
                    config = new FileStream( FileName, FileMode.Open, FileAccess.Read );
                }
            }
            catch ( Exception exception )
            {
                // Errors are reported and turned into a null result, which also triggers the
                // message below.
                percLib32.PERC_ASSERT_FAILURE_EXCEPTION( exception );
                config = null;
            }
            finally
            {
                if ( config == null )
                {
                    string strMessage = string.Format( Resources.IDS_NO_CONFIG_IN_FILE, FileName );

                    PerceptionMessageBox.Show( strMessage, Application.ProductName,
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Asterisk );
                }
            }

            return config;
        }

        internal static PersistStream ConvertIStreamToPersistStream( INSSStream Stream )
        {
            // Only streams that expose the COM IStream interface can be copied; anything else
            // gives null.
            System.Runtime.InteropServices.ComTypes.IStream pStream = Stream as System.Runtime.InteropServices.ComTypes.IStream;

            if ( pStream == null )
            {
                return null;
            }

            System.Runtime.InteropServices.ComTypes.STATSTG myStreamStat;
            // Stat supplies cbSize, the stream's length in bytes, which sizes the buffer and sets
            // the copy length.
            pStream.Stat( out myStreamStat, 0 );

            //Copy contents to memory stream
            PersistStream perceptionStream = new PersistStream();
            perceptionStream.Capacity = (Int32)myStreamStat.cbSize;
            // Copies the whole stream into memory; the zero pointers mean the counts of bytes read
            // and written are not returned.
            pStream.CopyTo( perceptionStream, myStreamStat.cbSize, new IntPtr( 0 ), new IntPtr( 0 ) );
            // Rewound so the caller reads from the first byte.
            perceptionStream.Position = 0;

            return perceptionStream;
        }
    }
}
