using System.Globalization;
using System.Resources;

namespace LannoDor.Core
{
    /// <summary>
    /// The texts of Strings.resx (written by hand: the resx generator doesn't run in every build).
    /// Keep one property per key.
    /// </summary>
    public class Strings
    {
        private static ResourceManager _resourceManager;

        public static ResourceManager ResourceManager =>
            _resourceManager ??= new ResourceManager("LannoDor.Core.Strings", typeof(Strings).Assembly);

        /// <summary>
        /// The language looked up; null means the current UI language.
        /// </summary>
        public static CultureInfo Culture { get; set; }

        public static string connectivity_offline => ResourceManager.GetString("connectivity_offline", Culture);

        public static string contextmenu_annotation_paste => ResourceManager.GetString("contextmenu_annotation_paste", Culture);

        public static string custom_forms_cancel_button => ResourceManager.GetString("custom_forms_cancel_button", Culture);

        public static string loading_please_wait => ResourceManager.GetString("loading_please_wait", Culture);

        public static string update_available_title => ResourceManager.GetString("update_available_title", Culture);

        public static string update_available_message => ResourceManager.GetString("update_available_message", Culture);

        public static string update_install => ResourceManager.GetString("update_install", Culture);

        public static string update_later => ResourceManager.GetString("update_later", Culture);

        public static string tooltip_admin_web_portal => ResourceManager.GetString("tooltip_admin_web_portal", Culture);

        public static string account_email => ResourceManager.GetString("account_email", Culture);

        public static string account_name => ResourceManager.GetString("account_name", Culture);

        public static string account_title => ResourceManager.GetString("account_title", Culture);

        public static string common_back => ResourceManager.GetString("common_back", Culture);

        public static string common_cancel => ResourceManager.GetString("common_cancel", Culture);

        public static string common_close => ResourceManager.GetString("common_close", Culture);

        public static string common_save => ResourceManager.GetString("common_save", Culture);

        public static string email_selection_title => ResourceManager.GetString("email_selection_title", Culture);

        public static string error_service_unreachable => ResourceManager.GetString("error_service_unreachable", Culture);

        public static string features_developer_mode => ResourceManager.GetString("features_developer_mode", Culture);

        public static string features_text_samples => ResourceManager.GetString("features_text_samples", Culture);

        public static string features_title => ResourceManager.GetString("features_title", Culture);

        public static string forgot_password_error_email_required => ResourceManager.GetString("forgot_password_error_email_required", Culture);

        public static string forgot_password_hint => ResourceManager.GetString("forgot_password_hint", Culture);

        public static string forgot_password_send => ResourceManager.GetString("forgot_password_send", Culture);

        public static string forgot_password_title => ResourceManager.GetString("forgot_password_title", Culture);

        public static string home_menu => ResourceManager.GetString("home_menu", Culture);

        public static string home_project_settings => ResourceManager.GetString("home_project_settings", Culture);

        public static string home_sync => ResourceManager.GetString("home_sync", Culture);

        public static string home_sync_status => ResourceManager.GetString("home_sync_status", Culture);

        public static string home_syncing => ResourceManager.GetString("home_syncing", Culture);

        public static string home_title => ResourceManager.GetString("home_title", Culture);

        public static string language_menu_title => ResourceManager.GetString("language_menu_title", Culture);

        public static string login_email => ResourceManager.GetString("login_email", Culture);

        public static string login_error_missing_fields => ResourceManager.GetString("login_error_missing_fields", Culture);

        public static string login_error_wrong_credentials => ResourceManager.GetString("login_error_wrong_credentials", Culture);

        public static string login_forgot_password => ResourceManager.GetString("login_forgot_password", Culture);

        public static string login_password => ResourceManager.GetString("login_password", Culture);

        public static string login_saved_emails => ResourceManager.GetString("login_saved_emails", Culture);

        public static string login_sign_in => ResourceManager.GetString("login_sign_in", Culture);

        public static string login_sso => ResourceManager.GetString("login_sso", Culture);

        public static string menu_account => ResourceManager.GetString("menu_account", Culture);

        public static string menu_features => ResourceManager.GetString("menu_features", Culture);

        public static string menu_plan => ResourceManager.GetString("menu_plan", Culture);

        public static string menu_preferences => ResourceManager.GetString("menu_preferences", Culture);

        public static string menu_sign_out => ResourceManager.GetString("menu_sign_out", Culture);

        public static string menu_support => ResourceManager.GetString("menu_support", Culture);

        public static string menu_support_email_body => ResourceManager.GetString("menu_support_email_body", Culture);

        public static string menu_support_email_subject => ResourceManager.GetString("menu_support_email_subject", Culture);

        public static string password_reset_sent_back => ResourceManager.GetString("password_reset_sent_back", Culture);

        public static string password_reset_sent_message => ResourceManager.GetString("password_reset_sent_message", Culture);

        public static string password_reset_sent_title => ResourceManager.GetString("password_reset_sent_title", Culture);

        public static string plan_free => ResourceManager.GetString("plan_free", Culture);

        public static string plan_paid => ResourceManager.GetString("plan_paid", Culture);

        public static string plan_title => ResourceManager.GetString("plan_title", Culture);

