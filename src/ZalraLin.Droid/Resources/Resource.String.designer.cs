#pragma warning disable 1591

namespace ZalraLin.Droid {
	public partial class Resource {
		
		public class String {
			
			public const int abc_action_bar_home_description = 2131492866;
			
			public const int abc_action_bar_up_description = 2131492867;
			
			public const int abc_action_menu_overflow_description = 2131492868;
			
			public const int abc_action_mode_done = 2131492869;
			
			public const int abc_activitychooserview_choose_application = 2131492871;
			
			public const int abc_activity_chooser_view_see_all = 2131492870;
			
			public const int abc_capital_off = 2131492872;
			
			public const int abc_capital_on = 2131492873;
			
			public const int abc_menu_alt_shortcut_label = 2131492874;
			
			public const int abc_menu_ctrl_shortcut_label = 2131492875;
			
			public const int abc_menu_delete_shortcut_label = 2131492876;
			
			public const int abc_menu_enter_shortcut_label = 2131492877;
			
			public const int abc_menu_function_shortcut_label = 2131492878;
			
			public const int abc_menu_meta_shortcut_label = 2131492879;
			
			public const int abc_menu_shift_shortcut_label = 2131492880;
			
			public const int abc_menu_space_shortcut_label = 2131492881;
			
			public const int abc_menu_sym_shortcut_label = 2131492882;
			
			public const int abc_prepend_shortcut_label = 2131492883;
			
			public const int abc_searchview_description_clear = 2131492885;
			
			public const int abc_searchview_description_query = 2131492886;
			
			public const int abc_searchview_description_search = 2131492887;
			
			public const int abc_searchview_description_submit = 2131492888;
			
			public const int abc_searchview_description_voice = 2131492889;
			
			public const int abc_search_hint = 2131492884;
			
			public const int abc_shareactionprovider_share_with = 2131492890;
			
			public const int abc_shareactionprovider_share_with_application = 2131492891;
			
			public const int abc_toolbar_collapse_description = 2131492892;
			
			public const int ApplicationName = 2131492864;
			
			public const int all_campings_could_not_be_retrieved = 2131492893;
			
			public const int appbar_scrolling_view_behavior = 2131492896;
			
			public const int app_id = 2131492894;
			
			public const int app_name = 2131492895;
			
			public const int banner_no_connection = 2131492897;
			
			public const int book_purchased = 2131492898;
			
			public const int bottom_sheet_behavior = 2131492899;
			
			public const int camping_empty_state = 2131492900;
			
			public const int camping_loading_state = 2131492901;
			
			public const int camping_title = 2131492902;
			
			public const int cancel = 2131492903;
			
			public const int character_counter_content_description = 2131492904;
			
			public const int character_counter_pattern = 2131492905;
			
			public const int close = 2131492906;
			
			public const int common_google_play_services_enable_button = 2131492930;
			
			public const int common_google_play_services_enable_text = 2131492931;
			
			public const int common_google_play_services_enable_title = 2131492932;
			
			public const int common_google_play_services_install_button = 2131492933;
			
			public const int common_google_play_services_install_text = 2131492934;
			
			public const int common_google_play_services_install_title = 2131492935;
			
			public const int common_google_play_services_notification_ticker = 2131492936;
			
			public const int common_google_play_services_unknown_issue = 2131492937;
			
			public const int common_google_play_services_unsupported_text = 2131492938;
			
			public const int common_google_play_services_update_button = 2131492939;
			
			public const int common_google_play_services_update_text = 2131492940;
			
			public const int common_google_play_services_update_title = 2131492941;
			
			public const int common_google_play_services_updating_text = 2131492942;
			
			public const int common_google_play_services_wear_update_text = 2131492943;
			
			public const int common_open_on_phone = 2131492944;
			
			public const int common_signin_button_text = 2131492945;
			
			public const int common_signin_button_text_long = 2131492946;
			
			public const int com_facebook_device_auth_instructions = 2131492907;
			
			public const int com_facebook_image_download_unknown_error = 2131492908;
			
			public const int com_facebook_internet_permission_error_message = 2131492909;
			
