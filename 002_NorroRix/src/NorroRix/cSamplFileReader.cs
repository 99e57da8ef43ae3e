using System;
using System.Collections.Generic;
using System.Text;
using Perception.Core.Diagnostics;
using System.Diagnostics.CodeAnalysis;

namespace NorroRix
{
  public class ReadBinaryFileException : System.ApplicationException
  {
    public ReadBinaryFileException()
    {
    }

    public ReadBinaryFileException(string message)
    : base(message)
    {
    }

    public ReadBinaryFileException(string message, Exception ex)
    : base(message, ex)
    {
    }
  }

  public class cWaveFormData
  {
    private double min = double.NaN;
    private double max = double.NaN;


    public double[] Values;

    public double MinValue
    {
      get
      {
        this.InitMinMax();
        return min;
      }
      set
      {
        min = value;
      }
    }

    public double MaxValue
    {
      get
      {
        this.InitMinMax();
        return max;
      }
      set
      {
        max = value;
      }
    }
    public cWaveFormData(long DataLength)
    {
      Values = new double[DataLength];
    }

    private void InitMinMax()
    {
      if (System.Double.IsNaN(min) || System.Double.IsNaN(max))
      {
        double lo = Values[0];
        double hi = Values[0];

        for (int i = 1; i < Values.Length; ++i)
        {
          if (Values[i] < lo)
            lo = Values[i];
          else if (Values[i] > hi)
            hi = Values[i];
        }

        if (System.Double.IsNaN(min))
          min = lo;
        if (System.Double.IsNaN(max))
          max = hi;
      }
    }
  }

  public class cChannelHeaderInfo
  {
    /*******************************
 * name: cChannelHeaderInfo
 * description: class definition for channel header information
 ******************************/
    #region constructor
    public cChannelHeaderInfo()
    {
      ChannelID = 0;
      HeaderData = new cChannelHeaderSection();
      PostData = new cPostDataSection();
      DataBlockInfo = new cChannelDataBlockInfo();
      IsTimeChannel = false;
      PerceptionHeader = new cPerceptionHeader();
    }
    #endregion

    #region public properties
    public int ChannelID { get; set; }
    public cChannelHeaderSection HeaderData { get; set; }
    public cPostDataSection PostData { get; set; }
    internal cChannelDataBlockInfo DataBlockInfo { get; set; }
    public bool IsTimeChannel { get; set; }
    public cPerceptionHeader PerceptionHeader { get; set; }
    #endregion
  }

  public class cGlobalSection
  {
    /*******************************
 * name: cGlobalSection
 * description: class definition for global section
 ******************************/
    #region constructor
    public cGlobalSection()
    {
      FileID = 0;
      DataOffset = 0;
      DataFileComment = string.Empty;
      AdditionalFileInfo = null;
      NoOfChans = 0;
      MaxChanLen = 0;
      OffsetForChanLenEntry = null;
      ReductionFactor = 0;
    }
    #endregion

    #region public properties
    public int FileID { get; set; }
    public int DataOffset { get; set; }
    public string DataFileComment { get; set; }
    public List<string> AdditionalFileInfo { get; set; }
    public int NoOfChans { get; set; }
    public int MaxChanLen { get; set; }
    public List<int> OffsetForChanLenEntry { get; set; }
    public int ReductionFactor { get; set; }
    #endregion
  }

  public class cChannelHeaderSection
  {
    /*******************************
 * name: cChannelHeaderSection
 * description: class definition for channel header section
 ******************************/
    #region constructor
    public cChannelHeaderSection()
    {
      ScaleData = new List<double>();
      ExtendedChannelHeader = new cVB_DB_CHANHEADER.ExtendedChannelHeaderType();
      DbSensorInfo = new cDBSensorInfo.SensorInfoType();
    }
    #endregion