        public static string project_settings_error_name_required => ResourceManager.GetString("project_settings_error_name_required", Culture);

        public static string project_settings_name => ResourceManager.GetString("project_settings_name", Culture);

        public static string project_settings_title => ResourceManager.GetString("project_settings_title", Culture);

        public static string skip_sync_message => ResourceManager.GetString("skip_sync_message", Culture);

        public static string skip_sync_skip => ResourceManager.GetString("skip_sync_skip", Culture);

        public static string skip_sync_title => ResourceManager.GetString("skip_sync_title", Culture);

        public static string sso_error_failed => ResourceManager.GetString("sso_error_failed", Culture);

        public static string sso_error_refused => ResourceManager.GetString("sso_error_refused", Culture);

        public static string sso_title => ResourceManager.GetString("sso_title", Culture);

        public static string sync_status_not_synced => ResourceManager.GetString("sync_status_not_synced", Culture);

        public static string sync_status_synced => ResourceManager.GetString("sync_status_synced", Culture);

        public static string sync_status_syncing => ResourceManager.GetString("sync_status_syncing", Culture);

        public static string text_samples_sample => ResourceManager.GetString("text_samples_sample", Culture);

        public static string text_samples_title => ResourceManager.GetString("text_samples_title", Culture);

        public static string preferences_title => ResourceManager.GetString("preferences_title", Culture);

        public static string preferences_edit_profile => ResourceManager.GetString("preferences_edit_profile", Culture);

        public static string preferences_change_password => ResourceManager.GetString("preferences_change_password", Culture);

        public static string preferences_language => ResourceManager.GetString("preferences_language", Culture);

        public static string preferences_time_zone => ResourceManager.GetString("preferences_time_zone", Culture);

        public static string preferences_time_zone_automatic => ResourceManager.GetString("preferences_time_zone_automatic", Culture);

        public static string preferences_cache => ResourceManager.GetString("preferences_cache", Culture);

        public static string preferences_cache_size => ResourceManager.GetString("preferences_cache_size", Culture);

        public static string preferences_cache_limit => ResourceManager.GetString("preferences_cache_limit", Culture);

        public static string preferences_clear_cache => ResourceManager.GetString("preferences_clear_cache", Culture);

        public static string preferences_licenses => ResourceManager.GetString("preferences_licenses", Culture);

        public static string preferences_custom_forms => ResourceManager.GetString("preferences_custom_forms", Culture);

        public static string preferences_plan => ResourceManager.GetString("preferences_plan", Culture);

        public static string change_password_current => ResourceManager.GetString("change_password_current", Culture);

        public static string change_password_new => ResourceManager.GetString("change_password_new", Culture);

        public static string change_password_confirm => ResourceManager.GetString("change_password_confirm", Culture);

        public static string change_password_empty => ResourceManager.GetString("change_password_empty", Culture);

        public static string change_password_mismatch => ResourceManager.GetString("change_password_mismatch", Culture);

        public static string change_password_wrong_current => ResourceManager.GetString("change_password_wrong_current", Culture);

        public static string profile_first_name => ResourceManager.GetString("profile_first_name", Culture);

        public static string profile_last_name => ResourceManager.GetString("profile_last_name", Culture);

        public static string plan_pro_ad => ResourceManager.GetString("plan_pro_ad", Culture);

        public static string custom_forms_pro_ad => ResourceManager.GetString("custom_forms_pro_ad", Culture);

        public static string custom_forms_saved => ResourceManager.GetString("custom_forms_saved", Culture);

        public static string cancel => ResourceManager.GetString("cancel", Culture);

        public static string delete => ResourceManager.GetString("delete", Culture);

        public static string daily_report_comment_delete_title => ResourceManager.GetString("daily_report_comment_delete_title", Culture);

        public static string daily_report_comment_delete_message => ResourceManager.GetString("daily_report_comment_delete_message", Culture);

        public static string daily_report_delete_title => ResourceManager.GetString("daily_report_delete_title", Culture);

        public static string daily_report_delete_message => ResourceManager.GetString("daily_report_delete_message", Culture);

        public static string daily_report_error_read_only => ResourceManager.GetString("daily_report_error_read_only", Culture);

        public static string daily_report_error_departure_before_arrival => ResourceManager.GetString("daily_report_error_departure_before_arrival", Culture);

        public static string daily_report_error_not_submitted => ResourceManager.GetString("daily_report_error_not_submitted", Culture);

        public static string daily_report_error_comment_required => ResourceManager.GetString("daily_report_error_comment_required", Culture);

        public static string daily_report_group_resources => ResourceManager.GetString("daily_report_group_resources", Culture);

        public static string daily_report_group_siteactivity => ResourceManager.GetString("daily_report_group_siteactivity", Culture);

        public static string daily_report_group_safety => ResourceManager.GetString("daily_report_group_safety", Culture);

        public static string daily_report_section_workforce => ResourceManager.GetString("daily_report_section_workforce", Culture);

        public static string daily_report_section_equipment => ResourceManager.GetString("daily_report_section_equipment", Culture);

        public static string daily_report_section_deliveries => ResourceManager.GetString("daily_report_section_deliveries", Culture);

