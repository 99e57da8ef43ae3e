using System;
using System.IO;
using Perception.Core.Diagnostics;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using System.Globalization;

namespace NorroRix
{
    /// <summary>
    /// Class to provide reading methods for catman binary files
    /// </summary>
    public class cCatmanBinaryFileReader
    {
        /// <summary>
        /// Type of catman export formats
        /// </summary>
        private enum enumCatmanBinaryExportFormat
        {
            /// <summary>
            /// Export format: data type double with 8 bytes
            /// </summary>
            DOUBLE_8_BYTE = 0,
            /// <summary>
            /// Export format: data type single with 4 bytes
            /// </summary>
            SINGLE_4_BYTE = 1,
            /// <summary>
            /// Export format: data type integer with 2 bytes
            /// </summary>
            INTEGER_2_BYTE = 2,
            /// <summary>
            /// unknown format
            /// </summary>
            unknown = 32
        }

        /// <summary>
        /// Type of Perception file formats
        /// </summary>
        private enum enumFileFormat
        {
            /// <summary>
            /// unknown type
            /// </summary>
            unknown = 0,
            /// <summary>
            /// standard catman binary file format
            /// </summary>
            catmanBinaryFormat = 1,
            /// <summary>
            /// standard catman binary file format during online measurement (unfinished file)
            /// </summary>
            catmanBinaryOnlineFormat = 2
        }

        public enum enumTimeChannelType
        {
            /// <summary>
            /// unknown type
            /// </summary>
            unknown = 0,
            /// <summary>
            /// standard time channel
            /// </summary>
            TimeStamp = 1,
            /// <summary>
            /// NTP time channel (special case in firmware 4.2.0)
            /// </summary>
            TimeStamp_NTP = 2,
            /// <summary>
            /// IRIG-B time channel (special case in firmware 4.2.0)
            /// </summary>
            TimeStamp_IRIGB = 3
        }

        private enumFileFormat m_currFileFormat;
        // catman binary file info
        private string _catmanBinaryFileName;
        private bool _isCatmanBinaryFileFormat;
        private int _fileID;

        // global header info
        private cGlobalSection _globalHeaderInfo;
        // channel specific header info
        private List<cChannelHeaderInfo> _channelHeaderInfos;
        // IDs of channels containing timestamps
        private List<int> _timeChannelIDs;

        public string CatmanBinaryFileName
        {
            get { return _catmanBinaryFileName;}
        }

        public bool IsCatmanBinaryFileFormat
        {
            get { return _isCatmanBinaryFileFormat; }
        }

        public int FileID
        {
            get { return _fileID; }
        }

        public cGlobalSection GlobalHeaderInfo
        {
            get { return _globalHeaderInfo; }
        }

        public List<cChannelHeaderInfo> ChannelHeaderInfos
        {
            get { return _channelHeaderInfos; }
        }


        /// <summary>
        /// Constructor of class
        /// </summary>
        public cCatmanBinaryFileReader()
        {
            InitClass();
        }


        private void InitClass()
        {
            m_currFileFormat = enumFileFormat.unknown;
            _isCatmanBinaryFileFormat = false;
            _catmanBinaryFileName = CatmanBinaryFileName;
            _fileID = 0;
            _globalHeaderInfo = null;
            _channelHeaderInfos = new List<cChannelHeaderInfo>();
            _catmanBinaryFileName = string.Empty;
            _timeChannelIDs = new List<int>();
        }


        /// <summary>
        /// Method to scan catman binary file
        /// </summary>
        /// <param name="CatmanBinaryFileName">Catman binary file name</param>
        public void ConnectCatmanBinaryFile(string CatmanBinaryFileName)
        {
            InitClass();
            _catmanBinaryFileName = CatmanBinaryFileName;
            if (File.Exists(_catmanBinaryFileName))
            {
                // check the fileID and format
                GetFileID();

                if (_isCatmanBinaryFileFormat)
                {
                    // read the headerinformation
                    this.ReadChannelHeaderInformation();
                }
            }
            else
            {
                throw new ReadBinaryFileException (string.Format("File not found: {0}", _catmanBinaryFileName));
            }
        }

        /// <summary>
        /// Method to check if selected file is catman binary file
        /// </summary>
        /// <param name="Filename">file to check</param>
        /// <returns>True - File is catman binary file; False - File isn't catman binary file</returns>
        public bool IsCatmanBinaryFile(string Filename)
        {
            int fileID = -1;
            bool isCatmanBinaryFile = false;

            if (File.Exists(Filename) == false)
                return false;

            // create a stream
            FileStream fileStream = new FileStream(Filename, FileMode.Open, FileAccess.Read);

            try
            {
                byte[] buffer = new byte[2];
                // read the file ID
                fileStream.Read(buffer, 0, 2);
                fileID = BitConverter.ToInt16(buffer, 0);
                // check if we got a valid fileID; not 16bit => 32bit fileID or unknown
                if ((fileID < 5006) || (fileID > 5012))
                {
                    fileStream.Position = 0;
                    buffer = new byte[4];
                    // read the file ID
                    fileStream.Read(buffer, 0, 4);
                    fileID = BitConverter.ToInt32(buffer, 0);
                }
                // check if the readet fileID is a valid catman fileID
                switch (fileID)
                {
                    // valid FileIDs are:
                    // 5006, 5007, 5008, 5009, 5010, 5011, 5012
                    case 5006: case 5007: case 5008: case 5009: case 5010: case 5011: case 5012:
                        isCatmanBinaryFile = true;
                        break;
                    // valid 32bit FileIDs are:
                    // 5056, 5057
                    case 5056: case 5057:
                        isCatmanBinaryFile = true;
                        break;
                    // no valid FileID found => not a valid catman binary file
                    default:
                        isCatmanBinaryFile = false;
                        break;
                }
            }
            catch
            {
                isCatmanBinaryFile = false;
            }
            finally
            {
                // close the file stream
                fileStream.Close();
            }
            return isCatmanBinaryFile;
        }

        /// <summary>
        /// Method to check, if selected file is catman binary file and store its file ID
        /// </summary>
        private void GetFileID()
        {
            int fileID = -1;
            if (File.Exists(_catmanBinaryFileName) == false)
                return;

            // create a stream and open the file
            FileStream fileStream = new FileStream(_catmanBinaryFileName, FileMode.Open, FileAccess.Read);

            try
            {
                byte[] buffer = new byte[2];
                // read the file ID
                fileStream.Read(buffer, 0, 2);
                fileID = BitConverter.ToInt16(buffer, 0);
                // check if we got a valid fileID; not 16bit => 32bit fileID or unknown
                if ((fileID < 5006) || (fileID > 5012))
                {
                    fileStream.Position = 0;
                    buffer = new byte[4];
                    // read the file ID
                    fileStream.Read(buffer, 0, 4);
                    fileID = BitConverter.ToInt32(buffer, 0);
                }
                // check if the readet fileID is a valid catman fileID
                switch (fileID)
                {
                    // valid FileIDs are:
                    // 5006, 5007, 5008, 5009, 5010, 5011, 5012
                    case 5006: case 5007: case 5008: case 5009: case 5010: case 5011: case 5012:
                        _isCatmanBinaryFileFormat = true;
                        _fileID = fileID;
                        m_currFileFormat = enumFileFormat.catmanBinaryFormat;
                        break;
                    // valid 32bit FileIDs are:
                    // 5056, 5057
                    case 5056: case 5057:
                        _isCatmanBinaryFileFormat = true;
                        _fileID = fileID;
                        m_currFileFormat = enumFileFormat.catmanBinaryOnlineFormat;
                        break;
                    // no valid FileID found => not a valid catman binary file
                    default:
                        _isCatmanBinaryFileFormat = false;
                        _fileID = 0;
                        m_currFileFormat = enumFileFormat.unknown;
                        break;
                }
            }
            catch(Exception ex)
            {
                DiagnosticsLogger.ReportException(ex);
                throw new ReadBinaryFileException("Exception occurred", ex);
            }
            finally
            {
                // close the file stream
                fileStream.Close();
            }
        }