    #region public properties
    public short DbChannelLocation { get; set; }
    public long ChannelLength { get; set; }
    public string ChannelName { get; set; }
    public string Unit { get; set; }
    public string DateOfMeasurement { get; set; }
    public string TimeOfMeasurement { get; set; }
    public string ChannelComment { get; set; }
    public short DataFormat { get; set; }
    public short DataSize { get; set; }
    public DateTime DateTimeOfMeasurement { get; set; }
    public int ExtendedChannelHeaderSize { get; set; }
    public cVB_DB_CHANHEADER.ExtendedChannelHeaderType ExtendedChannelHeader { get; set; }
    public byte LinearisationMode { get; set; }  //<UserScalingType> UST byte:  0 = no scaling, 1 = linearisation, 2 = user defines scale, 3 = acoustic weighting, 4 = S-formula
    public byte UserScaleType { get; set; }
    public byte NoOfScaleDataPoints { get; set; }
    public List<double> ScaleData { get; set; }
    public short ThermoType { get; set; }
    public string Formula { get; set; }
    public int DbSensorInfoSize { get; set; }
    internal cDBSensorInfo.SensorInfoType DbSensorInfo { get; set; }

    #endregion
  }

  public class cPostDataSection
  {
    /*******************************
 * name: cPostDataSection
 * description: class definition for post data section
 ******************************/
    #region constructor
    public cPostDataSection()
    {
      FormatString = string.Empty;
    }
    #endregion

    #region public properties
    public string FormatString { get; set; }
    #endregion
  }

  public class cChannelDataBlockInfo
  {
    /*******************************
 * name: cChannelDataBlockInfo
 * description: class definition for channel data block information
 ******************************/
    #region constructor
    public cChannelDataBlockInfo()
    {
      ChannelDataStartPosition = 0;
      ChannelDataTypeByteLength = 0;
      ChannelDataBlockSize = 0;
    }
    #endregion

    #region public properties
    public long ChannelDataStartPosition { get; set; }
    public int ChannelDataTypeByteLength { get; set; }
    public long ChannelDataBlockSize { get; set; }
    #endregion
  }

  public class cDBSensorInfo
  {
    /*******************************
 * name: cDBSensorInfo
 * description: class definition for sensor info
 ******************************/

    #region public constants
    public const int DataLen = 2 + Description_Length + TID_Length;

    public const int Description_Length = 50; //<Scale<Description>DSC> (50 Zeichen als ASCII  String)
    public const int TID_Length = 16; //<Scale<Identifikation>TID> (16 Zeichen als ASCII  String)
    #endregion

    #region type definitions
    public struct SensorInfoType
    {
      public Int16 InUse;              // <Scale<Status>ISU> (2 Byte integer)
      public string Description;   //<Scale<Description>DSC> (50 Zeichen als ASCII  String)
      public string TID;           //<Scale<Identifikation>TID> (16 Zeichen als ASCII  String)
    }
    #endregion

    #region public methods
    public Int32 DecodeSensorInfo(Byte[] sensorInfoData, out SensorInfoType SensorInfo)
    {
      Int32 err = 99;

      SensorInfo = new SensorInfoType();

      if (sensorInfoData.Length != DataLen)
        return 1;   // exit if struct has wrong data size

      // copy the general section 
      try
      {
        SensorInfo.InUse = BitConverter.ToInt16(sensorInfoData, 0);
        SensorInfo.Description = System.Text.Encoding.ASCII.GetString(sensorInfoData, 2, cDBSensorInfo.Description_Length);
        SensorInfo.TID = System.Text.Encoding.ASCII.GetString(sensorInfoData, 2 + Description_Length, cDBSensorInfo.TID_Length);

        err = 0;
      }
      catch (Exception ex)
      {
        DiagnosticsLogger.ReportException(ex);

        throw new ReadBinaryFileException("Exception occurred", ex);
      }

      return err;
    }
    #endregion
  }

  public class cPerceptionHeader
  {
    /*******************************
 * name: cPerceptionHeader
 * description: class definition for perception header
 ******************************/

