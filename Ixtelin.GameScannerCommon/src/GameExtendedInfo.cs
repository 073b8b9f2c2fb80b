/*
 * Holds descriptive and usage data for one game as flat public properties. The data contract
 * serializer reads and writes them, and a property grid can show them through the Browsable and
 * Description attributes. No method here checks or links values, so callers set flags, enums,
 * links and session totals each on their own. A new instance starts with both string lists and
 * both device lists null, every flag false and every enum at its zero member.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.ComponentModel;

namespace Ixtelin.GameScannerCommon
{
    /// <summary>
    /// The empty Namespace puts serialized elements in no XML namespace, and Name fixes the root
    /// element name so stored data still reads if the class is renamed. No member sets Order, so
    /// the serializer writes members in ordinal order of their Name values. That puts the
    /// underscore-prefixed names after all capitalised ones, for example URLSignUp before
    /// _DisplayName.
    /// </summary>
    [DataContract(Name = "GameExtendedInfo", Namespace = "")]
    public class GameExtendedInfo
    {
        /// <summary>
        /// These enums carry no contract attributes of their own, so they are written by member
        /// name and renaming a member stops older data from reading; ACTION, the zero member, is
        /// what an unset Genre holds.
        /// </summary>
        public enum GameGenre_T { ACTION = 0, ACTION_ADVENTURE, ADVENTURE, ROLE_PLAYING, SIMULATION, STRATEGY, MMO_ROLE_PLAYING, OTHER }
        /// <summary>
        /// With PURCHASE_REQUIRED at zero, an unset payment model reads as purchase required rather
        /// than as unknown.
        /// </summary>
        public enum PaymentModel_T { PURCHASE_REQUIRED = 0, FREE_TO_PLAY, SUBSCRIPTION_REQUIRED }
        /// <summary>
        /// UNKNOWN at zero here and in the enums below makes a default instance show no rating,
        /// device or DirectX version instead of a real one.
        /// </summary>
        public enum RatingESRB_T { UNKNOWN = 0, EARLY_CHILDHOOD, EVERYONE, EVERYONE_10, TEEN, MATURE, ADULTS_ONLY, RATING_PENDING }
        public enum RatingPEGIAge_T { UNKNOWN = 0, THREE, SEVEN, TWELVE, SIXTEEN, EIGHTEEN }
        public enum RatingPEGIDesc_T { UNKNOWN = 0, VIOLENCE, BAD_LANGUAGE, FEAR, SEX, DRUGS, GAMBLING, DISCRIMINATION, ONLINE }
        public enum SupportingDevices_T { UNKNOWN = 0, X_INPUT, DIRECT_INPUT, STEERING_WHEEL, FLIGHT_STICK, R_INPUT }
        public enum DirectX_T { UNKNOWN = 0, DX9, DX10, DX11}
        public enum ControlDevices_T { UNKNOWN = 0, GAMEPAD, KEYBOARD_MOUSE, STEERING_WHEEL, FLIGHT_STICK, TOUCH_SCREEN }

        /// <summary>
        /// Each DataMember Name is the wire name and matches its property name except for the
        /// game-mode flag, so renaming a property alone keeps stored data compatible.
        /// </summary>
        [DataMember(Name = "_DisplayName")]
        [Browsable(true)]
        [Description("Display name of the game")]
        public string _DisplayName { get; set; }

        [DataMember(Name = "_EntryGUID")]
        [Browsable(true)]
        [Description("Entry GUID of the game")]
        public Guid _EntryGUID { get; set; }

        [DataMember(Name = "_GameID")]
        [Browsable(true)]
        [Description("Game ID of the game")]
        public String _GameID { get; set; }       
       
        [DataMember(Name = "Genre")]
        [Browsable(true)]
        [Description("Genre of the game")]
        public GameGenre_T Genre { get; set; }

        /// <summary>
        /// Nothing here keeps Expansion and ExpansionOfGUID consistent; a true flag with an unset
        /// GUID, or the reverse, is stored exactly as given.
        /// </summary>
        [DataMember(Name = "Expansion")]
        [Browsable(true)]
        [Description("Expansion pack – is the game an expansion of another title")]
        public bool Expansion { get; set; }
        
        [DataMember(Name = "ExpansionOfGUID")]
        [Browsable(true)]
        [Description("Expansion game signature – GUID to the game for which this game is an expansion")]
        public Guid ExpansionOfGUID { get; set; }

        /// <summary>
        /// SpecialEdition and SpecialEditionOfGuid are likewise set independently of each other.
        /// </summary>
        [DataMember(Name = "SpecialEdition")]
        [Browsable(true)]
        [Description("Special edition – is the game a special edition of another title")]
        public bool SpecialEdition { get; set; }

        [DataMember(Name = "SpecialEditionOfGuid")]
        [Browsable(true)]
        [Description("Special edition – GUID to the game of which this game is a special edition)")]
        public Guid SpecialEditionOfGuid { get; set; }       

        /// <summary>
        /// These payment flags are not derived from PaymentModel or from each other, so code
        /// reading them must allow for the enum and the flags disagreeing.
        /// </summary>
        [DataMember(Name = "PurchaseRequired")]
        [Browsable(true)]
        [Description("Purchase required flag (must the user pay an up-front cost to license the title))")]
        public bool PurchaseRequired { get; set; }

        [DataMember(Name = "SubscriptionRequired")]
        [Browsable(true)]
        [Description("Subscription required flag (must the user pay a recurring subscription to play the title)")]
        public bool SubscriptionRequired { get; set; }

        [DataMember(Name = "InGameTransaction")]
        [Browsable(true)]
        [Description("In-game transactions flag (does the game support in-game transactions)")]
        public bool InGameTransaction { get; set; }

        [DataMember(Name = "InGameVirtualCurrency")]
        [Browsable(true)]
        [Description("In-game virtual currency flag (does the game support in-game virtual currency)")]
        public bool InGameVirtualCurrency { get; set; }

        [DataMember(Name = "URLSignUp")]
        [Browsable(true)]
        [Description("URL to sign up for and manage a game account")]
        public string URLSignUp { get; set; }

        [DataMember(Name = "URLGameTime")]
        [Browsable(true)]
        [Description("URL to add game time")]
        public string URLGameTime { get; set; }

        [DataMember(Name = "URLAddVirtualCurrency")]
        [Browsable(true)]
        [Description("URL to add virtual currency")]
        public string URLAddVirtualCurrency { get; set; }

        [DataMember(Name = "PaymentModel")]
        [Browsable(true)]
        [Description("Payment model including “Free to play”, “Subscription-based”, and “Purchase”")]
        public PaymentModel_T PaymentModel { get; set; }


        [DataMember(Name = "AchievementsSupported")]
        [Browsable(true)]
        [Description("Achievements support")]
        public bool AchievementsSupported { get; set; }

        [DataMember(Name = "AchievementsType")]
        [Browsable(true)]
        [Description("Type of achievements supported (by 3rd party service) ")]
        public string AchievementsType { get; set; }

        [DataMember(Name = "Rating_ESRB")]
        [Browsable(true)]
        [Description("ESRB Rating")]
        public RatingESRB_T Rating_ESRB { get; set; }

        [DataMember(Name = "Rating_ESRB_Reason")]
        [Browsable(true)]
        [Description("ESRB Rating reason")]
        public string Rating_ESRB_Reason { get; set; }

        [DataMember(Name = "Rating_PEGI_Age")]
        [Browsable(true)]
        [Description("PEGI Rating Age")]
        public RatingPEGIAge_T Rating_PEGI_Age { get; set; }
        
        /// <summary>
        /// Holds a single descriptor value rather than a list, unlike the device properties further
        /// down.
        /// </summary>
        [DataMember(Name = "Rating_PEGI_Desc")]
        [Browsable(true)]
        [Description("PEGI Rating ")]
        public RatingPEGIDesc_T Rating_PEGI_Desc { get; set; }

        [DataMember(Name = "Rating_PEGI_Reason")]
        [Browsable(true)]
        [Description("PEGI Rating reason")]
        public string Rating_PEGI_Reason { get; set; }


        /// <summary>
        /// Left unset, this holds DateTime.MinValue, and this class sets no DateTimeKind of its
        /// own.
        /// </summary>
        [DataMember(Name = "ReleaseDate")]
        [Browsable(true)]
        [Description("Release date")]
        public DateTime ReleaseDate { get; set; }

        /// <summary>
        /// This class never creates these lists, and the serializer does not run constructors. Both
        /// may therefore be null after construction or after reading data that lacks these
        /// elements, so check them before adding items.
        /// </summary>
        [DataMember(Name = "LangSupported")]
        [Browsable(true)]
        [Description("Languages supported")]
        public List<string> LangSupported { get; set; }

        [DataMember(Name = "LanguagesSupportedWithFullAudio")]
        [Browsable(true)]
        [Description("Languages supported with full audio support")]
        public List<string> LanguagesSupportedWithFullAudio { get; set; }

        [DataMember(Name = "URLHelpFiles")]
        [Browsable(true)]
        [Description("Storage of the electronic documentation such as game manuals and help files")]
        public string URLHelpFiles { get; set; }

        [DataMember(Name = "URLDocuments")]
        [Browsable(true)]
        [Description("Links to a web-based location for all electronic documentation if the electronic documentation is not directly stored within the database")]
        public string URLDocuments { get; set; }

        [DataMember(Name = "URLGameInstaller")]
        [Browsable(true)]
        [Description("Link to a location for downloading the game installer")]
        public string URLGameInstaller { get; set; }

        /// <summary>
        /// A plain int with no range check, so zero or negative counts are stored as given.
        /// </summary>
        [DataMember(Name = "NumOfPlayers")]
        [Browsable(true)]
        [Description("Number of players")]
        public int NumOfPlayers { get; set; }

        [DataMember(Name = "OnLineMultiplayer")]
        [Browsable(true)]
        [Description("Online multiplayer")]
        public bool OnLineMultiplayer { get; set; }

        [DataMember(Name = "OfflineMultiplayer")]
        [Browsable(true)]
        [Description("Offline multiplayer (mode requiring no internet connection for multi-player gaming)")]
        public bool OfflineMultiplayer { get; set; }

        /// <summary>
        /// Supported devices use SupportingDevices_T, while suggested devices and
        /// PreferControlDevice use ControlDevices_T; they are distinct types, so values move
        /// between them only by cast or name mapping.
        /// </summary>
        [DataMember(Name = "SupportingDevices")]
        [Browsable(true)]
        [Description("Devices that are supported")]
        public List<SupportingDevices_T> SupportingDevices { get; set; }
        
        [DataMember(Name = "SuggestingDevices")]
        [Browsable(true)]
        [Description("Suggesting Devices")]
        public List<ControlDevices_T> SuggestingDevices { get; set; }
        
        /// <summary>
        /// The three support flags are separate, and none of them implies another.
        /// </summary>
        [DataMember(Name = "IxtelinCoreSupported")]
        [Browsable(true)]
        [Description("Ixtelin Core in-game overlay supported")]
        public bool IxtelinCoreSupported { get; set; }

        [DataMember(Name = "IxtelinVirtualKeyboardSupported")]
        [Browsable(true)]
        [Description("Ixtelin virtual keyboard supported")]
        public bool IxtelinVirtualKeyboardSupported { get; set; }

        [DataMember(Name = "IxtelinVirtualGamepadSupported")]
        [Browsable(true)]
        [Description("Ixtelin virtual gamepad supported")]
        public bool IxtelinVirtualGamepadSupported { get; set; }
        #region Game Mode
        /// <summary>
        /// The wire name ends in Enabled while the property ends in Enable, so serialized data and
        /// anything reading the raw XML must use PreferGameModeEnabled.
        /// </summary>
        [DataMember(Name = "PreferGameModeEnabled")]
        [Browsable(true)]
        [Description("Game Mode enabled")]
        public bool PreferGameModeEnable { get; set; }

        [DataMember(Name = "PreferDx")]
        [Browsable(true)]
        [Description("Prefer Dx")]
        public DirectX_T PreferDx { get; set; }
        #endregion

        [DataMember(Name = "PreferControlDevice")]
        [Browsable(true)]
        [Description("Prefer Control Device")]
        public ControlDevices_T PreferControlDevice { get; set; }

        /// <summary>
        /// Plain ints whose unit this class does not fix. LastSessionDuration is not computed from
        /// StartTime and StopTime here, so all three are set separately.
        /// </summary>
        [DataMember(Name = "StartTime")]
        [Browsable(true)]
        [Description("Start Time")]
        public int StartTime { get; set; }

        [DataMember(Name = "StopTime")]
        [Browsable(true)]
        [Description("StopTime")]
        public int StopTime { get; set; }

        [DataMember(Name = "LastSessionDuration")]
        [Browsable(true)]
        [Description("Last Session Duration")]   
        public int LastSessionDuration { get; set; }

        /// <summary>
        /// The rolling totals are stored, not derived, and nothing here checks that a shorter
        /// window stays at or below a longer one or the all-time total; each total is capped at
        /// Int32.MaxValue.
        /// </summary>
        [DataMember(Name = "Last30DaysSessionTime")]
        [Browsable(true)]
        [Description("Last 30 days session time total")]
        public int Last30DaysSessionTime { get; set; }

        [DataMember(Name = "Last90DaysSessionTime")]
        [Browsable(true)]
        [Description("Last 90 days session time total")]
        public int Last90DaysSessionTime { get; set; }

        [DataMember(Name = "Last1YearSessionTime")]
        [Browsable(true)]
        [Description("Last 1 year session time total")]
        public int Last1YearSessionTime { get; set; }

        [DataMember(Name = "AllTimeSessionTime")]
        [Browsable(true)]
        [Description("All time session time total")]
        public int AllTimeSessionTime { get; set; }
    }
}
