namespace WaveRadar
{
    /// <summary>
    /// Holds the fixed register map of the device; every entry is created once as static readonly
    /// and shared.
    /// </summary>
    public static class INI
    {
        /// <summary>
        /// Serial number of the device as an 8-character ASCII code. 80 bytes.
        /// </summary>
        public static readonly IniRegister DeviceInfo_SerialNo = new IniRegister("DeviceInfo-SerialNo", 1104);
        /// <summary>
        /// ASCII code 'SE' as starting sequence of the image files. These registers are showing the same content as reserved memory address 0x0002.
        /// </summary>
        public static readonly IniRegister DeviceInfo_StartCode_Lo = new IniRegister("DeviceInfo-StartCode_Lo", 1114);
        /// <summary>
        /// ASCII code 'SE' as starting sequence of the image files. These registers are showing the same content as reserved memory address 0x0002.
        /// </summary>
        public static readonly IniRegister DeviceInfo_StartCode_Hi = new IniRegister("DeviceInfo-StartCode_Hi", 1116);
        /// <summary>
        /// Version number of the application software, specified in the INI file.
        /// </summary>
        public static readonly IniRegister DeviceInfo_ApplSWVerNum = new IniRegister("DeviceInfo-ApplSWVerNum", 1118);
        /// <summary>
        /// Version number of the boot software, specified in the INI file.
        /// </summary>
        public static readonly IniRegister DeviceInfo_BootSWVerNum = new IniRegister("DeviceInfo-BootSWVerNum", 1120);
        /// <summary>
        /// Version number of the Info file, specified in the INI file.
        /// </summary>
        public static readonly IniRegister DeviceInfo_InfoFileVerNum = new IniRegister("DeviceInfo-InfoFileVerNum", 1122);
        /******************************GROUP STATUS***************************************/
        /// <summary>
        /// Device status.
        /// </summary><remarks>
        /// Bit meaning: bit0...bit9 = not implemented
        /// bit10 = Out of Factory Calibration Range
        /// bit11 = Internal temperature error
        /// bit12 = Low Power (no or reduced measurements)
        /// bit13 = Device locked
        /// bit14 = Radar fault
        /// bit15 = Device reboot needed
        /// </remarks>
        public static readonly IniRegister Status_DeviceStatus = new IniRegister("Status-DeviceStatus", 5000);
        /// <summary>
        /// Summary of device fault and warning conditions as "OR combination" of all bit maps in Device Health Status HREG.
        /// </summary><remarks>
        /// Bit meaning: bit0 = Fault is active
        /// bit1 = Warning is active
        /// bit2...bit15 = reserved
        /// </remarks>
        public static readonly IniRegister Status_AlertSummary = new IniRegister("Status-AlertSummary", 5002);
        /// <summary>
        /// Command status.
        /// </summary>
        public static readonly IniRegister CM_HregCmdInfo_CmdStatus = new IniRegister("CM_HregCmdInfo-CmdStatus", 5710);
        /******************************GROUP SIGNAL***************************************/
        /// <summary>
        /// This HREG defines the type of signal and sweep we are using. 
        /// E.g. tank, open tube, different signal representations and how they are packaged (signal/sweep compression).
        /// </summary>
        public static readonly IniRegister CM_SignalHeader_SignalID = new IniRegister("CM_SignalHeader-SignalID", 51000);
        /// <summary>
        /// This HREG contains Half length of the sweep/signal HREGs, starting from 51004.
        /// NOTE! Quantity of HREGs used for sweep/signal data depends on the selected data type (Float/Integer)
        /// </summary>
        public static readonly IniRegister CM_SignalHeader_SignalLen = new IniRegister("CM_SignalHeader-SignalLen", 51002);
        /// <summary>
        /// Tells if lost signal lock is detected.
        /// </summary><remarks>
        /// NOTE! If device lost "Device location" following actions should be done to get correct measurement value:
        /// 1) Scan device;
        /// 2) Device detect Reference signal;
        /// 3) Execute Auto Detect Reference;
        /// </remarks>
        public static readonly IniRegister CM_SignalHeader_Locked = new IniRegister("CM_SignalHeader-Locked", 51004);
        /// <summary>
        /// The measurement distance that corresponds to one sample step in the signal/sweep vector
        /// Sweep transmitted as IEEE754 floating-point format
        /// </summary>
        public static readonly IniRegister CM_SignalHeader_BinToDist = new IniRegister("CM_SignalHeader-BinToDist", 51006);
        /// <summary>
        /// The measurement distance of first sample in the actually transmitted signal/sweep vector.
        /// Sweep transmitted as IEEE754 floating-point format
        /// </summary>
        public static readonly IniRegister CM_SignalHeader_ZeroToDist = new IniRegister("CM_SignalHeader-ZeroToDist", 51008);