    #region constructor
    public cPerceptionHeader()
    {
      dX0 = 0;      // x coordination for start point
      dXStep = 0;   // x step size
      TimeChannelID = -1;  // no time channel
      TimeCannelType = cCatmanBinaryFileReader.enumTimeChannelType.unknown;
    }
    #endregion

    #region public properties
    public double dX0 { get; set; }              // x coordination for start point
    public double dXStep { get; set; }           // x step size
    public int TimeChannelID { get; set; }
    public int Year { get; set; }
    public int YearDay { get; set; }
    public double TimeOfDay { get; set; }
    public cCatmanBinaryFileReader.enumTimeChannelType TimeCannelType { get; set; }    // initialized with unknown
    #endregion
  }

  /// <summary>
  /// Structure of the Extended Channel Header data
  /// </summary>
  public class cVB_DB_CHANHEADER
  {
    /*******************************
 * name: cVB_DB_CHANHEADER
 * description: class definition for the sensor info structure 
 ******************************/

    #region type definitions
    public struct ExtendedChannelHeaderType
    {
      /*********************************
       * Type: ExtendedChannelHeaderType  (148 bytes long)
      */

      public double T0;    // Starting time of acquisition
      public double dt;    // (scan interval = 1.0 / sampling interval)
      public Int16 SensorType;    //MP35 = 1, MX1601 = 2, MX440 = 3, MX2400 = 4, MX?410/SCF16 = 30, LMX?410/SCF32 = 31
      public Int16 SupplyVoltage;   //0=off, 1=2V, 2=4V, 3=6V, 4=8V, 5=10V, 6=12V, 7=15V, 8=16V, 9=24V, -<SchlitzAbstand^E, -<MessVerfahren^E, -<SpeisePolarit?^E, -<normal/fix^E, -1=10Vrev
      public Int16 FiltChar;  //0=no, 1=CFC1000, 2=CFC180, 3=CFC60, 4=Bessel, 5=Chebychev, 6=Legendre, 7=Average
      public Int16 FiltFreq;    //cut-off frequency in [Hz]
      public float TareVal;
      public float ZeroVal;
      public float MeasRange;
      public float InChar_X1;
      public float InChar_Y1;
      public float InChar_X2;    //not used yet by the software
      public float InChar_Y2;
      public string SerNo;      //Seriennummer
      public string PhysUnit;    //physicalUnit after linearisation (not used)
      public string NativeUnit;    //former physicalUnit before the linearisation (not used)
      public Int16 Slot;
      public Int16 SubSlot; // not in use
      public Int16 AmpType; //MX440= 1 ... , SPIDER = 5 
      public Int16 APType; // not used
      public float kFactor;
      public float bFactor;
      public Int16 MeasSig;     //MLPot = 1, Pot = 2, BR = 3, DCV = 4, DCmA = 5, FreqV = 6, FreqmA = 7, PT100_3 = 8, PT100_4 = 9, CF = 10, Thermocouple = 11 Force-Mapping =17, SG-Tester = 18*/
      public Int16 AmpInput;    //masstab, 0=Nenn-/1=UA1, 1=H100/UA2, 2=H200, 4=H1k, 8=H2k, 10=H10k, 20=H20k, 40=H40k, 80=H80k, 100=H100k,200=H200k, 400=H400k, 800=H800k, 1000=H1000k, 2000=H2000k, 4000=H4000k
      public Int16 HPFilt;    //Hochpass: T/4800s, T/16800s, T/48000s, T/150000s, T/4800s, T/9600s, T/24000s, T/150000s
      public byte OLImportInfo;    //old struct member 'Reserve', used for encoding extra information from files imported from older dos version
      public byte ScaleType;  // <ScaleType>ST<
      public float SoftwareTareVal;
      public byte WriteProtected;
      public float NominalRange;
      public float CLCFactor;
      public byte ExportFormat;    //0=Original, 1=analog Voltage (-10...+10V), 2=analog Voltage (-5...+5V), 3=analog Voltage (0...20mA), 4=analog Voltage (4...20mA)
      public byte ChannelType;    //0=AIN/SAMP, 1=AOUT, 2=DIN, 3=DOUT, 4=COUNTER, 5=SYNC_INFO, 6=SPARSE, 7=FREQUENCY, 8=Thermo measurement, 9=Do not use this type for new features!, 10=DO NOT USE OR YOU MIGHT DESTROY THE VOLTAGE OUTPUT OF YOUR DEVICE!, 11=CALCULATION, 
      public byte Connector;
      public byte Layer;      //used by CatmanEasy; Id is pointing to layer table
      public byte ContentType; //n.a. 0= values, 1= peaks, 2= RMS
      public string Reserve;
    };
    #endregion