			public const int com_facebook_internet_permission_error_title = 2131492910;
			
			public const int com_facebook_like_button_liked = 2131492911;
			
			public const int com_facebook_like_button_not_liked = 2131492912;
			
			public const int com_facebook_loading = 2131492913;
			
			public const int com_facebook_loginview_cancel_action = 2131492914;
			
			public const int com_facebook_loginview_logged_in_as = 2131492920;
			
			public const int com_facebook_loginview_logged_in_using_facebook = 2131492921;
			
			public const int com_facebook_loginview_log_in_button = 2131492915;
			
			public const int com_facebook_loginview_log_in_button_continue = 2131492916;
			
			public const int com_facebook_loginview_log_in_button_long = 2131492917;
			
			public const int com_facebook_loginview_log_out_action = 2131492918;
			
			public const int com_facebook_loginview_log_out_button = 2131492919;
			
			public const int com_facebook_send_button_text = 2131492922;
			
			public const int com_facebook_share_button_text = 2131492923;
			
			public const int com_facebook_smart_device_instructions = 2131492924;
			
			public const int com_facebook_smart_device_instructions_or = 2131492925;
			
			public const int com_facebook_smart_login_confirmation_cancel = 2131492926;
			
			public const int com_facebook_smart_login_confirmation_continue_as = 2131492927;
			
			public const int com_facebook_smart_login_confirmation_title = 2131492928;
			
			public const int com_facebook_tooltip_default = 2131492929;
			
			public const int connectivity_error_message = 2131492947;
			
			public const int couponbookpreviewpurchase_add_promo_code = 2131492962;
			
			public const int couponbookpreviewpurchase_apply = 2131492963;
			
			public const int couponbookpreviewpurchase_error_campaignunavailable = 2131492964;
			
			public const int couponbookpreviewpurchase_header = 2131492965;
			
			public const int couponbookpreviewpurchase_message = 2131492966;
			
			public const int couponbookpreviewpurchase_nothanks = 2131492967;
			
			public const int couponbookpreviewpurchase_promo_code = 2131492968;
			
			public const int couponbookpreviewpurchase_promo_code_applied = 2131492969;
			
			public const int couponbookpreviewpurchase_promo_code_description = 2131492970;
			
			public const int couponbookpreviewpurchase_promo_code_invalid = 2131492971;
			
			public const int couponbookpreviewpurchase_purchase = 2131492972;
			
			public const int couponbookpreviewpurchase_purchased = 2131492973;
			
			public const int couponbookpreviewpurchase_title = 2131492974;
			
			public const int couponbookpreviewpurchase_waiting = 2131492975;
			
			public const int couponbookpurchasewebview_title = 2131492976;
			
			public const int couponbook_no_purchased = 2131492961;
			
			public const int couponpurchase_cost = 2131492977;
			
			public const int coupons_empty_state = 2131492978;
			
			public const int coupons_loading_state = 2131492979;
			
			public const int coupons_title = 2131492980;
			
			public const int coupons_used = 2131492981;
			
			public const int coupon_buy_book_to_access_coupons = 2131492948;
			
			public const int coupon_buy_info = 2131492949;
			
			public const int coupon_buy_title = 2131492950;
			
			public const int coupon_coupons_available = 2131492951;
			
			public const int coupon_coupons_available_plural = 2131492952;
			
			public const int coupon_download_title = 2131492953;
			
			public const int coupon_guide_title = 2131492954;
			
			public const int coupon_id = 2131492955;
			
			public const int coupon_login_title = 2131492956;
			
			public const int coupon_see_camping_details = 2131492957;
			
			public const int coupon_sign_up_title = 2131492958;
			
			public const int coupon_sign_up_to_access_coupons = 2131492959;
			
			public const int coupon_warning = 2131492960;
			
			public const int default_web_client_id = 2131492982;
			
			public const int editprofile_confirm_new_password = 2131492983;
			
			public const int editprofile_current_password = 2131492984;
			
			public const int editprofile_error_confirm_new_password = 2131492985;
			
			public const int editprofile_error_current_password = 2131492986;
			
			public const int editprofile_error_name = 2131492987;
			