        /******************************GROUP PRIMARY MEASUREMENTS***************************************/

        /// <summary>
        /// Internal parameter  - SignalStrength. Provides signal strength in dB.
        /// </summary>
        public static readonly IniRegister PM_Standard_SignalStrength = new IniRegister("PM_Standard-SignalStrength", 20216);
        /// <summary>
        /// [meter] Measured distance to the GWR probe expansion unit or to the target surface
        /// </summary>
        /// <remarks>IEEE754 floating-point format</remarks>
        public static readonly IniRegister PM_TwoWaySweepInfo_TwsDist = new IniRegister("PM_TwoWaySweepInfo-TwsDist", 21130);

        /******************************DM_F REGISTERS (32-bit values are grouped)***************************************/
        /// <summary>
        /// Measurement period
        /// </summary>
        public static readonly HregValueIni<float> CM_MeasCtrl_MeasPeriod = new HregValueIni<float>("CM_MeasCtrl-MeasPeriod", 300, 0, 0, 3600, unit: "s");

        /**************************** CM_U8****************************************/
        /// <summary>
        /// The Modbus address of the device (this must not be changed unless address conflict detected)
        /// </summary>
        public static readonly HregValueIni<byte> CM_DefaultProtected_ModbusAddress = new HregValueIni<byte>("CM_DefaultProtected-ModbusAddress", 204, 0xF6);

        /**************************** U16****************************************/
        /// <summary>
        /// Modbus communication speed on a host - side serial interface
        /// </summary>
        public static readonly HregValueIni<CM_BaudRate> CM_Modbus_Ch1BaudRate = new HregValueIni<CM_BaudRate>("CM_Modbus-Ch1BaudRate", 364, CM_BaudRate.BaudRate_9600);
        /// <summary>
        /// The device Modbus RTU port Parity setting that changed after reserved period
        /// </summary>
        public static readonly HregValueIni<CM_Parity> CM_Modbus_Ch1Parity = new HregValueIni<CM_Parity>("CM_Modbus-Ch1Parity", 366, CM_Parity.None);
        /// <summary>
        /// The device Modbus RTU port Stop bits setting that changed after reserved period
        /// </summary>
        public static readonly HregValueIni<CM_StopBits> CM_Modbus_Ch1StopBits = new HregValueIni<CM_StopBits>("CM_Modbus-Ch1StopBits", 368, CM_StopBits.One_StopBit);

        /**************************** PM_F ****************************************/
        /// <summary>
        /// [meter] Signal Path Calibration parameter used to compensate the distance measurement error caused by changes in electrical distance. 
        /// The offset is calculated from a built-in two-point measurement during factory calibration. 
        /// User should know exact reference measurement in field conditions.
        /// </summary>
        /// <remarks>IEEE754 floating-point format</remarks>
        public static readonly HregValueIni<float> PM_DistCorr_CalibrationOffset = new HregValueIni<float>("PM_DistCorr-CalibrationOffset", 21104, 0, -0.3f, 0.3f, unit: "m");
        /// <summary>
        /// [meter] Hold-off distance from the probe head (i.e. length of "non-sensitive" probe section 
        /// where full sensitivity cannot be guaranteed due to probe end effects). 
        /// This value is energized with Calibrationconstants
        /// </summary>
        /// <remarks>IEEE754 floating-point format</remarks>
        public static readonly HregValueIni<float> PM_Tank_HoldOffDist = new HregValueIni<float>("PM_Tank-HoldOffDist", 21256, 0, 0f, 50f, unit: "m");
        /// <summary>
        /// [meter] Reference (product bottom connection or low end of measurement range). Signal is searched up to the distance: Reference height + 0.5m.
        /// </summary>
        /// <remarks>IEEE754 floating-point format</remarks>
        public static readonly HregValueIni<float> PM_Tank_ReferenceHeight = new HregValueIni<float>("PM_Tank-ReferenceHeight", 21250, 20f, 0.2f, 200f, unit: "m");
        /// <summary>
        /// [meter] Reference offset from flange to correct distance measurement. Default = 0m (Reference point at the flange). Adds positive or negative offset to the device measured distance. This parameter may be used for bottom level measurement or reference adjustment for flange distance change without full calibration.
        /// </summary>
        /// <remarks>IEEE754 floating-point format</remarks>
        public static readonly HregValueIni<float> PM_Tank_ReferenceOffset = new HregValueIni<float>("PM_Tank-ReferenceOffset", 21252, 0, -10f, 10f, unit: "m");