        /// <summary>
        /// Method to read channel header information from a catman binary file
        /// </summary>
        private int ReadChannelHeaderInformation()
        {
            // result variable
            int result = 100;

            // check which format we get
            if (m_currFileFormat == enumFileFormat.catmanBinaryFormat)
            {
                result = ReadHeaderData_BinaryFormat();
            }
            else if (m_currFileFormat == enumFileFormat.catmanBinaryOnlineFormat)
            {
                result = ReadHeaderData_OnlineFormat();
            }
            else
            {
                // error unknown format
                result = 1;
            }

            // check if everything is ok
            if (result == 0)
            {
                // fill global header info and channel header info into specific Perception structure
                UpdatePerceptionHeader();
            }

            return result;
        }

        /// <summary>
        /// Method to read waveform data values from file depending on file format
        /// </summary>
        /// <param name="waveFormData">cWaveFormData structure for read data</param>
        /// <param name="ChannelId">Id of channel to read</param>
        /// <param name="FirstValueIndex">Index of first value to read [1...MaxValue of file, 1: use start values = default]</param>
        /// <param name="NoOfValues">Number of values to read [0: read all values = default]</param>
        public int ReadWaveFormData(out cWaveFormData waveFormData, int ChannelID, int FirstValueIndex = 1, int NoOfValues = 0)
        {
            // result variable
            int result = 100;

            waveFormData = new cWaveFormData(0);

            // check which format we get
            switch (m_currFileFormat)
            {
                case enumFileFormat.catmanBinaryFormat:
                    result = this.ReadWaveFormData_BinaryFormat(out waveFormData, ChannelID, FirstValueIndex, NoOfValues);
                    break;
                case enumFileFormat.catmanBinaryOnlineFormat:
                    result = this.ReadWaveFormData_OnlineFormat(out waveFormData, ChannelID, FirstValueIndex, NoOfValues);
                    break;
            }

            return result;
        }


