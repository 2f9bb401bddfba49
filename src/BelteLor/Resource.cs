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
			
			public const int about_dark = 2130837670;
			
			public const int about_selected = 2130837671;
			
			public const int ActionBar_BtnBack = 2130837672;
			
			public const int ActionBar_BtnOk = 2130837673;
			
			public const int ActionBar_MenuIcon_AddCourse = 2130837674;
			
			public const int ActionBar_MenuIcon_Edit = 2130837675;
			
			public const int alphaselected = 2130837676;
			
			public const int audio = 2130837677;
			
			public const int beltelor_dark = 2130837678;
			
			public const int beltelor_selected = 2130837679;
			
			public const int bg_bottom_bar = 2130837504;
			
			public const int bg_loader = 2130837505;
			
			public const int bg_paper = 2130837506;
			
			public const int bg_progressbar_orange = 2130837507;
			
			public const int bg_progressbar_red = 2130837508;
			
			public const int bg_record_audio = 2130837509;
			
			public const int bg_textbox = 2130837510;
			
			public const int bg_textbox_blue = 2130837511;
			
			public const int bg_unilogin_status = 2130837512;
			
			public const int btnSortList_Selected = 2130837680;
			
			public const int btnSortList_Unselected = 2130837681;
			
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
			
			public const int ButtonBottomDown = 2130837682;
			
			public const int ButtonBottomUp = 2130837683;
			
			public const int Button_Left_SelectedState = 2130837684;
			
			public const int button_l_d_big = 2130837685;
			
			public const int Button_Right_SelectedState = 2130837686;
			
			public const int button_r_d_big = 2130837687;
			
			public const int channel_correct = 2130837688;
			
			public const int channel_image_empty = 2130837689;
			
			public const int channel_img_ph = 2130837690;
			
			public const int channel_rating_update = 2130837691;
			
			public const int channel_rating_update_progress = 2130837692;
			
			public const int CircleCheckBox = 2130837693;
			
			public const int corner1 = 2130837590;
			
			public const int corner2 = 2130837591;
			
			public const int corner3 = 2130837592;
			
			public const int corner4 = 2130837593;
			
			public const int flueben_green = 2130837594;
			
			public const int gallery_checkbox_selector = 2130837595;
			
			public const int icontext_edit_big = 2130837694;
			
			public const int icontext_refresh_big = 2130837695;
			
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
			
			public const int laerit_logo = 2130837696;
			
			public const int lydklip = 2130837662;
			
			public const int mindmeister_square = 2130837697;
			
			public const int movie_cutter = 2130837698;
			
			public const int multiupload_dark = 2130837699;
			
			public const int multiupload_selected = 2130837700;
			
			public const int mychannels_dark = 2130837701;
			
			public const int mychannels_selected = 2130837702;
			
			public const int mymedia_dark = 2130837703;
			
			public const int mymedia_selected = 2130837704;
			
			public const int newestselected = 2130837705;
			
			public const int notifications_dark = 2130837706;
			
			public const int notifications_selected = 2130837707;
			
			public const int padlet = 2130837708;
			
			public const int pressed_background_stylingactionbar = 2130837663;
			
			public const int pressed_not_background_stylingactionbar = 2130837664;
			
			public const int prezi = 2130837709;
			
			public const int selectable_background_stylingactionbar = 2130837665;
			
			public const int skoleblogs = 2130837710;
			
			public const int slides = 2130837711;
			
			public const int slideshow_png = 2130837712;
			
			public const int small_pick_video_dark = 2130837713;
			
			public const int small_videoopload_dark = 2130837714;
			
			public const int sound_icon_play = 2130837715;
			
			public const int sound_icon_stop = 2130837716;
			
			public const int sound_pause = 2130837666;
			
			public const int sound_play = 2130837667;
			
			public const int thinglink = 2130837717;
			
			public const int thumbnail_kanal = 2130837668;
			
			public const int thumbnail_upload = 2130837669;
			
			public const int tiki_toki = 2130837718;
			
			public const int toolbox_dark = 2130837719;
			
			public const int toolbox_selected = 2130837720;
			
			public const int update = 2130837721;
			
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
			
			public const int btnDelete = 2131296429;
			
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
			
			public const int btnLeft = 2131296430;
			
			public const int btnLicense = 2131296348;
			
			public const int btnLogin = 2131296431;
			
			public const int btnOpenFile = 2131296432;
			
			public const int btnPickForImport = 2131296433;
			
			public const int btnPickMedia = 2131296434;
			
			public const int btnPrivate = 2131296338;
			
			public const int btnPrivateGroup = 2131296363;
			
			public const int btnPublicGroup = 2131296357;
			
			public const int btnRecordVideo = 2131296435;
			
			public const int btnRight = 2131296436;
			
			public const int btnSave = 2131296390;
			
			public const int btnSelected = 2131296437;
			
			public const int BtnSortList = 2131296438;
			
			public const int btnSortList = 2131296439;
			
			public const int BtnSortListTextLeft = 2131296440;
			
			public const int BtnSortListTextRight = 2131296441;
			
			public const int btnSoundSelected = 2131296442;
			
			public const int btnText = 2131296443;
			
			public const int btnText2 = 2131296444;
			
			public const int BtnTopMovies = 2131296445;
			
			public const int BtnTopPics = 2131296446;
			
			public const int btnVideoUploadType = 2131296280;
			
			public const int btn_arrow_left = 2131296315;
			
			public const int btn_arrow_right = 2131296316;
			
			public const int btn_bottom_picker = 2131296262;
			
			public const int btn_bottom_record = 2131296261;
			
			public const int btn_camera_roll = 2131296383;
			
			public const int btn_create_channel_forum = 2131296447;
			
			public const int btn_create_channel_group_type = 2131296448;
			
			public const int btn_create_channel_hide_members = 2131296449;
			
			public const int btn_create_channel_hide_sharing = 2131296450;
			
			public const int btn_create_channel_hint_forum = 2131296451;
			
			public const int btn_create_channel_hint_group_type = 2131296452;
			
			public const int btn_create_channel_hint_hide_members = 2131296453;
			
			public const int btn_create_channel_hint_hide_sharing = 2131296454;
			
			public const int btn_create_channel_hint_isolate_member = 2131296455;
			
			public const int btn_create_channel_hint_password = 2131296456;
			
			public const int btn_create_channel_hint_videotype = 2131296457;
			
			public const int btn_create_channel_isolate_member = 2131296458;
			
			public const int btn_create_channel_video_upload = 2131296459;
			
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
			
			public const int ButtonAddMore = 2131296460;
			
			public const int ButtonImport = 2131296461;
			
			public const int controllerAnchor = 2131296310;
			
			public const int copy_all = 2131296462;
			
			public const int delete = 2131296463;
			
			public const int drawer_layout = 2131296258;
			
			public const int duration = 2131296387;
			
			public const int edit = 2131296464;
			
			public const int editChannelDescription = 2131296266;
			
			public const int editChannelName = 2131296264;
			
			public const int editChannelPassword = 2131296269;
			
			public const int editDescription = 2131296342;
			
			public const int editPassword = 2131296465;
			
			public const int editTags = 2131296344;
			
			public const int editTitle = 2131296336;
			
			public const int editUsername = 2131296466;
			
			public const int edit_login_password = 2131296301;
			
			public const int edit_login_username = 2131296300;
			
			public const int edt_create_channel_description = 2131296467;
			
			public const int edt_create_channel_name = 2131296468;
			
			public const int edt_create_channel_password = 2131296469;
			
			public const int etTitle = 2131296389;
			
			public const int GridView = 2131296470;
			
			public const int gridview = 2131296352;
			
			public const int gridView_open = 2131296471;
			
			public const int headTxt = 2131296472;
			
			public const int imageView1 = 2131296384;
			
			public const int image_drawer_list_cell = 2131296288;
			
			public const int image_media_detail_publisher = 2131296311;
			
			public const int image_media_list_thumbnail = 2131296324;
			
			public const int image_media_view = 2131296312;
			
			public const int image_pick_media_list_thumbnail = 2131296369;
			
			public const int image_turn_phone = 2131296379;
			
			public const int img = 2131296392;
			
			public const int imgImage = 2131296385;
			
			public const int imgMenuItem = 2131296473;
			
			public const int imgPhoto = 2131296474;
			
			public const int imgPhotoIcon = 2131296475;
			
			public const int imgThumbnail = 2131296476;
			
			public const int imgVideo = 2131296386;
			
			public const int imgVideoIcon = 2131296477;
			
			public const int img_btn_assignment = 2131296478;
			
			public const int img_btn_class = 2131296479;
			
			public const int img_btn_hint_assignment = 2131296480;
			
			public const int img_btn_hint_class = 2131296481;
			
			public const int img_btn_hint_private = 2131296482;
			
			public const int img_btn_hint_public = 2131296483;
			
			public const int img_btn_private = 2131296484;
			
			public const int img_btn_public = 2131296485;
			
			public const int img_button = 2131296353;
			
			public const int importList = 2131296294;
			
			public const int itemPickForImport = 2131296486;
			
			public const int layoutBottom = 2131296290;
			
			public const int LayoutButtonsTop = 2131296487;
			
			public const int layoutMenu = 2131296488;
			
			public const int layoutProgressbar = 2131296489;
			
			public const int layout_bottom = 2131296256;
			
			public const int layout_main_content = 2131296259;
			
			public const int layout_media_list_left_part = 2131296323;
			
			public const int layout_media_list_progress = 2131296325;
			
			public const int lblLatest = 2131296490;
			
			public const int lblNewest = 2131296491;
			
			public const int left_drawer = 2131296260;
			
			public const int LinearLayoutAddMoreOrImport = 2131296492;
			
			public const int list = 2131296391;
			
			public const int listChannelSelect = 2131296340;
			
			public const int listVideos = 2131296493;
			
			public const int ListView = 2131296494;
			
			public const int listView = 2131296495;
			
			public const int ListViewImport = 2131296496;
			
			public const int list_media_list = 2131296322;
			
			public const int list_pick_list = 2131296356;
			
			public const int main_content = 2131296497;
			
			public const int mediadetail_anchorView = 2131296498;
			
			public const int mediadetail_btnFullscreen = 2131296499;
			
			public const int mediadetail_surfaceView = 2131296500;
			
			public const int mediadetail_txtDate = 2131296501;
			
			public const int mediadetail_txtDescription = 2131296502;
			
			public const int mediadetail_txtPublisher = 2131296503;
			
			public const int mediadetail_txtTitle = 2131296504;
			
			public const int mediadetail_txtViews = 2131296505;
			
			public const int mediadetail_webImageView = 2131296506;
			
			public const int mediadetail_webView = 2131296507;
			
			public const int media_select_picker_picture = 2131296420;
			
			public const int media_select_picker_video = 2131296421;
			
			public const int menuActionMediaListDelete = 2131296508;
			
			public const int menuCopyChannelUrl = 2131296509;
			
			public const int menuCreateChannel = 2131296510;
			
			public const int MenuDelete = 2131296511;
			
			public const int menuDeleteChannel = 2131296512;
			
			public const int menuDeleteMedia = 2131296513;
			
			public const int menuDownloadMedia = 2131296514;
			
			public const int MenuEdit = 2131296515;
			
			public const int menuEditChannel = 2131296516;
			
			public const int menuImportMedia = 2131296517;
			
			public const int menuImportToChannel = 2131296518;
			
			public const int menuItemPick = 2131296519;
			
			public const int menuRemoveSelfFromChannel = 2131296520;
			
			public const int menuRemoveUsersFromChannel = 2131296521;
			
			public const int MenuSearch = 2131296522;
			
			public const int menuSearch = 2131296523;
			
			public const int MenuUpdate = 2131296524;
			
			public const int menuUpdate = 2131296525;
			
			public const int MenuUpload = 2131296526;
			
			public const int menuWebmodeChannel = 2131296527;
			
			public const int menu_cancelselectchannels = 2131296528;
			
			public const int menu_channel_cancel = 2131296399;
			
			public const int menu_channel_create = 2131296396;
			
			public const int menu_channel_save = 2131296400;
			
			public const int menu_createchannel = 2131296529;
			
			public const int menu_create_channel = 2131296401;
			
			public const int menu_create_channel_create = 2131296530;
			
			public const int menu_deletechannels = 2131296531;
			
			public const int menu_detail_add_to_channels = 2131296575;
			
			public const int menu_detail_copy_link = 2131296415;
			
			public const int menu_detail_download = 2131296414;
			
			public const int menu_detail_edit = 2131296417;
			
			public const int menu_detail_share = 2131296416;
			
			public const int menu_downloadmedia = 2131296532;
			
			public const int menu_editchannels = 2131296533;
			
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
			
			public const int menu_saveselectchannels = 2131296534;
			
			public const int menu_sound_media_action_delete = 2131296426;
			
			public const int menu_sound_media_edit = 2131296427;
			
			public const int open_item_image = 2131296535;
			
			public const int open_item_title = 2131296536;
			
			public const int pickImage = 2131296537;
			
			public const int pickVideo = 2131296538;
			
			public const int pick_finish = 2131296423;
			
			public const int progressStatus = 2131296539;
			
			public const int progressUpload = 2131296540;
			
			public const int progress_media_list_bar = 2131296326;
			
			public const int save_as_new_recipe = 2131296541;
			
			public const int share = 2131296542;
			
			public const int soundMediaItemImg = 2131296543;
			
			public const int surface_camera = 2131296378;
			
			public const int switchAutoLogin = 2131296544;
			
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
			
			public const int thumbnail = 2131296545;
			
			public const int title = 2131296394;
			
			public const int toggle1 = 2131296388;
			
			public const int toggleImg = 2131296546;
			
			public const int toggle_auto_login = 2131296304;
			
			public const int twHeadTxt = 2131296257;
			
			public const int twTime = 2131296374;
			
			public const int txtAssignmentGroup = 2131296367;
			
			public const int txtClassGroup = 2131296361;
			
			public const int txtEmptyList = 2131296293;
			
			public const int txtInfo = 2131296547;
			
			public const int txtMenuItem = 2131296548;
			
			public const int txtNoMedia = 2131296549;
			
			public const int txtNoPickMedia = 2131296550;
			
			public const int txtPrivateGroup = 2131296364;
			
			public const int txtPublicGroup = 2131296358;
			
			public const int txtSection = 2131296551;
			
			public const int txtSortAlpha = 2131296552;
			
			public const int txtSortNewest = 2131296553;
			
			public const int txtSoundFileDate = 2131296554;
			
			public const int txtSoundFileTitle = 2131296555;
			
			public const int txtTitle = 2131296556;
			
			public const int txtTopicDescription = 2131296557;
			
			public const int txtTopicTitle = 2131296558;
			
			public const int txtUniLoginStatus = 2131296559;
			
			public const int txtWelcome = 2131296560;
			
			public const int txt_assignment = 2131296561;
			
			public const int txt_class = 2131296562;
			
			public const int txt_create_channel_description = 2131296563;
			
			public const int txt_create_channel_forum = 2131296564;
			
			public const int txt_create_channel_group_type = 2131296565;
			
			public const int txt_create_channel_hide_members = 2131296566;
			
			public const int txt_create_channel_hide_sharing = 2131296567;
			
			public const int txt_create_channel_isolate_member = 2131296568;
			
			public const int txt_create_channel_name = 2131296569;
			
			public const int txt_create_channel_password = 2131296570;
			
			public const int txt_create_channel_video_upload = 2131296571;
			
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
			
			public const int txt_private = 2131296572;
			
			public const int txt_public = 2131296573;
			
			public const int txt_title = 2131296354;
			
			public const int txt_unilogin_status = 2131296305;
			
			public const int videoDuration = 2131296574;
			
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
			
			public const int Activity_BelteLor = 2130903069;
			
			public const int Activity_BelteLor_ListHeader = 2130903070;
			
			public const int Activity_MovieCut = 2130903071;
			
			public const int base_activity = 2130903041;
			
			public const int bottom_bar = 2130903042;
			
			public const int channellist = 2130903072;
			
			public const int channellistheader = 2130903073;
			
			public const int channellist_sortlist = 2130903074;
			
			public const int channel_item = 2130903075;
			
			public const int CommonAbout = 2130903076;
			
			public const int CreateChannel = 2130903077;
			
			public const int create_channel_activity = 2130903043;
			
			public const int Dashboard = 2130903078;
			
			public const int drawer_item = 2130903079;
			
			public const int drawer_list_cell = 2130903044;
			
			public const int gallery_item = 2130903080;
			
			public const int ImportToChannelActivityLayout = 2130903081;
			
			public const int import_to_channel_activity = 2130903045;
			
			public const int import_to_channel_list_cell = 2130903046;
			
			public const int listview_item_import_personnel = 2130903082;
			
			public const int listview_item_import_personnel_basket = 2130903083;
			
			public const int loginview = 2130903084;
			
			public const int login_activity = 2130903047;
			
			public const int MediaDetailLayout = 2130903085;
			
			public const int Medialist = 2130903086;
			
			public const int MedialistHeader = 2130903087;
			
			public const int media_detail_activity = 2130903048;
			
			public const int media_list_activity = 2130903049;
			
			public const int media_list_cell = 2130903050;
			
			public const int media_list_footer = 2130903051;
			
			public const int media_list_header = 2130903052;
			
			public const int media_publish_activity = 2130903053;
			
			public const int movie_cut_activity = 2130903054;
			
			public const int multi_upload_picker_activity = 2130903055;
			
			public const int multi_upload_publish_activity = 2130903056;
			
			public const int open = 2130903088;
			
			public const int open_activity = 2130903057;
			
			public const int open_activity_cell = 2130903058;
			
			public const int open_item = 2130903089;
			
			public const int PickChannelTypeLayout = 2130903090;
			
			public const int pickmedia_file = 2130903091;
			
			public const int pick_activity = 2130903059;
			
			public const int pick_channel_type_activity = 2130903060;
			
			public const int pick_media_list_cell = 2130903061;
			
			public const int pick_member_list_cell = 2130903062;
			
			public const int PushNotificationsLayout = 2130903092;
			
			public const int record_sound_activity = 2130903063;
			
			public const int record_video_activity = 2130903064;
			
			public const int row_multiphoto_item = 2130903065;
			
			public const int save_recorded_audio_activity = 2130903066;
			
			public const int sound_media_item = 2130903093;
			
			public const int sound_media_library_activity = 2130903067;
			
			public const int sound_media_list = 2130903068;
			
			static Layout() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Layout() {
			}
		}
		
		public class Menu {
			
			public const int actionbarmychannels = 2131230739;
			
			public const int actionbarselectchannel = 2131230740;
			
			public const int BasketEdit = 2131230741;
			
			public const int BelteLor = 2131230742;
			
			public const int BelteLorActionBar = 2131230743;
			
			public const int channellistdeletechannelmenu = 2131230744;
			
			public const int channel_list_menu = 2131230720;
			
			public const int channel_list_pick_menu = 2131230721;
			
			public const int CreateChannelMenu = 2131230745;
			
			public const int create_channel_menu = 2131230722;
			
			public const int import_to_channel_menu = 2131230723;
			
			public const int maincontrolandcreatemedia = 2131230746;
			
			public const int maincontrolandcreatemedia_chanelmember = 2131230747;
			
			public const int maincontrolandcreatemedia_myvideos = 2131230748;
			
			public const int MediaItemActions = 2131230749;
			
			public const int medialistactionmode = 2131230750;
			
			public const int media_channel_list_menu = 2131230724;
			
			public const int media_channel_owner_list_menu = 2131230725;
			
			public const int media_detail_menu = 2131230726;
			
			public const int media_list_action_menu = 2131230727;
			
			public const int media_list_menu = 2131230728;
			
			public const int media_publish_menu = 2131230729;
			
			public const int media_select_picker = 2131230730;
			
			public const int MovieCut = 2131230751;
			
			public const int MovieCutMenu = 2131230731;
			
			public const int multi_upload_picker_menu = 2131230732;
			
			public const int multi_upload_publish_menu = 2131230733;
			
			public const int pickmedia = 2131230752;
			
			public const int PickMediaMenu = 2131230753;
			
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
			
			public const int drawer_close = 2131099650;
			
			public const int drawer_open = 2131099651;
			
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