        public static string daily_report_section_visitors => ResourceManager.GetString("daily_report_section_visitors", Culture);

        public static string daily_report_section_observations => ResourceManager.GetString("daily_report_section_observations", Culture);

        public static string daily_report_section_healthsafety => ResourceManager.GetString("daily_report_section_healthsafety", Culture);

        public static string workflows_title => ResourceManager.GetString("workflows_title", Culture);

        public static string workflows_group_by => ResourceManager.GetString("workflows_group_by", Culture);

        public static string workflows_group_by_none => ResourceManager.GetString("workflows_group_by_none", Culture);

        public static string workflows_group_by_status => ResourceManager.GetString("workflows_group_by_status", Culture);

        public static string workflows_group_by_type => ResourceManager.GetString("workflows_group_by_type", Culture);

        public static string workflows_group_by_assignee => ResourceManager.GetString("workflows_group_by_assignee", Culture);

        public static string workflows_filters => ResourceManager.GetString("workflows_filters", Culture);

        public static string workflows_filter_all => ResourceManager.GetString("workflows_filter_all", Culture);

        public static string workflows_filter_pinned => ResourceManager.GetString("workflows_filter_pinned", Culture);

        public static string workflows_no_value => ResourceManager.GetString("workflows_no_value", Culture);

        public static string workflows_clear_filters => ResourceManager.GetString("workflows_clear_filters", Culture);

        public static string workflows_pro_ad_title => ResourceManager.GetString("workflows_pro_ad_title", Culture);

        public static string workflows_pro_ad_text => ResourceManager.GetString("workflows_pro_ad_text", Culture);

        public static string workflow_tab_details => ResourceManager.GetString("workflow_tab_details", Culture);

        public static string workflow_tab_history => ResourceManager.GetString("workflow_tab_history", Culture);

        public static string workflow_group_general => ResourceManager.GetString("workflow_group_general", Culture);

        public static string workflow_group_description => ResourceManager.GetString("workflow_group_description", Culture);

        public static string workflow_group_comments => ResourceManager.GetString("workflow_group_comments", Culture);

        public static string workflow_group_relateditems => ResourceManager.GetString("workflow_group_relateditems", Culture);

        public static string workflow_group_additionalinformation => ResourceManager.GetString("workflow_group_additionalinformation", Culture);

        public static string workflow_history_action => ResourceManager.GetString("workflow_history_action", Culture);

        public static string workflow_history_author => ResourceManager.GetString("workflow_history_author", Culture);

        public static string workflow_history_created => ResourceManager.GetString("workflow_history_created", Culture);

        public static string workflow_history_statuschanged => ResourceManager.GetString("workflow_history_statuschanged", Culture);

        public static string workflow_history_assigneechanged => ResourceManager.GetString("workflow_history_assigneechanged", Culture);

        public static string workflow_history_duedatechanged => ResourceManager.GetString("workflow_history_duedatechanged", Culture);

        public static string workflow_history_commentadded => ResourceManager.GetString("workflow_history_commentadded", Culture);

        public static string workflow_history_fileadded => ResourceManager.GetString("workflow_history_fileadded", Culture);

        public static string workflow_history_fileremoved => ResourceManager.GetString("workflow_history_fileremoved", Culture);

        public static string workflow_history_referencenumberchanged => ResourceManager.GetString("workflow_history_referencenumberchanged", Culture);

        public static string workflow_history_impactchanged => ResourceManager.GetString("workflow_history_impactchanged", Culture);

        public static string workflow_history_sort => ResourceManager.GetString("workflow_history_sort", Culture);

        public static string workflow_refresh => ResourceManager.GetString("workflow_refresh", Culture);

        public static string workflow_reference_number => ResourceManager.GetString("workflow_reference_number", Culture);

        public static string workflow_attach_files => ResourceManager.GetString("workflow_attach_files", Culture);

        public static string workflow_attachments => ResourceManager.GetString("workflow_attachments", Culture);

        public static string workflow_jump_to => ResourceManager.GetString("workflow_jump_to", Culture);

        public static string workflow_status_last_changed => ResourceManager.GetString("workflow_status_last_changed", Culture);

        public static string workflow_due_date => ResourceManager.GetString("workflow_due_date", Culture);

        public static string workflow_created => ResourceManager.GetString("workflow_created", Culture);

        public static string workflow_cost_impact => ResourceManager.GetString("workflow_cost_impact", Culture);

        public static string workflow_schedule_impact => ResourceManager.GetString("workflow_schedule_impact", Culture);

        public static string workflow_impact_days => ResourceManager.GetString("workflow_impact_days", Culture);

        public static string workflow_upload_errors => ResourceManager.GetString("workflow_upload_errors", Culture);

        public static string workflow_choose_files => ResourceManager.GetString("workflow_choose_files", Culture);

        public static string workflow_open => ResourceManager.GetString("workflow_open", Culture);

        public static string workflow_remove => ResourceManager.GetString("workflow_remove", Culture);

        public static string workflow_save => ResourceManager.GetString("workflow_save", Culture);

        public static string workflow_cancel => ResourceManager.GetString("workflow_cancel", Culture);