        /// <summary>
        /// Method to read header data from a catman binary file in standard binary format
        /// </summary>
        private int ReadHeaderData_BinaryFormat()
        {
            // result variable
            int result = 100;

            // create a stream and open the file
            FileStream fileStream = new FileStream(_catmanBinaryFileName, FileMode.Open, FileAccess.Read);

            try
            {
                cGlobalSection globalSection = new cGlobalSection();
                byte[] buffer;

                // read the data file header
                buffer = new byte[2];
                // read the file ID
                fileStream.Read(buffer, 0, 2);
                _fileID = BitConverter.ToInt16(buffer, 0);
                globalSection.FileID = _fileID;
                if (_fileID >= 5009)
                {
                    buffer = new byte[4];
                    // read the data offset
                    fileStream.Read(buffer, 0, 4);
                    globalSection.DataOffset = BitConverter.ToInt32(buffer, 0);
                }
                if (_fileID > 5004)
                {
                    buffer = new byte[2];
                    fileStream.Read(buffer, 0, 2);
                    int length = BitConverter.ToInt16(buffer, 0);
                    if (length > 0)
                    {
                        buffer = new byte[length];
                        fileStream.Read(buffer, 0, length);
                        globalSection.DataFileComment = Encoding.ASCII.GetString(buffer);
                    }
                }
                if ((_fileID >= 5011) || (_fileID == 7002))
                {
                    globalSection.AdditionalFileInfo = new List<string>();
                    for (int i = 0; i < 32; i++)
                    {
                        buffer = new byte[2];
                        fileStream.Read(buffer, 0, 2);
                        int length = (int)BitConverter.ToInt16(buffer, 0);
                        if (length > 0)
                        {
                            buffer = new byte[length];
                            fileStream.Read(buffer, 0, length);
                            globalSection.AdditionalFileInfo.Add(Encoding.ASCII.GetString(buffer));
                        }
                    }
                }
                buffer = new byte[2];
                fileStream.Read(buffer, 0, 2);
                globalSection.NoOfChans = BitConverter.ToInt16(buffer, 0);
                if (_fileID >= 5010)
                {
                    buffer = new byte[4];
                    // read the maximal channel length
                    fileStream.Read(buffer, 0, 4);
                    globalSection.MaxChanLen = BitConverter.ToInt32(buffer, 0);
                    globalSection.OffsetForChanLenEntry = new List<int>();
                    for (int i = 0; i < globalSection.NoOfChans; i++)
                    {
                        buffer = new byte[4];
                        // read the offset of the channel length entry
                        fileStream.Read(buffer, 0, 4);
                        globalSection.OffsetForChanLenEntry.Add(BitConverter.ToInt32(buffer, 0));
                    }
                    buffer = new byte[4];
                    // read the reduction factor
                    fileStream.Read(buffer, 0, 4);
                    globalSection.ReductionFactor = BitConverter.ToInt32(buffer, 0);
                }
                // save the data in global member
                this._globalHeaderInfo = globalSection;

                this._channelHeaderInfos = new List<cChannelHeaderInfo>();
                // read channel specific header info
                cChannelHeaderInfo channelHeaderInfo;
                cVB_DB_CHANHEADER db_chanHeader = new cVB_DB_CHANHEADER();
                cDBSensorInfo db_sensorInfo = new cDBSensorInfo();

                for (int i = 0; i < globalSection.NoOfChans; i++)
                {
                    cChannelHeaderSection channelHeaderSection = new cChannelHeaderSection();
                    buffer = new byte[2];
                    fileStream.Read(buffer, 0, 2);
                    channelHeaderSection.DbChannelLocation = BitConverter.ToInt16(buffer, 0);
                    buffer = new byte[4];
                    fileStream.Read(buffer, 0, 4);
                    channelHeaderSection.ChannelLength = BitConverter.ToInt32(buffer, 0);
                    buffer = new byte[2];
                    fileStream.Read(buffer, 0, 2);
                    int length = BitConverter.ToInt16(buffer, 0);
                    if (length > 0)
                    {
                        buffer = new byte[length];
                        fileStream.Read(buffer, 0, length);
                        channelHeaderSection.ChannelName = Encoding.Default.GetString(buffer);
                    }
                    buffer = new byte[2];
                    fileStream.Read(buffer, 0, 2);
                    length = BitConverter.ToInt16(buffer, 0);
                    if (length > 0)
                    {
                        buffer = new byte[length];
                        fileStream.Read(buffer, 0, length);
                        channelHeaderSection.Unit = Encoding.Default.GetString(buffer);
                    }
                    if (_fileID < 5010)
                    {
                        buffer = new byte[2];
                        fileStream.Read(buffer, 0, 2);
                        length = BitConverter.ToInt16(buffer, 0);
                        if (length > 0)
                        {
                            buffer = new byte[length];
                            fileStream.Read(buffer, 0, length);
                            channelHeaderSection.DateOfMeasurement = Encoding.ASCII.GetString(buffer);
                        }
                        buffer = new byte[2];
                        fileStream.Read(buffer, 0, 2);
                        length = BitConverter.ToInt16(buffer, 0);
                        if (length > 0)
                        {
                            buffer = new byte[length];
                            fileStream.Read(buffer, 0, length);
                            channelHeaderSection.TimeOfMeasurement = Encoding.ASCII.GetString(buffer);
                        }
                        channelHeaderSection.DateTimeOfMeasurement = ConvertToDateTime(
                            channelHeaderSection.DateOfMeasurement, channelHeaderSection.TimeOfMeasurement);
                    }
                    buffer = new byte[2];
                    fileStream.Read(buffer, 0, 2);
                    length = BitConverter.ToInt16(buffer, 0);
                    if (length > 0)
                    {
                        buffer = new byte[length];
                        fileStream.Read(buffer, 0, length);
                        channelHeaderSection.ChannelComment = Encoding.ASCII.GetString(buffer);
                    }
                    if (_fileID >= 5007)
                    {
                        buffer = new byte[2];
                        fileStream.Read(buffer, 0, 2);
                        channelHeaderSection.DataFormat = BitConverter.ToInt16(buffer, 0);
                        buffer = new byte[2];
                        fileStream.Read(buffer, 0, 2);
                        channelHeaderSection.DataSize = BitConverter.ToInt16(buffer, 0);
                    }
                    else
                    {
                        //assume double
                        channelHeaderSection.DataSize = 8;
                    }
                    if (_fileID >= 5010)
                    {
                        buffer = new byte[8];
                        fileStream.Read(buffer, 0, 8);
                        double dTimeOfMeasurement = BitConverter.ToDouble(buffer, 0);
                        channelHeaderSection.DateTimeOfMeasurement = DateTime.FromOADate(dTimeOfMeasurement);
                        channelHeaderSection.DateOfMeasurement = channelHeaderSection.DateTimeOfMeasurement.Date.ToShortDateString();
                        channelHeaderSection.TimeOfMeasurement = channelHeaderSection.DateTimeOfMeasurement.TimeOfDay.ToString();
                    }
                    if (_fileID >= 5008)
                    {
                        buffer = new byte[4];
                        // read the size of the extended channel header
                        fileStream.Read(buffer, 0, 4);
                        channelHeaderSection.ExtendedChannelHeaderSize = BitConverter.ToInt32(buffer, 0);
                        // extended channel header
                        CheckBlockSize(fileStream, channelHeaderSection.ExtendedChannelHeaderSize);
                        buffer = new byte[channelHeaderSection.ExtendedChannelHeaderSize];
                        fileStream.Read(buffer, 0, buffer.Length);

                        cVB_DB_CHANHEADER.ExtendedChannelHeaderType extChannelInfo = new cVB_DB_CHANHEADER.ExtendedChannelHeaderType();

                        result = db_chanHeader.DecodeExtendedChanHeader(buffer, out extChannelInfo);

                        // save the data
                        channelHeaderSection.ExtendedChannelHeader = extChannelInfo;
                    }

                    if (_fileID >= 5009)
                    {
                        buffer = new byte[3];
                        // read linearisation mode, user scale type and number of scale data points
                        fileStream.Read(buffer, 0, 3);
                        channelHeaderSection.LinearisationMode = buffer[0];
                        channelHeaderSection.UserScaleType = buffer[1];
                        channelHeaderSection.NoOfScaleDataPoints = buffer[2];
                        for (int j = 0; j < channelHeaderSection.NoOfScaleDataPoints; j++)
                        {
                            buffer = new byte[8];
                            fileStream.Read(buffer, 0, 8);
                            channelHeaderSection.ScaleData.Add(BitConverter.ToDouble(buffer, 0));
                        }
                        buffer = new byte[2];
                        fileStream.Read(buffer, 0, 2);
                        channelHeaderSection.ThermoType = BitConverter.ToInt16(buffer, 0);
                        buffer = new byte[2];
                        fileStream.Read(buffer, 0, 2);
                        length = BitConverter.ToInt16(buffer, 0);
                        if (length > 0)
                        {
                            buffer = new byte[length];
                            fileStream.Read(buffer, 0, length);
                            channelHeaderSection.Formula = Encoding.ASCII.GetString(buffer);
                        }
                    }
                    if (_fileID >= 5012)
                    {
                        buffer = new byte[4];
                        // read the size of the sensor info
                        fileStream.Read(buffer, 0, 4);
                        channelHeaderSection.DbSensorInfoSize = BitConverter.ToInt32(buffer, 0);
                        // sensor info
                        CheckBlockSize(fileStream, channelHeaderSection.DbSensorInfoSize);
                        buffer = new byte[channelHeaderSection.DbSensorInfoSize];
                        fileStream.Read(buffer, 0, buffer.Length);

                        cDBSensorInfo.SensorInfoType sensorInfo = new cDBSensorInfo.SensorInfoType();

                        result = db_sensorInfo.DecodeSensorInfo(buffer, out sensorInfo);

                        // save the data
                        channelHeaderSection.DbSensorInfo = sensorInfo;
                    }

                    channelHeaderInfo = new cChannelHeaderInfo();
                    channelHeaderInfo.ChannelID = i;
                    channelHeaderInfo.HeaderData = channelHeaderSection;

                    switch (channelHeaderSection.ExtendedChannelHeader.ExportFormat)
                    {
                        case (int)enumCatmanBinaryExportFormat.DOUBLE_8_BYTE:
                            channelHeaderInfo.DataBlockInfo.ChannelDataTypeByteLength = 8;
                            break;
                        case (int)enumCatmanBinaryExportFormat.SINGLE_4_BYTE:
                            channelHeaderInfo.DataBlockInfo.ChannelDataTypeByteLength = 4;
                            break;
                        case (int)enumCatmanBinaryExportFormat.INTEGER_2_BYTE:
                            channelHeaderInfo.DataBlockInfo.ChannelDataTypeByteLength = 2;
                            break;
                        default:
                            channelHeaderInfo.DataBlockInfo.ChannelDataTypeByteLength = 8;
                            break;
                    }

                    if (_fileID >= 5009)
                    {
                        long currDataBlockSize;

                        if (channelHeaderInfo.HeaderData.ExtendedChannelHeader.ExportFormat == (int)enumCatmanBinaryExportFormat.INTEGER_2_BYTE)
                        {
                            currDataBlockSize = channelHeaderSection.ChannelLength * channelHeaderInfo.DataBlockInfo.ChannelDataTypeByteLength + 2 * sizeof(Double);
                        }
                        else
                        {
                            currDataBlockSize = channelHeaderSection.ChannelLength * channelHeaderInfo.DataBlockInfo.ChannelDataTypeByteLength;
                        }
                        // save data block size
                        channelHeaderInfo.DataBlockInfo.ChannelDataBlockSize = currDataBlockSize;
                        if (i == 0)
                        {
                            // save start position of data of first channel
                            channelHeaderInfo.DataBlockInfo.ChannelDataStartPosition = globalSection.DataOffset;
                        }
                        else
                        {
                            // save start position of data of current channel
                            channelHeaderInfo.DataBlockInfo.ChannelDataStartPosition = this._channelHeaderInfos[i - 1].DataBlockInfo.ChannelDataStartPosition + this._channelHeaderInfos[i - 1].DataBlockInfo.ChannelDataBlockSize;
                        }
                    }

                    channelHeaderInfo.IsTimeChannel = this.IsTimeChannel(channelHeaderSection.ChannelName, out enumTimeChannelType timeChanType);
                    // determine type of dectected time channel
                    channelHeaderInfo.PerceptionHeader.TimeCannelType = timeChanType;
                    if (channelHeaderInfo.IsTimeChannel)
                    {
                        channelHeaderInfo.PerceptionHeader.TimeChannelID = channelHeaderInfo.ChannelID;
                        _timeChannelIDs.Add(channelHeaderInfo.ChannelID);
                    }
                    // calculate the specific header for Perception
                    channelHeaderInfo.PerceptionHeader.dXStep = channelHeaderInfo.HeaderData.ExtendedChannelHeader.dt / 1000; // ?ms => s
                    channelHeaderInfo.PerceptionHeader.dX0 = channelHeaderSection.ExtendedChannelHeader.T0;

                    this._channelHeaderInfos.Add(channelHeaderInfo);
                }

                // check file format version to calculate position of data blocks, if not available in header
                if (_fileID < 5009)
                {
                    // save current position in file stream, as start position of data block
                    this._globalHeaderInfo.DataOffset = (int)fileStream.Position;
                    // calculate all further start positions
                    for (int i = 0; i < this._channelHeaderInfos.Count; i++)
                    {
                        cChannelHeaderInfo currChannelInfo = this._channelHeaderInfos[i];
                        // calculate block size; only 8 byte double available
                        long currDataBlockSize = currChannelInfo.HeaderData.ChannelLength * currChannelInfo.DataBlockInfo.ChannelDataTypeByteLength;
                        // save data block size
                        currChannelInfo.DataBlockInfo.ChannelDataBlockSize = currDataBlockSize;
                        if (i == 0)
                        {
                            // save start position of data of first channel
                            currChannelInfo.DataBlockInfo.ChannelDataStartPosition = this._globalHeaderInfo.DataOffset;
                        }
                        else
                        {
                            // save start position of data of current channel
                            currChannelInfo.DataBlockInfo.ChannelDataStartPosition = this._channelHeaderInfos[i - 1].DataBlockInfo.ChannelDataStartPosition + this._channelHeaderInfos[i - 1].DataBlockInfo.ChannelDataBlockSize + 2 * sizeof(Double);
                        }
                    }
                }

                long currPosition = 0;
                if (this._channelHeaderInfos.Count > 0)
                {
                    // calculate position after data block
                    currPosition = this._channelHeaderInfos[this._channelHeaderInfos.Count - 1].DataBlockInfo.ChannelDataStartPosition + this._channelHeaderInfos[this._channelHeaderInfos.Count - 1].DataBlockInfo.ChannelDataBlockSize;
                    if (_fileID < 5009)
                    {
                        currPosition += 2 * sizeof(Double);
                    }
                }
                // check if there can be a post data section
                if ((currPosition > this._globalHeaderInfo.DataOffset) && (currPosition < fileStream.Length))
                {
                    //check, if there can be a post data section
                    fileStream.Position = currPosition;
                    buffer = new byte[2];
                    fileStream.Read(buffer, 0, 2);
                    if (BitConverter.ToInt16(buffer, 0) == 4001)
                    {
                        for (int i = 0; i < globalSection.NoOfChans; i++)
                        {
                            cPostDataSection postData = this._channelHeaderInfos[i].PostData;
                            buffer = new byte[2];
                            fileStream.Read(buffer, 0, 2);
                            int length = BitConverter.ToInt16(buffer, 0);
                            if (length > 0)
                            {
                                buffer = new byte[length];
                                fileStream.Read(buffer, 0, length);
                                postData.FormatString = Encoding.ASCII.GetString(buffer);
                            }
                        }
                    }
                }

                // we are done successfully
                result = 0;
            }
            catch (Exception ex)
            {
                DiagnosticsLogger.ReportException(ex);
                throw new ReadBinaryFileException("Exception occurred", ex);
            }
            finally
            {
                // close the file stream
                fileStream.Close();
            }

            return result;
        }