			public const int editprofile_error_new_password = 2131492988;
			
			public const int editprofile_info = 2131492989;
			
			public const int editprofile_name = 2131492990;
			
			public const int editprofile_new_password = 2131492991;
			
			public const int editprofile_save = 2131492992;
			
			public const int editprofile_title = 2131492993;
			
			public const int fab_transformation_scrim_behavior = 2131492994;
			
			public const int fab_transformation_sheet_behavior = 2131492995;
			
			public const int facebookemail_email = 2131492996;
			
			public const int facebookemail_error_email = 2131492997;
			
			public const int facebookemail_error_user_exists = 2131492998;
			
			public const int facebookemail_info = 2131492999;
			
			public const int facebookemail_register = 2131493000;
			
			public const int facebookemail_title = 2131493001;
			
			public const int fcm_fallback_notification_channel_label = 2131493002;
			
			public const int firebase_database_url = 2131493003;
			
			public const int first_tutorial_page_text = 2131493004;
			
			public const int first_tutorial_page_title = 2131493005;
			
			public const int forgotten_password_confirmation_message = 2131493006;
			
			public const int forgotten_password_confirmation_title = 2131493007;
			
			public const int gcm_defaultSenderId = 2131493008;
			
			public const int generic_error_message = 2131493009;
			
			public const int generic_error_title = 2131493010;
			
			public const int google_api_key = 2131493011;
			
			public const int google_app_id = 2131493012;
			
			public const int google_crash_reporting_api_key = 2131493013;
			
			public const int google_storage_bucket = 2131493014;
			
			public const int Hello = 2131492865;
			
			public const int hide_bottom_view_on_scroll_behavior = 2131493015;
			
			public const int home_empty_state = 2131493016;
			
			public const int home_title = 2131493017;
			
			public const int km = 2131493018;
			
			public const int lastminuteoffer_offer_for = 2131493019;
			
			public const int lastminuteoffer_title = 2131493020;
			
			public const int lastminuteoffers_count = 2131493021;
			
			public const int lastminuteoffers_description = 2131493022;
			
			public const int lastminuteoffers_empty_state = 2131493023;
			
			public const int lastminuteoffers_expire = 2131493024;
			
			public const int lastminuteoffers_loading_state = 2131493025;
			
			public const int lastminuteoffers_offer_for = 2131493026;
			
			public const int lastminuteoffers_plural_count = 2131493027;
			
			public const int lastminuteoffers_title = 2131493028;
			
			public const int lastminuteoffers_title_short = 2131493029;
			
			public const int library_name = 2131493030;
			
			public const int loading = 2131493031;
			
			public const int login_confirm_password = 2131493032;
			
			public const int login_email = 2131493033;
			
			public const int login_error_confirm_password = 2131493034;
			
			public const int login_error_email = 2131493035;
			
			public const int login_error_invalid_credentials = 2131493036;
			
			public const int login_error_password = 2131493037;
			
			public const int login_forgot_password = 2131493038;
			
			public const int login_guest = 2131493039;
			
			public const int login_info = 2131493040;
			
			public const int login_login = 2131493041;
			
			public const int login_login_facebook = 2131493042;
			
			public const int login_not_registered = 2131493043;
			
			public const int login_password = 2131493044;
			
			public const int login_reset_password = 2131493045;
			
			public const int login_title = 2131493046;
			
			public const int messenger_send_button_text = 2131493047;
			
			public const int mr_button_content_description = 2131493048;
			
			public const int mr_cast_button_connected = 2131493049;
			
			public const int mr_cast_button_connecting = 2131493050;
			
			public const int mr_cast_button_disconnected = 2131493051;
			
			public const int mr_cast_dialog_title_view_placeholder = 2131493052;
			
			public const int mr_chooser_searching = 2131493053;
			
			public const int mr_chooser_title = 2131493054;
			
			public const int mr_controller_album_art = 2131493055;
			
			public const int mr_controller_casting_screen = 2131493056;
			
			public const int mr_controller_close_description = 2131493057;
			
			public const int mr_controller_collapse_group = 2131493058;
			
