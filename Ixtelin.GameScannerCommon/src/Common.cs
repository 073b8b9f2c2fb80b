/*
 * Holds the shared definitions for talking to the game scanner over a named pipe: the byte layout
 * of a packet header, the pipe name, the packet type, command ID and result-code enums, and the
 * XML data contracts that travel as packet payloads. Common.SerializeObject2Bytes turns any of
 * these contract objects into a byte array with DataContractSerializer, and
 * DeserializeBytes2Object turns bytes back into an object of a given type. GameSignature is the
 * largest contract, a flat property bag grouped for a property grid. GameInfo, GameSettings,
 * GameLastPlayedInfo and the pid wrappers are smaller contracts built from the same kinds of
 * fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.IO;

namespace Ixtelin.GameScannerCommon
{
    /// <summary>
    /// A static-only holder: it has no instance fields, so every member is reached through the
    /// class name and no state is shared between calls.
    /// </summary>
    public class Common
    {
        /// <summary>
        /// Byte offsets inside a packet buffer. The type is a one-byte RzGSPacketType at offset 0,
        /// which leaves offsets 1–2 for the two-byte RzGSPacketCmdID.
        /// </summary>
        public const int PKT_TYPE_LOC           = 0;
        public const int PKT_CMDID_LOC          = 1;        //needs to be same location for both request and event
        /// <summary>
        /// Data starts at 7 and the length starts at 3, so the length field covers bytes 3 through
        /// 6, which is four bytes.
        /// </summary>
        public const int PKT_LENGTH_LOC         = 3;        //needs to be same location for both request and event
        public const int PKT_DATA_LOC           = 0x7;      //needs to be same location for both request and event
        /// <summary>
        /// The header length is the same as PKT_DATA_LOC, so a packet's total size is 7 plus the
        /// payload length. For example, a 20-byte serialized payload gives a 27-byte packet.
        /// </summary>
        public const int PKT_HEADER_LENGTH      = 0x7;      //header length (packet type + command ID + reserved + data length)

        /// <summary>
        /// This is a static readonly field rather than a const, so callers read the value from this
        /// assembly at run time instead of having it copied into their own code at compile time. A
        /// named pipe connects only when both ends open the same name.
        /// </summary>
        public static readonly string PipeName  = "GameScannerPipe";

        #region Enum Definition

        /// <summary>
        /// The byte underlying type matches the single byte reserved at PKT_TYPE_LOC, so casting
        /// the enum to byte loses nothing.
        /// </summary>
        public enum RzGSPacketType : byte
        {
            GS_TYPE_REQUEST     = 0x0,
            GS_TYPE_RESPONSE    = 0x1,
            GS_TYPE_EVENT       = 0x2
        };

        /// <summary>
        /// The ushort underlying type fits the two bytes between PKT_CMDID_LOC and PKT_LENGTH_LOC.
        /// Values are grouped by high nibble: 0x1xxx scan control, 0x2xxx game lists, 0x3xxx
        /// per-game attributes and settings, 0x4xxx events, 0x5xxx utilities. A new ID should go in
        /// the matching block without reusing a number.
        /// </summary>
        public enum RzGSPacketCmdID : ushort 
        {
            GS_CONFIG                    = 0x1000,
            GS_START_SCAN                = 0x1001,
            GS_STOP_SCAN                 = 0x1002,
            
            GS_DISABLE_UPDATE            = 0x1003,
            GS_ENABLE_UPDATE             = 0x1004,
            GS_CONFIG_SET_USER           = 0x1005,

            GS_START_EXT_SCAN            = 0x1006,   // Extended scan contains xtrap behavior detection

            /* Game List Related */
            GS_GET_LGL                   = 0x2000,
            GS_GET_UGL                   = 0x2001,
            
            GS_ADD_GAME_TO_UGL           = 0x2002,
            GS_ADD_GAME_TO_UGL_EX        = 0x2003,
            GS_REMOVE_GAME_IN_UGL        = 0x2004,
            GS_REMOVE_GAME_IN_UGL_EX     = 0x2005,
            GS_CLEAR_UGL                 = 0x2006,
            GS_CLEAR_UGL_EX              = 0x2007,

            GS_REMOVE_GAME_IN_LGL        = 0x2008,
            GS_CLEAR_LGL                 = 0x2009,
            GS_ADD_DETECTED_GAME         = 0x200A,
            GS_LOAD_LGL                  = 0x200B,
            GS_SAVE_LGL                  = 0x200C,

            /* Merging list */
            GS_MERGE_UGL                 = 0x200D,
            GS_MERGE_GSL                 = 0x200E,

            /* AttributeList Related */
            GS_SET_FAVORITE_STATE        = 0x3000,
            GS_GET_FAVORITE_STATE        = 0x3001,

            GS_SET_OVERLAY_STATE         = 0x3002,
            GS_SET_OVERLAY_STATE_EX      = 0x3003,
            GS_GET_OVERLAY_STATE         = 0x3004,      

            GS_SET_HWBOOST_STATE         = 0x3005,
            GS_GET_HWBOOST_STATE         = 0x3006,
            
            GS_SET_ALIAS                 = 0x3007,
            GS_GET_ALIAS                 = 0x3008,

            GS_GET_GETGAMEEXTINFO        = 0x3009,

            GS_SET_HIDDEN_STATE          = 0x300A,
            GS_GET_HIDDEN_STATE          = 0x300B,

            GS_SET_INTERACT_TIME         = 0x300C,
            GS_GET_INTERACT_TIME         = 0x300D,

            GS_SET_LASTPLAYEDGAME        = 0x300E,
            GS_GET_LASTPLAYEDGAME        = 0x300F,

            GS_SET_LAUNCHPARAMETERS      = 0x3010,

            GS_SET_WORKINGDIRECTORY      = 0x3011,
            GS_GET_WORKINGDIRECTORY      = 0x3012,

            GS_GETGAMESIGNATURE          = 0x3013,

            GS_GETMASTERGAMELISTVERSION    = 0x3014,
            GS_GETMASTERGAMELISTEXTVERSION = 0x3015,

            GS_GET_USERLASTINTERACT_TIME = 0x3016,
            GS_SET_USERLASTINTERACT_TIME = 0x3017,
            GS_GET_USERLAUNCHPARAMETERS  = 0x3018,
            GS_SET_USERLAUNCHPARAMETERS  = 0x3019,
            GS_GET_USERTOTALPLAYEDTIME   = 0x301A,
            GS_SET_USERTOTALPLAYEDTIME   = 0x301B,

            /* GameSetting List Related*/
            GS_SETTINGS_CLEARGAMESETTINGS = 0x301C,
            /// <summary>
            /// The settings commands continue the 0x3000 block straight after 0x301B. They and
            /// GS_UPDATE_GAMEPARAMETERS use 0x301C–0x301F, so the next free attribute value is
            /// 0x3020.
            /// </summary>
            GS_SETTINGS_GETGAMESETTINGS   = 0x301D,
            GS_SETTINGS_REMOVEGAMESETTINGS = 0x301E,
            
            GS_UPDATE_GAMEPARAMETERS = 0x301F,
            /* Event Notification */
            GS_SCAN_FINISH_EVENT        = 0x4000,
            GS_GAME_STARTED_EVENT       = 0x4001,
            GS_GAME_STOPPED_EVENT       = 0x4002,
            GS_LGL_UPDATED_EVENT        = 0x4003,

            GS_LGL_XML_UPDATED_EVENT    = 0x4004,
            GS_UGL_XML_UPDATED_EVENT    = 0x4005,
            GS_MGL_XML_UPDATED_EVENT    = 0x4006,
            
            GS_FILE_DOWNLOAD_COMPLETE_EVENT = 0x4007,
            GS_UPDATE_CHECKING_COMPLETE_EVENT = 0x4008,

            GS_SETTINGS_LIST_UPDATE_EVENT   = 0x4009,

            GS_LOL_START_EVENT          = 0x400A,
            GS_LOL_STOP_EVENT           = 0x400B,

            GS_GAME_FOUND_EVENT         = 0x400C,

            GS_GAME_STARTED_WITH_PID_EVENT = 0x400D,

            GS_GAME_STOPPED_WITH_PID_EVENT = 0x400E,

            GS_GAME_CHILD_START_EVENT = 0x400F,

            /// <summary>
            /// The GS_GET_XML_* pair (0x5000, 0x5001) and the GS_UTIL_GETXML* pair (0x5007, 0x5006)
            /// have separate values. A switch on the command ID must list each one to handle it.
            /// </summary>
            GS_GET_XML_FOLDER           = 0x5000,
            GS_GET_XML_FILENAME         = 0x5001,

            GS_UTIL_GETEXPANDEDPATH       = 0x5002,
            GS_UTIL_GETOVERLAYSUPPORTOPTION   = 0x5003,
            GS_UTIL_GETVERSION            = 0x5004,
            GS_UTIL_GETSERVICEVERSION     = 0x5005,
            GS_UTIL_GETXMLFILENAME        = 0x5006,
            GS_UTIL_GETXMLFOLDER          = 0x5007
        };


        /// <summary>
        /// The underlying type is int and GS_SUCCESS is the only zero value, so a default or
        /// uninitialized GameScannerErrorCode reads as success.
        /// </summary>
        public enum GameScannerErrorCode
        {
            GS_SUCCESS                      =   0x00,

            GS_NOT_CONFIGURED               =   0x01,

            GS_MASTER_LIST_NOT_FOUND        =   0x02,
            GS_MASTER_LIST_EXT_NOT_FOUND    =   0x03,
            GS_MASTER_LIST_EMPTY            =   0x04,
            GS_MASTER_LIST_EXT_EMPTY        =   0x05,

            GS_LOCAL_LIST_NOT_FOUND         =   0x06,
            GS_LOCAL_LIST_EMPTY             =   0x07,
            /// <summary>
            /// Some codes here report a state or an outcome rather than a failure, such as item
            /// found, item added, scan idle or update enabled. A non-zero value does not by itself
            /// mean an error.
            /// </summary>
            GS_LOCAL_LIST_ITEM_FOUND        =   0x08,
            GS_LOCAL_LIST_ITEM_NOT_FOUND    =   0x09,
            GS_LOCAL_LIST_ITEM_ADDED        =   0x0A,

            GS_USER_LIST_NOT_FOUND          =   0x0B,
            GS_USER_LIST_ITEM_FOUND         =   0x0C,
            GS_USER_LIST_ITEM_NOT_FOUND     =   0x0D,

            GS_FAV_LIST_ITEM_NOT_FOUND      =   0x0E,
            GS_FAV_LIST_ITEM_FOUND          =   0x0F,

            GS_SCAN_IN_PROGRESS             =   0x10,
            GS_SCAN_IDLE                    =   0x11,
            GS_GAME_NOT_FOUND               =   0x12,

            GS_UPDATE_ENABLED               =   0x13,
            GS_UPDATE_DISABLED              =   0x14,

            GS_ATT_LIST_NOT_ENOUGH_INFO     =   0x15,

            GS_BAD_INFO                     =   0x16,

            GS_FAILED                       =   0x17,

            GS_UNKNOWN                      =   0x18,

            /// <summary>
            /// Codes 0x19–0x1B use the GSC_ prefix for the pipe link itself, not for scanner
            /// results. They follow GS_UNKNOWN (0x18) with no gap.
            /// </summary>
            GSC_IPC_SERVICE_NOT_AVAILABLE         =   0x19,
            GSC_IPC_IO_ERROR                      =   0x1A,
            GSC_IPC_SERVICE_NOT_INSTALLED         =   0x1B
        };

        public enum GameListType            //used in parameter.subType of request GS_GET_UGL, GS_REMOVE_GAME_IN_LGL
        {
            MASTER_LIST                     = 0x00,
            LOCAL_LIST                      = 0x01,
            USER_LIST                       = 0x02,
            SETTINGS_LIST                   = 0x03,
            HISTORY_LIST                    = 0x04
        };

        /// <summary>
        /// This is a three-state answer, so a missing game (NOT_FOUND = 2) can be told apart from a
        /// stored false (0). Casting a bool result gives 0 for false and 1 for true.
        /// </summary>
        public enum GameAttributeState
        {
            FALSE       = 0x0,
            TRUE        = 0x1,
            NOT_FOUND   = 0x2
        };

        /// <summary>
        /// It has the same names and numbers as GameAttributeState, so a cast between the two enums
        /// keeps the meaning of each value.
        /// </summary>
        public enum GameAttributeOption 
        {
            FALSE       = 0x0,
            TRUE        = 0x1,
            NOT_FOUND   = 0x2
        };

        /// <summary>
        /// Values 0–9 are contiguous and Custom is 0xFF. The int underlying type allows anything in
        /// between, but no other value has a name.
        /// </summary>
        public enum AppName
        {
            Emily   = 0,
            Heidi   = 1,
            IxtelinComms = 2,
            Mel      = 3,
            Kel      = 4,
            RzCloudInstaller    = 5,
            SBApps          = 6,
            Kel2            = 7,
            GameScanner     = 8,
            Rig           = 9,
            Custom          = 0xFF
        };
        #endregion
        #region serialization

        /// <summary>
        /// Writes obj as XML through a DataContractSerializer built for objType and returns the
        /// written bytes. Nothing is added at the front, so a caller building a packet has to put
        /// these bytes after the PKT_HEADER_LENGTH header.
        /// </summary>
        public static byte[] SerializeObject2Bytes(Type objType, Object obj)
        {
            using (MemoryStream memoryStream = new MemoryStream())
            {
                // A new serializer is built on each call. If obj is neither objType nor a known
                // type of it, WriteObject throws a SerializationException, and this method does
                // not catch it.
                DataContractSerializer serializer = new DataContractSerializer(objType);
                serializer.WriteObject(memoryStream, obj);
                // ToArray copies only the bytes actually written, not the stream's whole internal
                // buffer. The array therefore stays valid after the using block disposes the
                // stream.
                return memoryStream.ToArray();
            }
        }

        /// <summary>
        /// The reverse of SerializeObject2Bytes: it reads XML bytes as objType. Errors raised
        /// during reading are caught here, so the caller receives an object instead of an
        /// exception.
        /// </summary>
        public static object DeserializeBytes2Object(Type objType, Byte[] source)
        {

            DataContractSerializer serializer = new DataContractSerializer(objType);
            // This plain object is what gets returned if ReadObject fails. It is not null, so a
            // caller using "as SomeType" gets null, while a direct cast throws
            // InvalidCastException.
            object objResult = new object();

            // MemoryStream throws ArgumentNullException for a null source. That happens before the
            // try block, so null input still reaches the caller as an exception.
            using (MemoryStream memoryStream = new MemoryStream(source))
            {
                try
                {
                    objResult = serializer.ReadObject(memoryStream);
                }
                catch (Exception e)
                {
                    // Any reading error, such as malformed XML or a root element that does not
                    // match objType's contract name, is written only to the console, and execution
                    // continues to return the fallback object.
                    Console.WriteLine("Deserializer - blew up: " + e.ToString());
                }
            }

            return objResult;
        }
        #endregion
    }

    /// <summary>
    /// An empty Namespace keeps the XML elements unqualified, and Name fixes the root element as
    /// "GameInfo" whatever the class is called. Renaming a DataMember Name changes the XML, so
    /// bytes written with the old name no longer fill that property.
    /// </summary>
    [DataContract(Namespace = "", Name = "GameInfo")]
    public class GameInfo
    {
        /// <summary>
        /// Display Name of the game(input from user).
        /// </summary>
        [DataMember(Name = "INFO_DisplayName")]
        public String INFO_DisplayName { get; set; }
        /// <summary>
        /// Unique GUID represents the entry(task) of the game
        /// </summary>
        [DataMember(Name = "INFO_EntryGUID")]
        public Guid INFO_EntryGUID { get; set; }
        /// <summary>
        /// Game ID of the game(if existed)
        /// </summary>
        [DataMember(Name = "INFO_GameID")]
        public String INFO_GameID { get; set; }
        /// <summary>
        /// Launch Exe of the game(valid path)
        /// </summary>
        [DataMember(Name = "INFO_LaunchExe")]
        public String INFO_LaunchExe { get; set; }
    };

    /// <summary>
    /// Pairs one GameInfo with a timestamp. Both members are DataMembers, so the nested GameInfo is
    /// written as a child element under its own contract.
    /// </summary>
    [DataContract(Namespace = "", Name = "GameLastPlayedInfo")]
    public class GameLastPlayedInfo
    {
        /// <summary>
        /// Gives a newly built instance a non-null empty GameInfo and DateTime.MinValue.
        /// DataContractSerializer does not run this constructor when reading, so a deserialized
        /// instance whose XML has no GameInfo element has GameInfo set to null.
        /// </summary>
        public GameLastPlayedInfo()
        {
            GameInfo = new GameInfo();
            LastPlayedDateTime = new DateTime();
        }

        [DataMember(Name = "GameInfo")]
        public GameInfo GameInfo { get; set; }
        [DataMember(Name = "LastPlayedDateTime")]
        public DateTime LastPlayedDateTime { get; set; }

    }


    /// <summary>
    /// Uses the same four INFO_ member names as GameInfo, so those elements read the same way in
    /// both contracts. It adds ATT_ members for per-game user attributes.
    /// </summary>
    [DataContract(Namespace = "", Name = "GameSettings")]
    public class GameSettings
    {

        [DataMember(Name = "INFO_DisplayName")]
        public String INFO_DisplayName { get; set; }

        [DataMember(Name = "INFO_EntryGUID")]
        public Guid INFO_EntryGUID { get; set; }

        [DataMember(Name = "INFO_GameID")]
        public String INFO_GameID { get; set; }

        [DataMember(Name = "INFO_LaunchExe")]
        public String INFO_LaunchExe { get; set; }

        /// <summary>
        /// The bool ATT_ members default to false. A stored setting can only say on or off, unlike
        /// the three-state GameAttributeState.
        /// </summary>
        [DataMember(Name = "ATT_DisplayAlias")]
        public String ATT_DisplayAlias { get; set; }

        [DataMember(Name = "ATT_IsFavorite")]
        public bool ATT_IsFavorite { get; set; }

        [DataMember(Name = "ATT_IsOverlayON")]
        public bool ATT_IsOverlayON { get; set; }

        [DataMember(Name = "ATT_IsHidden")]
        public bool ATT_IsHidden { get; set; }

        [DataMember(Name = "ATT_IsHWBoostON")]
        public bool ATT_IsHWBoostON { get; set; }

        [DataMember(Name = "ATT_WorkingDirectory")]
        public String ATT_WorkingDirectory { get; set; }

        /// <summary>
        /// Int32 defaults to 0 and DateTime to DateTime.MinValue, so a never-set settings entry
        /// serializes with those values rather than leaving the elements out.
        /// </summary>
        [DataMember(Name = "ATT_UserTotalPlayedTime")]
        public Int32 ATT_UserTotalPlayedTime { get; set; }

        [DataMember(Name = "ATT_UserLastInteractTime")]
        public DateTime ATT_UserLastInteractTime { get; set; }

        [DataMember(Name = "ATT_UserLaunchParams")]
        public String ATT_UserLaunchParams { get; set; }



    };

    /// <summary>
    /// KnownType lets DataContractSerializer accept a System.Drawing.Size wherever this contract's
    /// members are declared with a broader type. Every DataMember is a property with a private
    /// backing field, so the element names come from the attributes, not from the field names.
    /// </summary>
    [DataContract(Namespace = "", Name = "GameSignature")]
    [KnownType(typeof(System.Drawing.Size))]
    public class GameSignature
    {
        #region Member variables
        // Detect
        private String _defaultExe;
        /// <summary>
        /// The backing fields are only set and read through their properties. None of the setters
        /// validates or changes the value, so any string, including null, is stored as given.
        /// </summary>
        private String _alternativeExe;
        private String _defaultExe32;
        private String _defaultExe64;
        private String _defaultFolder;
        private String _defaultFolderExe;
        private String _defaultInfo01;
        private String _defaultInfo02;
        private String _defaultSteamID;
        private String _displayName;
        private String _manufacturer;
        private GameSource _source;
        private String _version;
        /// <summary>
        /// The only member typed as a System.Drawing class. It is also a DataMember (GameIcon), so
        /// serializing a signature includes it.
        /// </summary>
        private System.Drawing.Icon _gameIcon;
        private String _displayIconPath;

        // Identification
        private Guid _entryGUID;    // dynamic generated GUID for differnet entries (used as user launch paramters key for now!)
        private Guid _gameGUID;     // static unique game GUID
        private String _gameID;
        private GamePlatform _platform;
        private String _machineID;

        // Launch
        private String _launchParams;
        private String _launchExe;
        private String _launchUrl;
        private String _launchHelper;

        // Registry Details
        private String _registryKey;
        private String _registryPathKeyName;
        /// <summary>
        /// Defaults to DetectMethod.NONE (0) until set, so a signature built in code and never
        /// given a method reads as not detected.
        /// </summary>
        private DetectMethod _detectMethod;


        // Runtime info
        private DateTime _startTime;
        private DateTime _stopTime;
        private DateTime _lastInteractTime;
        private String _processName;

        // Overlay / HWBoost / blacklist
        private bool _overlayEnabled;
        private String _overlayTrackingOption01;
        private bool _hwBoostEnabled;
        private BlacklistOptions _blackListOption;
        /// <summary>
        /// Unlike the other enums, OverlayDefaultSetting puts TRUE at 0. An unset field, or one
        /// missing from the XML, therefore means TRUE.
        /// </summary>
        private OverlayDefaultSetting _overlayDefault;

        private String _gameInfo;
        private String _gameInfoRIG;
        private String _renderOptionDx9;
        private String _renderOptionDx10;
        private String _renderOptionDx11;

        #endregion


        #region Data members

        /// <summary>
        /// The Category strings start with numbers so that a property grid, which sorts categories
        /// alphabetically, lists 1.Info, 2.Identification, 3.Launch Info and 4.Detect Info in that
        /// order, whatever the declaration order.
        /// </summary>
        [DataMember(Name = "DisplayName")]
        [System.ComponentModel.Category("1.Info")]
        [System.ComponentModel.Description("Display name of the game")]
        public String DisplayName
        {
            get { return _displayName; }
            set
            {
                _displayName = value;
            }
        }

        /// <summary>
        /// The element name is spelled "PlatForm". Changing the spelling would stop existing XML
        /// from filling this property.
        /// </summary>
        [DataMember(Name = "PlatForm")]
        [System.ComponentModel.Category("1.Info")]
        public GamePlatform PlatForm
        {
            get { return _platform; }
            set
            {
                _platform = value;
            }
        }

        [DataMember(Name = "Manufacturer")]
        [System.ComponentModel.Category("1.Info")]
        [System.ComponentModel.Description("Publisher of the game")]
        public String Manufacturer
        {
            get { return _manufacturer; }
            set
            {
                _manufacturer = value;
            }
        }

        /// <summary>
        /// Defaults to GameSource.DIRECT (0) when unset, not UNKNOWN (4). A value that was never
        /// set cannot be told apart from a direct acquisition.
        /// </summary>
        [DataMember(Name = "Source")]
        [System.ComponentModel.Category("1.Info")]
        [System.ComponentModel.Description("How the game is acquired - Direct/Origin/Steam/Gamefly/Unknown")]
        public GameSource Source
        {
            get { return _source; }
            set
            {
                _source = value;
            }
        }

        [DataMember(Name = "Version")]
        [System.ComponentModel.Category("1.Info")]
        [System.ComponentModel.Description("Current version of the game")]
        public String Version
        {
            get { return _version; }
            set
            {
                _version = value;
            }
        }

        [DataMember(Name = "HWBoostEnabled")]
        [System.ComponentModel.Category("1.Info")]
        [System.ComponentModel.Description("Hardware Boosting is enabled or not")]
        public bool HWBoostEnabled
        {
            get { return _hwBoostEnabled; }
            set
            {
                _hwBoostEnabled = value;
            }
        }

        [DataMember(Name = "OverlayEnabled")]
        [System.ComponentModel.Category("1.Info")]
        [System.ComponentModel.Description("Overlay is enabled or not")]
        public bool OverlayEnabled
        {
            get { return _overlayEnabled; }
            set
            {
                _overlayEnabled = value;
            }
        }

        [DataMember(Name = "OverlayTrackingOption01")]
        [System.ComponentModel.Category("1.Info")]
        [System.ComponentModel.Description("Option for tracking")]
        public String OverlayTrackingOption01
        {
            get { return _overlayTrackingOption01; }
            set
            {
                _overlayTrackingOption01 = value;
            }
        }

        [DataMember(Name = "GameInfo")]
        [System.ComponentModel.Category("1.Info")]
        [System.ComponentModel.Description("GameInfo - Xtrap or Direct Input")]
        public String GameInfo
        {
            get { return _gameInfo; }
            set
            {
                _gameInfo = value;
            }
        }

        [DataMember(Name = "GameInfoRIG")]
        [System.ComponentModel.Category("1.Info")]
        [System.ComponentModel.Description("GameInfoRIG - Xtrap or Direct Input for RIG")]
        public String GameInfoRIG
        {
            get { return _gameInfoRIG; }
            set
            {
                _gameInfoRIG = value;
            }
        }

        [DataMember(Name = "RenderOptionDx9")]
        [System.ComponentModel.Category("1.Info")]
        [System.ComponentModel.Description("Dx9 option")]
        public String RenderOptionDx9
        {
            get { return _renderOptionDx9; }
            set
            {
                _renderOptionDx9 = value;
            }
        }

        [DataMember(Name = "RenderOptionDx10")]
        [System.ComponentModel.Category("1.Info")]
        [System.ComponentModel.Description("Overlay is enabled or not")]
        public String RenderOptionDx10
        {
            get { return _renderOptionDx10; }
            set
            {
                _renderOptionDx10 = value;
            }
        }

        [DataMember(Name = "RenderOptionDx11")]
        [System.ComponentModel.Category("1.Info")]
        [System.ComponentModel.Description("Overlay is enabled or not")]
        public String RenderOptionDx11
        {
            get { return _renderOptionDx11; }
            set
            {
                _renderOptionDx11 = value;
            }
        }

        [DataMember(Name = "BlackListOption")]
        [System.ComponentModel.Category("1.Info")]
        [System.ComponentModel.Description("Blacklist Option")]
        public BlacklistOptions BlackListOption
        {
            get { return _blackListOption; }
            set
            {
                _blackListOption = value;
            }
        }

        [DataMember(Name = "OverlayDefault")]
        [System.ComponentModel.Category("1.Info")]
        [System.ComponentModel.Description("Default overlay setting")]
        public OverlayDefaultSetting OverlayDefault
        {
            get { return _overlayDefault; }
            set
            {
                _overlayDefault = value;
            }
        }

        /// <summary>
        /// Guid.Empty is the default until assigned. The field comment says this GUID changes per
        /// entry while GameGUID identifies the game, so lookups by entry and by game use different
        /// keys.
        /// </summary>
        [DataMember(Name = "EntryGUID")]
        [System.ComponentModel.Category("2.Identification")]
        public Guid EntryGUID
        {
            get { return _entryGUID; }
            set
            {
                _entryGUID = value;
            }
        }

        [DataMember(Name = "GameGUID")]
        [System.ComponentModel.Category("2.Identification")]
        public Guid GameGUID
        {
            get { return _gameGUID; }
            set
            {
                _gameGUID = value;
            }
        }

        [DataMember(Name = "GameID")]
        [System.ComponentModel.Category("2.Identification")]
        public String GameID
        {
            get { return _gameID; }
            set
            {
                _gameID = value;
            }
        }

        /// <summary>
        /// Browsable(false) only hides MachineID in a property grid. It keeps its DataMember, so it
        /// is still written and read in the XML.
        /// </summary>
        [DataMember(Name = "MachineID")]
        [System.ComponentModel.Category("2.Identification")]
        [System.ComponentModel.Browsable(false)]
        public String MachineID
        {
            get { return _machineID; }
            set
            {
                _machineID = value;
            }
        }


        [DataMember(Name = "LaunchParams")]
        [System.ComponentModel.Category("3.Launch Info")]
        [System.ComponentModel.Description("Optional parameters for launching the game")]
        public String LaunchParams
        {
            get { return _launchParams; }
            set
            {
                _launchParams = value;
            }
        }

        /// <summary>
        /// Browsable(true) is the default, so on this and the following properties the attribute
        /// has the same effect as leaving it out.
        /// </summary>
        [DataMember(Name = "LaunchExe")]
        [System.ComponentModel.Category("3.Launch Info")]
        [System.ComponentModel.Description("Verified exe path of the game")]
        [System.ComponentModel.Browsable(true)]
        public String LaunchExe
        {
            get { return _launchExe; }
            set
            {                
                _launchExe = value;
            }
        }

        [DataMember(Name = "LaunchUrl")]
        [System.ComponentModel.Category("3.Launch Info")]
        [System.ComponentModel.Description("Verified URL of the steam game")]
        [System.ComponentModel.Browsable(true)]
        public String LaunchUrl
        {
            get { return _launchUrl; }
            set
            {
                _launchUrl = value;
            }
        }

        [DataMember(Name = "LaunchHelper")]
        [System.ComponentModel.Category("3.Launch Info")]
        [System.ComponentModel.Description("Launch Helper for the game")]
        [System.ComponentModel.Browsable(true)]
        public String LaunchHelper
        {
            get { return _launchHelper; }
            set
            {
                _launchHelper = value;
            }
        }

        [DataMember(Name = "AlternativeExe")]
        [System.ComponentModel.Category("4.Detect Info")]
        [System.ComponentModel.Description("Alternative exe of the game")]
        public String AlternativeExe
        {
            get { return _alternativeExe; }
            set
            {
                _alternativeExe = value;
            }
        }

        [DataMember(Name = "DefaultExe")]
        [System.ComponentModel.Category("4.Detect Info")]
        [System.ComponentModel.Description("Default exe of the game")]
        public String DefaultExe
        {
            get { return _defaultExe; }
            set
            {                
                _defaultExe = value;
            }
        }

        [DataMember(Name = "DefaultExe32")]
        [System.ComponentModel.Category("4.Detect Info")]
        [System.ComponentModel.Description("Default 32bit exe of the game")]
        public String DefaultExe32
        {
            get { return _defaultExe32; }
            set
            {
                _defaultExe32 = value;
            }
        }

        [DataMember(Name = "DefaultExe64")]
        [System.ComponentModel.Category("4.Detect Info")]
        [System.ComponentModel.Description("Default 64bit exe of the game")]
        public String DefaultExe64
        {
            get { return _defaultExe64; }
            set
            {
                _defaultExe64 = value;
            }
        }

        /// <summary>
        /// Has no Category, so a property grid shows it under Misc instead of one of the numbered
        /// groups. The same holds for DetectingMethod, StartTime, StopTime, ProcessName and
        /// GameIcon.
        /// </summary>
        [DataMember(Name = "DisplayIconPath")]
        [System.ComponentModel.Browsable(true)]
        public String DisplayIconPath
        {
            get { return _displayIconPath; }
            set
            {
                _displayIconPath = value;
            }
        }

        [DataMember(Name = "DefaultFolder")]
        [System.ComponentModel.Category("4.Detect Info")]
        [System.ComponentModel.Description("Default folder where the game can be found")]
        public String DefaultFolder
        {
            get { return _defaultFolder; }
            set
            {                
                _defaultFolder = value;
            }
        }

        [DataMember(Name = "DefaultFolderExe")]
        [System.ComponentModel.Category("4.Detect Info")]
        [System.ComponentModel.Description("Default Parent Folder + Exe")]
        public String DefaultFolderExe
        {
            get { return _defaultFolderExe; }
            set
            {                
                _defaultFolderExe = value;
            }
        }

        [DataMember(Name = "DefaultInfo01")]
        [System.ComponentModel.Category("4.Detect Info")]
        [System.ComponentModel.Description("File description")]
        public String DefaultInfo01
        {
            get { return _defaultInfo01; }
            set
            {
                _defaultInfo01 = value;
            }
        }

        [DataMember(Name = "DefaultInfo02")]
        [System.ComponentModel.Category("4.Detect Info")]
        [System.ComponentModel.Description("File description")]
        public String DefaultInfo02
        {
            get { return _defaultInfo02; }
            set
            {
                _defaultInfo02 = value;
            }
        }

        [DataMember(Name = "DefaultSteamID")]
        [System.ComponentModel.Category("4.Detect Info")]
        [System.ComponentModel.Description("Default Steam ID where the game can be found")]
        public String DefaultSteamID
        {
            get { return _defaultSteamID; }
            set
            {
                _defaultSteamID = value;
            }
        }

        [DataMember(Name = "RegistryKey")]
        [System.ComponentModel.Category("4.Detect Info")]
        [System.ComponentModel.Description("Registry where the exe path of the game could be found")]
        public String RegistryKey
        {
            get { return _registryKey; }
            set
            {
                _registryKey = value;
            }
        }

        [DataMember(Name = "RegistryPathKeyName")]
        [System.ComponentModel.Category("4.Detect Info")]
        [System.ComponentModel.Description("Registry key name where the exe path of the game could be found")]
        public String RegistryPathKeyName
        {
            get { return _registryPathKeyName; }
            set
            {
                _registryPathKeyName = value;
            }
        }

        /// <summary>
        /// Placed in "1.Info" although it is declared among the detect members. Grouping follows
        /// the Category attribute, not source order.
        /// </summary>
        [DataMember(Name = "LastInteractTime")]
        [System.ComponentModel.Category("1.Info")]
        [System.ComponentModel.Description("Time when the item interact with user")]
        public DateTime LastInteractTime
        {
            get { return _lastInteractTime; }
            set
            {
                _lastInteractTime = value;
            }
        }

        /// <summary>
        /// The element name is "DetectingMethod", while the enum type is DetectMethod. XML must use
        /// the attribute's name.
        /// </summary>
        [DataMember(Name = "DetectingMethod")]
        [System.ComponentModel.Browsable(true)]
        public DetectMethod DetectingMethod
        {
            get { return _detectMethod; }
            set
            {
                _detectMethod = value;
            }
        }

        /// <summary>
        /// StartTime and StopTime default to DateTime.MinValue. A signature that has not run yet
        /// carries that value rather than an empty element.
        /// </summary>
        [DataMember(Name = "StartTime")]
        [System.ComponentModel.Browsable(true)]
        public DateTime StartTime
        {
            get { return _startTime; }
            set
            {
                _startTime = value;
            }
        }

        [DataMember(Name = "StopTime")]
        [System.ComponentModel.Browsable(true)]
        public DateTime StopTime
        {
            get { return _stopTime; }
            set
            {
                _stopTime = value;
            }
        }

        [DataMember(Name = "ProcessName")]
        [System.ComponentModel.Browsable(true)]
        public String ProcessName
        {
            get { return _processName; }
            set
            {
                _processName = value;
            }
        }

        /// <summary>
        /// Exposes the System.Drawing.Icon field as a serialized member, which is why this contract
        /// needs System.Drawing at both ends.
        /// </summary>
        [DataMember(Name = "GameIcon")]
        [System.ComponentModel.Browsable(true)]
        public System.Drawing.Icon GameIcon
        {
            get { return _gameIcon; }
            set
            {
                _gameIcon = value;
            }
        }
        #endregion

        #region Enums

        /// <summary>
        /// These enums are nested, so other code names them as GameSignature.GameSource and so on,
        /// which keeps them apart from same-named values in Common.
        /// </summary>
        public enum GameSource 
        {
            DIRECT      = 0x00,
            ORIGIN      = 0x01,
            STEAM       = 0x02,
            GAMEFLY     = 0x03,
            UNKNOWN     = 0x04
        }

        public enum GamePlatform
        {
            WINDOWS     = 0x00,
            OSX         = 0x01,
            LINUX       = 0x02,
            OTHER       = 0x03
        }

        /// <summary>
        /// The three STEAM_ methods follow the general ones at 0x09–0x0B. DEEP_SEARCH (0x08) is the
        /// last non-Steam value.
        /// </summary>
        public enum DetectMethod
        {
            NONE                    = 0x00,
            REGISTRY                = 0x01,
            REGISTRY_GAMEUX         = 0x02,         
            REGISTRY_UNINSTALL      = 0x03,
            REGISTRY_DEFAULT        = 0x04,
            EXE_PATH                = 0x05,
            EXE_PATH_AUTODETECT     = 0x06,
            MANUAL                  = 0x07,
            DEEP_SEARCH             = 0x08,

            STEAM_ID                = 0x09,
            STEAM_EXE               = 0x0A,
            STEAM_REGISTRY          = 0x0B
        }

        /// <summary>
        /// Defaults to NONE (0), so a signature is not ignored unless IGNORED is set explicitly.
        /// </summary>
        public enum BlacklistOptions
        {
            NONE            = 0x00,
            IGNORED         = 0x01
        }

        /// <summary>
        /// ALL (0x0A) follows the ten single attributes, so it can select every attribute at once
        /// without clashing with any one of them.
        /// </summary>
        public enum GameAttribute
        {
            ALIAS               = 0x00,
            HIDDEN_STATE        = 0x01,
            FAVORITE_STATE      = 0x02,
            OVERLAY_STATE      = 0x03,
            HWBOOST_STATE       = 0x04,
            WORKING_DIR         = 0x05,
            TOTAL_PLAYED_TIME   = 0x06,
            LAST_INTERACT_TIME  = 0x07,
            LAUNCH_PARAMS       = 0x08,
            ENTRY_GUID          = 0x09,
            ALL                 = 0x0A
        }

        /// <summary>
        /// The numbering is reversed from GameAttributeState and GameAttributeOption: here 0 is
        /// TRUE and 1 is FALSE. A cast between these enums flips the meaning.
        /// </summary>
        public enum OverlayDefaultSetting
        {
            TRUE        = 0x00,
            FALSE       = 0x01
        }

        #endregion
    }

    /// <summary>
    /// Wraps a full GameSignature with a process ID. The lowercase element names "signature" and
    /// "pid" are what the XML must use.
    /// </summary>
    [DataContract(Namespace = "", Name = "GameSignatureWithPid")]
    public class GameSignatureWithPid
    {

        [DataMember(Name = "signature")]
        public GameSignature signature { get; set; }

        /// <summary>
        /// UInt32 defaults to 0, so an instance with no pid set carries 0.
        /// </summary>
        [DataMember(Name = "pid")]
        public UInt32 pid { get; set; }

    };

    /// <summary>
    /// Describes a started process by pid and path, together with the pid and path of its game
    /// process. All four elements use the lowercase names given here.
    /// </summary>
    [DataContract(Namespace = "", Name = "ChildStartPathPid")]
    public class ChildStartPathPid
    {

        [DataMember(Name = "pid")]
        public UInt32 pid { get; set; }

        [DataMember(Name = "path")]
        public String path { get; set; }

        /// <summary>
        /// gamePid and pid are separate fields, so one ChildStartPathPid links a single process to
        /// the game process given by gamePid and gamePath.
        /// </summary>
        [DataMember(Name = "gamePid")]
        public UInt32 gamePid { get; set; }

        [DataMember(Name = "gamePath")]
        public String gamePath { get; set; }

    };

}