        public static string workflow_close => ResourceManager.GetString("workflow_close", Culture);

        public static string workflow_back => ResourceManager.GetString("workflow_back", Culture);

        public static string daily_report_list_title => ResourceManager.GetString("daily_report_list_title", Culture);

        public static string daily_report_list_empty => ResourceManager.GetString("daily_report_list_empty", Culture);

        public static string daily_report_add => ResourceManager.GetString("daily_report_add", Culture);

        public static string daily_report_filter => ResourceManager.GetString("daily_report_filter", Culture);

        public static string daily_report_filter_exact => ResourceManager.GetString("daily_report_filter_exact", Culture);

        public static string daily_report_filter_after => ResourceManager.GetString("daily_report_filter_after", Culture);

        public static string daily_report_filter_before => ResourceManager.GetString("daily_report_filter_before", Culture);

        public static string daily_report_filter_apply => ResourceManager.GetString("daily_report_filter_apply", Culture);

        public static string daily_report_filter_clear => ResourceManager.GetString("daily_report_filter_clear", Culture);

        public static string daily_report_date => ResourceManager.GetString("daily_report_date", Culture);

        public static string daily_report_status_draft => ResourceManager.GetString("daily_report_status_draft", Culture);

        public static string daily_report_status_submitted => ResourceManager.GetString("daily_report_status_submitted", Culture);

        public static string daily_report_status_approved => ResourceManager.GetString("daily_report_status_approved", Culture);

        public static string daily_report_status_rejected => ResourceManager.GetString("daily_report_status_rejected", Culture);

        public static string daily_report_submit => ResourceManager.GetString("daily_report_submit", Culture);

        public static string daily_report_approve => ResourceManager.GetString("daily_report_approve", Culture);

        public static string daily_report_reject => ResourceManager.GetString("daily_report_reject", Culture);

        public static string daily_report_menu => ResourceManager.GetString("daily_report_menu", Culture);

        public static string daily_report_jump_to => ResourceManager.GetString("daily_report_jump_to", Culture);

        public static string daily_report_add_item => ResourceManager.GetString("daily_report_add_item", Culture);

        public static string daily_report_edit_date => ResourceManager.GetString("daily_report_edit_date", Culture);

        public static string daily_report_expand_all => ResourceManager.GetString("daily_report_expand_all", Culture);

        public static string daily_report_collapse_all => ResourceManager.GetString("daily_report_collapse_all", Culture);

        public static string daily_report_weather => ResourceManager.GetString("daily_report_weather", Culture);

        public static string daily_report_notes => ResourceManager.GetString("daily_report_notes", Culture);

        public static string daily_report_none => ResourceManager.GetString("daily_report_none", Culture);

        public static string daily_report_comment_placeholder => ResourceManager.GetString("daily_report_comment_placeholder", Culture);

        public static string daily_report_confirm_title => ResourceManager.GetString("daily_report_confirm_title", Culture);

        public static string daily_report_confirm_message => ResourceManager.GetString("daily_report_confirm_message", Culture);

        public static string daily_report_approve_title => ResourceManager.GetString("daily_report_approve_title", Culture);

        public static string daily_report_reject_title => ResourceManager.GetString("daily_report_reject_title", Culture);

        public static string daily_report_review_comment => ResourceManager.GetString("daily_report_review_comment", Culture);

        public static string daily_report_create_title => ResourceManager.GetString("daily_report_create_title", Culture);

        public static string daily_report_edit_title => ResourceManager.GetString("daily_report_edit_title", Culture);

        public static string daily_report_pro_ad => ResourceManager.GetString("daily_report_pro_ad", Culture);

        public static string daily_report_company => ResourceManager.GetString("daily_report_company", Culture);

        public static string daily_report_trade => ResourceManager.GetString("daily_report_trade", Culture);

        public static string daily_report_workers => ResourceManager.GetString("daily_report_workers", Culture);

        public static string daily_report_hours => ResourceManager.GetString("daily_report_hours", Culture);

        public static string daily_report_name => ResourceManager.GetString("daily_report_name", Culture);

        public static string daily_report_quantity => ResourceManager.GetString("daily_report_quantity", Culture);

        public static string daily_report_supplier => ResourceManager.GetString("daily_report_supplier", Culture);

        public static string daily_report_description => ResourceManager.GetString("daily_report_description", Culture);

        public static string daily_report_time => ResourceManager.GetString("daily_report_time", Culture);

        public static string daily_report_arrival => ResourceManager.GetString("daily_report_arrival", Culture);

        public static string daily_report_departure => ResourceManager.GetString("daily_report_departure", Culture);

        public static string daily_report_conditions => ResourceManager.GetString("daily_report_conditions", Culture);

        public static string daily_report_temperature => ResourceManager.GetString("daily_report_temperature", Culture);

        public static string daily_report_wind_speed => ResourceManager.GetString("daily_report_wind_speed", Culture);

        public static string daily_report_precipitation => ResourceManager.GetString("daily_report_precipitation", Culture);

        public static string daily_report_max_temperature => ResourceManager.GetString("daily_report_max_temperature", Culture);

        public static string daily_report_max_wind_speed => ResourceManager.GetString("daily_report_max_wind_speed", Culture);

