#pragma warning disable 1591

namespace IxroVio {
	
	
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "1.0.0.0")]
	public class Resource {
		
		
		static Resource() {
			global::Android.Runtime.ResourceIdManager.UpdateIdValues();
		}
		
		public Resource() {
		}
		
		public class Animation {
			
			// aapt resource value: 0x7f040000
			public static int valridex__fade_in = 2130968576;
			
			static Animation() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Animation() {
			}
		}
		
		public class Attribute {
			
			static Attribute() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Attribute() {
			}
		}
		
		public class Boolean {
			
			// aapt resource value: 0x7f050000
			public static int is600dp = 2131034112;
			
			// aapt resource value: 0x7f050001
			public static int isTablet = 2131034113;
			
			static Boolean() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Boolean() {
			}
		}
		
		public class Color {
			
			// aapt resource value: 0x7f090004
			public static int backgroud_Transparent = 2131296260;
			
			// aapt resource value: 0x7f090000
			public static int backgroud_color = 2131296256;
			
			// aapt resource value: 0x7f090001
			public static int backgroud_color2 = 2131296257;
			
			// aapt resource value: 0x7f090002
			public static int backgroud_color3 = 2131296258;
			
			// aapt resource value: 0x7f090003
			public static int backgroud_color4 = 2131296259;
			
			// aapt resource value: 0x7f090006
			public static int black_overlay = 2131296262;
			
			// aapt resource value: 0x7f090005
			public static int white = 2131296261;
			
			static Color() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Color() {
			}
		}
		
		public class Dimension {
			
			// aapt resource value: 0x7f060000
			public static int activity_horizontal_margin = 2131099648;
			
			// aapt resource value: 0x7f060001
			public static int activity_vertical_margin = 2131099649;
			
			// aapt resource value: 0x7f060003
			public static int card_frame_height = 2131099651;
			
			// aapt resource value: 0x7f060002
			public static int card_frame_width = 2131099650;
			
			static Dimension() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Dimension() {
			}
		}
		
		public class Drawable {
			
			// aapt resource value: 0x7f020000
			public static int background = 2130837504;
			
			// aapt resource value: 0x7f020001
			public static int barcode = 2130837505;
			
			// aapt resource value: 0x7f020002
			public static int border_card_image = 2130837506;
			
			// aapt resource value: 0x7f020003
			public static int browse_button = 2130837507;
			
			// aapt resource value: 0x7f020004
			public static int cameratakephoto = 2130837508;
			
			// aapt resource value: 0x7f020005
			public static int face = 2130837509;
			
			// aapt resource value: 0x7f020006
			public static int help_scr = 2130837510;
			
			// aapt resource value: 0x7f020007
			public static int ic_launcher = 2130837511;
			
			// aapt resource value: 0x7f020008
			public static int imagepickertoolbar = 2130837512;
			
			// aapt resource value: 0x7f020009
			public static int lightoff = 2130837513;
			
			// aapt resource value: 0x7f02000a
			public static int lighton = 2130837514;
			
			// aapt resource value: 0x7f02000b
			public static int photo1 = 2130837515;
			
			// aapt resource value: 0x7f02000c
			public static int photo2 = 2130837516;
			
			// aapt resource value: 0x7f02000d
			public static int pressed_settings_button = 2130837517;
			
			// aapt resource value: 0x7f02000e
			public static int scan_button = 2130837518;
			
			// aapt resource value: 0x7f02000f
			public static int settings_button = 2130837519;
			
			// aapt resource value: 0x7f020010
			public static int signature = 2130837520;
			
			static Drawable() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Drawable() {
			}
		}
		
		public class Id {
			
			// aapt resource value: 0x7f0a0001
			public static int CameraView = 2131361793;
			
			// aapt resource value: 0x7f0a0002
			public static int faceCapture_view = 2131361794;
			
			// aapt resource value: 0x7f0a0000
			public static int mainView = 2131361792;
			
			static Id() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Id() {
			}
		}
		
		public class Layout {
			
			// aapt resource value: 0x7f030000
			public static int valridex__face_capture = 2130903040;
			
			// aapt resource value: 0x7f030001
			public static int align_and_tap = 2130903041;
			
			// aapt resource value: 0x7f030002
			public static int hold_steady = 2130903042;
			
			// aapt resource value: 0x7f030003
			public static int tap_to_focus = 2130903043;
			
			static Layout() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Layout() {
			}
		}
		
		public class String {
			
			// aapt resource value: 0x7f080034
			public static int Address = 2131230772;
			
			// aapt resource value: 0x7f080035
			public static int City = 2131230773;
			
			// aapt resource value: 0x7f080042
			public static int CopiedText = 2131230786;
			
			// aapt resource value: 0x7f080038
			public static int Country = 2131230776;
			
			// aapt resource value: 0x7f080031
			public static int Date_of_Birth = 2131230769;
			
			// aapt resource value: 0x7f080033
			public static int Expiration_Date = 2131230771;
			
			// aapt resource value: 0x7f080039
			public static int Eye_Color = 2131230777;
			
			// aapt resource value: 0x7f08003a
			public static int Hair_Color = 2131230778;
			
			// aapt resource value: 0x7f08003b
			public static int Height = 2131230779;
			
			// aapt resource value: 0x7f080032
			public static int Issue_Date = 2131230770;
			
			// aapt resource value: 0x7f08003d
			public static int License_Class = 2131230781;
			
			// aapt resource value: 0x7f080030
			public static int License_No_ = 2131230768;
			
			// aapt resource value: 0x7f08002f
			public static int Name = 2131230767;
			
			// aapt resource value: 0x7f08003e
			public static int Restriction = 2131230782;
			
			// aapt resource value: 0x7f08003f
			public static int Sex = 2131230783;
			
			// aapt resource value: 0x7f080037
			public static int State = 2131230775;
			
			// aapt resource value: 0x7f08003c
			public static int Weight = 2131230780;
			
			// aapt resource value: 0x7f080036
			public static int Zip = 2131230774;
			
			// aapt resource value: 0x7f080004
			public static int about = 2131230724;
			
			// aapt resource value: 0x7f080006
			public static int action_settings = 2131230726;
			
			// aapt resource value: 0x7f080009
			public static int activate = 2131230729;
			
			// aapt resource value: 0x7f08002b
			public static int africa = 2131230763;
			
			// aapt resource value: 0x7f080003
			public static int align_and_tap = 2131230723;
			
			// aapt resource value: 0x7f080029
			public static int america = 2131230761;
			
			// aapt resource value: 0x7f080000
			public static int app_name = 2131230720;
			
			// aapt resource value: 0x7f08002c
			public static int asia = 2131230764;
			
			// aapt resource value: 0x7f080027
			public static int australia = 2131230759;
			
			// aapt resource value: 0x7f080016
			public static int automatic_capture = 2131230742;
			
			// aapt resource value: 0x7f08000f
			public static int cam_back = 2131230735;
			
			// aapt resource value: 0x7f08000d
			public static int cam_front = 2131230733;
			
			// aapt resource value: 0x7f080028
			public static int canada = 2131230760;
			
			// aapt resource value: 0x7f080023
			public static int change_passcode = 2131230755;
			
			// aapt resource value: 0x7f080041
			public static int default_watermark = 2131230785;
			
			// aapt resource value: 0x7f080018
			public static int dl_duplex = 2131230744;
			
			// aapt resource value: 0x7f080019
			public static int dl_duplex_dialog = 2131230745;
			
			// aapt resource value: 0x7f080010
			public static int driver_license = 2131230736;
			
			// aapt resource value: 0x7f080011
			public static int driver_license_facial = 2131230737;
			
			// aapt resource value: 0x7f08002a
			public static int europe = 2131230762;
			
			// aapt resource value: 0x7f080020
			public static int face_detection = 2131230752;
			
			// aapt resource value: 0x7f08001a
			public static int facial_instruction_dialog = 2131230746;
			
			// aapt resource value: 0x7f080007
			public static int hello_world = 2131230727;
			
			// aapt resource value: 0x7f08001d
			public static int help = 2131230749;
			
			// aapt resource value: 0x7f080001
			public static int hold_steady = 2131230721;
			
			// aapt resource value: 0x7f08002d
			public static int latin_america = 2131230765;
			
			// aapt resource value: 0x7f080008
			public static int license_key = 2131230728;
			
			// aapt resource value: 0x7f080015
			public static int manual_capture = 2131230741;
			
			// aapt resource value: 0x7f08000a
			public static int medical_insurance = 2131230730;
			
			// aapt resource value: 0x7f08001b
			public static int no_internet_message = 2131230747;
			
			// aapt resource value: 0x7f080005
			public static int none = 2131230725;
			
			// aapt resource value: 0x7f08001f
			public static int onHelpClick = 2131230751;
			
			// aapt resource value: 0x7f08001e
			public static int onSettingsClick = 2131230750;
			
			// aapt resource value: 0x7f08000b
			public static int passport = 2131230731;
			
			// aapt resource value: 0x7f08000c
			public static int passport_facial = 2131230732;
			
			// aapt resource value: 0x7f08000e
			public static int process = 2131230734;
			
			// aapt resource value: 0x7f08001c
			public static int settingsButton = 2131230748;
			
			// aapt resource value: 0x7f080021
			public static int signature_detection = 2131230753;
			
			// aapt resource value: 0x7f080017
			public static int tap_to_capture = 2131230743;
			
			// aapt resource value: 0x7f080013
			public static int tap_to_capture_back_side_optional_ = 2131230739;
			
			// aapt resource value: 0x7f080014
			public static int tap_to_capture_front_side = 2131230740;
			
			// aapt resource value: 0x7f080002
			public static int tap_to_focus = 2131230722;
			
			// aapt resource value: 0x7f080040
			public static int title_activity_help_screen = 2131230784;
			
			// aapt resource value: 0x7f080024
			public static int title_activity_image_pick = 2131230756;
			
			// aapt resource value: 0x7f080025
			public static int title_activity_settings = 2131230757;
			
			// aapt resource value: 0x7f08002e
			public static int title_activity_show_data = 2131230766;
			
			// aapt resource value: 0x7f080012
			public static int todo = 2131230738;
			
			// aapt resource value: 0x7f080022
			public static int turn_passcode_on = 2131230754;
			
			// aapt resource value: 0x7f080026
			public static int united_states = 2131230758;
			
			static String() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private String() {
			}
		}
		
		public class Style {
			
			// aapt resource value: 0x7f070000
			public static int OBBETROMobileSDKAppBaseTheme = 2131165184;
			
			// aapt resource value: 0x7f070001
			public static int OBBETROMobileSDKAppTheme = 2131165185;
			
			static Style() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Style() {
			}
		}
	}
}
#pragma warning restore 1591