        private ISampleConverter GetConverter(byte exportFormat, double minValue, double maxValue)
        {
            //Catman Binary file format
            //2-Byte Integer
            //starting position + 0: 8 Byte: min Value
            //starting position + 8: 8 Byte: max Value
            //starting position +16: Samples [NOS] 2 Byte each

            //4-Byte Single
            //no starting position
            //starting position +0: samples [NOS] Single each

            //8-Byte Double
            //no starting position
            //starting position +0: Samples [NOS] Double each
            switch (exportFormat)
            {
                case (int)enumCatmanBinaryExportFormat.DOUBLE_8_BYTE:
                    return new DoubleSampleConverter();
                case (int)enumCatmanBinaryExportFormat.SINGLE_4_BYTE:
                    return new FloatSampleConverter();
#pragma warning disable 618
                case (int)enumCatmanBinaryExportFormat.INTEGER_2_BYTE:
                    return new ShortSampleConverter(minValue, maxValue);
#pragma warning restore 618
                default:
                    return new DoubleSampleConverter();
            }
        }

        /// <summary>
        /// Method to check that a size read from the file fits into the remaining file
        /// </summary>
        private static void CheckBlockSize(FileStream fileStream, long size)
        {
            if ((size < 0) || (size > fileStream.Length - fileStream.Position))
            {
                throw new ReadBinaryFileException(string.Format("Invalid block size {0} at file position {1}", size, fileStream.Position));
            }
        }

        /// <summary>
        /// Method to read measurement values from a catman binary file in standard binary format
        /// </summary>
        /// <param name="waveFormData">cWaveFormData structure for read data</param>
        /// <param name="ChannelId">Id of channel to read</param>
        /// <param name="FirstValueIndex">Index of first value to read [1...MaxValue of file, 1: use start values = default]</param>
        /// <param name="NoOfValues">Number of values to read [0: read all values = default]</param>
        private int ReadWaveFormData_BinaryFormat(out cWaveFormData waveFormData, int ChannelId, long FirstValueIndex = 1, int NoOfValues = 0)
        {
            // result variable
            int result = 100;
            waveFormData = new cWaveFormData(0);
            // global variables
            cWaveFormData readData;
            byte[] buffer;

            int currChannelArrayIndex = -1;
            int counter = 0;
            foreach (cChannelHeaderInfo currChannelInfo in this._channelHeaderInfos)
            {
                if (currChannelInfo.ChannelID == ChannelId)
                {
                    currChannelArrayIndex = counter;
                    break;
                }

                counter++;
            }

            if (currChannelArrayIndex < 0)
            {
                throw new ReadBinaryFileException(string.Format("No channel found for specified ID. ChannelId={0}, FirstValueIndex={1}, NoOfValues={2}",ChannelId,FirstValueIndex,NoOfValues));
            }

            if (FirstValueIndex < 1 || FirstValueIndex > this._channelHeaderInfos[currChannelArrayIndex].HeaderData.ChannelLength)
            {
                throw new ReadBinaryFileException(string.Format("FirstValueIndex should be >= 1 and <= channel length. ChannelId={0}, FirstValueIndex={1}, NoOfValues={2}, channelLength={3}", ChannelId, FirstValueIndex, NoOfValues, this._channelHeaderInfos[currChannelArrayIndex].HeaderData.ChannelLength));
            }

            if (NoOfValues < 0 )
            {
                throw new ReadBinaryFileException(string.Format("NoOfValues should be >= 0. ChannelId={0}, FirstValueIndex={1}, NoOfValues={2}", ChannelId, FirstValueIndex, NoOfValues));
            }

            // create a stream and open the file
            FileStream fileStream = new FileStream(_catmanBinaryFileName, FileMode.Open, FileAccess.Read);

            try
            {
                // determine start position and number of bytes of measurement data
                long startPosition = this._channelHeaderInfos[currChannelArrayIndex].DataBlockInfo.ChannelDataStartPosition;
                long startSkipPosition = 0;
                long dataBlockSize = this._channelHeaderInfos[currChannelArrayIndex].DataBlockInfo.ChannelDataBlockSize;
                long channelLength = this._channelHeaderInfos[currChannelArrayIndex].HeaderData.ChannelLength;
                if ((channelLength < 0) || (channelLength > fileStream.Length) || (dataBlockSize < 0) || (dataBlockSize > fileStream.Length))
                {
                    throw new ReadBinaryFileException(string.Format("Channel length exceeds file size. ChannelId={0}, channelLength={1}", ChannelId, channelLength));
                }

                switch (this._channelHeaderInfos[currChannelArrayIndex].HeaderData.ExtendedChannelHeader.ExportFormat)
                {
                    case (int)enumCatmanBinaryExportFormat.DOUBLE_8_BYTE:
                        // set byte skip value, which defines the start value to read
                        startSkipPosition = (FirstValueIndex - 1) * 8;
                        break;
                    case (int)enumCatmanBinaryExportFormat.SINGLE_4_BYTE:
                        // set byte skip value, which defines the start value to read
                        startSkipPosition = (FirstValueIndex - 1) * 4;
                        break;
                    case (int)enumCatmanBinaryExportFormat.INTEGER_2_BYTE:
                        // set byte skip value, which defines the start value to read
                        startSkipPosition = 2 * sizeof(Double) + ((FirstValueIndex - 1) * 2);
                        break;
                    default:
                        startSkipPosition = 0;
                        break;
                }

                // check parameters NoOfValues and FirstValueIndex
                if (NoOfValues < 1)
                {
                    // read to the end of data block
                    dataBlockSize = this._channelHeaderInfos[currChannelArrayIndex].DataBlockInfo.ChannelDataBlockSize - startSkipPosition;
                    // set result array size
                    readData = new cWaveFormData(dataBlockSize / this._channelHeaderInfos[currChannelArrayIndex].DataBlockInfo.ChannelDataTypeByteLength);
                }
                else
                {
                    // set result array size
                    readData = new cWaveFormData(NoOfValues);
                    // set the number of bytes to read
                    switch (this._channelHeaderInfos[currChannelArrayIndex].HeaderData.ExtendedChannelHeader.ExportFormat)
                    {
                        case (int)enumCatmanBinaryExportFormat.DOUBLE_8_BYTE:
                            dataBlockSize = NoOfValues * 8;
                            // check the number of bytes to read
                            if (startSkipPosition + dataBlockSize > this._channelHeaderInfos[currChannelArrayIndex].DataBlockInfo.ChannelDataBlockSize)
                            {
                                // calculate and set the number of bytes to read
                                dataBlockSize = this._channelHeaderInfos[currChannelArrayIndex].DataBlockInfo.ChannelDataBlockSize - startSkipPosition;
                                // set the array size
                                readData = new cWaveFormData(dataBlockSize / 8);
                            }
                            break;
                        case (int)enumCatmanBinaryExportFormat.SINGLE_4_BYTE:
                            dataBlockSize = NoOfValues * 4;
                            // check the number of bytes to read
                            if (startSkipPosition + dataBlockSize > this._channelHeaderInfos[currChannelArrayIndex].DataBlockInfo.ChannelDataBlockSize)
                            {
                                // calculate and set the number of bytes to read
                                dataBlockSize = this._channelHeaderInfos[currChannelArrayIndex].DataBlockInfo.ChannelDataBlockSize - startSkipPosition;
                                // set the array size
                                readData = new cWaveFormData(dataBlockSize / 4);
                            }
                            break;
                        case (int)enumCatmanBinaryExportFormat.INTEGER_2_BYTE:
                            dataBlockSize = NoOfValues * 2;
                            // check the number of bytes to read
                            if (startSkipPosition + dataBlockSize > this._channelHeaderInfos[currChannelArrayIndex].DataBlockInfo.ChannelDataBlockSize)
                            {
                                // calculate and set the number of bytes to read
                                dataBlockSize = this._channelHeaderInfos[currChannelArrayIndex].DataBlockInfo.ChannelDataBlockSize - startSkipPosition;
                                // set the array size
                                readData = new cWaveFormData(dataBlockSize / 2);
                            }
                            break;
                        default:
                            dataBlockSize = this._channelHeaderInfos[currChannelArrayIndex].DataBlockInfo.ChannelDataBlockSize;
                            // check the number of bytes to read
                            if (startSkipPosition + dataBlockSize > this._channelHeaderInfos[currChannelArrayIndex].DataBlockInfo.ChannelDataBlockSize)
                            {
                                // calculate and set the number of bytes to read
                                dataBlockSize = this._channelHeaderInfos[currChannelArrayIndex].DataBlockInfo.ChannelDataBlockSize - startSkipPosition;
                                // set the array size
                                readData = new cWaveFormData(dataBlockSize / 8);
                            }
                            break;
                    }
                }

                // set file pointer to start of channel data
                fileStream.Position = startPosition;

                double minValue = double.NaN;
                double maxValue = double.NaN;
                if (this._channelHeaderInfos[currChannelArrayIndex].HeaderData.ExtendedChannelHeader.ExportFormat == (int)enumCatmanBinaryExportFormat.INTEGER_2_BYTE)
                {
                    //Catman Binary file format
                    //2-Byte Integer
                    //starting position + 0: 8 Byte: min Value
                    //starting position + 8: 8 Byte: max Value
                    //starting position +16: Samples [NOS] 2 Byte each
                    buffer = new byte[2 * sizeof(Double)];
                    fileStream.Read(buffer, 0, buffer.Length);
                    counter = 0;
                    minValue = BitConverter.ToDouble(buffer, counter);
                    readData.MinValue = minValue;
                    counter += sizeof(Double);
                    maxValue = BitConverter.ToDouble(buffer, counter);
                    readData.MaxValue = maxValue;
                    counter += sizeof(Double);
                }

                // skip file pointer to start position to read
                fileStream.Position = startPosition + startSkipPosition;
                // create a buffer for data
                buffer = new byte[dataBlockSize];
                // read the data
                fileStream.Read(buffer, 0, buffer.Length);
                counter = 0;
                ISampleConverter converter = GetConverter(
                    this._channelHeaderInfos[currChannelArrayIndex].HeaderData.ExtendedChannelHeader.ExportFormat,
                    minValue,
                    maxValue);
                if (converter != null)
                {
                    converter.Convert(buffer, readData.Values);
                }

                waveFormData = readData;
                // we are done successfully
                result = 0;
            }
            catch (Exception ex)
            {
                DiagnosticsLogger.ReportException(ex);
                throw new ReadBinaryFileException(string.Format("Exception occurred. ChannelId={0}, FirstValueIndex={1}, NoOfValues={2}", ChannelId, FirstValueIndex, NoOfValues), ex);
            }
            finally
            {
                // close the file Stream
                fileStream.Close();
            }

            return result;
        }

