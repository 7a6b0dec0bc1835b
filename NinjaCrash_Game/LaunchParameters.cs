/*
 * Holds the process's command-line options in static fields. Initialize reads every option once
 * from CommandLineArguments, using defaults for absent ones. The getters return the fields as they
 * are, and a few setters let other code replace a value after startup. Before Initialize runs,
 * every field holds its type's default, so AIAptitude and MusicLevel both read 0 rather than the
 * defaults given below.
 */
namespace NinjaCrash.Game {
    internal static class LaunchParameters {
        private static string _goTo;
        private static string _level;
        private static string _gameType;
        private static string _menusMusic;
        private static int _screenHeight;
        private static int _players;
        private static int _aiPlayers;
        private static float _aiAptitude;
        private static int _targetScore;
        private static int _graphicsAdapter;
        private static int _musicLevel;
        private static bool _friendlyFire;
        private static bool _fullScreen;
        private static bool _drawFixtures;
        private static bool _drawGrid;
        private static bool _drawNavGraph;
        private static bool _skipLogos;
        private static bool _noGamerTags;
        private static bool _clearOptions;
        private static bool _clearProgress;
        private static bool _simulateTrial;

        /// <summary>
        /// Option names are lower case, and each call states its own default.
        /// </summary>
        public static void Initialize(CommandLineArguments args) {
            // Absent string options are null.
            _goTo = args.GetString("goto", null);
            _level = args.GetString("level", null);
            _gameType = args.GetString("gametype", null);
            _menusMusic = args.GetString("menusmusic", null);
            // Absent integer options default to 0, except musiclevel.
            _screenHeight = args.GetInt32("screenheight", 0);
            _players = args.GetInt32("players", 0);
            _aiPlayers = args.GetInt32("aiplayers", 0);
            // Defaults to 1 when the option is absent.
            _aiAptitude = args.GetSingle("aiaptitude", 1f);
            _targetScore = args.GetInt32("targetscore", 0);
            _graphicsAdapter = args.GetInt32("graphicsadapter", 0);
            // Defaults to −1 when absent, so a missing option can be told apart from a given level
            // of 0.
            _musicLevel = args.GetInt32("musiclevel", -1);
            // Boolean options use GetBoolean with no default argument.
            _friendlyFire = args.GetBoolean("friendlyfire");
            _fullScreen = args.GetBoolean("fullscreen");
            _drawFixtures = args.GetBoolean("drawfixtures");
            _drawGrid = args.GetBoolean("drawgrid");
            _drawNavGraph = args.GetBoolean("drawnavgraph");
            _skipLogos = args.GetBoolean("skiplogos");
            _noGamerTags = args.GetBoolean("nogamertags");
            _clearOptions = args.GetBoolean("clearoptions");
            _clearProgress = args.GetBoolean("clearprogress");
            _simulateTrial = args.GetBoolean("simulatetrial");
        }

        public static string GoTo {
            get {
                return _goTo;
            }
        }

        public static string Level {
            get {
                return _level;
            }
        }

        public static string GameType {
            get {
                return _gameType;
            }
        }

        public static string MenusMusic {
            get {
                return _menusMusic;
            }
        }

        public static float AIAptitude {
            get {
                return _aiAptitude;
            }
        }

        public static int MusicLevel {
            get {
                return _musicLevel;
            }
        }

        public static bool DrawNavGraph {
            get {
                return _drawNavGraph;
            }
        }

        /// <summary>
        /// Writable, so startup code can replace the command-line value.
        /// </summary>
        public static int ScreenHeight {
            get {
                return _screenHeight;
            }
            set {
                _screenHeight = value;
            }
        }

        public static int Players {
            get {
                return _players;
            }
        }

        public static int AIPlayers {
            get {
                return _aiPlayers;
            }
        }

        public static int TargetScore {
            get {
                return _targetScore;
            }
        }

        /// <summary>
        /// Writable in the same way as ScreenHeight.
        /// </summary>
        public static int GraphicsAdapter {
            get {
                return _graphicsAdapter;
            }
            set {
                _graphicsAdapter = value;
            }
        }

        public static bool FriendlyFire {
            get {
                return _friendlyFire;
            }
        }

        public static bool FullScreen {
            get {
                return _fullScreen;
            }
            set {
                _fullScreen = value;
            }
        }

        public static bool DrawFixtures {
            get {
                return _drawFixtures;
            }
        }

        public static bool DrawGrid {
            get {
                return _drawGrid;
            }
        }

        public static bool SkipLogos {
            get {
                return _skipLogos;
            }
        }

        public static bool NoGamerTags {
            get {
                return _noGamerTags;
            }
        }

        /// <summary>
        /// ClearOptions, ClearProgress and SimulateTrial can also be changed after Initialize.
        /// </summary>
        public static bool ClearOptions {
            get {
                return _clearOptions;
            }
            set {
                _clearOptions = value;
            }
        }

        public static bool ClearProgress {
            get {
                return _clearProgress;
            }
            set {
                _clearProgress = value;
            }
        }

        public static bool SimulateTrial {
            get {
                return _simulateTrial;
            }
            set {
                _simulateTrial = value;
            }
        }
    }
}