        public static string issue_title_required => ResourceManager.GetString("issue_title_required", Culture);

        public static string issue_filter_overdue => ResourceManager.GetString("issue_filter_overdue", Culture);

        public static string issue_source_all => ResourceManager.GetString("issue_source_all", Culture);

        public static string today => ResourceManager.GetString("today", Culture);

        public static string common_select_all => ResourceManager.GetString("common_select_all", Culture);
    

        public static string issues_title => ResourceManager.GetString("issues_title", Culture);

        public static string issue_new => ResourceManager.GetString("issue_new", Culture);

        public static string issue_filter => ResourceManager.GetString("issue_filter", Culture);

        public static string issue_source => ResourceManager.GetString("issue_source", Culture);

        public static string issue_sort_number => ResourceManager.GetString("issue_sort_number", Culture);

        public static string issue_sort_due_date => ResourceManager.GetString("issue_sort_due_date", Culture);

        public static string issue_group_by_status => ResourceManager.GetString("issue_group_by_status", Culture);

        public static string issue_export => ResourceManager.GetString("issue_export", Culture);

        public static string issue_edit_lists => ResourceManager.GetString("issue_edit_lists", Culture);

        public static string issue_title => ResourceManager.GetString("issue_title", Culture);

        public static string issue_description => ResourceManager.GetString("issue_description", Culture);

        public static string issue_type => ResourceManager.GetString("issue_type", Culture);

        public static string issue_category => ResourceManager.GetString("issue_category", Culture);

        public static string issue_priority => ResourceManager.GetString("issue_priority", Culture);

        public static string issue_impact => ResourceManager.GetString("issue_impact", Culture);

        public static string issue_assignee => ResourceManager.GetString("issue_assignee", Culture);

        public static string issue_due_date => ResourceManager.GetString("issue_due_date", Culture);

        public static string issue_location => ResourceManager.GetString("issue_location", Culture);

        public static string issue_photos => ResourceManager.GetString("issue_photos", Culture);

        public static string issue_files => ResourceManager.GetString("issue_files", Culture);

        public static string issue_comments => ResourceManager.GetString("issue_comments", Culture);

        public static string issue_history => ResourceManager.GetString("issue_history", Culture);

        public static string issue_complete => ResourceManager.GetString("issue_complete", Culture);

        public static string issue_close => ResourceManager.GetString("issue_close", Culture);

        public static string issue_none => ResourceManager.GetString("issue_none", Culture);

        public static string issue_comment => ResourceManager.GetString("issue_comment", Culture);

        public static string issue_send => ResourceManager.GetString("issue_send", Culture);

        public static string issue_take_photo => ResourceManager.GetString("issue_take_photo", Culture);

        public static string issue_select_photos => ResourceManager.GetString("issue_select_photos", Culture);

        public static string issue_add_files => ResourceManager.GetString("issue_add_files", Culture);

        public static string issue_remove => ResourceManager.GetString("issue_remove", Culture);

        public static string issue_done => ResourceManager.GetString("issue_done", Culture);

        public static string issue_clear => ResourceManager.GetString("issue_clear", Culture);

        public static string issue_export_csv => ResourceManager.GetString("issue_export_csv", Culture);

        public static string issue_export_pdf => ResourceManager.GetString("issue_export_pdf", Culture);

        public static string issue_pdf_comments => ResourceManager.GetString("issue_pdf_comments", Culture);

        public static string issue_pdf_history => ResourceManager.GetString("issue_pdf_history", Culture);

        public static string issue_add => ResourceManager.GetString("issue_add", Culture);

        public static string issue_acronym => ResourceManager.GetString("issue_acronym", Culture);

        public static string issue_rename => ResourceManager.GetString("issue_rename", Culture);

        public static string issue_delete => ResourceManager.GetString("issue_delete", Culture);

        public static string issue_reset => ResourceManager.GetString("issue_reset", Culture);

        public static string issue_page => ResourceManager.GetString("issue_page", Culture);

        public static string issue_show_location => ResourceManager.GetString("issue_show_location", Culture);

        public static string issue_before => ResourceManager.GetString("issue_before", Culture);

        public static string issue_after => ResourceManager.GetString("issue_after", Culture);

        public static string issue_no_category => ResourceManager.GetString("issue_no_category", Culture);

        public static string issue_count => ResourceManager.GetString("issue_count", Culture);

        public static string photos_title => ResourceManager.GetString("photos_title", Culture);

        public static string photo_add => ResourceManager.GetString("photo_add", Culture);

        public static string photo_take => ResourceManager.GetString("photo_take", Culture);

        public static string photo_add_files => ResourceManager.GetString("photo_add_files", Culture);

        public static string photo_source => ResourceManager.GetString("photo_source", Culture);

        public static string photo_source_all => ResourceManager.GetString("photo_source_all", Culture);

        public static string photo_source_camera => ResourceManager.GetString("photo_source_camera", Culture);

        public static string photo_source_file => ResourceManager.GetString("photo_source_file", Culture);

        public static string photo_error_not_an_image => ResourceManager.GetString("photo_error_not_an_image", Culture);

        public static string photo_share => ResourceManager.GetString("photo_share", Culture);