        /// <summary>
        /// Method to read header data from a catman binary file in online binary format
        /// </summary>
        private int ReadHeaderData_OnlineFormat()
        {
            // result variable
            int result = 100;

            // create a stream and open the file
            FileStream fileStream = new FileStream(_catmanBinaryFileName, FileMode.Open, FileAccess.Read);

            try
            {
                cGlobalSection globalSection = new cGlobalSection();
                byte[] buffer;

                // read the data file header
                buffer = new byte[4];
                // read the file ID
                fileStream.Read(buffer, 0, 4);
                _fileID = BitConverter.ToInt32(buffer, 0);
                globalSection.FileID = _fileID;
                buffer = new byte[4];
                // read the number of channels
                fileStream.Read(buffer, 0, 4);
                globalSection.NoOfChans = BitConverter.ToInt32(buffer, 0);
                CheckBlockSize(fileStream, globalSection.NoOfChans);
                if (_fileID >= 5056)
                {
                    buffer = new byte[4];
                    // read the data offset
                    fileStream.Read(buffer, 0, 4);
                    globalSection.DataOffset = BitConverter.ToInt32(buffer, 0);
                    buffer = new byte[2];
                    fileStream.Read(buffer, 0, 2);
                    int length = BitConverter.ToInt16(buffer, 0);
                    if (length > 0)
                    {
                        buffer = new byte[length];
                        fileStream.Read(buffer, 0, length);
                        globalSection.DataFileComment = Encoding.ASCII.GetString(buffer);
                    }
                }

                // check if we have a catman online binary file, with empty additional information
                if (_fileID >= 5057)
                {
                    // add the 32 additional file info strings; however, we have not found yet a catman export with filled additional info strings
                    globalSection.AdditionalFileInfo = new List<string>();
                    for(int i=0; i<32; i++)
                    {
                        buffer = new byte[2];
                        fileStream.Read(buffer, 0, 2);
                        int length = (int)BitConverter.ToInt16(buffer, 0);
                        if (length > 0)
                        {
                            buffer = new byte[length];
                            fileStream.Read(buffer, 0, length);
                            globalSection.AdditionalFileInfo.Add(Encoding.ASCII.GetString(buffer));
                        }
                    }
                }
                // save the data in global member
                this._globalHeaderInfo = globalSection;

                // read channel specific header info
                cChannelHeaderInfo channelHeaderInfo;
                cVB_DB_CHANHEADER db_chanHeader = new cVB_DB_CHANHEADER();
                cDBSensorInfo db_sensorInfo = new cDBSensorInfo();

                for (int i = 0; i < globalSection.NoOfChans; i++)
                {
                    cChannelHeaderSection channelHeaderSection = new cChannelHeaderSection();
                    // get the channel location
                    buffer = new byte[2];
                    fileStream.Read(buffer, 0, 2);
                    channelHeaderSection.DbChannelLocation = BitConverter.ToInt16(buffer, 0);
                    // get channel name
                    buffer = new byte[2];
                    fileStream.Read(buffer, 0, 2);
                    int length = BitConverter.ToInt16(buffer, 0);
                    if (length > 0)
                    {
                        buffer = new byte[length];
                        fileStream.Read(buffer, 0, length);
                        channelHeaderSection.ChannelName = Encoding.ASCII.GetString(buffer);
                    }
                    // get unit
                    buffer = new byte[2];
                    fileStream.Read(buffer, 0, 2);
                    length = BitConverter.ToInt16(buffer, 0);
                    if (length > 0)
                    {
                        buffer = new byte[length];
                        fileStream.Read(buffer, 0, length);
                        channelHeaderSection.Unit = Encoding.ASCII.GetString(buffer);
                    }
                    if (_fileID <= 5055)
                    {
                        // get date of measurement
                        buffer = new byte[2];
                        fileStream.Read(buffer, 0, 2);
                        length = BitConverter.ToInt16(buffer, 0);
                        if (length > 0)
                        {
                            buffer = new byte[length];
                            fileStream.Read(buffer, 0, length);
                            channelHeaderSection.DateOfMeasurement = Encoding.ASCII.GetString(buffer);
                        }
                        // get time of measurement
                        buffer = new byte[2];
                        fileStream.Read(buffer, 0, 2);
                        length = BitConverter.ToInt16(buffer, 0);
                        if (length > 0)
                        {
                            buffer = new byte[length];
                            fileStream.Read(buffer, 0, length);
                            channelHeaderSection.TimeOfMeasurement = Encoding.ASCII.GetString(buffer);
                        }
                        // create a date time string out of date and time
                        channelHeaderSection.DateTimeOfMeasurement = ConvertToDateTime(
                            channelHeaderSection.DateOfMeasurement, channelHeaderSection.TimeOfMeasurement);
                    }
                    else
                    {
                        // get channel comment
                        buffer = new byte[2];
                        fileStream.Read(buffer, 0, 2);
                        length = BitConverter.ToInt16(buffer, 0);
                        if (length > 0)
                        {
                            buffer = new byte[length];
                            fileStream.Read(buffer, 0, length);
                            channelHeaderSection.ChannelComment = Encoding.ASCII.GetString(buffer);
                        }
                        // get datetime of measurement
                        buffer = new byte[8];
                        fileStream.Read(buffer, 0, 8);
                        double dTimeOfMeasurement = BitConverter.ToDouble(buffer, 0);
                        channelHeaderSection.DateTimeOfMeasurement = DateTime.FromOADate(dTimeOfMeasurement);
                        channelHeaderSection.DateOfMeasurement = channelHeaderSection.DateTimeOfMeasurement.Date.ToShortDateString();
                        channelHeaderSection.TimeOfMeasurement = channelHeaderSection.DateTimeOfMeasurement.TimeOfDay.ToString();
                    }
                    // get channel header size
                    buffer = new byte[4];
                    fileStream.Read(buffer, 0, 4);
                    channelHeaderSection.ExtendedChannelHeaderSize = BitConverter.ToInt32(buffer, 0);

                    // get the extended channel header
                    CheckBlockSize(fileStream, channelHeaderSection.ExtendedChannelHeaderSize);
                    buffer = new byte[channelHeaderSection.ExtendedChannelHeaderSize];
                    fileStream.Read(buffer, 0, buffer.Length);

                    cVB_DB_CHANHEADER.ExtendedChannelHeaderType extChannelInfo = new cVB_DB_CHANHEADER.ExtendedChannelHeaderType();

                    result = db_chanHeader.DecodeExtendedChanHeader(buffer, out extChannelInfo);

                    // save the data
                    channelHeaderSection.ExtendedChannelHeader = extChannelInfo;

                    // check for catman binary online file with extended info
                    if (_fileID >= 5057)
                    {
                        buffer = new byte[3];
                        // read linearisation mode, user scale type and number of scale data points
                        fileStream.Read(buffer, 0, 3);
                        channelHeaderSection.LinearisationMode = buffer[0];
                        channelHeaderSection.UserScaleType = buffer[1];
                        channelHeaderSection.NoOfScaleDataPoints = buffer[2];
                        for (int j = 0; j < channelHeaderSection.NoOfScaleDataPoints; j++)
                        {
                            buffer = new byte[8];
                            fileStream.Read(buffer, 0, 8);
                            channelHeaderSection.ScaleData.Add(BitConverter.ToDouble(buffer, 0));
                        }
                        buffer = new byte[2];
                        fileStream.Read(buffer, 0, 2);
                        channelHeaderSection.ThermoType = BitConverter.ToInt16(buffer, 0);
                        buffer = new byte[2];
                        fileStream.Read(buffer, 0, 2);
                        length = BitConverter.ToInt16(buffer, 0);
                        if (length > 0)
                        {
                            buffer = new byte[length];
                            fileStream.Read(buffer, 0, length);
                            channelHeaderSection.Formula = Encoding.ASCII.GetString(buffer);
                        }
                        buffer = new byte[4];
                        // read the size of the sensor info
                        fileStream.Read(buffer, 0, 4);
                        channelHeaderSection.DbSensorInfoSize = BitConverter.ToInt32(buffer, 0);
                        // sensor info
                        CheckBlockSize(fileStream, channelHeaderSection.DbSensorInfoSize);
                        buffer = new byte[channelHeaderSection.DbSensorInfoSize];
                        fileStream.Read(buffer, 0, buffer.Length);

                        cDBSensorInfo.SensorInfoType sensorInfo = new cDBSensorInfo.SensorInfoType();

                        result = db_sensorInfo.DecodeSensorInfo(buffer, out sensorInfo);

                        // save the data
                        channelHeaderSection.DbSensorInfo = sensorInfo;
                    }

                    channelHeaderInfo = new cChannelHeaderInfo();
                    channelHeaderInfo.ChannelID = i;
                    channelHeaderInfo.HeaderData = channelHeaderSection;

                    // data block size can only be estimated until import is finished, do this later if possible. Anyway, not important for export data format

                    channelHeaderInfo.IsTimeChannel = this.IsTimeChannel(channelHeaderSection.ChannelName, out enumTimeChannelType timeChanType);
                    // determine type of dectected time channel
                    channelHeaderInfo.PerceptionHeader.TimeCannelType = timeChanType;
                    if (channelHeaderInfo.IsTimeChannel)
                    {
                        channelHeaderInfo.PerceptionHeader.TimeChannelID = channelHeaderInfo.ChannelID;
                        _timeChannelIDs.Add(channelHeaderInfo.ChannelID);
                    }

                    // calculate the specific header for Perception
                    channelHeaderInfo.PerceptionHeader.dXStep = channelHeaderInfo.HeaderData.ExtendedChannelHeader.dt / 1000; // ?ms => s
                    channelHeaderInfo.PerceptionHeader.dX0 = channelHeaderSection.ExtendedChannelHeader.T0;

                    this._channelHeaderInfos.Add(channelHeaderInfo);
                }

                // check for catman online type <5001>
                buffer = new byte[2];
                fileStream.Read(buffer, 0, 2);
                if (BitConverter.ToInt16(buffer, 0) == 5001)
                {
                    for (int i = 0; i < globalSection.NoOfChans; i++)
                    {
                        cPostDataSection postData = this._channelHeaderInfos[i].PostData;
                        buffer = new byte[2];
                        fileStream.Read(buffer, 0, 2);
                        int length = BitConverter.ToInt16(buffer, 0);
                        if (length > 0)
                        {
                            buffer = new byte[length];
                            fileStream.Read(buffer, 0, length);
                            postData.FormatString = Encoding.ASCII.GetString(buffer);
                        }
                    }
                }

                // we are done
                result = 0;
            }
            catch (Exception ex)
            {
                DiagnosticsLogger.ReportException(ex);
                throw new ReadBinaryFileException("Exception occurred", ex);
            }
            finally
            {
                // close the file stream
                fileStream.Close();
            }

            return result;
        }