    public const int ChanHeaderByteLength = 148;

    #region public methods
    public int DecodeExtendedChanHeader(Byte[] extChanHeaderData, out ExtendedChannelHeaderType ExtChanHeader)
    {
      Int32 err = 99;

      ExtChanHeader = new ExtendedChannelHeaderType();

      if (extChanHeaderData.Length != ChanHeaderByteLength)
        return 1;

      // copy the general section 
      try
      {
        ExtChanHeader.T0 = BitConverter.ToDouble(extChanHeaderData, 0);
        ExtChanHeader.dt = BitConverter.ToDouble(extChanHeaderData, 8);
        ExtChanHeader.SensorType = BitConverter.ToInt16(extChanHeaderData, 8 + 8);
        ExtChanHeader.SupplyVoltage = BitConverter.ToInt16(extChanHeaderData, 8 + 8 + 2);
        ExtChanHeader.FiltChar = BitConverter.ToInt16(extChanHeaderData, 8 + 8 + 2 + 2);
        ExtChanHeader.FiltFreq = BitConverter.ToInt16(extChanHeaderData, 8 + 8 + 2 + 2 + 2);
        ExtChanHeader.TareVal = BitConverter.ToSingle(extChanHeaderData, 8 + 8 + 2 + 2 + 2 + 2);
        ExtChanHeader.ZeroVal = BitConverter.ToSingle(extChanHeaderData, 8 + 8 + 2 + 2 + 2 + 2 + 4);
        ExtChanHeader.MeasRange = BitConverter.ToSingle(extChanHeaderData, 8 + 8 + 2 + 2 + 2 + 2 + 4 + 4);
        ExtChanHeader.InChar_X1 = BitConverter.ToSingle(extChanHeaderData, 8 + 8 + 2 + 2 + 2 + 2 + 4 + 4 + 4);
        ExtChanHeader.InChar_Y1 = BitConverter.ToSingle(extChanHeaderData, 8 + 8 + 2 + 2 + 2 + 2 + 4 + 4 + 4 + 4);
        ExtChanHeader.InChar_X2 = BitConverter.ToSingle(extChanHeaderData, 8 + 8 + 2 + 2 + 2 + 2 + 4 + 4 + 4 + 4 + 4);
        ExtChanHeader.InChar_Y2 = BitConverter.ToSingle(extChanHeaderData, 8 + 8 + 2 + 2 + 2 + 2 + 4 + 4 + 4 + 4 + 4 + 4);
        ExtChanHeader.SerNo = System.Text.Encoding.ASCII.GetString(extChanHeaderData, 8 + 8 + 2 + 2 + 2 + 2 + 4 + 4 + 4 + 4 + 4 + 4 + 4, 32);
        ExtChanHeader.PhysUnit = System.Text.Encoding.Default.GetString(extChanHeaderData, 8 + 8 + 2 + 2 + 2 + 2 + 4 + 4 + 4 + 4 + 4 + 4 + 4 + 32, 8);
        ExtChanHeader.NativeUnit = System.Text.Encoding.Default.GetString(extChanHeaderData, 8 + 8 + 2 + 2 + 2 + 2 + 4 + 4 + 4 + 4 + 4 + 4 + 4 + 32 + 8, 8);
        ExtChanHeader.Slot = BitConverter.ToInt16(extChanHeaderData, 8 + 8 + 2 + 2 + 2 + 2 + 4 + 4 + 4 + 4 + 4 + 4 + 4 + 32 + 8 + 8);
        ExtChanHeader.SubSlot = BitConverter.ToInt16(extChanHeaderData, 8 + 8 + 2 + 2 + 2 + 2 + 4 + 4 + 4 + 4 + 4 + 4 + 4 + 32 + 8 + 8 + 2);
        ExtChanHeader.AmpType = BitConverter.ToInt16(extChanHeaderData, 8 + 8 + 2 + 2 + 2 + 2 + 4 + 4 + 4 + 4 + 4 + 4 + 4 + 32 + 8 + 8 + 2 + 2);
        ExtChanHeader.APType = BitConverter.ToInt16(extChanHeaderData, 8 + 8 + 2 + 2 + 2 + 2 + 4 + 4 + 4 + 4 + 4 + 4 + 4 + 32 + 8 + 8 + 2 + 2 + 2);
        ExtChanHeader.kFactor = BitConverter.ToSingle(extChanHeaderData, 8 + 8 + 2 + 2 + 2 + 2 + 4 + 4 + 4 + 4 + 4 + 4 + 4 + 32 + 8 + 8 + 2 + 2 + 2 + 2);
        ExtChanHeader.bFactor = BitConverter.ToSingle(extChanHeaderData, 8 + 8 + 2 + 2 + 2 + 2 + 4 + 4 + 4 + 4 + 4 + 4 + 4 + 32 + 8 + 8 + 2 + 2 + 2 + 2 + 4);
        ExtChanHeader.MeasSig = BitConverter.ToInt16(extChanHeaderData, 8 + 8 + 2 + 2 + 2 + 2 + 4 + 4 + 4 + 4 + 4 + 4 + 4 + 32 + 8 + 8 + 2 + 2 + 2 + 2 + 4 + 4); //world 2 at Byte Index 116
        ExtChanHeader.AmpInput = BitConverter.ToInt16(extChanHeaderData, 8 + 8 + 2 + 2 + 2 + 2 + 4 + 4 + 4 + 4 + 4 + 4 + 4 + 32 + 8 + 8 + 2 + 2 + 2 + 2 + 4 + 4 + 2);
        ExtChanHeader.HPFilt = BitConverter.ToInt16(extChanHeaderData, 8 + 8 + 2 + 2 + 2 + 2 + 4 + 4 + 4 + 4 + 4 + 4 + 4 + 32 + 8 + 8 + 2 + 2 + 2 + 2 + 4 + 4 + 2 + 2);
        ExtChanHeader.OLImportInfo = extChanHeaderData[8 + 8 + 2 + 2 + 2 + 2 + 4 + 4 + 4 + 4 + 4 + 4 + 4 + 32 + 8 + 8 + 2 + 2 + 2 + 2 + 4 + 4 + 2 + 2 + 2];
        ExtChanHeader.ScaleType = extChanHeaderData[8 + 8 + 2 + 2 + 2 + 2 + 4 + 4 + 4 + 4 + 4 + 4 + 4 + 32 + 8 + 8 + 2 + 2 + 2 + 2 + 4 + 4 + 2 + 2 + 2 + 1];
        ExtChanHeader.SoftwareTareVal = BitConverter.ToSingle(extChanHeaderData, 8 + 8 + 2 + 2 + 2 + 2 + 4 + 4 + 4 + 4 + 4 + 4 + 4 + 32 + 8 + 8 + 2 + 2 + 2 + 2 + 4 + 4 + 2 + 2 + 2 + 1 + 1);
        ExtChanHeader.WriteProtected = extChanHeaderData[8 + 8 + 2 + 2 + 2 + 2 + 4 + 4 + 4 + 4 + 4 + 4 + 4 + 32 + 8 + 8 + 2 + 2 + 2 + 2 + 4 + 4 + 2 + 2 + 2 + 1 + 1 + 4];
        ExtChanHeader.NominalRange = BitConverter.ToSingle(extChanHeaderData, 8 + 8 + 2 + 2 + 2 + 2 + 4 + 4 + 4 + 4 + 4 + 4 + 4 + 32 + 8 + 8 + 2 + 2 + 2 + 2 + 4 + 4 + 2 + 2 + 2 + 1 + 1 + 4 + 1 + 3);
        ExtChanHeader.CLCFactor = BitConverter.ToSingle(extChanHeaderData, 8 + 8 + 2 + 2 + 2 + 2 + 4 + 4 + 4 + 4 + 4 + 4 + 4 + 32 + 8 + 8 + 2 + 2 + 2 + 2 + 4 + 4 + 2 + 2 + 2 + 1 + 1 + 4 + 1 + 3 + 4);
        ExtChanHeader.ExportFormat = extChanHeaderData[8 + 8 + 2 + 2 + 2 + 2 + 4 + 4 + 4 + 4 + 4 + 4 + 4 + 32 + 8 + 8 + 2 + 2 + 2 + 2 + 4 + 4 + 2 + 2 + 2 + 1 + 1 + 4 + 1 + 3 + 4 + 4];
        ExtChanHeader.ChannelType = extChanHeaderData[8 + 8 + 2 + 2 + 2 + 2 + 4 + 4 + 4 + 4 + 4 + 4 + 4 + 32 + 8 + 8 + 2 + 2 + 2 + 2 + 4 + 4 + 2 + 2 + 2 + 1 + 1 + 4 + 1 + 3 + 4 + 4 + 1];
        ExtChanHeader.Connector = extChanHeaderData[8 + 8 + 2 + 2 + 2 + 2 + 4 + 4 + 4 + 4 + 4 + 4 + 4 + 32 + 8 + 8 + 2 + 2 + 2 + 2 + 4 + 4 + 2 + 2 + 2 + 1 + 1 + 4 + 1 + 3 + 4 + 4 + 1 + 1];
        ExtChanHeader.Layer = extChanHeaderData[8 + 8 + 2 + 2 + 2 + 2 + 4 + 4 + 4 + 4 + 4 + 4 + 4 + 32 + 8 + 8 + 2 + 2 + 2 + 2 + 4 + 4 + 2 + 2 + 2 + 1 + 1 + 4 + 1 + 3 + 4 + 4 + 1 + 1 + 1];
        ExtChanHeader.ContentType = extChanHeaderData[8 + 8 + 2 + 2 + 2 + 2 + 4 + 4 + 4 + 4 + 4 + 4 + 4 + 32 + 8 + 8 + 2 + 2 + 2 + 2 + 4 + 4 + 2 + 2 + 2 + 1 + 1 + 4 + 1 + 3 + 4 + 4 + 1 + 1 + 1 + 1];
        ExtChanHeader.Reserve = System.Text.Encoding.ASCII.GetString(extChanHeaderData, 8 + 8 + 2 + 2 + 2 + 2 + 4 + 4 + 4 + 4 + 4 + 4 + 4 + 32 + 8 + 8 + 2 + 2 + 2 + 2 + 4 + 4 + 2 + 2 + 2 + 1 + 1 + 4 + 1 + 3 + 4 + 4 + 1 + 1 + 1 + 1 + 1, 3);

        err = 0;
      }
      catch (Exception ex)
      {
        DiagnosticsLogger.ReportException(ex);

        throw new ReadBinaryFileException("Exception occurred", ex);
      }

      return err;
    }
    #endregion
  }
}