        public static string photo_annotate => ResourceManager.GetString("photo_annotate", Culture);

        public static string photo_full_screen => ResourceManager.GetString("photo_full_screen", Culture);

        public static string photo_previous => ResourceManager.GetString("photo_previous", Culture);

        public static string photo_next => ResourceManager.GetString("photo_next", Culture);

        public static string photo_menu => ResourceManager.GetString("photo_menu", Culture);

        public static string photo_remove => ResourceManager.GetString("photo_remove", Culture);

        public static string photo_done => ResourceManager.GetString("photo_done", Culture);

        public static string camera_none_found => ResourceManager.GetString("camera_none_found", Culture);

        public static string camera_find => ResourceManager.GetString("camera_find", Culture);

        public static string camera_retry => ResourceManager.GetString("camera_retry", Culture);

        public static string camera_take => ResourceManager.GetString("camera_take", Culture);

        public static string camera_take_annotate => ResourceManager.GetString("camera_take_annotate", Culture);

        public static string contextmenu_annotation_paste_on_all_documents => ResourceManager.GetString("contextmenu_annotation_paste_on_all_documents", Culture);

        public static string contextmenu_annotation_paste_on_all_pages => ResourceManager.GetString("contextmenu_annotation_paste_on_all_pages", Culture);

        public static string viewer_search => ResourceManager.GetString("viewer_search", Culture);

        public static string viewer_search_clear => ResourceManager.GetString("viewer_search_clear", Culture);

        public static string viewer_search_results => ResourceManager.GetString("viewer_search_results", Culture);

        public static string viewer_rotate => ResourceManager.GetString("viewer_rotate", Culture);

        public static string viewer_fit_page => ResourceManager.GetString("viewer_fit_page", Culture);

        public static string viewer_info => ResourceManager.GetString("viewer_info", Culture);

        public static string viewer_info_project => ResourceManager.GetString("viewer_info_project", Culture);

        public static string viewer_info_folder => ResourceManager.GetString("viewer_info_folder", Culture);

        public static string viewer_info_size => ResourceManager.GetString("viewer_info_size", Culture);

        public static string viewer_revisions => ResourceManager.GetString("viewer_revisions", Culture);

        public static string viewer_share => ResourceManager.GetString("viewer_share", Culture);

        public static string viewer_share_view => ResourceManager.GetString("viewer_share_view", Culture);

        public static string viewer_share_email => ResourceManager.GetString("viewer_share_email", Culture);

        public static string viewer_share_save => ResourceManager.GetString("viewer_share_save", Culture);

        public static string viewer_share_print => ResourceManager.GetString("viewer_share_print", Culture);

        public static string viewer_share_full_sheet => ResourceManager.GetString("viewer_share_full_sheet", Culture);

        public static string viewer_filter => ResourceManager.GetString("viewer_filter", Culture);

        public static string viewer_filter_takeoffs => ResourceManager.GetString("viewer_filter_takeoffs", Culture);

        public static string viewer_recently_viewed => ResourceManager.GetString("viewer_recently_viewed", Culture);

        public static string hyperlink_no_target => ResourceManager.GetString("hyperlink_no_target", Culture);

        public static string hyperlink_target_missing => ResourceManager.GetString("hyperlink_target_missing", Culture);

        public static string hyperlink_target => ResourceManager.GetString("hyperlink_target", Culture);

        public static string hyperlink_choose_target => ResourceManager.GetString("hyperlink_choose_target", Culture);

        public static string hyperlink_page => ResourceManager.GetString("hyperlink_page", Culture);

        public static string hyperlink_open => ResourceManager.GetString("hyperlink_open", Culture);

        public static string hyperlink_edit => ResourceManager.GetString("hyperlink_edit", Culture);

        public static string hyperlink_create_title => ResourceManager.GetString("hyperlink_create_title", Culture);

        public static string hyperlink_edit_title => ResourceManager.GetString("hyperlink_edit_title", Culture);

        public static string smartlink_create_title => ResourceManager.GetString("smartlink_create_title", Culture);

        public static string smartlink_edit_title => ResourceManager.GetString("smartlink_edit_title", Culture);

        public static string smartlink_manage_title => ResourceManager.GetString("smartlink_manage_title", Culture);

        public static string smartlink_hide_all => ResourceManager.GetString("smartlink_hide_all", Culture);

        public static string smartlink_option_create => ResourceManager.GetString("smartlink_option_create", Culture);

        public static string smartlink_option_manage => ResourceManager.GetString("smartlink_option_manage", Culture);

        public static string link_documents_title => ResourceManager.GetString("link_documents_title", Culture);

        public static string compare_title => ResourceManager.GetString("compare_title", Culture);

        public static string compare_with => ResourceManager.GetString("compare_with", Culture);

        public static string compare_revision => ResourceManager.GetString("compare_revision", Culture);

        public static string compare_side_by_side => ResourceManager.GetString("compare_side_by_side", Culture);

        public static string compare_stacked => ResourceManager.GetString("compare_stacked", Culture);

        public static string compare_flip => ResourceManager.GetString("compare_flip", Culture);

        public static string compare_align => ResourceManager.GetString("compare_align", Culture);