        /// <summary>
        /// Private class to store channel data
        /// </summary>
        private class cOnlineChanData
        {
            /// <summary>
            /// ID of channel
            /// </summary>
            public int ChanID { get; private set; }
            /// <summary>
            /// minimal value of channel
            /// </summary>
            public double MinValue { get; private set; }
            /// <summary>
            /// maximal value of channel
            /// </summary>
            public double MaxValue { get; private set; }
            /// <summary>
            /// values of this channel
            /// </summary>
            public List<double> Values { get; private set; }

            /// <summary>
            /// create a new ChannelData structure, defined as private, internal structure
            /// </summary>
            /// <param name="chanID"></param>
            public cOnlineChanData(int chanID)
            {
                ChanID = chanID;
                MinValue = double.NaN;
                MaxValue = double.NaN;
                Values = new List<double>();
            }

            /// <summary>
            /// add a new value to channel data
            /// </summary>
            /// <param name="value"></param>
            public void AddValue(double value)
            {
                // if first value => set min and max value to value
                if (this.Values.Count > 0)
                {
                    MinValue = Math.Min(MinValue, value);
                    MaxValue = Math.Max(MaxValue, value);
                }
                else
                {
                    MinValue = value;
                    MaxValue = value;
                }
                Values.Add(value);
            }
        }