        /**************************** DM_U32****************************************/
        /// <summary>
        /// Time delay between two repeated burst message to the host.
        /// </summary>
        public static readonly HregValueIni<uint> CM_Modbus_BurstPeriod = new HregValueIni<uint>("CM_Modbus-BurstPeriod", 384, 0, 0, 1000, unit: "ms");

        /**************************** CM_H (BITFIELD VALUES)****************************************/
        /// <summary>
        /// INI file versions.
        /// </summary><remarks>
        /// This HREG shows which version of ini file is used in the device.
        /// All bit default values shown are valid from the INI file version 4.002.
        /// Bit meaning:
        /// bit0 = INI file version more than 1<br></br>
        /// bit1 = INI file version more than 2<br></br>
        /// bit2 = INI file version more than 3<br></br>
        /// bit3...bit31 = INI file version (2.0...8.063). min. version 2.06
        /// </remarks>
        public static readonly HregValueIni<Bitfield> CM_Factory_HregVersion = new HregValueIni<Bitfield>("CM_Factory-HregVersion", 0, new Bitfield());
        #region ENUMS

        /// <summary>
        /// The member values are the literal bit rates, which lets
        /// Helpers.IniBaudRateToModbusBaudRate cast without a lookup; a new member must keep that
        /// rule.
        /// </summary>
        public enum CM_BaudRate : int
        {
            BaudRate_1200 = 1200,
            BaudRate_2400 = 2400,
            BaudRate_4800 = 4800,
            BaudRate_9600 = 9600,
            BaudRate_19200 = 19200,
            BaudRate_38400 = 38400,
            BaudRate_57600 = 57600,
            BaudRate_115200 = 115200
        }

        /// <summary>
        ///  HREGs sent over modbus RTU channels
        /// </summary>
        public enum CM_CmdStatus : int
        {
            /// <summary>
            /// Transition to this state indicates the end of configuration batch mode
            /// </summary>
            CmdStatus_OK = 0,
            /// <summary>
            /// This state acknowledges CMD reception
            /// </summary>
            CmdStatus_Pending = 1,
            /// <summary>
            /// This state acknowledges that batch is running
            /// </summary> 
            CmdStatus_Ongoing = 2,
            /// <summary>
            /// Error and Timeout carry no description in the register map.
            /// </summary>
            CmdStatus_Error = 3,
            CmdStatus_Timeout = 4,
            /// <summary>
            /// This state acknowledges an attempt to set an unexisting state
            /// </summary>
            CmdStatus_NotApplicable = 5
        }

        /// <summary>
        /// The numeric values are the codes for the parity register; the order None, Odd, Even
        /// differs from the order used in the switch in Helpers.
        /// </summary>
        public enum CM_Parity
        {
            None = 0,
            Odd = 1,
            Even = 2
        }

        /// <summary>
        /// The values skip numbers (1, 5, 12), so the members cannot be treated as a contiguous
        /// range.
        /// </summary>
        public enum CM_SIGNAL_ID : int
        {
            /// <summary>
            /// This is a starting state, when sweep/signal data not available
            /// </summary>
            No_Signal = 0,
            /// <summary>
            /// Normal operation state, type of signal for tank GWR
            /// </summary>
            Tank_Signal = 1,
            /// <summary>
            /// Used in OTDR product
            /// </summary>
            Float_Tank_Spectra = 5,
            /// <summary>
            /// Used in OTDR product
            /// </summary>
            Compressed_Tank_Spectra_8bit = 12

        }

        /// <summary>
        /// The values are the stop bit counts themselves, 1 and 2, with no zero member.
        /// </summary>
        public enum CM_StopBits
        {
            One_StopBit = 1,
            Two_StopBits = 2,
        }
        #endregion ENUMS
    }
}