        public static string compare_color => ResourceManager.GetString("compare_color", Culture);

        public static string compare_share => ResourceManager.GetString("compare_share", Culture);

        public static string compare_share_file_name => ResourceManager.GetString("compare_share_file_name", Culture);

        public static string browse_add_to_favorites => ResourceManager.GetString("browse_add_to_favorites", Culture);

        public static string browse_available_offline => ResourceManager.GetString("browse_available_offline", Culture);

        public static string browse_error_file_unavailable => ResourceManager.GetString("browse_error_file_unavailable", Culture);

        public static string browse_favorites => ResourceManager.GetString("browse_favorites", Culture);

        public static string browse_filter => ResourceManager.GetString("browse_filter", Culture);

        public static string browse_filter_clear => ResourceManager.GetString("browse_filter_clear", Culture);

        public static string browse_filter_name => ResourceManager.GetString("browse_filter_name", Culture);

        public static string browse_filter_offline => ResourceManager.GetString("browse_filter_offline", Culture);

        public static string browse_make_offline => ResourceManager.GetString("browse_make_offline", Culture);

        public static string browse_menu => ResourceManager.GetString("browse_menu", Culture);

        public static string browse_offline_count => ResourceManager.GetString("browse_offline_count", Culture);

        public static string browse_open => ResourceManager.GetString("browse_open", Culture);

        public static string browse_preview => ResourceManager.GetString("browse_preview", Culture);

        public static string browse_remove_offline => ResourceManager.GetString("browse_remove_offline", Culture);

        public static string browse_revisions => ResourceManager.GetString("browse_revisions", Culture);

        public static string browse_share => ResourceManager.GetString("browse_share", Culture);

        public static string browse_show_list => ResourceManager.GetString("browse_show_list", Culture);

        public static string browse_show_thumbnails => ResourceManager.GetString("browse_show_thumbnails", Culture);

        public static string browse_thumbnail_size => ResourceManager.GetString("browse_thumbnail_size", Culture);

        public static string browse_up => ResourceManager.GetString("browse_up", Culture);

        public static string document_share_message => ResourceManager.GetString("document_share_message", Culture);

        public static string download_status_downloaded => ResourceManager.GetString("download_status_downloaded", Culture);

        public static string download_status_error => ResourceManager.GetString("download_status_error", Culture);

        public static string download_status_in_progress => ResourceManager.GetString("download_status_in_progress", Culture);

        public static string download_status_pending => ResourceManager.GetString("download_status_pending", Culture);

        public static string favorite_add => ResourceManager.GetString("favorite_add", Culture);

        public static string favorite_manage_shared => ResourceManager.GetString("favorite_manage_shared", Culture);

        public static string favorite_name => ResourceManager.GetString("favorite_name", Culture);

        public static string favorite_permission_my_favorites => ResourceManager.GetString("favorite_permission_my_favorites", Culture);

        public static string favorite_permission_private => ResourceManager.GetString("favorite_permission_private", Culture);

        public static string favorite_permission_public => ResourceManager.GetString("favorite_permission_public", Culture);

        public static string favorite_permission_shared => ResourceManager.GetString("favorite_permission_shared", Culture);

        public static string favorite_public => ResourceManager.GetString("favorite_public", Culture);

        public static string favorite_remove => ResourceManager.GetString("favorite_remove", Culture);

        public static string favorite_share => ResourceManager.GetString("favorite_share", Culture);

        public static string favorite_share_error_no_user => ResourceManager.GetString("favorite_share_error_no_user", Culture);

        public static string favorite_stop_sharing => ResourceManager.GetString("favorite_stop_sharing", Culture);

        public static string restricted_access_message => ResourceManager.GetString("restricted_access_message", Culture);

        public static string restricted_access_title => ResourceManager.GetString("restricted_access_title", Culture);

        public static string sync_status_error => ResourceManager.GetString("sync_status_error", Culture);

        public static string measure_calibration_required => ResourceManager.GetString("measure_calibration_required", Culture);

        public static string annotation_layer_private_default => ResourceManager.GetString("annotation_layer_private_default", Culture);

        public static string annotation_layer_public_default => ResourceManager.GetString("annotation_layer_public_default", Culture);

        public static string measure_group_default => ResourceManager.GetString("measure_group_default", Culture);

        public static string count_group_default => ResourceManager.GetString("count_group_default", Culture);

        public static string contextmenu_annotation_measuregroup => ResourceManager.GetString("contextmenu_annotation_measuregroup", Culture);

        public static string contextmenu_annotation_changelayer => ResourceManager.GetString("contextmenu_annotation_changelayer", Culture);

        public static string contextmenu_annotation_make_public => ResourceManager.GetString("contextmenu_annotation_make_public", Culture);

        public static string contextmenu_annotation_make_private => ResourceManager.GetString("contextmenu_annotation_make_private", Culture);

        public static string contextmenu_annotation_override => ResourceManager.GetString("contextmenu_annotation_override", Culture);

        public static string contextmenu_annotation_close => ResourceManager.GetString("contextmenu_annotation_close", Culture);

        public static string contextmenu_annotation_reopen => ResourceManager.GetString("contextmenu_annotation_reopen", Culture);