        /// <summary>
        /// Method to read measurement values from a catman binary file in online binary format
        /// </summary>
        /// <param name="waveFormData">List of cWaveFormData structures for read data</param>
        private int ReadWaveFormData_OnlineFormat(out List<cWaveFormData> waveFormData)
        {
            // result variable
            int result = 100;
            waveFormData = new List<cWaveFormData>();
            List<cOnlineChanData> chanData = new List<cOnlineChanData>();

            // for import we can skip time channel data for Perception, but ev. we need data in future
            // create a stream and open the file
            FileStream fileStream = new FileStream(_catmanBinaryFileName, FileMode.Open, FileAccess.Read);
            try
            {
                fileStream.Position = this._globalHeaderInfo.DataOffset;
                // add a buffer for all channels
                for (int i = 0; i < this._globalHeaderInfo.NoOfChans; i++)
                {
                    cOnlineChanData chanDataStruct = new cOnlineChanData(i);
                    chanData.Add(chanDataStruct);
                }
                // read the data
                int noOfValues = 0;
                int counter = 0;
                bool stopReading = false;
                byte[] buffer;

                while (stopReading == false)
                {
                    counter++;
                    for (int i = 0; i < this._globalHeaderInfo.NoOfChans; i++)
                    {
                        buffer = new byte[4];
                        // read next channel length
                        fileStream.Read(buffer, 0, 4);
                        noOfValues = BitConverter.ToInt32(buffer, 0);
                        if (noOfValues > 0)
                        {
                            if ((fileStream.Position + (long)noOfValues * 8) <= fileStream.Length)
                            {
                                for (int j = 0; j < noOfValues; j++)
                                {
                                    // read next values
                                    buffer = new byte[8];
                                    fileStream.Read(buffer, 0, 8);
                                    // add data to proper channel
                                    chanData[i].AddValue( BitConverter.ToDouble(buffer, 0));
                                }
                            }
                            else
                            {
                                stopReading = true;
                                break;
                            }
                        }
                        if (fileStream.Position >= fileStream.Length)
                        {
                            stopReading = true;
                            break;
                        }
                    }
                }
                // finally create all cWaveFormData structures to fill
                foreach (cOnlineChanData chan in chanData)
                {
                    cWaveFormData channelData = new cWaveFormData(chan.Values.Count);
                    channelData.MaxValue = chan.MaxValue;
                    channelData.MinValue = chan.MinValue;
                    for (int i = 0; i < chan.Values.Count; i++)
                    {
                        channelData.Values[i] = chan.Values[i];
                    }
                    waveFormData.Add(channelData);
                }
                // finished
                result = 0;
            }
            catch (Exception ex)
            {
                DiagnosticsLogger.ReportException(ex);
                throw new ReadBinaryFileException("Exception occurred", ex);
            }
            finally
            {
                // close the file Stream
                fileStream.Close();
            }
            return result;
        }

        /// <summary>
        /// Method to read measurement values from a catman binary file in online binary format
        /// </summary>
        /// <param name="waveFormData">cWaveFormData structure for read data</param>
        /// <param name="ChannelId">Id of channel to read</param>
        /// <param name="FirstValueIndex">Index of first value to read [1...MaxValue of file, 1: use start values = default]</param>
        /// <param name="NoOfValues">Number of values to read [0: read all values = default]</param>
        private int ReadWaveFormData_OnlineFormat(out cWaveFormData waveFormData, int ChannelId, int FirstValueIndex = 1, int NoOfValues = 0)
        {
            // result variable
            int result = 100;
            waveFormData = new cWaveFormData(0);

            // for import we can skip time channel data for Perception, but ev. we need data in future
            // check the input parameters
            if (FirstValueIndex < 1)
            {
                throw new ReadBinaryFileException(string.Format("FirstValueIndex should be >= 1. ChannelId={0}, FirstValueIndex={1}, NoOfValues={2}", ChannelId, FirstValueIndex, NoOfValues));
            }
            if (NoOfValues < 0)
            {
                throw new ReadBinaryFileException(string.Format("NoOfValues should be >= 0. ChannelId={0}, FirstValueIndex={1}, NoOfValues={2}", ChannelId, FirstValueIndex, NoOfValues));
            }

            // create a stream and open the file
            FileStream fileStream = new FileStream(_catmanBinaryFileName, FileMode.Open, FileAccess.Read);
            try
            {
                fileStream.Position = this._globalHeaderInfo.DataOffset;
                // add a buffer for all channels
                cOnlineChanData chanData = new cOnlineChanData(ChannelId);
                // read the data
                int noOfValues = 0;
                int counter = 0;
                bool stopReading = false;
                byte[] buffer;

                while (stopReading == false)
                {
                    counter++;
                    for (int i = 0; i < this._globalHeaderInfo.NoOfChans; i++)
                    {
                        buffer = new byte[4];
                        // read next channel length
                        fileStream.Read(buffer, 0, 4);
                        noOfValues = BitConverter.ToInt32(buffer, 0);
                        if (i == ChannelId)
                        {
                            if (noOfValues > 0)
                            {
                                if ((fileStream.Position + (long)noOfValues * 8) <= fileStream.Length)
                                {
                                    for (int j = 0; j < noOfValues; j++)
                                    {
                                        // read next values
                                        buffer = new byte[8];
                                        fileStream.Read(buffer, 0, 8);
                                        // add data to proper channel
                                        chanData.AddValue(BitConverter.ToDouble(buffer, 0));
                                    }
                                }
                                else
                                {
                                    stopReading = true;
                                    break;
                                }
                            }
                            // stop at end of file
                            if (fileStream.Position >= fileStream.Length)
                            {
                                stopReading = true;
                                break;
                            }
                        }
                        else
                        {
                            // shift start of next channel header
                            if ((noOfValues >= 0) && (fileStream.Position + (long)noOfValues * 8 < fileStream.Length))
                            {
                                fileStream.Position += (long)noOfValues * 8;
                            }
                            else
                            {
                                stopReading = true;
                                break;
                            }
                        }
                    }
                }
                //check which channels are requested
                int FirstDataIndex = 0;
                int NumberOfValues = chanData.Values.Count;

                if ((FirstValueIndex >= 1) && (FirstValueIndex <= chanData.Values.Count))
                {
                    FirstDataIndex = FirstValueIndex - 1;
                }

                if (NoOfValues > 0)
                {
                    if ((FirstDataIndex + NoOfValues) <= chanData.Values.Count)
                    {
                        NumberOfValues = NoOfValues;
                    }
                    else
                    {
                        NumberOfValues = chanData.Values.Count - FirstDataIndex;
                    }
                }

                cWaveFormData channelData = new cWaveFormData(NumberOfValues);
                channelData.MaxValue = chanData.MaxValue;
                channelData.MinValue = chanData.MinValue;
                for (int i = 0; i < channelData.Values.Length; i++)
                {
                    channelData.Values[i] = chanData.Values[i + FirstDataIndex];
                }

                waveFormData = channelData;
                // finished
                result = 0;
            }
            catch (Exception ex)
            {
                DiagnosticsLogger.ReportException(ex);
                throw new ReadBinaryFileException(string.Format("Exception occurred. ChannelId={0}, FirstValueIndex={1}, NoOfValues={2}", ChannelId, FirstValueIndex, NoOfValues), ex);
            }
            finally
            {
                // close the file Stream
                fileStream.Close();
            }
            return result;
        }