			public const int mr_controller_disconnect = 2131493059;
			
			public const int mr_controller_expand_group = 2131493060;
			
			public const int mr_controller_no_info_available = 2131493061;
			
			public const int mr_controller_no_media_selected = 2131493062;
			
			public const int mr_controller_pause = 2131493063;
			
			public const int mr_controller_play = 2131493064;
			
			public const int mr_controller_stop = 2131493065;
			
			public const int mr_controller_stop_casting = 2131493066;
			
			public const int mr_controller_volume_slider = 2131493067;
			
			public const int mr_dialog_groupable_header = 2131493068;
			
			public const int mr_dialog_transferable_header = 2131493069;
			
			public const int mr_system_route_name = 2131493070;
			
			public const int mr_user_route_category_name = 2131493071;
			
			public const int mtrl_chip_close_icon_content_description = 2131493072;
			
			public const int no = 2131493073;
			
			public const int notavailable = 2131493074;
			
			public const int password_toggle_content_description = 2131493075;
			
			public const int path_password_eye = 2131493076;
			
			public const int path_password_eye_mask_strike_through = 2131493077;
			
			public const int path_password_eye_mask_visible = 2131493078;
			
			public const int path_password_strike_through = 2131493079;
			
			public const int profile_buy_coupons = 2131493080;
			
			public const int profile_disable_account = 2131493081;
			
			public const int profile_disable_acount_confirm_message = 2131493082;
			
			public const int profile_disable_acount_confirm_title = 2131493083;
			
			public const int profile_edit = 2131493084;
			
			public const int profile_email = 2131493085;
			
			public const int profile_info = 2131493086;
			
			public const int profile_logout = 2131493087;
			
			public const int profile_name = 2131493088;
			
			public const int profile_title = 2131493089;
			
			public const int register_confirm_email = 2131493090;
			
			public const int register_confirm_password = 2131493091;
			
			public const int register_email = 2131493092;
			
			public const int register_error_confirm_email = 2131493093;
			
			public const int register_error_confirm_password = 2131493094;
			
			public const int register_error_email = 2131493095;
			
			public const int register_error_name = 2131493096;
			
			public const int register_error_password = 2131493097;
			
			public const int register_error_user_exists = 2131493098;
			
			public const int register_info = 2131493099;
			
			public const int register_name = 2131493100;
			
			public const int register_password = 2131493101;
			
			public const int register_register = 2131493102;
			
			public const int register_title = 2131493103;
			
			public const int resetpassword_email = 2131493104;
			
			public const int resetpassword_info = 2131493105;
			
			public const int resetpassword_reset = 2131493106;
			
			public const int resetpassword_title = 2131493107;
			
			public const int search_empty_state = 2131493108;
			
			public const int search_loading_state = 2131493109;
			
			public const int search_menu_title = 2131493110;
			
			public const int search_nearby = 2131493111;
			
			public const int search_no_geoloc = 2131493112;
			
			public const int search_placeholder = 2131493113;
			
			public const int search_title = 2131493114;
			
			public const int search_with_map = 2131493115;
			
			public const int second_tutorial_page_text = 2131493116;
			
			public const int second_tutorial_page_title = 2131493117;
			
			public const int show_tutorial_again = 2131493118;
			
			public const int status_bar_notification_info_overflow = 2131493119;
			
			public const int terms_of_service_part1 = 2131493120;
			
			public const int terms_of_service_part2 = 2131493121;
			
			public const int terms_of_service_part3 = 2131493122;
			
			public const int terms_of_service_part4 = 2131493123;
			
			public const int terms_of_service_part5 = 2131493124;
			
			public const int terms_of_service_part6 = 2131493125;
			
			public const int terms_of_service_url = 2131493126;
			
			public const int third_tutorial_page_text = 2131493127;
			
			public const int third_tutorial_page_title = 2131493128;
			
			public const int tutorial_already_have_account = 2131493129;
			
			public const int tutorial_skip = 2131493130;
			
			public const int tutorial_title = 2131493131;
			
			public const int yes = 2131493132;
			
			static String() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private String() {
			}
		}
	}
}
#pragma warning restore 1591