        public static string contextmenu_annotation_copy => ResourceManager.GetString("contextmenu_annotation_copy", Culture);

        public static string contextmenu_annotation_cut => ResourceManager.GetString("contextmenu_annotation_cut", Culture);

        public static string contextmenu_annotation_delete => ResourceManager.GetString("contextmenu_annotation_delete", Culture);

        public static string contextmenu_annotation_fill => ResourceManager.GetString("contextmenu_annotation_fill", Culture);

        public static string contextmenu_annotation_unfill => ResourceManager.GetString("contextmenu_annotation_unfill", Culture);

        public static string contextmenu_annotation_edit_text => ResourceManager.GetString("contextmenu_annotation_edit_text", Culture);

        public static string contextmenu_annotation_view => ResourceManager.GetString("contextmenu_annotation_view", Culture);

        public static string contextmenu_annotation_edit_photos => ResourceManager.GetString("contextmenu_annotation_edit_photos", Culture);

        public static string contextmenu_annotation_view_notes => ResourceManager.GetString("contextmenu_annotation_view_notes", Culture);

        public static string annotation_shapes => ResourceManager.GetString("annotation_shapes", Culture);

        public static string annotation_colors => ResourceManager.GetString("annotation_colors", Culture);

        public static string annotation_custom_color => ResourceManager.GetString("annotation_custom_color", Culture);

        public static string annotation_line_style => ResourceManager.GetString("annotation_line_style", Culture);

        public static string annotation_text => ResourceManager.GetString("annotation_text", Culture);

        public static string annotation_text_note => ResourceManager.GetString("annotation_text_note", Culture);

        public static string annotation_stamps => ResourceManager.GetString("annotation_stamps", Culture);

        public static string annotation_add_stamp => ResourceManager.GetString("annotation_add_stamp", Culture);

        public static string annotation_pins => ResourceManager.GetString("annotation_pins", Culture);

        public static string annotation_undo => ResourceManager.GetString("annotation_undo", Culture);

        public static string annotation_redo => ResourceManager.GetString("annotation_redo", Culture);

        public static string annotation_select => ResourceManager.GetString("annotation_select", Culture);

        public static string annotation_finish => ResourceManager.GetString("annotation_finish", Culture);

        public static string measure_path => ResourceManager.GetString("measure_path", Culture);

        public static string measure_area => ResourceManager.GetString("measure_area", Culture);

        public static string measure_tape => ResourceManager.GetString("measure_tape", Culture);

        public static string measure_area_rectangle => ResourceManager.GetString("measure_area_rectangle", Culture);

        public static string measure_area_ellipse => ResourceManager.GetString("measure_area_ellipse", Culture);

        public static string layers_title => ResourceManager.GetString("layers_title", Culture);

        public static string layers_add => ResourceManager.GetString("layers_add", Culture);

        public static string layers_share => ResourceManager.GetString("layers_share", Culture);

        public static string layers_delete => ResourceManager.GetString("layers_delete", Culture);

        public static string layers_users => ResourceManager.GetString("layers_users", Culture);

        public static string measure_groups_title => ResourceManager.GetString("measure_groups_title", Culture);

        public static string measure_groups_add => ResourceManager.GetString("measure_groups_add", Culture);

        public static string measure_length => ResourceManager.GetString("measure_length", Culture);

        public static string measure_use_measured => ResourceManager.GetString("measure_use_measured", Culture);

        public static string calibration_title => ResourceManager.GetString("calibration_title", Culture);

        public static string calibration_real_length => ResourceManager.GetString("calibration_real_length", Culture);

        public static string calibration_ratio => ResourceManager.GetString("calibration_ratio", Culture);

        public static string calibration_metric => ResourceManager.GetString("calibration_metric", Culture);

        public static string calibration_imperial => ResourceManager.GetString("calibration_imperial", Culture);

        public static string calibration_error => ResourceManager.GetString("calibration_error", Culture);

        public static string count_title => ResourceManager.GetString("count_title", Culture);

        public static string count_pause => ResourceManager.GetString("count_pause", Culture);

        public static string count_resume => ResourceManager.GetString("count_resume", Culture);

        public static string count_finish => ResourceManager.GetString("count_finish", Culture);

        public static string takeoffs_title => ResourceManager.GetString("takeoffs_title", Culture);

        public static string estimate_comment => ResourceManager.GetString("estimate_comment", Culture);

        public static string estimate_legend => ResourceManager.GetString("estimate_legend", Culture);

        public static string estimate_sticky_note => ResourceManager.GetString("estimate_sticky_note", Culture);

        public static string file_header => ResourceManager.GetString("file_header", Culture);

        public static string folder_header => ResourceManager.GetString("folder_header", Culture);

        public static string file_plural => ResourceManager.GetString("file_plural", Culture);

        public static string folder_plural => ResourceManager.GetString("folder_plural", Culture);

        public static string favorite_plural => ResourceManager.GetString("favorite_plural", Culture);

        public static string daily_report_placeholder_activity => ResourceManager.GetString("daily_report_placeholder_activity", Culture);

        public static string browse_offline_count_one => ResourceManager.GetString("browse_offline_count_one", Culture);
    }
}