        /// <summary>
        /// Method to check given channel name, if this is a time channel "Time channel & mm.mmm s - Standard sample rate"
        /// </summary>
        /// <param name="chanName">Channel name to check</param>
        /// <param name="timeChanType">determined type of time channel, if special case</param>
        /// <returns>True: channel could be time channel; False: channel is no time channel</returns>
        private bool IsTimeChannel(string chanName, out enumTimeChannelType timeChanType)
        {
            timeChanType = enumTimeChannelType.unknown;

            if (chanName.Length == 0)
            {
                return false;
            }
            // NTP time channel, english
            if (chanName.IndexOf("NTP time channel") >= 0)
            {
                timeChanType = enumTimeChannelType.TimeStamp_NTP;
                return true;
            }
            // time channel, english
            if (chanName.IndexOf("time channel") >= 0)
            {
                timeChanType = enumTimeChannelType.TimeStamp;
                return true;
            }
            // firmware 4.0
            if (chanName.IndexOf("time stamps") >= 0)
            {
                timeChanType = enumTimeChannelType.TimeStamp;
                return true;
            }
            // firmware 4.2, german
            if (chanName.IndexOf(" - Standardmessrate") >= 0)
            {
                timeChanType = enumTimeChannelType.TimeStamp;
                return true;
            }
            // firmware 4.2, german
            if (chanName.IndexOf(" - Langsame Messrate") >= 0)
            {
                timeChanType = enumTimeChannelType.TimeStamp;
                return true;
            }
            // firmware 4.2, german
            if (chanName.IndexOf(" - Schnelle Messrate") >= 0)
            {
                timeChanType = enumTimeChannelType.TimeStamp;
                return true;
            }
            // firmware 4.2, german
            if (chanName.IndexOf("NTP Zeit") >= 0)
            {
                timeChanType = enumTimeChannelType.TimeStamp_NTP;
                return true;
            }
            // firmware 4.2, german
            if (chanName.IndexOf("IRIG-B Zeit") >= 0)
            {
                timeChanType = enumTimeChannelType.TimeStamp_IRIGB;
                return true;
            }
            // firmware 4.2, english
            if (chanName.IndexOf(" - default sample rate") >= 0)
            {
                timeChanType = enumTimeChannelType.TimeStamp;
                return true;
            }
            // firmware 4.2, english
            if (chanName.IndexOf(" - slow sample rate") >= 0)
            {
                timeChanType = enumTimeChannelType.TimeStamp;
                return true;
            }
            // firmware 4.2, english
            if (chanName.IndexOf(" - fast sample rate") >= 0)
            {
                timeChanType = enumTimeChannelType.TimeStamp;
                return true;
            }
            // firmware 4.2, english
            if (chanName.IndexOf("NTP time") >= 0)
            {
                timeChanType = enumTimeChannelType.TimeStamp_NTP;
                return true;
            }
            // firmware 4.2, english
            if (chanName.IndexOf("IRIG-B time") >= 0)
            {
                timeChanType = enumTimeChannelType.TimeStamp_IRIGB;
                return true;
            }
            // firmware 4.2, french
            if (chanName.IndexOf(" - Vitesse de mesure standard") >= 0)
            {
                timeChanType = enumTimeChannelType.TimeStamp;
                return true;
            }
            // firmware 4.2, french
            if (chanName.IndexOf(" - Vitesse de mesure lente") >= 0)
            {
                timeChanType = enumTimeChannelType.TimeStamp;
                return true;
            }
            // firmware 4.2, french
            if (chanName.IndexOf(" - Vitesse de mesure rapide") >= 0)
            {
                timeChanType = enumTimeChannelType.TimeStamp;
                return true;
            }
            // firmware 4.2, french
            if (chanName.IndexOf("Temps NTP") >= 0)
            {
                timeChanType = enumTimeChannelType.TimeStamp_NTP;
                return true;
            }
            // firmware 4.2, french
            if (chanName.IndexOf("Temps IRIG-B") >= 0)
            {
                timeChanType = enumTimeChannelType.TimeStamp_IRIGB;
                return true;
            }
            timeChanType = enumTimeChannelType.unknown;
            // no time channel found
            return false;
        }


        /// <summary>
        /// Method to update Perception specific information in channel header structures
        /// </summary>
        private void UpdatePerceptionHeader()
        {
            // check if sample rates of time channels and waveform channels are equal. If equal save proper time channel id for data channel.
            double sampleRateWaveFormChannel = 0;
            double sampleRateTimeChannel = 0;

            for (int i = 0; i < this._channelHeaderInfos.Count; i++)
            {
                int timeChan = -1;
                int timeChanNTP = -1;
                int timeChanIRIGB = -1;
                int timeChannelID = -1;
                cChannelHeaderInfo currChanHeaderInfo = this._channelHeaderInfos[i];
                if (currChanHeaderInfo.IsTimeChannel == false)
                {
                    if (currChanHeaderInfo.PerceptionHeader.dXStep > 0)
                    {
                        // round to three decimals
                        sampleRateWaveFormChannel = Math.Round(1 / currChanHeaderInfo.PerceptionHeader.dXStep, 3, MidpointRounding.ToEven);
                    }
                    else
                    {
                        sampleRateWaveFormChannel = 0;
                    }
                    foreach (int idChan in this._timeChannelIDs)
                    {
                        if ((idChan >= 0) && (idChan < this._channelHeaderInfos.Count))
                        {
                            if (this._channelHeaderInfos[idChan].PerceptionHeader.dXStep > 0)
                            {
                                // round to three decimals
                                sampleRateTimeChannel = Math.Round(1 / this._channelHeaderInfos[idChan].PerceptionHeader.dXStep, 3, MidpointRounding.ToEven);
                            }
                            else
                            {
                                sampleRateTimeChannel = 0;
                            }
                            if (sampleRateWaveFormChannel == sampleRateTimeChannel)
                            {
                                switch (_channelHeaderInfos[idChan].PerceptionHeader.TimeCannelType)
                                {
                                    case enumTimeChannelType.unknown:
                                        break;
                                    // classic time stamp
                                    case enumTimeChannelType.TimeStamp:
                                        timeChan = idChan;
                                        break;
                                    // NTP time stamp
                                    case enumTimeChannelType.TimeStamp_NTP:
                                        timeChanNTP = idChan;
                                        break;
                                    // IRIG-B time stamp
                                    case enumTimeChannelType.TimeStamp_IRIGB:
                                        timeChanIRIGB = idChan;
                                        break;
                                    default:
                                        break;
                                }
                            }
                        }
                    }
                    // select type of time channel for current data channel from identified time channels, which have the same sample rate.
                    if (timeChanIRIGB >= 0)
                    {
                        timeChannelID = timeChanIRIGB;
                    }
                    else if (timeChanNTP >= 0)
                    {
                        timeChannelID = timeChanNTP;
                    }
                    else if (timeChan >= 0)
                    {
                        timeChannelID = timeChan;
                    }
                    else
                    {
                        timeChannelID = -1;
                    }
                    // set channel time and channel ID for Perception data format, if wave form channel and time channel sample rates are equal.
                    if (timeChannelID >= 0)
                    {
                        if (((m_currFileFormat != enumFileFormat.catmanBinaryFormat) || (this._channelHeaderInfos[timeChannelID].HeaderData.ChannelLength > 0))
                            && (ReadWaveFormData(out cWaveFormData timeChanData, timeChannelID, 1, 1) == 0) && (timeChanData.Values.Length > 0))
                        {
                            currChanHeaderInfo.PerceptionHeader.dX0 = timeChanData.Values[0];
                            currChanHeaderInfo.PerceptionHeader.TimeChannelID = timeChannelID;
                            // save the channel type of the time channel in the Perception header
                            currChanHeaderInfo.PerceptionHeader.TimeCannelType = this._channelHeaderInfos[timeChannelID].PerceptionHeader.TimeCannelType;
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Method to combine date and times of a measurement, given by separate strings, to a date time variable
        /// </summary>
        /// <param name="cDate">date string of measurement</param>
        /// <param name="cTime">time string of measurement</param>
        /// <returns>Date and time of measurement as a DateTime variable</returns>
        private DateTime ConvertToDateTime(string cDate, string cTime)
        {
            cTime = cTime.Trim();
            // correct catman bug in time string
            string[] buffer = cTime.Split(':');
            for (int i = 0; i < buffer.Length; i++)
            {
                buffer[i] = buffer[i].Trim();
            }

            if (buffer.Length > 2)
            {
                //correct catman bug in time string
                double decSekInd = 0;
                string replacedTimeString;
                if (CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator == ",")
                {
                    replacedTimeString = buffer[2].Replace(".", CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator);
                }
                else
                {
                    replacedTimeString = buffer[2].Replace(",", CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator);
                }
                if (Double.TryParse(replacedTimeString, out decSekInd))
                {
                    int intOfSeconds = (int)Math.Floor(decSekInd);
                    cTime = string.Format("{0}:{1}:{2}", buffer[0], buffer[1], intOfSeconds);
                }
            }

            IFormatProvider theCultureInfo = Thread.CurrentThread.CurrentCulture;

            if (DateTime.TryParse(cDate + " " + cTime,
                  theCultureInfo, DateTimeStyles.AssumeLocal, out DateTime chanTime))
            {
                return chanTime;
            }
            // parse failed
            return DateTime.Now;
        }
    }
}
