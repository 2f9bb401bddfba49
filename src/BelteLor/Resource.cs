#pragma warning disable 1591

namespace BelteLor {
	
	
	[System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "1.0.0.0")]
	public class Resource {
		
		static Resource() {
			global::Android.Runtime.ResourceIdManager.UpdateIdValues();
		}
		
		public Resource() {
		}
		
		public static void UpdateIdValues() {
		}
		
		public class Attribute {
			
			static Attribute() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Attribute() {
			}
		}
		
		public class Color {
			
			public const int black = 2130968577;
			
			public const int green = 2130968579;
			
			public const int main_background = 2130968578;
			
			public const int media_list_header_background = 2130968580;
			
			public const int menu_item_color = 2130968582;
			
			public const int publisher_view_background = 2130968581;
			
			public const int white = 2130968576;
			
			static Color() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Color() {
			}
		}
		
		public class Dimension {
			
			public const int corner_margin = 2131034113;
			
			public const int margin_edit_box = 2131034112;
			
			static Dimension() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Dimension() {
			}
		}
		
		public class Drawable {
			
			public const int bg_bottom_bar = 2130837504;
			
			public const int bg_loader = 2130837505;
			
			public const int bg_paper = 2130837506;
			
			public const int bg_progressbar_orange = 2130837507;
			
			public const int bg_progressbar_red = 2130837508;
			
			public const int bg_record_audio = 2130837509;
			
			public const int bg_textbox = 2130837510;
			
			public const int bg_textbox_blue = 2130837511;
			
			public const int bg_unilogin_status = 2130837512;
			
			public const int btn_arrow_left = 2130837513;
			
			public const int btn_arrow_left_selected = 2130837514;
			
			public const int btn_arrow_left_selector = 2130837515;
			
			public const int btn_arrow_right = 2130837516;
			
			public const int btn_arrow_right_selected = 2130837517;
			
			public const int btn_arrow_right_selector = 2130837518;
			
			public const int btn_camera_turn = 2130837519;
			
			public const int btn_camera_turn_selector = 2130837520;
			
			public const int btn_camera_turn_touched = 2130837521;
			
			public const int btn_delete_off = 2130837522;
			
			public const int btn_delete_on = 2130837523;
			
			public const int btn_delete_selector = 2130837524;
			
			public const int btn_flash_off = 2130837525;
			
			public const int btn_flash_on = 2130837526;
			
			public const int btn_flash_selector = 2130837527;
			
			public const int btn_fullscreen = 2130837528;
			
			public const int btn_grey = 2130837529;
			
			public const int btn_grey_selector = 2130837530;
			
			public const int btn_grey_touched = 2130837531;
			
			public const int btn_group_assignment = 2130837532;
			
			public const int btn_group_class = 2130837533;
			
			public const int btn_group_private = 2130837534;
			
			public const int btn_group_public = 2130837535;
			
			public const int btn_hint = 2130837536;
			
			public const int btn_hint_no_circle = 2130837537;
			
			public const int btn_hint_no_circle_selected = 2130837538;
			
			public const int btn_hint_no_circle_selector = 2130837539;
			
			public const int btn_hint_selected = 2130837540;
			
			public const int btn_hint_selector = 2130837541;
			
			public const int btn_import = 2130837542;
			
			public const int btn_import_add_more = 2130837543;
			
			public const int btn_import_checkmark = 2130837544;
			
			public const int btn_import_checkmark_selected = 2130837545;
			
			public const int btn_import_import = 2130837546;
			
			public const int btn_import_selector = 2130837547;
			
			public const int btn_list = 2130837548;
			
			public const int btn_list_selector = 2130837549;
			
			public const int btn_login = 2130837550;
			
			public const int btn_login_selector = 2130837551;
			
			public const int btn_login_touched = 2130837552;
			
			public const int btn_movie = 2130837553;
			
			public const int btn_movie_selector = 2130837554;
			
			public const int btn_movie_touched = 2130837555;
			
			public const int btn_newest_alpha = 2130837556;
			
			public const int btn_newest_alpha_touched = 2130837557;
			
			public const int btn_open_animoto = 2130837558;
			
			public const int btn_open_clipster = 2130837559;
			
			public const int btn_open_laerit = 2130837560;
			
			public const int btn_open_mediabook = 2130837561;
			
			public const int btn_open_mindmeister = 2130837562;
			
			public const int btn_open_moviecut = 2130837563;
			
			public const int btn_open_padlet = 2130837564;
			
			public const int btn_open_pinnacle = 2130837565;
			
			public const int btn_open_prezi = 2130837566;
			
			public const int btn_open_record_sound = 2130837567;
			
			public const int btn_open_skoleblogs = 2130837568;
			
			public const int btn_open_slidemaker = 2130837569;
			
			public const int btn_open_slideshowmaker = 2130837570;
			
			public const int btn_open_thinglink = 2130837571;
			
			public const int btn_open_tikitoki = 2130837572;
			
			public const int btn_open_tubestory = 2130837573;
			
			public const int btn_phone = 2130837574;
			
			public const int btn_record = 2130837575;
			
			public const int btn_record_selector = 2130837576;
			
			public const int btn_record_touched = 2130837577;
			
			public const int btn_recordbar_selector = 2130837578;
			
			public const int btn_red_selector = 2130837579;
			
			public const int btn_release_red = 2130837580;
			
			public const int btn_release_red_touched = 2130837581;
			
			public const int btn_share = 2130837582;
			
			public const int btn_share_selector = 2130837583;
			
			public const int btn_slidemenu = 2130837584;
			
			public const int btn_slidemenu_selector = 2130837585;
			
			public const int btn_slidemenu_touched = 2130837586;
			
			public const int btn_white_corners = 2130837587;
			
			public const int btn_white_corners_selector = 2130837588;
			
			public const int btn_white_corners_touched = 2130837589;
			
			public const int corner1 = 2130837590;
			
			public const int corner2 = 2130837591;
			
			public const int corner3 = 2130837592;
			
			public const int corner4 = 2130837593;
			
			public const int flueben_green = 2130837594;
			
			public const int gallery_checkbox_selector = 2130837595;
			
			public const int ic_action_new = 2130837596;
			
			public const int ic_drawer = 2130837597;
			
			public const int ic_launcher = 2130837598;
			
			public const int Icon = 2130837599;
			
			public const int icon_aboutapp = 2130837600;
			
			public const int icon_aboutapp_inverse_selector = 2130837601;
			
			public const int icon_aboutapp_selector = 2130837602;
			
			public const int icon_aboutapp_touched = 2130837603;
			
			public const int icon_archive = 2130837604;
			
			public const int icon_calendar = 2130837605;
			
			public const int icon_camera_record = 2130837606;
			
			public const int icon_camera_record_selector = 2130837607;
			
			public const int icon_checkmark = 2130837608;
			
			public const int icon_logout = 2130837609;
			
			public const int icon_logout_inverse_selector = 2130837610;
			
			public const int icon_logout_selector = 2130837611;
			
			public const int icon_logout_touched = 2130837612;
			
			public const int icon_menu_edit = 2130837613;
			
			public const int icon_menu_import_users = 2130837614;
			
			public const int icon_menu_remove = 2130837615;
			
			public const int icon_menu_search = 2130837616;
			
			public const int icon_menu_share = 2130837617;
			
			public const int icon_menu_update = 2130837618;
			
			public const int icon_movie_touched = 2130837619;
			
			public const int icon_movie_touched_selector = 2130837620;
			
			public const int icon_moviecut = 2130837621;
			
			public const int icon_moviecut_inverse_selector = 2130837622;
			
			public const int icon_moviecut_selector = 2130837623;
			
			public const int icon_moviecut_touched = 2130837624;
			
			public const int icon_multiupload = 2130837625;
			
			public const int icon_multiupload_inverse_selector = 2130837626;
			
			public const int icon_multiupload_selector = 2130837627;
			
			public const int icon_multiupload_touched = 2130837628;
			
			public const int icon_mychannels = 2130837629;
			
			public const int icon_mychannels_inverse_selector = 2130837630;
			
			public const int icon_mychannels_selector = 2130837631;
			
			public const int icon_mychannels_touched = 2130837632;
			
			public const int icon_mymedia = 2130837633;
			
			public const int icon_mymedia_inverse_selector = 2130837634;
			
			public const int icon_mymedia_selector = 2130837635;
			
			public const int icon_mymedia_touched = 2130837636;
			
			public const int icon_notifications = 2130837637;
			
			public const int icon_notifications_selector = 2130837638;
			
			public const int icon_notifications_touched = 2130837639;
			
			public const int icon_notifications_touched_selector = 2130837640;
			
			public const int icon_number_of_hits = 2130837641;
			
			public const int icon_picture = 2130837642;
			
			public const int icon_resource_channels = 2130837643;
			
			public const int icon_resource_channels_inverse_selector = 2130837644;
			
			public const int icon_resource_channels_selector = 2130837645;
			
			public const int icon_resource_channels_touched = 2130837646;
			
			public const int icon_save = 2130837647;
			
			public const int icon_beltelor = 2130837648;
			
			public const int icon_beltelor_inverse_selector = 2130837649;
			
			public const int icon_beltelor_selector = 2130837650;
			
			public const int icon_beltelor_touched = 2130837651;
			
			public const int icon_soundrelease = 2130837652;
			
			public const int icon_soundrelease_inverse_selector = 2130837653;
			
			public const int icon_soundrelease_selector = 2130837654;
			
			public const int icon_soundrelease_touched = 2130837655;
			
			public const int icon_toolbox = 2130837656;
			
			public const int icon_toolbox_inverse_selector = 2130837657;
			
			public const int icon_toolbox_selector = 2130837658;
			
			public const int icon_toolbox_touched = 2130837659;
			
			public const int icon_upload = 2130837660;
			
			public const int icon_video = 2130837661;
			
			public const int lydklip = 2130837662;
			
			public const int pressed_background_stylingactionbar = 2130837663;
			
			public const int pressed_not_background_stylingactionbar = 2130837664;
			
			public const int selectable_background_stylingactionbar = 2130837665;
			
			public const int sound_pause = 2130837666;
			
			public const int sound_play = 2130837667;
			
			public const int thumbnail_kanal = 2130837668;
			
			public const int thumbnail_upload = 2130837669;
			
			static Drawable() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Drawable() {
			}
		}
		
		public class Id {
			
			public const int action_archive = 2131296425;
			
			public const int action_save = 2131296424;
			
			public const int action_upload = 2131296422;
			
			public const int btnAddMore = 2131296292;
			
			public const int btnAssignmentGroup = 2131296366;
			
			public const int btnCategory = 2131296347;
			
			public const int btnClassGroup = 2131296360;
			
			public const int btnForum = 2131296287;
			
			public const int btnGroupType = 2131296274;
			
			public const int btnHideMembersList = 2131296281;
			
			public const int btnHideSharing = 2131296286;
			
			public const int btnHintAssignment = 2131296368;
			
			public const int btnHintChannelPassword = 2131296268;
			
			public const int btnHintClass = 2131296362;
			
			public const int btnHintForum = 2131296284;
			
			public const int btnHintGroupType = 2131296270;
			
			public const int btnHintHideMembersList = 2131296278;
			
			public const int btnHintHideSharing = 2131296282;
			
			public const int btnHintIsolateMember = 2131296272;
			
			public const int btnHintPrivate = 2131296365;
			
			public const int btnHintPublic = 2131296359;
			
			public const int btnHintVideoUploadType = 2131296276;
			
			public const int btnImport = 2131296291;
			
			public const int btnIsolateMember = 2131296275;
			
			public const int btnLicense = 2131296348;
			
			public const int btnPrivate = 2131296338;
			
			public const int btnPrivateGroup = 2131296363;
			
			public const int btnPublicGroup = 2131296357;
			
			public const int btnSave = 2131296390;
			
			public const int btnVideoUploadType = 2131296280;
			
			public const int btn_arrow_left = 2131296315;
			
			public const int btn_arrow_right = 2131296316;
			
			public const int btn_bottom_picker = 2131296262;
			
			public const int btn_bottom_record = 2131296261;
			
			public const int btn_camera_roll = 2131296383;
			
			public const int btn_import_to_channel_list_delete = 2131296297;
			
			public const int btn_import_to_channel_list_select = 2131296296;
			
			public const int btn_login = 2131296303;
			
			public const int btn_media_detail_fullscreen = 2131296317;
			
			public const int btn_media_list_activity_toggle = 2131296332;
			
			public const int btn_media_list_delete = 2131296328;
			
			public const int btn_moviecut_background = 2131296349;
			
			public const int btn_moviecut_movies = 2131296350;
			
			public const int btn_moviecut_pics = 2131296351;
			
			public const int btn_open_with = 2131296314;
			
			public const int btn_pick_media_select = 2131296370;
			
			public const int btn_pick_member_list_select = 2131296372;
			
			public const int btn_play = 2131296375;
			
			public const int btn_record = 2131296377;
			
			public const int btn_record_video = 2131296380;
			
			public const int btn_sound_media_list_delete = 2131296393;
			
			public const int btn_stoprecord = 2131296376;
			
			public const int btn_switch_camera = 2131296381;
			
			public const int btn_switch_flash = 2131296382;
			
			public const int controllerAnchor = 2131296310;
			
			public const int drawer_layout = 2131296258;
			
			public const int duration = 2131296387;
			
			public const int editChannelDescription = 2131296266;
			
			public const int editChannelName = 2131296264;
			
			public const int editChannelPassword = 2131296269;
			
			public const int editDescription = 2131296342;
			
			public const int editTags = 2131296344;
			
			public const int editTitle = 2131296336;
			
			public const int edit_login_password = 2131296301;
			
			public const int edit_login_username = 2131296300;
			
			public const int etTitle = 2131296389;
			
			public const int gridview = 2131296352;
			
			public const int imageView1 = 2131296384;
			
			public const int image_drawer_list_cell = 2131296288;
			
			public const int image_media_detail_publisher = 2131296311;
			
			public const int image_media_list_thumbnail = 2131296324;
			
			public const int image_media_view = 2131296312;
			
			public const int image_pick_media_list_thumbnail = 2131296369;
			
			public const int image_turn_phone = 2131296379;
			
			public const int img = 2131296392;
			
			public const int imgImage = 2131296385;
			
			public const int imgVideo = 2131296386;
			
			public const int img_button = 2131296353;
			
			public const int importList = 2131296294;
			
			public const int layoutBottom = 2131296290;
			
			public const int layout_bottom = 2131296256;
			
			public const int layout_main_content = 2131296259;
			
			public const int layout_media_list_left_part = 2131296323;
			
			public const int layout_media_list_progress = 2131296325;
			
			public const int left_drawer = 2131296260;
			
			public const int list = 2131296391;
			
			public const int listChannelSelect = 2131296340;
			
			public const int list_media_list = 2131296322;
			
			public const int list_pick_list = 2131296356;
			
			public const int media_select_picker_picture = 2131296420;
			
			public const int media_select_picker_video = 2131296421;
			
			public const int menu_channel_cancel = 2131296399;
			
			public const int menu_channel_create = 2131296396;
			
			public const int menu_channel_save = 2131296400;
			
			public const int menu_create_channel = 2131296401;
			
			public const int menu_detail_copy_link = 2131296415;
			
			public const int menu_detail_download = 2131296414;
			
			public const int menu_detail_edit = 2131296417;
			
			public const int menu_detail_share = 2131296416;
			
			public const int menu_import_selected = 2131296402;
			
			public const int menu_list_action_delete = 2131296418;
			
			public const int menu_list_copy_link = 2131296408;
			
			public const int menu_list_create_channel = 2131296407;
			
			public const int menu_list_delete_channel = 2131296413;
			
			public const int menu_list_download_media = 2131296398;
			
			public const int menu_list_edit = 2131296397;
			
			public const int menu_list_edit_channel = 2131296412;
			
			public const int menu_list_import_media = 2131296406;
			
			public const int menu_list_import_users = 2131296410;
			
			public const int menu_list_remove_imported_users = 2131296411;
			
			public const int menu_list_remove_self = 2131296405;
			
			public const int menu_list_search = 2131296403;
			
			public const int menu_list_update = 2131296404;
			
			public const int menu_list_webmode = 2131296409;
			
			public const int menu_publish_media = 2131296419;
			
			public const int menu_sound_media_action_delete = 2131296426;
			
			public const int menu_sound_media_edit = 2131296427;
			
			public const int pick_finish = 2131296423;
			
			public const int progress_media_list_bar = 2131296326;
			
			public const int surface_camera = 2131296378;
			
			public const int textCategory = 2131296345;
			
			public const int textChannelDescription = 2131296265;
			
			public const int textChannelName = 2131296263;
			
			public const int textChannelPassword = 2131296267;
			
			public const int textChannelSelect = 2131296339;
			
			public const int textDescription = 2131296341;
			
			public const int textForum = 2131296285;
			
			public const int textGroupType = 2131296271;
			
			public const int textHideMembersList = 2131296279;
			
			public const int textHideSharing = 2131296283;
			
			public const int textIsolateMember = 2131296273;
			
			public const int textLicense = 2131296346;
			
			public const int textPrivate = 2131296337;
			
			public const int textTags = 2131296343;
			
			public const int textTitle = 2131296335;
			
			public const int textVideoUploadType = 2131296277;
			
			public const int title = 2131296394;
			
			public const int toggle1 = 2131296388;
			
			public const int toggle_auto_login = 2131296304;
			
			public const int twHeadTxt = 2131296257;
			
			public const int twTime = 2131296374;
			
			public const int txtAssignmentGroup = 2131296367;
			
			public const int txtClassGroup = 2131296361;
			
			public const int txtEmptyList = 2131296293;
			
			public const int txtPrivateGroup = 2131296364;
			
			public const int txtPublicGroup = 2131296358;
			
			public const int txt_date = 2131296395;
			
			public const int txt_drawer_list_cell = 2131296289;
			
			public const int txt_footer_count = 2131296331;
			
			public const int txt_import_to_channel_list_section = 2131296295;
			
			public const int txt_import_to_channel_list_title = 2131296298;
			
			public const int txt_login_info = 2131296302;
			
			public const int txt_login_welcome = 2131296299;
			
			public const int txt_media_detail_date = 2131296306;
			
			public const int txt_media_detail_description = 2131296320;
			
			public const int txt_media_detail_publisher = 2131296318;
			
			public const int txt_media_detail_title = 2131296319;
			
			public const int txt_media_detail_views = 2131296307;
			
			public const int txt_media_list_activity_date = 2131296333;
			
			public const int txt_media_list_activity_name = 2131296334;
			
			public const int txt_media_list_description = 2131296330;
			
			public const int txt_media_list_progress = 2131296327;
			
			public const int txt_media_list_title = 2131296329;
			
			public const int txt_media_no_media = 2131296321;
			
			public const int txt_pick_media_list_title = 2131296371;
			
			public const int txt_pick_member_list_title = 2131296373;
			
			public const int txt_pick_no_media = 2131296355;
			
			public const int txt_title = 2131296354;
			
			public const int txt_unilogin_status = 2131296305;
			
			public const int video_anchor_view = 2131296308;
			
			public const int video_view = 2131296309;
			
			public const int web_media_view = 2131296313;
			
			static Id() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Id() {
			}
		}
		
		public class Layout {
			
			public const int about_activity = 2130903040;
			
			public const int base_activity = 2130903041;
			
			public const int bottom_bar = 2130903042;
			
			public const int create_channel_activity = 2130903043;
			
			public const int drawer_list_cell = 2130903044;
			
			public const int import_to_channel_activity = 2130903045;
			
			public const int import_to_channel_list_cell = 2130903046;
			
			public const int login_activity = 2130903047;
			
			public const int media_detail_activity = 2130903048;
			
			public const int media_list_activity = 2130903049;
			
			public const int media_list_cell = 2130903050;
			
			public const int media_list_footer = 2130903051;
			
			public const int media_list_header = 2130903052;
			
			public const int media_publish_activity = 2130903053;
			
			public const int movie_cut_activity = 2130903054;
			
			public const int multi_upload_picker_activity = 2130903055;
			
			public const int multi_upload_publish_activity = 2130903056;
			
			public const int open_activity = 2130903057;
			
			public const int open_activity_cell = 2130903058;
			
			public const int pick_activity = 2130903059;
			
			public const int pick_channel_type_activity = 2130903060;
			
			public const int pick_media_list_cell = 2130903061;
			
			public const int pick_member_list_cell = 2130903062;
			
			public const int record_sound_activity = 2130903063;
			
			public const int record_video_activity = 2130903064;
			
			public const int row_multiphoto_item = 2130903065;
			
			public const int save_recorded_audio_activity = 2130903066;
			
			public const int sound_media_library_activity = 2130903067;
			
			public const int sound_media_list = 2130903068;
			
			static Layout() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Layout() {
			}
		}
		
		public class Menu {
			
			public const int channel_list_menu = 2131230720;
			
			public const int channel_list_pick_menu = 2131230721;
			
			public const int create_channel_menu = 2131230722;
			
			public const int import_to_channel_menu = 2131230723;
			
			public const int media_channel_list_menu = 2131230724;
			
			public const int media_channel_owner_list_menu = 2131230725;
			
			public const int media_detail_menu = 2131230726;
			
			public const int media_list_action_menu = 2131230727;
			
			public const int media_list_menu = 2131230728;
			
			public const int media_publish_menu = 2131230729;
			
			public const int media_select_picker = 2131230730;
			
			public const int MovieCutMenu = 2131230731;
			
			public const int multi_upload_picker_menu = 2131230732;
			
			public const int multi_upload_publish_menu = 2131230733;
			
			public const int pick_menu = 2131230734;
			
			public const int RecordSoundMenu = 2131230735;
			
			public const int SaveRecordedAudioMenu = 2131230736;
			
			public const int sound_media_library_action_menu = 2131230737;
			
			public const int sound_media_library_menu = 2131230738;
			
			static Menu() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Menu() {
			}
		}
		
		public class String {
			
			public const int ApplicationName = 2131099649;
			
			public const int Hello = 2131099648;
			
			static String() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private String() {
			}
		}
		
		public class Style {
			
			public const int AppTheme = 2131165195;
			
			public const int BtnDark = 2131165192;
			
			public const int BtnGreen = 2131165189;
			
			public const int BtnGreenWraps = 2131165190;
			
			public const int BtnRed = 2131165191;
			
			public const int BtnWhiteRoundedCorners = 2131165193;
			
			public const int CustomActionBar = 2131165197;
			
			public const int DropDownListView = 2131165198;
			
			public const int FillWidthFillHeight = 2131165187;
			
			public const int FillWidthWrapHeight = 2131165185;
			
			public const int GenericTextBox = 2131165188;
			
			public const int PopupMenu = 2131165196;
			
			public const int Theme_Splash = 2131165194;
			
			public const int Theme_stylingactionbar_widget = 2131165199;
			
			public const int WrapWidthFillHeight = 2131165184;
			
			public const int WrapWidthWrapHeight = 2131165186;
			
			static Style() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Style() {
			}
		}
	}
}
#pragma warning restore 1591
