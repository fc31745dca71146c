/*
 * Holds the state and constants shared across the updater. Static fields carry the connected
 * panel's drive and size, the cancel flag raised by reconnect dialogs, and the firmware load
 * timeout. Fixed tables give the wizard folder names, panel drive sizes, language names and
 * feature enables. Workers and dialogs all read and write the same static fields, so a value set
 * by one dialog is seen by the next reader until something resets it.
 */
namespace IOPUpdater
{
    // State shared by the form, its background workers and its dialogs
    public static class Globals
    {
        public static bool CURRENT_IOP_STATE_VALID = false;
        public static IOP_Installed_State CURRENTIOP;
        public static string CONNECTED_MASS_STORE_DRIVELETTER = "";
        public static long CONNECTED_MASS_STORE_CAPACITY = 0;     // free space of the panel's drive
        public static long CONNECTED_MASS_STORE_TOTALSIZE = 0;
        /// <summary>
        /// Reset to false before a reconnect dialog is shown and read after ShowDialog returns.
        /// When it is true, the caller resets it again so that a stale cancel cannot stop the next
        /// step.
        /// </summary>
        public static bool MESSAGE_BOX_CANCEL = false;
        /// <summary>
        /// Passed as the timeout argument of IOP_FW_Update for both the western and the Chinese
        /// firmware loads.
        /// </summary>
        public static int TIMEOUT = 121000;                       // ms allowed for a firmware load (about 90 s)
        public static bool UPDATABLE_BOOTLOADER = false;
    }

    // Sizes cached per checkbox, and the flags of the language panel
    public class TagClass
    {
        /// <summary>
        /// One instance is attached as Tag to each language box, to Sinamics_Pool_Box and to some
        /// panel buttons. TAG reads it back by casting, so a control without one yields null.
        /// </summary>
        public long SizeGP;
        public long SizeSinamics;
        public long SizeCombined;
        public long SizeEFS;
        public long SizeIFS;
        public long SizeEFS_SD;
        public long SizeIFS_SD;
        public bool FromWizSelection;
        public bool Partial;
        public bool Full;
    }

    /// <summary>
    /// Lets a background worker pass log text to UpdateTextBox through textBox2.Invoke, which runs
    /// it on the UI thread.
    /// </summary>
    public delegate void UpdateTextCallback(string text);

    /// <summary>
    /// Holds 16 names, in the order the language panel creates its 16 boxes.
    /// </summary>
    public static class SupportedLanguages
    {
        // each language has its checkbox "<language>_Box" on the language panel
        public static readonly string[] languages = { "English", "German", "French", "Italian", "Spanish", "Czech", "Polish", "Russian", "Swedish", "Portuguese", "Turkish", "Dutch", "Chinese", "Finnish", "Hungarian", "Custom" };
    }

    // Folder names of the wizards under efs/wizards (32 characters each)
    public static class WIZARDS
    {
        /// <summary>
        /// WizardBoxSize sums several of these folders into one checkbox, for example three folders
        /// for Open Loop and six for Closed Loop.
        /// </summary>
        public const string BASIC_COMMISSIONING = "E64DCA0F403DF4527DD6A8CCEE3C0F97";
        public const string BASIC_COMMISSIONING_SCALABLE = "83571F0186389A487C384C85D8C9D495";
        public const string BASIC_SAFETY = "A77F0C800C3BE95DA7026F4EC4CC836F";
        public const string BOOST = "A3C4A05E1FFFE01E915A83D118F1647C";
        public const string CLOSED_LOOP_COMPRESSOR = "CC53481C9817920B2106ACBA14785686";
        public const string CLOSED_LOOP_FAN = "E111E1A46B3FF0F8149CD673C44C1201";
        public const string CLOSED_LOOP_PUMP = "032D7BCDC3FCCFAB0090C7ECD8D8EE3F";
        public const string ET200_SAFETY = "E6BD82025071B0DF5A4D42F1FBFB0CD6";
        public const string FIXED_CLOSED_LOOP_COMPRESSOR = "DA07D4C74BEDDC2EED29120EB196EC32";
        public const string FIXED_CLOSED_LOOP_FAN = "DE49F9704771EEB8A7C5338DB56654F1";
        public const string FIXED_CLOSED_LOOP_PUMP = "1AF6E8034A0F94DA3908F82B40E4D2D2";
        public const string G120D_SAFETY = "9A67C9BF05C7AECA778E0B03AF6B1F74";
        public const string OPEN_LOOP_COMPRESSOR = "A8013D73C2707F3D2751581F2A006BCA";
        public const string OPEN_LOOP_FAN = "990E2CE050ED8032F27C091786CD3321";
        public const string OPEN_LOOP_PUMP = "AFE8CF014EBF384732672385FF617BB4";
        public const string PID = "2D73559F294204A42BDA2E926D094612";
        public const string PID_FAN_STAGING = "F1695EA9E790F2100AD436ADC71D1404";
        public const string PID_PUMP_STAGING = "6B37AAAADF012A34891F54D0A0D36E7E";
        public const string ROLLER_CONVEYOR = "19B11E41C141361AAC64FB79B6604DAD";
        public const string S110_BASIC_COMMISSIONING = "9C177AD971604843A17E1610E1D68861";
        public const string S110_EXTENDED_SAFETY = "132191F4F3AEF3F6E92BD3FF2529B874";
        public const string SINAMICS_EXTENDED_SAFETY = "DAB3E538BEDF339B62025E4B63B3B527";
        public const string STATUS_SCREEN = "EB7A46968AEAE6EF6B8C008107AB5374";
        public const string CU250S_BASIC_COMMISSIONING = "D65ECE7ECD27DCD278D1BE297A2741F4";
    }

    // Total sizes in bytes of the panels' mass storage drives
    public static class IOP_SIZES
    {
        /// <summary>
        /// The second entry is exactly twice the first: 130023424 × 2 = 260046848, that is 124 MiB
        /// and 248 MiB. CHINESE_SIZE can be used above its declaration because it is a compile-time
        /// constant.
        /// </summary>
        public static readonly long[] IOPSIZE = { 130023424, CHINESE_SIZE };
        public const long CHINESE_SIZE = 260046848;
    }

    // Which update items may be offered
    public static class ENABLES
    {
        /// <summary>
        /// These are static readonly and set only here, so they can't change while the program
        /// runs.
        /// </summary>
        public static readonly bool CHINESE_UPDATE = true;
        public static readonly bool BOOTLOADER_UPDATE = true;
    }
}
